// Stand-in for the ILogManager interface that InstanceLogManager implements: log4net has none, and no registry serves it.
using System;
using System.Reflection;

namespace log4net
{
	public interface ILogManager
	{
		ILog GetLogger(string pName);
		ILog GetLogger(Type pType);
		ILog GetLogger(string pRepositoryName, string pLoggerName);
		ILog GetLogger(string pRepositoryName, Type pType);
		ILog GetLogger(Assembly pRepositoryAssembly, string pLoggerName);
		ILog GetLogger(Assembly pRepositoryAseembly, Type pLoggerType);
	}
}
