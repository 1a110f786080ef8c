/*
 * Writes each event through the base event log appender using an event ID and category read by
 * reflection from the event's private message object, then restores the configured values.
 */
using System.Security;
using System.Security.Permissions;

using log4net.Core;
using log4net.Util;
using log4net.Layout;
using System.Reflection;

namespace log4net.Appender
{
    public class ExtensionEventLogAppender : EventLogAppender    
    {
        protected override void Append(LoggingEvent loggingEvent)
        {
            var loggingEventType = typeof (LoggingEvent);
            const BindingFlags fieldFlags = BindingFlags.NonPublic | BindingFlags.Instance;
            const BindingFlags propertyFlags = BindingFlags.Public | BindingFlags.Instance;
            // The configured values, put back after this entry so the next one starts from them.
            int eventId = this.EventId;
            short category = this.Category;

            try
            {
                // If the field or either property is missing or not of the cast type, the catch
                // keeps the configured values; a failure at Category still keeps the new EventId.
                var messageField = loggingEventType.GetField("m_message", fieldFlags);
                var wrapper = messageField.GetValue(loggingEvent);
                var wrapperType = wrapper.GetType();

                this.EventId = (int) wrapperType.GetProperty("EventId", propertyFlags).GetValue(wrapper, null);
                this.Category = (short) wrapperType.GetProperty("Category", propertyFlags).GetValue(wrapper, null);
            }
            catch { }
            finally
            {
                // Runs in finally, so the entry is written whether or not the reading succeeded.
                base.Append(loggingEvent);
                this.EventId = eventId;
                this.Category = category;
            }
        }
    }
}
