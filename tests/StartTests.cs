using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace SigGet_V2.Tests
{
    public class StartTests
    {
        // WPF does not run here, so the start is checked through what it loads: App.InitializeComponent
        // loads app.baml and StartupUri loads mainwindow.baml from the program's own resources.
        [Fact]
        public void ProgramHoldsTheResourcesTheStartLoads()
        {
            var exe = Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48/SigGet V2.exe");
            var assembly = Assembly.LoadFrom(Path.GetFullPath(exe));
            using var stream = assembly.GetManifestResourceStream("SigGet V2.g.resources");
            Assert.NotNull(stream);
            using var reader = new ResourceReader(stream);
            var names = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
            Assert.Contains("app.baml", names);
            Assert.Contains("mainwindow.baml", names);
        }
    }
}
