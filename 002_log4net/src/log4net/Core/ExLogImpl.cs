/*
 * Extends the log4net logger wrapper so that every Error and Fatal call still goes through the
 * normal logging pipeline and is also appended to a shared Error.txt file. Each Format overload
 * builds its text with string.Format and passes it to Error(object, Exception) or Fatal(object,
 * Exception). Those methods call the base method first and then Writer. Writer takes a static
 * lock, gets the file stream through ErrorStream (which opens it on first use and then keeps it)
 * and writes one entry. Set OldPath before the first error, because once the stream is open, later
 * changes to OldPath have no effect.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using log4net.Util;

namespace log4net.Core
{
    public class ExLogImpl : LogImpl
    {
        /// <summary>
        /// OldPath is joined to the file name by plain concatenation, so it needs a trailing
        /// separator: "C:\logs\" gives "C:\logs\Error.txt", while "C:\logs" gives
        /// "C:\logsError.txt".
        /// </summary>
        private static string _OldPath = null;
        private static StreamWriter m_ErrorStream = null;
        // Guards the opening of Error.txt and each write to it, as errors may come from any thread.
        private static readonly object m_Lock = new object();
        public ExLogImpl(ILogger logger) : base(logger)
        {
        }
        public static string OldPath { get { return _OldPath; } set { _OldPath = value; } }
        private static StreamWriter ErrorStream
        {
            get
            {
                // If opening fails, the field stays null, so the next error tries to open the file
                // again. Until it succeeds, Writer writes nothing.
                if (m_ErrorStream == null)
                {
                    try
                    {
                        string path = "Error.txt";
                        if (string.IsNullOrEmpty(OldPath))
                        {
                            // With no OldPath, the file is resolved by
                            // SystemInfo.ConvertToFullPath instead.
                            path = SystemInfo.ConvertToFullPath(path);
                        }
                        else
                        {
                            path = OldPath + path;
                        }
                        FileStream fs = File.Open(path, FileMode.Append, FileAccess.Write, FileShare.Read);
                        // Text is encoded in the console output code page read from Kernel32, a
                        // Windows-only call. If that call or the encoding lookup throws, the catch
                        // below handles it the same way as a failed open.
                        Encoding fe = Encoding.GetEncoding(GetConsoleOutputCP());
                        // The buffer holds 256 characters, and AutoFlush pushes each entry to disk
                        // as soon as it is written.
                        m_ErrorStream = new StreamWriter(fs, fe, 8 * 32);
                        m_ErrorStream.AutoFlush = true;
                        GC.SuppressFinalize(m_ErrorStream);
                    }
                    catch
                    {
                        m_ErrorStream = null;
                    }
                }
                return m_ErrorStream;
            }
        }

        public override void Error(object message)
        {
            // Passing a null exception sends the call through the two-argument overload, so the
            // file is written exactly once.
            Error(message, null);
        }
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private extern static int GetConsoleOutputCP();
        public override void Error(object message, Exception exception)
        {
            // The base logger runs first, so normal logging still happens when Error.txt is
            // unavailable.
            base.Error(message, exception);
            Writer(message, exception, "Error");
        }

        public override void ErrorFormat(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }

        public override void ErrorFormat(string format, object arg0)
        {
            Error(string.Format(format, arg0));
        }

        public override void ErrorFormat(string format, object arg0, object arg1)
        {
            Error(string.Format(format, arg0, arg1));
        }

        public override void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            Error(string.Format(format, arg0, arg1, arg2));
        }

        public override void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            Error(string.Format(provider, format, args));
        }

        public override void Fatal(object message)
        {
            Fatal(message, null);
        }

        public override void Fatal(object message, Exception exception)
        {
            base.Fatal(message, exception);
            Writer(message, exception, "Fatal");
        }

        public override void FatalFormat(string format, params object[] args)
        {
            Fatal(string.Format(format, args));
        }

        public override void FatalFormat(string format, object arg0)
        {
            Fatal(string.Format(format, arg0));
        }

        public override void FatalFormat(string format, object arg0, object arg1)
        {
            Fatal(string.Format(format, arg0, arg1));
        }

        public override void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            Fatal(string.Format(format, arg0, arg1, arg2));
        }

        public override void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            Fatal(string.Format(provider, format, args));
        }

        private void Writer(object message, Exception exception, string level)
        {
            lock (m_Lock)
            {
                if (ErrorStream != null)
                {
                    // A null message gives empty text. The time uses the current culture's format.
                    string entry = level + "         " + DateTime.Now.ToString() + "         " + message?.ToString() + Environment.NewLine;
                    if (exception != null)
                    {
                        // The exception is rendered with the repository's renderer map. The
                        // trailing blank line separates entries.
                        entry += Logger.Repository.RendererMap.FindAndRender(exception) + Environment.NewLine;
                    }
                    entry += Environment.NewLine;
                    ErrorStream.Write(entry);
                }
            }
        }
    }
}
