using System;
using System.Diagnostics;
using System.Security.Principal;

namespace log4net
{
	/// <summary>
	/// Provides a wrapper for the Event Log.  There is no file load limitation.
	/// </summary>
	public class CALBETECEventLog
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CALBETECEventLog()
		{
		}
		/// <summary>
		/// Writes string information to the event log, using the specified message.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <remarks>
		/// Creates the event source in the Application log if it does not exist yet,
		/// then writes the entry. Any failure is ignored.
		/// </remarks>
		public static void WriteToApplicationEventLog(string message)
		{
			// Every failure, including lacking rights to create the source, is swallowed so
			// callers never see an exception from logging.
			try 
			{
				const string source="CALBETECLog4Net";

				// validate source is a valid event log source
				if( !EventLog.SourceExists(source)) 
				{
					// Doesn't exist, so create the source.
					EventLog.CreateEventSource(source, "Application");
				}
				
				// This overload writes an Information entry.
				EventLog.WriteEntry(source, message);
			}  
			catch(Exception) 
			{
				// not much we can do here if the event log fails.
			} 
		}
	}
}
