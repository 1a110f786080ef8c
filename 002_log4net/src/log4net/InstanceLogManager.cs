using System;
using System.Reflection;

namespace log4net
{
	/// <summary>
	/// Exposes the LogManager lookups through ILogManager so callers depend only on that
	/// interface. Each method forwards its arguments unchanged, so null or unknown names behave
	/// exactly as in LogManager.
	/// </summary>
	public class InstanceLogManager :
		ILogManager
	{
		#region ILogManager Members

		#region GetLogger(string pName)

		public ILog GetLogger(string pName)
		{
			return LogManager.GetLogger( pName );
		}

		#endregion

		#region GetLogger(Type pType)

		public ILog GetLogger(Type pType)
		{
			return LogManager.GetLogger( pType );
		}

		#endregion

		#region GetLogger(string pRepositoryName, string pLoggerName)

		public ILog GetLogger(string pRepositoryName, string pLoggerName)
		{
			return LogManager.GetLogger(pRepositoryName, pLoggerName);
		}

		#endregion

		#region GetLogger(string pRepositoryName, Type pType)
		
		public ILog GetLogger(string pRepositoryName, Type pType)
		{
			return LogManager.GetLogger( pRepositoryName, pType );
		}

		#endregion

		#region GetLogger(Assembly pRepositoryAssembly, string pLoggerName)

		public ILog GetLogger(Assembly pRepositoryAssembly, string pLoggerName)
		{
			return LogManager.GetLogger( pRepositoryAssembly, pLoggerName );
		}

		#endregion

		#region GetLogger(Assembly pRepositoryAseembly, Type pLoggerType)

		/// <summary>
		/// Same lookup as the string overload, keyed by the type instead of a logger name.
		/// </summary>
		public ILog GetLogger(Assembly pRepositoryAseembly, Type pLoggerType)
		{
			return LogManager.GetLogger( pRepositoryAseembly, pLoggerType );
		}

		#endregion

		#endregion
	}
}
