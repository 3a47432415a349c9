/*
 * Checks that IniFile keeps a file's layout when saving and starts from default text when the file
 * is missing; each test uses its own temp file, deleted in Dispose.
 */
using System;
using System.IO;
using ixvatro.disk.common.inilib;
using Xunit;

namespace updatelogic.Tests
{
    public class IniFileTests : IDisposable
    {
        private string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void SaveKeepsEveryLineAndAddsAMissingKeyToTheNoSection()
        {
            // The file uses "\n" endings and has Key only inside [group]; the default text is
            // ignored because the file exists.
            File.WriteAllText(_file, "; 注释\nversion = 1.0\n\n[group]\nKey=group\n");
            IniFile ini = IniFile.Load(_file, ";none");

            Assert.Equal("1.0", ini.NoSection.GetEntry("Version").Value);
            Assert.Equal("", ini.NoSection.GetEntry("Key").Value);
            ini.NoSection.GetEntry("Key").Value = "new";
            ini.Save();

            // Key=new lands before [group], "version = 1.0" keeps its spacing and "\n" stays the
            // line ending.
            Assert.Equal("; 注释\nversion = 1.0\n\nKey=new\n[group]\nKey=group\n", File.ReadAllText(_file));
        }

        [Fact]
        public void AMissingFileStartsFromTheGivenText()
        {
            IniFile ini = IniFile.Load(_file, ";未指定配置项");
            ini.NoSection.GetEntry("Version").Value = "2.0";
            ini.Save();

            Assert.Equal(";未指定配置项" + Environment.NewLine + "Version=2.0" + Environment.NewLine, File.ReadAllText(_file));
        }
    }
}
