/*
 * Initializes LogSystem from a JSON config whose only appender adds each pattern-formatted message
 * to MemoryOutput.Lines. The tests then check level filtering, the debug-only logger, developer
 * timers and ProfileTimer. Each test clears the shared Lines and ends with Initialize(null), so
 * its config does not reach later tests.
 */
using Brirario.Developer;
using Brirario.Json;
using Brirario.Logging;
using DradeLio;
using Xunit;

namespace Brirario.Tests.Framework
{
    // Logging through configured appenders, diagnostic contexts and timers.
    public class LoggingTests
    {
        /// <summary>
        /// Root logs Info and above. The logger named Quiet needs Warn and is marked debugOnly.
        /// Outputs are named by assembly-qualified type name.
        /// </summary>
        internal const string Config =
            "{\"appenders\":{\"mem\":{\"output\":\"Brirario.Tests.Framework.MemoryOutput, Brirario.Tests\"," +
            "\"layout\":\"Brirario.Logging.PatternLayout\",\"pattern\":\"{level} {name}: {message}\"}}," +
            "\"loggers\":{\"root\":{\"level\":\"Info\",\"appenders\":[\"mem\"]}," +
            "\"Quiet\":{\"level\":\"Warn\",\"appenders\":[\"mem\"],\"debugOnly\":true}}}";

        /// <summary>
        /// Its class name is what matches the Quiet logger entry, as the expected line "Error
        /// Quiet: shown" shows.
        /// </summary>
        class Quiet { }

        [Fact]
        public void LogsAtOrAboveTheLevel()
        {
            // This logger is taken before Initialize, yet it follows the config loaded afterwards.
            var early = LogSystem.GetLogger<LoggingTests>();
            LogSystem.Initialize(JsonParser.ParseObject(Config));
            MemoryOutput.Lines.Clear();
            string updated = null;
            DiagnosticContext.RootContext.Updated.AddListener((c, m) => updated = m);

            early.Info("x {0}", 1);
            early.Debug("hidden");
            // A message with braces and no arguments is kept exactly as written.
            early.Warn("{\"json\":true}");
            Assert.Equal(new[] { "Info LoggingTests: x 1", "Warn LoggingTests: {\"json\":true}" }, MemoryOutput.Lines);
            Assert.Equal("Warn LoggingTests: {\"json\":true}", updated);

            var quiet = LogSystem.GetLogger<Quiet>();
            var wasDebug = DradeLio.Framework.IsDebugBuild;
            DradeLio.Framework.IsDebugBuild = true;
            quiet.Info("below warn");
            quiet.Error("shown");
            DradeLio.Framework.IsDebugBuild = false;
            // debugOnly drops this even at Error. That makes three lines in all: the two early
            // lines plus "shown".
            quiet.Error("release");
            DradeLio.Framework.IsDebugBuild = wasDebug;
            Assert.Equal("Error Quiet: shown", MemoryOutput.Lines[MemoryOutput.Lines.Count - 1]);
            Assert.Equal(3, MemoryOutput.Lines.Count);
            LogSystem.Initialize(null);
        }

        [Fact]
        public void ContextTimesAndKeepsHistory()
        {
            LogSystem.Initialize(JsonParser.ParseObject(Config));
            MemoryOutput.Lines.Clear();
            var dev = new DeveloperContext("Dev");
            Assert.Same(dev, DiagnosticContext.GetContext("Dev"));

            var timer = dev.StartTimer("load");
            Assert.Same(timer, dev.StartTimer("load"));
            dev.StopTimer("load");
            // An unknown timer name logs nothing, which Assert.Single confirms.
            dev.StopTimer("unknown");
            // The name appears twice: once as the logger name from the pattern and once inside the
            // message.
            Assert.Matches("^Info Dev: Dev: \\d+ms$", MemoryOutput.Lines[0]);
            Assert.Single(MemoryOutput.Lines);
            Assert.Equal(MemoryOutput.Lines[0], dev.History.Last.Value);

            int stopped = 0;
            var profile = new ProfileTimer("p");
            profile.Stopped.AddListener(t => stopped++);
            profile.Stop();
            // Dispose after Stop does not raise Stopped again.
            profile.Dispose();
            Assert.Equal(1, stopped);
            LogSystem.Initialize(null);
        }
    }
}
