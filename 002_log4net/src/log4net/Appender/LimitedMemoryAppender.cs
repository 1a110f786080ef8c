/*
 * Keeps the newest logged events in memory, dropping the oldest once the stored count passes Limit
 * after each append.
 */
using log4net.Util;
using log4net.Layout;
using log4net.Core;

namespace log4net.Appender
{
	public class LimitedMemoryAppender : MemoryAppender
	{
        public const int DefaultLimit = 100;
        public int Limit
        {
            get; set;
        }

        public LimitedMemoryAppender(int limit)
        {
            Limit = limit;
        }

        public LimitedMemoryAppender()
             : this(DefaultLimit)
        { }

        protected override void Append(LoggingEvent loggingEvent)
        {
            base.Append(loggingEvent);

            // One removal per append holds the count at Limit; with Limit 100, the 101st event
            // evicts the first.
            if (m_eventsList.Count > Limit)
                m_eventsList.RemoveAt(0);
        }
	}
}
