/*
 * A singleton logger that joins its arguments into one reused StringBuilder and prints the result,
 * followed by a blank line, through Unity's print.
 */
using System.Text;
using UnityEngine;

public class DebugLogger : Singleton<DebugLogger>, ILogger
{
    private StringBuilder builder;

    public DebugLogger(){}

    public void SendLog()
    {
    }

    public void WriteLog(params object[] input)
    {
        builder = builder ?? new StringBuilder(256);

        // Setting the length to zero reuses the buffer, so text from the previous call is not
        // printed again.
        builder.Length = 0;

        for (int i = 0; i < input.Length; i++)
        {
            builder.Append(input[i]);
        }
        builder.Append("\n\n");
        print(builder.ToString());
    }
}
