/*
 * Funnels log calls from any thread into one queue that a single background thread drains into a
 * log4net logger. The static level methods format the text and hand it to EnqueueMessage on the
 * lazily created singleton, which skips levels the logger has disabled, queues the rest under the
 * shared lock and signals the event. Register must run first, since it loads the configuration and
 * starts the writer thread; without it, messages stay queued.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace Log4Net
{
    /// <summary>
    /// 写日志类(多线程)
    /// </summary>
    public class ActionLogger
    {
        /// <summary>
        /// One lock object guards both the singleton field and the queue, so instance creation,
        /// enqueue and dequeue all serialize on it.
        /// </summary>
        private static readonly object m_Lock = new object();
        private readonly System.Collections.Generic.Queue<ActionLogMessage> _que;
        /// <summary>
        /// Starts unsignalled; EnqueueMessage sets it and the writer resets it once the queue is
        /// empty, so the writer blocks while there is nothing to write.
        /// </summary>
        private readonly System.Threading.ManualResetEvent _mre;
        public ILog _log;
        private static ActionLogger _actionLogger;
        private ActionLogger()
        {
            _que = new System.Collections.Generic.Queue<ActionLogMessage>();
            _mre = new System.Threading.ManualResetEvent(false);
            // GetCurrentMethod().DeclaringType is ActionLogger, so the logger is named after this
            // class and takes its level settings from that logger in the configuration.
            _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// 单实例
        /// </summary>
        public static ActionLogger Instance
        {
            get
            {
                lock (m_Lock)
                {
                    if (_actionLogger == null)
                    {
                        _actionLogger = new ActionLogger();
                    }
                    return _actionLogger;
                }

            }
        }

        /// <summary>
        /// 注册并加载日志专门的配置文件
        /// </summary>
        public void Register(string path)
        {
            // The file name is joined with a forward slash, e.g. path "C:\app" gives
            // "C:\app/log4netSelf.config"; when it is absent, the parameterless Configure reads
            // the log4net section of the application's config file.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(path + "/log4netSelf.config");
            if (!fileInfo.Exists)
            {
                log4net.Config.XmlConfigurator.Configure();
            }
            else
            {
                log4net.Config.XmlConfigurator.Configure(fileInfo);
            }
            var thread = new System.Threading.Thread(new System.Threading.ThreadStart(WriteLog));
            // The loop below never exits, so a background thread lets the process end when the
            // application does.
            thread.IsBackground = true;
            thread.Start();
        }


        /// <summary>
        /// 批量日志写入信息
        /// </summary>
        private void WriteLog()
        {
            while (true)
            {
                _mre.WaitOne();

                while (_que.Count > 0)
                {
                    ActionLogMessage message;

                    lock (m_Lock)//多线程加锁
                    {
                        // Only the dequeue holds the lock; the log4net write below runs outside
                        // it, so producers are not held up by slow appenders.
                        message = _que.Dequeue();
                    }

                    if (message == null)
                    {
                        _mre.Reset();
                        System.Threading.Thread.Sleep(1);
                        break;
                    }

                    // A level outside the five enum values matches no case, and the message is
                    // dropped without being written.
                    switch (message.Level)
                    {
                        case ActionLogLevel.Debug:
                            _log.Debug(message.Message, message.Exception);//写日志内容
                            break;
                        case ActionLogLevel.Info:
                            _log.Info(message.Message, message.Exception);
                            break;
                        case ActionLogLevel.Error:
                            _log.Error(message.Message, message.Exception);
                            break;
                        case ActionLogLevel.Warning:
                            _log.Warn(message.Message, message.Exception);
                            break;
                        case ActionLogLevel.Fatal:
                            _log.Fatal(message.Message, message.Exception);
                            break;
                    }
                }

                // Reset after draining so the next wait blocks until a new message is enqueued; under
                // the lock and only while the queue is empty, so a message just enqueued keeps its Set.
                lock (m_Lock)
                {
                    if (_que.Count == 0)
                        _mre.Reset();
                }
                System.Threading.Thread.Sleep(1);
            }
        }


        /// <summary>
        /// 新写入日志信息加入入队
        /// </summary>
        public void EnqueueMessage(string message, ActionLogLevel level, Exception ex = null)
        {
            // Because the logger's enabled flags are checked here, disabled levels are never
            // queued and cost the writer thread nothing.
            if ((level == ActionLogLevel.Debug && _log.IsDebugEnabled)
                 || (level == ActionLogLevel.Error && _log.IsErrorEnabled)
                 || (level == ActionLogLevel.Fatal && _log.IsFatalEnabled)
                 || (level == ActionLogLevel.Info && _log.IsInfoEnabled)
                 || (level == ActionLogLevel.Warning && _log.IsWarnEnabled))
            {
                lock (m_Lock)
                {
                    _que.Enqueue(new ActionLogMessage { Message = message, Level = level, Exception = ex });
                }

                // The message is already counted in the queue, so the writer's reset check under
                // the lock cannot clear this signal.
                _mre.Set();
            }

        }


        public static void Debug(string msg, params object[] args)
        {
            // string.Format runs only when arguments are given, so text with braces and no
            // arguments passes unchanged; e.g. Debug("x={0}", 5) queues "x=5".
            Instance.EnqueueMessage(args.Length > 0 ? string.Format(msg, args) : msg, ActionLogLevel.Debug);
        }
        public static void Error(string msg, params object[] args)
        {
            Instance.EnqueueMessage(args.Length > 0 ? string.Format(msg, args) : msg, ActionLogLevel.Error);
        }
        public static void Fatal(string msg, params object[] args)
        {
            Instance.EnqueueMessage(args.Length > 0 ? string.Format(msg, args) : msg, ActionLogLevel.Fatal);
        }
        public static void Info(string msg, params object[] args)
        {
            Instance.EnqueueMessage(args.Length > 0 ? string.Format(msg, args) : msg, ActionLogLevel.Info);
        }
        public static void Warning(string msg, params object[] args)
        {
            Instance.EnqueueMessage(args.Length > 0 ? string.Format(msg, args) : msg, ActionLogLevel.Warning);
        }
    }

    /// <summary>
    /// One queued entry; Exception stays null when a static level method is used, since none of
    /// them passes one.
    /// </summary>
    public class ActionLogMessage
    {
        public string Message { get; set; }

        public ActionLogLevel Level { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Each value maps to the log4net method of the same level in WriteLog, with Warning going to
    /// Warn.
    /// </summary>
    public enum ActionLogLevel
    {
        Debug,
        Info,
        Error,
        Warning,
        Fatal
    }
}
