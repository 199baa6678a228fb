/*
 * Checks how RiskMan and Updater start: the licence register run against this machine's key, the
 * startup window's BAML in each assembly's WPF resources, and PluginLoader building plugin objects
 * from the DLLs in a folder. The loader test works in a fresh temp folder from TestData.TempDir,
 * so files from earlier runs don't affect it.
 */
using System;
using System.IO;
using System.Linq;
using RiskMan;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>Запуск RiskMan и Updater: окно StartupUri, лицензия и загрузка плагинов</summary>
    public class StartTests
    {
        [Fact]
        public void LicenceCheckRefuses()
        {
            // The key is the configured ID followed directly by the MAC address. The test expects
            // the register not to run and to give a non-empty reason.
            var reg = new Register(RiskMan.Config.cfg.GetID() + RiskMan.Config.cfg.GetMacAddress());
            Assert.False(reg.IsRun);
            Assert.NotEmpty(reg.message);
        }

        [Theory]
        [InlineData("RiskMan", "riskman/mainwindow.baml")]
        [InlineData("Updater", "mainwindow.baml")]
        public void StartupUriNamesAWindowTheAssemblyHolds(string assembly, string startupBaml)
        {
            // WPF compiles XAML into the "<assembly>.g.resources" manifest resource, with
            // lower-case .baml keys. So the key must match the StartupUri path in lower case.
            using var reader = new System.Resources.ResourceReader(System.Reflection.Assembly.Load(assembly).GetManifestResourceStream(assembly + ".g.resources"));
            Assert.Contains(startupBaml, reader.Cast<System.Collections.DictionaryEntry>().Select(e => (string)e.Key));
        }

        [Fact]
        public void LoaderCreatesThePluginsOfThePluginsFolder()
        {
            var folder = TestData.TempDir();
            foreach (var name in new[] { "QuavaBex", "LevelTwo", "Scalp", "IntevalerPlugin" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, name + ".dll"), Path.Combine(folder, name + ".dll"));
            // A file with a .dll extension that is not an assembly must be skipped without
            // stopping the loader.
            File.WriteAllText(Path.Combine(folder, "broken.dll"), "not an assembly");

            var plugins = PluginLoader.Load(folder);
            Assert.Equal(new[] { "IntervalerModul.Modul", "LevelTwo.MultyScalp", "Scalp.ScalpModul", "ScalpIxmevio.MultyScalp" },
                plugins.Select(p => p.GetType().FullName).OrderBy(n => n));
            // A folder that does not exist gives an empty result, not an exception.
            Assert.Empty(PluginLoader.Load(Path.Combine(folder, "missing")));
        }
    }
}
