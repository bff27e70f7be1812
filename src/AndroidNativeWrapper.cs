/*
 * Satisfies the native-wrapper contract without any platform calls: mail, dialogs, messages and
 * the app-info request are empty, and AppName and AppCode return fields that hold the literal text
 * "null" because nothing here assigns them.
 */
using UnityEngine;
using System;

public class AndroidNativeWrapper : Singleton<AndroidNativeWrapper>, INativeWrapper
{

    public string AppName
    {
        get
        {
            return _AppName;
        }
    }

    public string AppCode
    {
        get
        {
            return _AppCode;
        }
    }

    string _AppCode = "null";
    string _AppName = "null";

    public void SendMail(string caption, string message, string subject, string mailto)
    {
    }

    public void RequestAppiInfo()
    {
    }

    public void ShowDialog(string title, string message, string ok, string cancel, Action OnOK = null, Action OnCancel = null)
    {
    }

    public void ShowMessage(string title, string message)
    {
    }
}
