/*
 * Checks how the version.xml file is read by the standalone Updater and by RiskMan's update check.
 * VersionXml writes the given elements under an <update> root in a fresh temp folder and returns
 * the file path, which is then used as the update address. Both readers take a local path in place
 * of a network address.
 */
using System;
using System.IO;
using RiskMan.Properties;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>version.xml: Updater.exe и проверка обновлений RiskMan</summary>
    public class UpdaterTests
    {
        /// <summary>
        /// Each call creates a new folder, so a second file never overwrites one that an earlier
        /// Run or Check read.
        /// </summary>
        private static string VersionXml(string body)
        {
            var path = Path.Combine(TestData.TempDir(), "version.xml");
            File.WriteAllText(path, "<update>" + body + "</update>");
            return path;
        }

        [Fact]
        public void UpdaterReadsVersionAndPathOnlyWhenEachIsThereOnce()
        {
            var updater = new UpdaterClass.Updater { VersionXmlAddress = VersionXml("<version>2.1.0.5</version><path>file:///tmp/v2.zip</path>") };
            updater.Run();
            Assert.Equal(new Version(2, 1, 0, 5), updater.VersionNew);
            Assert.Equal("file:///tmp/v2.zip", updater.Path);

            // A second <version> element makes Run clear both results, even though <path> occurs
            // only once.
            updater.VersionXmlAddress = VersionXml("<version>2.1</version><version>2.2</version><path>a.zip</path>");
            updater.Run();
            Assert.Null(updater.VersionNew);
            Assert.Null(updater.Path);
        }

        [Fact]
        public void RiskManFindsOnlyANewerVersion()
        {
            // Pointing the saved UpdateAddress at a local file makes Check read it without a
            // network request.
            Settings.Default.UpdateAddress = VersionXml("<version>1.5.0.0</version><path>v.zip</path>");
            var updater = RiskMan.Updater.Instance();
            Assert.Equal(new Version(1, 5, 0, 0), updater.Check(new Version(1, 4, 9, 9)));
            Assert.Null(updater.Check(new Version(1, 5, 0, 0)));
            Assert.Null(updater.Check(new Version(2, 0)));
            // A file without <path> gives null, even though version 9.0 is newer than 1.0.
            Settings.Default.UpdateAddress = VersionXml("<version>9.0</version>");
            Assert.Null(updater.Check(new Version(1, 0)));
        }
    }
}
