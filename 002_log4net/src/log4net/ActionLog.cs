/*
 * Queues log messages from any thread and writes them through log4net on one background thread.
 * Callers use the static level methods, which format the text and pass it to EnqueueMessage.
 * EnqueueMessage drops levels the logger has disabled, queues the rest under m_Lock and sets the
 * event. The worker started by Register waits on that event, drains the queue in FIFO order into
 * the matching ILog call, and resets the event once the queue is empty. Register must run first:
 * until it does, every static level method returns without logging.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;

namespace log4net
{
    public class ActionLogger
    {
        /// <summary>
        /// Guards the queue and the creation of Instance; the worker resets the event under it, and
        /// only when the queue is empty.
        /// </summary>
        private static object m_Lock = new object();
        /// <summary>
        /// Pending messages, shared by callers and the worker thread; enqueue and dequeue both
        /// happen under m_Lock.
        /// </summary>
        private readonly Queue<ActionLogMessage> _que;
        /// <summary>
        /// Set after each enqueue and reset by the worker once the queue is drained, so the worker
        /// blocks while nothing is pending.
        /// </summary>
        private readonly ManualResetEvent _mre;
        public ILog _log;
        /// <summary>
        /// Set only by Register; while false, Debug, Error, Fatal, Info and Warning discard their
        /// message before formatting it.
        /// </summary>
        private static bool bInit = false;
        
        /// <summary>
        /// 取得單例模式 ActionLog
        /// </summary>
        private static ActionLogger _actionLogger;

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
      

        private ActionLogger()
        {
            _que = new Queue<ActionLogMessage>();
            _mre = new ManualResetEvent(false);
            // The logger is named after the declaring type, ActionLogger, so log4net configuration
            // for that name controls both output and the level checks in EnqueueMessage.
            _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }



        /// <summary>
        /// Looks for log4netSelf.config under the given folder, for example "C:/app" gives
        /// "C:/app/log4netSelf.config". If the file is missing, XmlConfigurator.Configure() falls
        /// back to the application's own configuration file. The worker thread is started only
        /// after configuration.
        /// </summary>
        public void Register(string path)
        {
            bInit = true;
            FileInfo fi = new FileInfo(path + "/log4netSelf.config");
            if (!fi.Exists)
            {
                log4net.Config.XmlConfigurator.Configure();
            }
            else
            {
                log4net.Config.XmlConfigurator.Configure(fi);
            }

            // A background thread whose loop never ends, so it does not keep the process alive
            // after Main returns.
            Thread t = new Thread(WriteLog) { IsBackground = true };
            t.Start();

        }


        private void WriteLog()
        {
            while (true)
            {
                // Blocks here until EnqueueMessage sets the event; it stays open while the event
                // remains set.
                _mre.WaitOne();
                while (_que.Count > 0)
                {
                    ActionLogMessage message;
                    lock (m_Lock)
                    {
                        message = _que.Dequeue();
                    }

                    if (message == null)
                    {
                        _mre.Reset();
                        Thread.Sleep(1);
                        break;
                    }
                    switch (message.Level)
                    {
                        case ActionLogLevel.Debug:
                            _log.Debug(message.Message, message.Exception);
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
                // Reset only while the queue is empty, so a message queued after the last Count check
                // keeps the event set.
                lock (m_Lock)
                {
                    if (_que.Count == 0)
                        _mre.Reset();
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// A message is queued only if its level is enabled on _log, so disabled levels never reach
        /// the worker. The event is set after the lock is released. The static wrappers never pass
        /// an exception; only direct callers of this method can attach one.
        /// </summary>
        public void EnqueueMessage(string message, ActionLogLevel level, Exception ex = null)
        {
            if (level == ActionLogLevel.Debug && _log.IsDebugEnabled ||
                level == ActionLogLevel.Error && _log.IsErrorEnabled ||
                level == ActionLogLevel.Fatal && _log.IsFatalEnabled ||
                level == ActionLogLevel.Info && _log.IsInfoEnabled ||
                level == ActionLogLevel.Warning && _log.IsWarnEnabled)
            {
                lock (m_Lock)
                {
                    _que.Enqueue(new ActionLogMessage { Message = message, Level = level, Exception = ex });
                }
                _mre.Set();
            }

        }

        public static void Debug(String msg, params Object[] args)
        {
            if (!bInit)
                return;

            // String.Format runs only when arguments are given. For example, Debug("id={0}", 7)
            // logs "id=7", while Debug("{raw}") is passed through unchanged instead of throwing a
            // FormatException.
            string strMsg = args.Length > 0 ? String.Format(msg, args) : msg;
            ActionLogger.Instance.EnqueueMessage(strMsg, ActionLogLevel.Debug);
         
        }


        public static void Error(String msg, params Object[] args)
        {
            if (!bInit)
                return;
            string strMsg = args.Length > 0 ? String.Format(msg, args) : msg;
            ActionLogger.Instance.EnqueueMessage(strMsg, ActionLogLevel.Error);
           
        }


        public static void Fatal(String msg, params Object[] args)
        {
            if (!bInit)
                return;
            string strMsg = args.Length > 0 ? String.Format(msg, args) : msg;
            ActionLogger.Instance.EnqueueMessage(strMsg, ActionLogLevel.Fatal);
            
        }

        public static void Info(String msg, params Object[] args)
        {
            if (!bInit)
                return;
            string strMsg = args.Length > 0 ? String.Format(msg, args) : msg;
            ActionLogger.Instance.EnqueueMessage(strMsg, ActionLogLevel.Info);
             
        }

        public static void Warning(String msg, params Object[] args)
        {
            if (!bInit)
                return;
            string strMsg = args.Length > 0 ? String.Format(msg, args) : msg;
            ActionLogger.Instance.EnqueueMessage(strMsg, ActionLogLevel.Warning);
         
        }

    }




    /// <summary>
    /// One queued entry: the already formatted text, the level that picks the ILog method, and an
    /// optional exception.
    /// </summary>
    public class ActionLogMessage
    {
        public string Message { get; set; }

        public ActionLogLevel Level { get; set; }

        public Exception Exception { get; set; }

    }

    /// <summary>
    /// The members are compared only for equality in the switch and the enabled checks, so their
    /// declared order has no effect on filtering.
    /// </summary>
    public enum ActionLogLevel
    {
        /// <summary>
        /// 除錯型日誌是最低級別的日誌，用於 debug 目的。
        /// </summary>
        Debug,
        /// <summary>
        /// 資訊型日誌表明服務器的運作，例如組件啟動或關閉，請求處理完成。
        /// </summary>
        Info,
        /// <summary>
        /// 錯誤類型日誌表明系統已經無法處理某個請求或請求處理過程中遇到錯誤。
        /// </summary>
        Error,
        /// <summary>
        /// 警告型日誌表明系統中存在對應警告信息。
        /// </summary>
        Warning,
        /// <summary>
        /// 致命類型日誌是最高級別的日誌，它表明服務器遇到了無法恢復的事件了，這可能需要立即的人工處理。
        /// </summary>
        Fatal
    }


}
