// Stand-in for the hLog library's ILogManager interface, which no registry serves.
// hLog is an alias of log4net (see 002_log4net/Log4NetExtensions.csproj), so hLog.ILog is log4net's ILog.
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
