/*
 * Runs AutoUpdateHelper end to end against a TestRoot: a temporary install with App.1.0, an ini
 * file and a local HTTP server that serves what Publish puts there. Each test gets a fresh root,
 * which is disposed afterwards. Installing tests wait on Exited and read the .args files the
 * launched programs write, since completion is reported through Exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ixvatro.autoupdate.logic;
using Xunit;

namespace updatelogic.Tests
{
    public class AutoUpdateHelperTests : IDisposable
    {
        private TestRoot _root = new TestRoot();

        public void Dispose()
        {
            _root.Dispose();
        }

        /// <summary>
        /// Every file differs in content from App.1.0 and only-in-1.0.txt is absent, so a
        /// whole-package install can be told apart from one laid over a copy.
        /// </summary>
        private string NewVersionFolder()
        {
            string folder = Path.Combine(_root.Root, "input");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "oatos-client.jar"), "jar2");
            File.WriteAllText(Path.Combine(folder, "testclient.exe"), "exe2");
            File.WriteAllText(Path.Combine(folder, MyConstants.UpdateBlockExeConfig), "config2");
            return folder;
        }

        [Fact]
        public void InitReadsTheSettingsBeforeTheFirstGroupAndClearsTempEntries()
        {
            // The URI lacks its trailing slash and [group] says 9.9, so a true answer needs Init
            // to take 1.0 from before the group and still reach the manifest.
            _root.WriteIni("1.0", _root.Uri.TrimEnd('/'));
            _root.Publish(NewVersionFolder(), "2.0", "1.0", false);
            File.WriteAllText(Path.Combine(_root.Root, "Temp.old.xml"), "");
            Directory.CreateDirectory(Path.Combine(_root.Root, "Temp123.2.0", "sub"));

            AutoUpdateHelper helper = _root.Init();

            // Both the plain file and the non-empty folder starting with Temp must be gone.
            Assert.Empty(Directory.GetFileSystemEntries(_root.Root, "Temp*"));
            Assert.True(helper.CheckUpdate());
        }

        [Fact]
        public void CheckUpdateComparesVersionsAndRequiresTheExecuter()
        {
            _root.Publish(NewVersionFolder(), "1.0", "0.9", false);
            Assert.False(_root.Init().CheckUpdate());

            // A missing executer in the current folder must turn the same version into an update.
            File.Delete(Path.Combine(_root.Root, "App.1.0", "testclient.exe"));
            Assert.True(_root.Init().CheckUpdate());
        }

        [Fact]
        public void CheckUpdateLogsAnUnreachableServerAndAnswersFalse()
        {
            // Nothing should listen on port 1, so each check fails and must log exactly one line
            // naming the manifest file, counted against today's existing lines.
            _root.WriteIni("1.0", "http://127.0.0.1:1/");
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", DateTime.Now.ToString("yyyyMMdd") + ".log");
            int before = File.Exists(log) ? ManifestLines(log) : 0;

            Assert.False(_root.Init().CheckUpdate());
            Assert.False(_root.Init().CheckUpdate());

            Assert.Equal(before + 2, ManifestLines(log));
        }

        private static int ManifestLines(string log)
        {
            return File.ReadAllLines(log).Count(l => l.Contains(MyConstants.ManifestFile));
        }

        [Fact]
        public void DownLoadPackageMovesPackageAllInWholeAndSavesTheIni()
        {
            _root.WriteIni("0.9", "");
            // Installed 0.9 differs from the manifest's previous version 1.0, and App.2.0 is
            // expected to hold only the full package's files.
            Directory.Move(Path.Combine(_root.Root, "App.1.0"), Path.Combine(_root.Root, "App.0.9"));
            _root.Publish(NewVersionFolder(), "2.0", "1.0", false);
            string ini = File.ReadAllText(_root.Ini);
            AutoUpdateHelper helper = _root.Init();
            Assert.True(helper.CheckUpdate());

            helper.DownLoadPackage();

            Assert.True(_root.Exited.WaitOne(20000));
            string newFolder = Path.Combine(_root.Root, "App.2.0");
            Assert.Equal("-jar " + Path.Combine(newFolder, "oatos-client.jar"), _root.WaitArgs(_root.Launcher));
            Assert.Equal("exe2", File.ReadAllText(Path.Combine(newFolder, "testclient.exe")));
            Assert.False(File.Exists(Path.Combine(newFolder, "only-in-1.0.txt")));
            Assert.Equal("config2", File.ReadAllText(Path.Combine(_root.Root, MyConstants.UpdateBlockExeConfig)));
            // Only the version value may change; every other byte, including the CRLF endings and
            // the [group] section, must come back as UTF-8 without a BOM.
            Assert.Equal(Encoding.UTF8.GetBytes(ini.Replace("Version=0.9", "Version=2.0")), File.ReadAllBytes(_root.Ini));
            Assert.Empty(Directory.GetFileSystemEntries(_root.Root, "Temp*"));
            Assert.False(File.Exists(Path.Combine(_root.Root, "update.exe.args")));
        }

        [Fact]
        public void DownLoadPackageLaysPackageOverACopyAndUpdatesItself()
        {
            // Installed 1.0 matches the previous version, so App.2.0 is expected to be App.1.0
            // with the package laid over it, and update.exe is expected to run.
            _root.Publish(NewVersionFolder(), "2.0", "1.0", true);
            AutoUpdateHelper helper = _root.Init();
            Assert.True(helper.CheckUpdate());

            helper.DownLoadPackage();

            string newFolder = Path.Combine(_root.Root, "App.2.0");
            // update.exe gets three lines: the new folder's self-update file, the root's
            // self-update file and the launcher process name.
            Assert.Equal(Path.Combine(newFolder, MyConstants.UpdateSelfFile) + "\n" + Path.Combine(_root.Root, MyConstants.UpdateSelfFile) + "\n" + MyConstants.LauncherProcessName,
                _root.WaitArgs(Path.Combine(_root.Root, "update.exe")));
            Assert.Equal("-jar " + Path.Combine(newFolder, "oatos-client.jar"), _root.WaitArgs(_root.Launcher));
            Assert.Equal("exe2", File.ReadAllText(Path.Combine(newFolder, "testclient.exe")));
            Assert.True(File.Exists(Path.Combine(newFolder, "only-in-1.0.txt")));
            Assert.Contains("Version=2.0\r\n", File.ReadAllText(_root.Ini));
        }

        [Fact]
        public void DownLoadPackageWithABadSignatureOrAnUnreadablePackageStartsTheCurrentVersion()
        {
            UpdateInfo info = _root.Publish(NewVersionFolder(), "2.0", "1.0", false);
            string package = Path.Combine(_root.ServerFolder, info.Package.Name);
            //签名不符；签名相符但解压失败
            foreach (bool unreadable in new[] { false, true })
            {
                if (unreadable)
                {
                    File.WriteAllText(package, "not a zip");
                }
                // The first round gives a wrong signature; the second replaces the package with
                // text and gives its real MD5, so only unpacking fails.
                info.Package.Signature = unreadable ? FileHelper.GetMD5(package) : "00";
                File.WriteAllText(Path.Combine(_root.ServerFolder, MyConstants.ManifestFile), XmlSerializerUtil.XmlSerialize(info));
                // Clearing the old arguments file and resetting the event keeps round two from
                // passing on round one's results.
                File.Delete(_root.Launcher + ".args");
                _root.Exited.Reset();
                AutoUpdateHelper helper = _root.Init();
                Assert.True(helper.CheckUpdate());

                helper.DownLoadPackage();

                Assert.True(_root.Exited.WaitOne(20000));
                // Either way the current version must start, no App.2.0 may remain and the ini
                // keeps 1.0.
                Assert.Equal("-jar " + Path.Combine(_root.Root, "App.1.0", "oatos-client.jar"), _root.WaitArgs(_root.Launcher));
                Assert.False(Directory.Exists(Path.Combine(_root.Root, "App.2.0")));
                Assert.Contains("Version=1.0\r\n", File.ReadAllText(_root.Ini));
            }
        }

        [Fact]
        public void StartMainAppStartsTheLauncherOnTheFolderJarAndExits()
        {
            _root.Init().StartMainApp("App.1.0");

            Assert.Equal("-jar " + Path.Combine(_root.Root, "App.1.0", "oatos-client.jar"), _root.WaitArgs(_root.Launcher));
            Assert.Equal(1, _root.ExitCount);
        }

        [Fact]
        public void DownloadBackgroudImageSavesTheServedFile()
        {
            File.WriteAllText(Path.Combine(_root.ServerFolder, "bg.png"), "png");

            _root.Init().DownloadBackgroudImage();

            // The image named by BackgroudImageUri is saved in the root with a Temp. prefix.
            Assert.Equal("png", File.ReadAllText(Path.Combine(_root.Root, "Temp." + MyConstants.BackgroudImageFile)));
        }

        [Fact]
        public void UpdateSelfStartsUpdateExeWithBothDlls()
        {
            _root.Init().UpdateSelf("new.dll");

            Assert.Equal(Path.Combine(_root.Root, "new.dll") + "\n" + Path.Combine(_root.Root, MyConstants.UpdateSelfFile) + "\n" + MyConstants.LauncherProcessName,
                _root.WaitArgs(Path.Combine(_root.Root, "update.exe")));
        }
    }
}
