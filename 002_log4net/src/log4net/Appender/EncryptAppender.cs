using System;
using log4net.Core;
using log4net.Util;

namespace log4net.Appender
{
    /// <summary>
    /// Class EncryptAppender.
    /// </summary>
    public class EncryptAppender : log4net.Appender.RollingFileAppender
    {
        /// <summary>
        /// Override to Log message to file
        /// </summary>
        /// <param name="loggingEvent">LoggingEvent</param>
        protected override void Append(LoggingEvent loggingEvent)
        {
            base.Append(EncryptLog(loggingEvent));
        }

        /// <summary>
        /// Override to Log messages to file
        /// </summary>
        /// <param name="loggingEvents">LoggingEvent[]</param>
        protected override void Append(LoggingEvent[] loggingEvents)
        {
            // The result array keeps the same length and order, with one encrypted copy for each
            // incoming event.
            LoggingEvent[] encryptLoggingEvents = new LoggingEvent[loggingEvents.Length];
            for (var i = 0; i < loggingEvents.Length; i++)
            {
                encryptLoggingEvents[i] = EncryptLog(loggingEvents[i]);
            }
            base.Append(encryptLoggingEvents);
        }

        /// <summary>
        /// Encrypt info of LoggingEvent
        /// </summary>
        /// <param name="loggingEvent">LoggingEvent</param>
        /// <returns>LoggingEvent</returns>
        private static LoggingEvent EncryptLog(LoggingEvent loggingEvent)
        {
            // A null event stays null and is passed on to the base appender.
            if (loggingEvent == null)
                return null;
            //To encrypt loggingEvent Data Message
            LoggingEventData loggingEventData = loggingEvent.GetLoggingEventData(FixFlags.All);
            // An empty or null message is left as it is, because EncryptString would return it
            // unchanged anyway.
            if (!string.IsNullOrEmpty(loggingEventData.Message))
                loggingEventData.Message = StringEncrypt.EncryptString(loggingEventData.Message);

            //To encrypt loggingEvent Data Exception
            if (!string.IsNullOrEmpty(loggingEventData.ExceptionString))
                loggingEventData.ExceptionString = StringEncrypt.EncryptString(loggingEventData.ExceptionString);

            //To encrypt loggingEvent Data LoggerName
            loggingEventData.LoggerName = EncryptString(loggingEventData.LoggerName);
            // The appender gets a new event built from the edited data, not the one passed in.
            return new LoggingEvent(loggingEventData);
        }

        /// <summary>
        /// Encrypts the string.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns>System.String.</returns>
        private static string EncryptString(string line)
        {
            // Null or empty names are returned as they are, so Split never receives null.
            if (string.IsNullOrEmpty(line))
                return line;
            string returnValue;
            try
            {
                // Each dot-separated part is encrypted on its own and rejoined with dots, so "A.B"
                // becomes two Base64 parts joined by ".". Base64 output never contains '.', so the
                // parts can be split again later.
                string[] stringArray = line.Split('.');
                string[] encodedArray = new string[stringArray.Length];
                for (int i = 0; i < stringArray.Length; i++)
                {
                    encodedArray[i] = StringEncrypt.EncryptString(stringArray[i]);
                }
                returnValue = String.Join(".", encodedArray);
            }
            catch (Exception)
            {
                // If anything fails, the whole logger name stays in plain text.
                returnValue = line;
            }
            return returnValue;
        }
    }
}
