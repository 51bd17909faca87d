/*
 * Checks the built program without running WPF: one test reads the WPF resource table embedded in
 * the compiled executable, and the other loads the program's NLog.config into a private log
 * factory and logs through App's logger name. Both need the Debug net48 build at a fixed path.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using NLog;
using NLog.Config;
using Xunit;

namespace SigGet_V2.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Four folders up from the test output; the tests fail if that build is missing.
        /// </summary>
        static readonly string ProgramFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48"));

        // WPF does not run here, so the start is checked through what it loads: App.InitializeComponent
        // loads app.baml and StartupUri loads mainwindow.baml from the program's own resources.
        [Fact]
        public void ProgramHoldsTheResourcesTheStartLoads()
        {
            var assembly = Assembly.LoadFrom(Path.Combine(ProgramFolder, "SigGet V2.exe"));
            // GetManifestResourceStream returns null rather than throwing when the name is absent,
            // hence the check below.
            using var stream = assembly.GetManifestResourceStream("SigGet V2.g.resources");
            Assert.NotNull(stream);
            using var reader = new ResourceReader(stream);
            var names = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
            Assert.Contains("app.baml", names);
            Assert.Contains("mainwindow.baml", names);
        }

        // App.OnDispatcherUnhandledException logs the error as Fatal and as Debug on App's class logger.
        [Fact]
        public void NLogConfigBesideTheProgramWritesTheUnhandledErrorLog()
        {
            // Clearing old logs means the assertions see only this run's lines.
            var logs = Path.Combine(AppContext.BaseDirectory, "logs");
            if (Directory.Exists(logs))
                Directory.Delete(logs, true);
            var factory = new LogFactory();
            factory.Configuration = new XmlLoggingConfiguration(Path.Combine(ProgramFolder, "NLog.config"), factory);
            var logger = factory.GetLogger("SigGet_V2.App");
            var error = new InvalidOperationException("stylus failed");
            logger.Fatal(error);
            logger.Debug(error);
            // Shutdown flushes the file targets so the log is complete before it is read.
            factory.Shutdown();

            var log = File.ReadAllText(Path.Combine(logs, "SigGet V2.log"));
            Assert.Contains("|FATAL|SigGet_V2.App|", log);
            Assert.Contains("|DEBUG|SigGet_V2.App|", log);
            Assert.Contains("stylus failed", log);
        }
    }
}
