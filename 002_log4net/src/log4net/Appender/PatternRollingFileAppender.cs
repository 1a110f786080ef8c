/*
 * Writes each logging event to a file whose path comes from formatting the configured file value
 * as a pattern layout against that event. ActivateOptions stores the pattern, and Append resolves
 * it for each event, repoints and reactivates the base appender, then passes the write on.
 */
using System;
using System.IO;
using log4net.Repository;
using log4net.Core;
using log4net.Util;
using log4net.Layout;

namespace log4net.Appender
{
	public class PatternRollingFileAppender : log4net.Appender.RollingFileAppender
	{
        public string OrginaleFileName { get; set; }

        public override void ActivateOptions()
        {
            OrginaleFileName = base.File;
        }
        //override cause configuration does not support very well fot duplication
        protected override bool PreAppendCheck()
        {
            // Always true, so Append runs even though the base appender is only activated inside
            // Append.
            return true;
        }
        
        protected override void Append (LoggingEvent loggingEvent)
		{
            try
            {
                PatternLayout patternLayout = new PatternLayout(OrginaleFileName);
                StringWriter writer = new StringWriter();
                patternLayout.Format(writer, loggingEvent);
                string fileName = writer.ToString();

                fileName = SystemInfo.ConvertToFullPath(fileName);
                base.File = fileName;
                // Reactivated on every event so that the base opens the newly resolved path before
                // writing.
                base.ActivateOptions();
                base.Append(loggingEvent);//append
            }
            catch (Exception e)
            {
                ErrorHandler.Error("Failed to append to file", e);
            }
        }
    }
}
