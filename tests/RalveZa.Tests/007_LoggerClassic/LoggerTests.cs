using System;
using System.IO;
using System.Reflection;
using Torritix.Obviria.Logger;
using Torritix.Obviria.Logger.Appender;
using Torritix.Obviria.Logger.Filter;
using Torritix.Obviria.Logger.Layout;
using Torritix.Obviria.Logger.Log4NetLib.Layout;
using Xunit;

namespace RalveZa.Tests.LoggerClassic
{
    public class LoggerTests
    {
        sealed class PlainLayout : SanitizedLayout
        {
            public string Clean(string text) => Sanitize(text);
            public override void ActivateOptions() { }
            protected override void FormatMessage(TextWriter writer, log4net.Core.LoggingEvent loggingEvent) { }
        }

        [Fact]
        public void RollingFileAppenderWritesFilteredLinesToTheFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            Assembly assembly = typeof(LoggerTests).Assembly;
            try
            {
                LogManager.Configure(assembly, new RollingFileAppender
                {
                    File = path,
                    RollingStyle = RollingFileAppender.RollingMode.Unlimited,
                    MaxFileCount = 2,
                    MaxFileSize = (SizeUnit)(1024L * 1024),
                    LockingModel = new FileAppender.InterProcessLock(),
                    Layout = new PatternLayout(e => $"{{{e.Level} @ {e.LoggerName}}} {e.Message}"),
                    FilterList = { new LevelRangeFilter { LogLevelMin = LogLevel.Info, LogLevelMax = LogLevel.Fatal } }
                });
                ILog log = LogManager.GetLogger(typeof(LoggerTests));
                log.Debug("hidden line");
                log.Warn("written line");
                LogManager.ResetConfiguration(assembly);

                string text = File.ReadAllText(path);
                Assert.Contains($"{{WARN @ {typeof(LoggerTests).FullName}}} written line", text);
                Assert.DoesNotContain("hidden line", text);
            }
            finally
            {
                LogManager.ResetConfiguration(assembly);
                File.Delete(path);
            }
        }

        [Fact]
        public void SanitizeReplacesControlCharactersOnly()
        {
            Assert.Equal("a b c-é", new PlainLayout().Clean("a\u0007b\nc-é"));
        }
    }
}
