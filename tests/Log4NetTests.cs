/*
 * These xUnit tests cover the logging library. Most tests build a log4net repository of their own
 * through Setup, send events through one logger, appender, layout or filter, and check the
 * rendered result in memory, in files or in the Windows Application event log. The ActionLogger
 * tests configure the default repository from a config file written to a temp folder. They then
 * poll, because events reach WriterAppender on a writer thread. Static fields such as Log.Write,
 * ExLogImpl.OldPath, SystemTime and the WriterAppender counters keep their values from one test to
 * the next.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using log4net.Util;
using RENSANOR.CSLog;
using Xunit;

static class Setup
{
    /// <summary>
    /// This counter makes each repository name unique. Interlocked keeps names distinct when tests
    /// run in parallel, since log4net refuses to create a second repository with a name already in
    /// use.
    /// </summary>
    static int s_count;

    // A repository of its own, configured in code with one appender, so tests don't share log4net's state.
    public static ILog Logger(IAppender appender, string name = "test")
    {
        var repository = LogManager.CreateRepository("repository" + Interlocked.Increment(ref s_count));
        BasicConfigurator.Configure(repository, appender);
        return LogManager.GetLogger(repository.Name, name);
    }

    /// <summary>
    /// Each call makes a new empty folder named by a GUID, so file tests never see one another's
    /// files.
    /// </summary>
    public static string TempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Reads a file that a logger may still hold open.
    public static string Read(string path)
    {
        using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            return reader.ReadToEnd();
    }

    /// <summary>
    /// ActivateOptions has to run after properties such as File and Layout are set and before the
    /// appender gets events. For file appenders, it is the step that opens the file.
    /// </summary>
    public static T Activated<T>(T appender) where T : AppenderSkeleton
    {
        appender.ActivateOptions();
        return appender;
    }

    public static string[] Messages(MemoryAppender memory)
    {
        // RenderedMessage holds the text after formatting, so format arguments are already filled
        // in. For example, ErrorFormat("lost {0} pucks", 3) gives "lost 3 pucks".
        return memory.GetEvents().Select(e => e.RenderedMessage).ToArray();
    }
}

public class LoggerTests
{
    [Fact]
    public void LogWriteIsTheSharedLoggerAndCanBeReplaced()
    {
        // Log.Write starts out bound to the logger named Log.LOGNAME.
        Assert.Equal(Log.LOGNAME, Log.Write.Logger.Name);
        var other = LogManager.GetLogger("other");
        // Log.Write is static, so this replacement stays in place for any later test in the same
        // run.
        Log.Write = other;
        Assert.Same(other, Log.Write);
    }

    [Fact]
    public void InstanceLogManagerGivesWorkingLoggers()
    {
        var memory = new MemoryAppender();
        // Only the repository's name is kept. The manager has to find that repository by name for
        // the message to reach the memory appender.
        var repositoryName = Setup.Logger(memory).Logger.Repository.Name;
        ILogManager manager = new InstanceLogManager();
        manager.GetLogger(repositoryName, "manager").Info("via manager");
        Assert.Equal(new[] { "via manager" }, Setup.Messages(memory));
    }

    [Fact]
    public void ExLogImplCopiesErrorsAndFatalsToErrorTxt()
    {
        var dir = Setup.TempDir() + Path.DirectorySeparatorChar;
        // OldPath is static. The folder is given a trailing separator so that dir + "Error.txt"
        // names the file the test reads back.
        ExLogImpl.OldPath = dir;
        var log = new ExLogImpl(Setup.Logger(new MemoryAppender()).Logger);
        // The first errors come from many threads at once, and one has no message.
        System.Threading.Tasks.Parallel.For(0, 100, i => log.Error("shot " + i));
        log.Error(null, new ArgumentException("no message"));
        log.Error("lost puck", new InvalidOperationException("boom"));
        log.Info("calm");
        log.Fatal("rink flooded");
        log.ErrorFormat("lost {0} pucks", 3);
        log.FatalFormat("{0} goalies hurt", 2);

        var text = Setup.Read(dir + "Error.txt");
        // Multiline makes ^ and $ match at each line, and \r? allows CRLF endings. So exactly 100
        // lines must be whole "Error ... shot n" lines, with none broken by the concurrent writes.
        Assert.Equal(100, Regex.Matches(text, "^Error .* shot \\d+\r?$", RegexOptions.Multiline).Count);
        // The null message still yields an Error line, with the exception text after it.
        Assert.Matches("Error .*\\s+System.ArgumentException: no message", text);
        Assert.Matches("Error .* lost puck\\s+System.InvalidOperationException: boom", text);
        Assert.Matches("Fatal .* rink flooded", text);
        Assert.Matches("Error .* lost 3 pucks", text);
        Assert.Matches("Fatal .* 2 goalies hurt", text);
        // Info is not copied; only Error and Fatal levels reach Error.txt.
        Assert.DoesNotContain("calm", text);
    }

    [Fact]
    public void SystemTimeIsFixedBySetTimeUntilReset()
    {
        var fixedTime = new DateTime(1917, 12, 19);
        // SystemTime is static. Reset must run afterwards, or every later caller keeps getting the
        // fixed time.
        SystemTime.SetTime(fixedTime);
        Assert.Equal(fixedTime, SystemTime.Now());
        SystemTime.Reset();
        // Duration takes the absolute value, so the check holds whichever clock reads later.
        Assert.True((DateTime.Now - SystemTime.Now()).Duration() < TimeSpan.FromMinutes(1));
    }
}

// Counts the events that the writer thread hands on, and remembers whether that thread is a background one.
public class WriterAppender : MemoryAppender
{
    /// <summary>
    /// These fields are static, so tests can read them without a reference to the appender instance
    /// that log4net builds from the config.
    /// </summary>
    public static int Count;
    public static bool Background;

    protected override void Append(LoggingEvent loggingEvent)
    {
        // This is overwritten on every event, so after a run it reflects the thread that delivered
        // the last one.
        Background = Thread.CurrentThread.IsBackground;
        base.Append(loggingEvent);
        // Count goes up only after the event is stored, so a test that sees the count move also
        // finds the event in GetEvents.
        Interlocked.Increment(ref Count);
    }
}

public class ActionLoggerTests
{
    /// <summary>
    /// The type string names the appender class together with its assembly. The root level INFO
    /// drops every Debug call.
    /// </summary>
    const string Config = "<log4net><appender name='memory' type='WriterAppender, Tests' />"
        + "<root><level value='INFO' /><appender-ref ref='memory' /></root></log4net>";

    static string ConfigFolder()
    {
        var dir = Setup.TempDir();
        File.WriteAllText(Path.Combine(dir, "log4netSelf.config"), Config);
        return dir;
    }

    // Waits for the writer thread; Register configures the default repository, whose root holds "memory".
    static string[] Written(int count)
    {
        var memory = (MemoryAppender)LogManager.GetRepository(typeof(ActionLogger).Assembly).GetAppenders().Single(a => a.Name == "memory");
        // This waits up to 500 times 10 ms, about five seconds. It then returns whatever arrived,
        // so a shortfall shows up in the assertion message.
        for (int i = 0; i < 500 && memory.GetEvents().Length < count; i++)
            Thread.Sleep(10);
        return Setup.Messages(memory);
    }

    // Logs each message as soon as the last one is written, while the writer is between its last queue check and its reset;
    // the writer must be a background thread, so that the program can end.
    static void WritesEachInTurnOnABackgroundThread(Action<string> info)
    {
        for (int i = 0; i < 1000; i++)
        {
            // Count is read before logging, so the loop below waits for this one message to move
            // it.
            int count = WriterAppender.Count;
            info("turn " + i);
            var watch = Stopwatch.StartNew();
            // Volatile.Read forces a fresh read of Count, which the writer thread changes.
            while (Volatile.Read(ref WriterAppender.Count) == count)
                Assert.True(watch.ElapsedMilliseconds < 5000, "turn " + i + " was not written");
        }
        Assert.True(WriterAppender.Background);
    }

    [Fact]
    public void ActionLoggerWritesQueuedMessagesInOrderAfterRegister()
    {
        var dir = ConfigFolder();
        // log4net is configured, but Register has not run: the message is dropped.
        XmlConfigurator.Configure(LogManager.GetRepository(typeof(ActionLogger).Assembly), new FileInfo(Path.Combine(dir, "log4netSelf.config")));
        ActionLogger.Info("before register");

        ActionLogger.Instance.Register(dir);
        ActionLogger.Info("{0} goals in {1}", 3, 1917);
        ActionLogger.Debug("switched off");
        ActionLogger.Error("offside");
        ActionLogger.Warning("last");

        // "before register" and the Debug line are missing. The rest arrive in logging order, with
        // {0} and {1} already filled in as 3 and 1917.
        Assert.Equal(new[] { "3 goals in 1917", "offside", "last" }, Written(3));
        WritesEachInTurnOnABackgroundThread(message => ActionLogger.Info(message));
    }

    [Fact]
    public void LogHelperActionLoggerWritesQueuedMessagesInOrder()
    {
        // The ActionLogger under Log4Net is tested the same way. Its Fatal message passes the INFO
        // threshold.
        Log4Net.ActionLogger.Instance.Register(ConfigFolder());
        Log4Net.ActionLogger.Info("{0} saves", 40);
        Log4Net.ActionLogger.Debug("switched off");
        Log4Net.ActionLogger.Fatal("last");

        Assert.Equal(new[] { "40 saves", "last" }, Written(2));
        WritesEachInTurnOnABackgroundThread(message => Log4Net.ActionLogger.Info(message));
    }
}

public class AppenderTests
{
    [Fact]
    public void EncryptAppenderEncryptsMessageExceptionAndEachLoggerNamePart()
    {
        var file = Path.Combine(Setup.TempDir(), "encrypted.log");
        // "|" separates the logger name from the message on the first line, and the exception
        // follows on the next line.
        var appender = Setup.Activated(new EncryptAppender { File = file, Layout = new PatternLayout("%logger|%message%newline%exception") });
        var log = Setup.Logger(appender, "a.b");
        log.Error("secret", new InvalidOperationException("boom"));
        // Shutdown closes the file so that ReadAllLines can open it.
        log.Logger.Repository.Shutdown();

        var lines = File.ReadAllLines(file);
        Assert.DoesNotContain("secret", lines[0]);
        var parts = lines[0].Split('|');
        var names = parts[0].Split('.');
        // The dot survives, so each part of the logger name is encrypted on its own: "a.b" gives
        // two encrypted parts that decrypt to "a" and "b".
        Assert.Equal(2, names.Length);
        Assert.NotEqual("a", names[0]);
        Assert.Equal(new[] { "a", "b" }, names.Select(StringEncrypt.DecryptString));
        Assert.Equal("secret", StringEncrypt.DecryptString(parts[1]));
        Assert.StartsWith("System.InvalidOperationException: boom", StringEncrypt.DecryptString(lines[1]));
        // Text that is not valid base64 comes back unchanged from DecryptString.
        Assert.Equal("not base64!", StringEncrypt.DecryptString("not base64!"));
    }

    [Fact]
    public void LimitedMemoryAppenderKeepsTheNewestEvents()
    {
        // With Limit 2, each event beyond the second pushes out the oldest: one, two, three leaves
        // two, three.
        var memory = new LimitedMemoryAppender { Limit = 2 };
        var log = Setup.Logger(memory);
        log.Info("one");
        log.Info("two");
        log.Info("three");
        Assert.Equal(new[] { "two", "three" }, Setup.Messages(memory));
    }

    [Fact]
    public void PatternRollingFileAppenderWritesEachEventToItsRenderedFile()
    {
        var dir = Setup.TempDir();
        // %level in the file path is rendered for each event, so the INFO event goes to INFO.log
        // and the WARN event goes to WARN.log.
        var appender = Setup.Activated(new PatternRollingFileAppender { File = Path.Combine(dir, "%level.log"), Layout = new PatternLayout("%message%newline") });
        var log = Setup.Logger(appender);
        log.Info("faceoff");
        log.Warn("icing");
        log.Logger.Repository.Shutdown();

        Assert.Equal("faceoff" + Environment.NewLine, File.ReadAllText(Path.Combine(dir, "INFO.log")));
        Assert.Equal("icing" + Environment.NewLine, File.ReadAllText(Path.Combine(dir, "WARN.log")));
    }

    static string Today(string file)
    {
        // This builds the expected dated name: the configured File plus "." and today's yyyyMMdd
        // plus ".txt".
        return file + "." + DateTime.Now.ToString("yyyyMMdd") + ".txt";
    }

    [Fact]
    public void SitecoreLogFileAppenderWritesToTheDatedFile()
    {
        var file = Path.Combine(Setup.TempDir(), "site.log");
        var log = Setup.Logger(Setup.Activated(new SitecoreLogFileAppender { File = file, Layout = new PatternLayout("%message%newline") }));
        log.Info("one");
        Assert.Equal("one" + Environment.NewLine, Setup.Read(Today(file)));
    }

    [Fact]
    public void SitecoreLogFileAppenderStartsOneNewDatedFileWhenTheDateChanges()
    {
        var dir = Setup.TempDir();
        var file = Path.Combine(dir, "site.log");
        var appender = Setup.Activated(new SitecoreLogFileAppender { File = file, Layout = new PatternLayout("%message%newline") });
        var log = Setup.Logger(appender);
        log.Info("yesterday");
        // Setting the private current date to yesterday makes the next event see a date change.
        // The test then expects one dated file holding only "today", so the change starts that
        // file over instead of appending to it.
        typeof(SitecoreLogFileAppender).GetField("m_currentDate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(appender, DateTime.Now.AddDays(-1));
        log.Info("today");

        Assert.Equal("today" + Environment.NewLine, Setup.Read(Today(file)));
        Assert.Equal(new[] { Today(file) }, Directory.GetFiles(dir));
    }

    /// <summary>
    /// The appender is expected to read the EventId and Category properties of this message object.
    /// ToString supplies the text that %message renders.
    /// </summary>
    public class Penalty
    {
        public int EventId { get { return 42; } }
        public short Category { get { return 7; } }
        public string Text;
        public override string ToString() { return Text; }
    }

    static EventLogEntry[] Entries(string source)
    {
        return new EventLog("Application").Entries.Cast<EventLogEntry>().Where(e => e.Source == source).ToArray();
    }

    [Fact]
    public void ExtensionEventLogAppenderTakesEventIdAndCategoryFromTheMessage()
    {
        var appender = Setup.Activated(new ExtensionEventLogAppender { ApplicationName = "ExtensionEventLogTest", Layout = new PatternLayout("%message") });
        var log = Setup.Logger(appender);
        // A GUID in each message picks out this run's entries among those left by earlier runs.
        var run = Guid.NewGuid().ToString("N");
        log.Warn(new Penalty { Text = "tripping " + run });
        log.Info("plain " + run);

        var entries = Entries("ExtensionEventLogTest");
        var penalty = entries.Single(e => e.Message == "tripping " + run);
        Assert.Equal(42, penalty.InstanceId);
        Assert.Equal(7, penalty.CategoryNumber);
        // A plain string carries no event id, so its entry gets InstanceId 0.
        Assert.Equal(0, entries.Single(e => e.Message == "plain " + run).InstanceId);
    }

    [Fact]
    public void CalbetecEventLogWritesToTheApplicationLog()
    {
        var message = "power play " + Guid.NewGuid();
        CALBETECEventLog.WriteToApplicationEventLog(message);
        // The entry is looked up under the fixed source the helper writes with and matched by its
        // unique message.
        Assert.Single(Entries("CALBETECLog4Net"), e => e.Message == message);
    }
}

public class LayoutAndFilterTests
{
    [Fact]
    public void HandlesExceptionPatternLayoutWritesTheExceptionOnce()
    {
        var writer = new StringWriter();
        var layout = new HandlesExceptionPatternLayout { ConversionPattern = "%message%newline%exception" };
        layout.ActivateOptions();
        Setup.Logger(Setup.Activated(new TextWriterAppender { Writer = writer, Layout = layout })).Error("fell", new InvalidOperationException("boom"));
        // log4net appenders add the exception text themselves when a layout reports that it
        // ignores exceptions. A single "boom" therefore shows that this layout reports it handles
        // them.
        Assert.Single(Regex.Matches(writer.ToString(), "boom").Cast<object>());
    }

    [Fact]
    public void ByteArrayRendererConfiguredInXmlRendersBytesAsText()
    {
        var repository = LogManager.CreateRepository("bytes");
        var xml = new XmlDocument();
        // The renderer entry maps byte[] to ByteArrayRenderer, so the ASCII bytes of "puck" render
        // back as the text "puck".
        xml.LoadXml("<log4net><renderer renderingClass='log4net.ObjectRenderer.ByteArrayRenderer, Log4NetExtensions' renderedClass='System.Byte[]' />"
            + "<appender name='memory' type='log4net.Appender.MemoryAppender' /><root><appender-ref ref='memory' /></root></log4net>");
        XmlConfigurator.Configure(repository, xml.DocumentElement);
        LogManager.GetLogger("bytes", "bytes").Info(Encoding.ASCII.GetBytes("puck"));
        Assert.Equal(new[] { "puck" }, Setup.Messages((MemoryAppender)repository.GetAppenders()[0]));
    }

    [Fact]
    public void EventLogRequestedFilterAcceptsOnlyABooleanRequest()
    {
        var repository = LogManager.CreateRepository("filter");
        // WriteToEventLog is set only when a request is given, so a null request tests an event
        // with no such property.
        Func<object, LoggingEvent> logged = request =>
        {
            var loggingEvent = new LoggingEvent(typeof(LayoutAndFilterTests), repository, "filter", Level.Info, "goal", null);
            if (request != null)
                loggingEvent.Properties["WriteToEventLog"] = request;
            return loggingEvent;
        };
        var filter = new EventLogRequestedFilter();
        Assert.Equal(FilterDecision.Accept, filter.Decide(logged(true)));
        Assert.Equal(FilterDecision.Deny, filter.Decide(logged(null)));
        // The string "true" is denied, so only a bool value counts as a request.
        Assert.Equal(FilterDecision.Deny, filter.Decide(logged("true")));
        filter.DenyNonRequest = false;
        // With DenyNonRequest off, a false request gives Neutral, which leaves the decision to the
        // next filter.
        Assert.Equal(FilterDecision.Neutral, filter.Decide(logged(false)));
    }
}
