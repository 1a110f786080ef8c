/*
 * Keeps one shared log4net logger, fetched by name in the static constructor and replaceable by
 * any caller through the static Write property.
 */
using log4net;

namespace RENSANOR.CSLog
{
    /// <summary>
    /// Log 的摘要说明。
    /// </summary>
    public class Log
    {
        public const string LOGNAME = "Imos_cs Log";

        private static ILog s_ilLog;

        public static ILog Write
        {
            // Assigning replaces the logger for every later caller of Write; the setter stores
            // null as given.
            set { s_ilLog = value; }
            get { return s_ilLog; }
        }

        static Log()
        {
            s_ilLog = LogManager.GetLogger(LOGNAME);
        }

    }
}
