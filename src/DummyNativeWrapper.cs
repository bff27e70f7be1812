/*
 * Stands in for native features by writing to the Unity console instead of showing UI or sending
 * mail; both identity properties return "Standalone", and the app-info request does nothing.
 */
using System;
using UnityEngine;


public class DummyNativeWrapper : Singleton<DummyNativeWrapper>, INativeWrapper
{
    #region INativeWrapper implementation


    public string AppName
    {
        get
        {
            return "Standalone";
        }
    }

    public string AppCode
    {
        get
        {
            return "Standalone";
        }
    }

    public void SendMail(string caption, string message, string subject, string mailto)
    {
        Debug.Log("Mail sent");
    }

    public void RequestAppiInfo()
    {
    }

    /// <summary>
    /// Only title and message are logged, joined with no space between them; the button labels are
    /// ignored and neither OnOK nor OnCancel is invoked, so a caller waiting on a choice gets no
    /// callback.
    /// </summary>
    public void ShowDialog(string title, string message, string ok, string cancel, Action OnOK = null, Action OnCancel = null)
    {
        Debug.Log("Show dialogue " + title + message);
    }

    public void ShowMessage(string title, string message)
    {
        Debug.Log("Show Message " + title + " " + message);
    }
    #endregion
}
