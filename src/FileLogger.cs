using UnityEngine;
using System.IO;

#if UNITY_EDITOR
using UnityEditor;
#endif

using System.Text;

using UnityEngine.Analytics;

using System;


public class FileLogger : Singleton<FileLogger>, ILogger
{
	private StreamWriter SW;

    private string sender = null;

	const string quote = "\"";
	const string separator = "\",\"";
	const string lineEnding = "<br /> \r\n";

	bool HasError = false;

	private bool Sent = false;

    private const string mailto = "support@studio.example";

    private StringBuilder builder;

	protected void InitOnAwake()
	{
		Application.logMessageReceived += HandleLog;
        Singleton<Dispather>.GetInstance().Native.RequestAppiInfo();
	}

    private void OnDestroy()
    {
        if (SW != null)
        {
            SW.Close();
        }
        Application.logMessageReceived -= HandleLog;
    }

	void HandleLog(string logString, string stackTrace, LogType type)
	{
        if (HasError && Sent || logString.Contains("listener") || logString.Contains("GI") || logString.Contains("Layout") || logString.Contains("UnityEngine.NavMeshAgent"))
        {
            return;
        }

		if (type == LogType.Log || type == LogType.Warning)
        {
            stackTrace = string.Empty;

            if (logString.Contains("color") && logString.Contains(" "))
            {
                sender = logString.Substring(0, logString.IndexOf(" "));
                logString = logString.Substring(logString.IndexOf(" ") + 1);
            }
            else
            {
                sender = string.Empty;
            }  
        }
        else if ((type == LogType.Exception || type == LogType.Error || type == LogType.Assert))
        {
            if (!logString.Contains("[EGL]") && !logString.Contains("GLSL"))
            {
                sender = type.ToString();
                HasError = true;
            }
        }

        WriteLog(sender, separator, logString, separator, stackTrace);

        if (HasError && !Sent)
        {
            Sent = true;

            SW.Flush();
            SendLog();
        }
	}

	public void SendLog()
	{
		string[] lines = File.ReadAllLines(Application.persistentDataPath + "/Log.csv");
		string report = ("I have an Error - see my log below:" + lineEnding + lineEnding);
		
		foreach (string line in lines)
		{
			report += (line + lineEnding);
		}
        Singleton<Dispather>.GetInstance().Analytics.SendEvent("Crash", "Error Message", report);
	}
    
	public void WriteLog(params object[] input)
	{
		if (SW == null)
		{
			SW = new StreamWriter(Application.persistentDataPath + "/" + "Log.csv");
            WriteLog(Singleton<Dispather>.GetInstance().Native.AppName, Singleton<Dispather>.GetInstance().Native.AppCode, SystemInfo.deviceType.ToString(), SystemInfo.deviceModel, " ", SystemInfo.operatingSystem); 
		}

        builder = builder == null ? new StringBuilder(256) : builder;
        builder.Length = 0;

        builder.Append(quote);
        builder.Append(DateTime.Now);
        builder.Append(separator);

        for (int i = 0; i < input.Length; i++)
        {
            builder.Append(input[i]);
        }

        builder.Append(quote);

        SW.WriteLine(builder);
    }
}
