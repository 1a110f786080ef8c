/*
 * Writes log events to a file whose name carries a date postfix, and moves to a new file when the
 * local calendar day changes. OpenFile appends the current postfix to any name it is given, and
 * Append checks the stored date before each event, closing the file and reopening it under the new
 * day's postfix.
 */
namespace log4net.Appender
{
    using System;
    using log4net.Core;

    public class SitecoreLogFileAppender : FileAppender
    {
        private DateTime m_currentDate;
        private string m_currentPostfix;

        public SitecoreLogFileAppender()
        {
            this.UpdateCurrent(DateTime.Now);
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            var now = DateTime.Now;
            if (this.m_currentDate.Day != now.Day || this.m_currentDate.Month != now.Month || this.m_currentDate.Year != now.Year)
            {
                // File holds the old day's postfix; the new file is the configured name plus the new one.
                var fileName = this.File.Substring(0, this.File.Length - this.m_currentPostfix.Length);
                this.CloseFile();
                // This must run before OpenFile, which appends whatever postfix is current.
                this.UpdateCurrent(now);
                this.OpenFile(fileName, false);
            }

            base.Append(loggingEvent);
        }

        protected override void OpenFile(string fileName, bool append)
        {
            lock (this)
            {
                fileName += this.m_currentPostfix;
                base.OpenFile(fileName, append);
            }
        }

        private void UpdateCurrent(DateTime now)
        {
            this.m_currentDate = now;
            // A configured name "app.log" becomes "app.log." plus the eight-digit date plus
            // ".txt".
            this.m_currentPostfix = "." + this.m_currentDate.ToString("yyyyMMdd") + ".txt";
        }
    }
}
