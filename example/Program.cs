/*
 * Logs two team facts, a debug line and a closing warning through ActionLogger, then prints the
 * log file once the warning shows up in it. Register must run first; a separate thread writes the
 * messages, so the file is read repeatedly until "done" appears.
 */
using System;
using System.IO;
using System.Threading;
using log4net;
using RenneNor.ConstantsVSReadOnlyVariables.Teams;

class Program
{
    static void Main()
    {
        // Loads log4netSelf.config from beside the program and starts the writer thread.
        ActionLogger.Instance.Register(AppDomain.CurrentDomain.BaseDirectory);
        ActionLogger.Info("Senators: first year {0}, first game {1:yyyy-MM-dd}", Senators.FirstYear, Senators.FirstGame);
        ActionLogger.Info("Canadiens: first year {0}, first game {1:yyyy-MM-dd}", Canadiens.FirstYear, Canadiens.FirstGame);
        // This debug line is expected to stay out of the file.
        ActionLogger.Debug("not written: the config logs INFO and above");
        ActionLogger.Warning("done");

        var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "teams.log");
        string text = "";
        // The loop tries at most 100 times, 50 ms apart, which is about five seconds. The warning
        // is logged last, so when "done" appears the lines before it should be there too. On
        // timeout, whatever was read is printed.
        for (int i = 0; i < 100 && !text.Contains("done"); i++)
        {
            Thread.Sleep(50);
            // FileShare.ReadWrite lets the file be opened while the logger may still hold it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                text = reader.ReadToEnd();
        }
        Console.WriteLine("Logged to " + file + ":");
        Console.Write(text);
    }
}
