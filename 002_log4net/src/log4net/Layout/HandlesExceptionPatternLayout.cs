using System;

using log4net.Core;
using log4net.ObjectRenderer;

namespace log4net.Layout
{
	/// <summary>
	/// A flexible layout configurable with pattern string that Does not ignore Exceptions.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Does not ignore Exceptions.<br />
	/// see <see cref="log4net.Layout.PatternLayout"/> for complete documentation.
	/// </para>
	/// </remarks>
	public class HandlesExceptionPatternLayout : PatternLayout
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public HandlesExceptionPatternLayout() 
			: base()
		{
		}
		
		/// <summary>
		/// The <see cref="PatternLayout"/> handles the <see cref="LoggingEvent.Exception"/>
		/// of the <see cref="LoggingEvent"/> itself.
		/// </summary>
		/// <returns>
		/// Returns <c>false</c> always indicating that the exception data is handled
		/// by the layout and should not be handled by the appenders.
		/// </returns>
		override public bool IgnoresException 
		{
			// False tells appenders that this layout renders the event's exception itself, so they
			// should not write the exception text a second time.
			get { return false; }
		}
	}
}
