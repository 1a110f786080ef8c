using System;
using log4net.Core;

namespace log4net.Filter
{
	/// <summary>
	/// This filter checks to see if the somebody has requested that this
	/// event be logged to the event log.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This filter requires that the event property <c>WriteToEventLog</c>
	/// be defined as a boolean on the logging event.
	/// </para>
	/// </remarks>
	public class EventLogRequestedFilter : FilterSkeleton
	{
		/// <summary>
		/// Defaults to true, so a configuration that adds only this filter logs flagged events and
		/// denies every other one.
		/// </summary>
		private bool m_denyNonRequest = true;

		/// <summary>
		/// Constructor; creates a new EventLogRequestedFilter instance.
		/// </summary>
		public EventLogRequestedFilter()
		{
		}

		/// <summary>
		/// Determines if we can issue a log statement to the Event Log.
		/// </summary>
		/// <param name="loggingEvent">The logging event to check</param>
		/// <returns>FilterDecision.Accept if we can emit an event log message; FilterDecision.Deny if it was not requested and DenyNonRequest is set; otherwise FilterDecision.Neutral</returns>
		public override FilterDecision Decide(LoggingEvent loggingEvent)
		{
			// validate arguments
			if(loggingEvent == null) 
			{
				throw new ArgumentNullException("loggingEvent");
			}

			bool bWriteToEventLog = false;

			// A missing property or a non-boolean value, such as the string "true", leaves the
			// flag false and counts as not requested.
			object obj = loggingEvent.Properties["WriteToEventLog"];
			if (obj is bool) 
			{
				bWriteToEventLog = (bool)obj;
			}

			if (bWriteToEventLog) 
			{
				// Accept logs the event at once, without consulting filters later in the chain.
				return FilterDecision.Accept;
			}

			// if DenyNonRequest is true and no write was requested, deny it.
			if (m_denyNonRequest)
			{
				// Deny drops the event before any later filter sees it.
				return FilterDecision.Deny;
			}

			// DenyNonRequest was false, so leave the decision to the other filters.
			return FilterDecision.Neutral;
		}

		/// <summary>
		///	Should we prevent logging string when it didn't go to Event Log?
		/// </summary>
		/// <remarks>
		///		<p> 
		///		The default value is set to true. 
		///		Thus, because we drop everything but requested messages, all logging
		///		will be blocked. Set this to false (or override it in the config), and we won't drop what doesn't follow our wishes.
		///		</p> 
		/// </remarks>
		public bool DenyNonRequest 
		{
			get { return m_denyNonRequest; }
			set { m_denyNonRequest = value; }
		}
	}
}
