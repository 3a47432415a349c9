/*
 * Checks FileHelper's zip, hash, copy, delete and size-text helpers on a small tree made of
 * src/a.txt and src/sub/b.txt. xUnit makes a new instance for each test, so every test gets its
 * own temp folder, built in the constructor and removed in Dispose.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Ionic.Zip;
using ixvatro.autoupdate.logic;
using Xunit;

namespace updatelogic.Tests
{
    public class FileHelperTests : IDisposable
    {
        private string _dir = Path.Combine(Path.GetTempPath(), "filehelper." + Guid.NewGuid().ToString("N"));

        public FileHelperTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "src", "sub"));
            File.WriteAllText(Path.Combine(_dir, "src", "a.txt"), "a");
            File.WriteAllText(Path.Combine(_dir, "src", "sub", "b.txt"), "b");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ZipDirThenUnZipDirGivesTheSameFiles()
        {
            string zip = Path.Combine(_dir, "p.zip");
            FileHelper.ZipDir(Path.Combine(_dir, "src"), zip);

            FileHelper.UnZipDir(zip, Path.Combine(_dir, "out"));

            Assert.Equal("a", File.ReadAllText(Path.Combine(_dir, "out", "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(_dir, "out", "sub", "b.txt")));
            using (ZipFile read = ZipFile.Read(zip))
            {
                // Extracting without a password must fail, so ZipDir writes password-protected
                // entries and UnZipDir has to supply the password.
                Assert.Throws<BadPasswordException>(() => read["a.txt"].Extract(Path.Combine(_dir, "nokey")));
            }
        }

        [Fact]
        public void UnZipDirRefusesAnEntryOutsideTheTargetAndWritesNothing()
        {
            string zip = Path.Combine(_dir, "evil.zip");
            using (ZipFile create = new ZipFile())
            {
                create.AddEntry("a.txt", "a");
                create.AddEntry("../evil.txt", "x");
                create.Save(zip);
            }

            // The throw must come before anything is written: not even a.txt, listed first, may
            // appear, and no evil.txt may land beside the target.
            Assert.Throws<InvalidDataException>(() => FileHelper.UnZipDir(zip, Path.Combine(_dir, "out")));
            Assert.False(Directory.Exists(Path.Combine(_dir, "out")));
            Assert.False(File.Exists(Path.Combine(_dir, "evil.txt")));
        }

        [Fact]
        public void GetMD5GivesUpperCaseHexAndEmptyForAMissingFile()
        {
            Assert.Equal("0CC175B9C0F1B6A831C399E269772661", FileHelper.GetMD5(Path.Combine(_dir, "src", "a.txt")));
            // A missing file gives an empty string rather than an exception.
            Assert.Equal("", FileHelper.GetMD5(Path.Combine(_dir, "missing")));
        }

        [Fact]
        public void CopyFolderCopiesSubfoldersAndOverwritesOnlyWhenAsked()
        {
            string target = Path.Combine(_dir, "target");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "a.txt"), "old");

            // Without the flag an existing file keeps its content, while missing files, including
            // those in subfolders, are copied.
            FileHelper.CopyFolder(Path.Combine(_dir, "src"), target);

            Assert.Equal("old", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));

            FileHelper.CopyFolder(Path.Combine(_dir, "src"), target, true);

            Assert.Equal("a", File.ReadAllText(Path.Combine(target, "a.txt")));
        }

        [Fact]
        public void DeleteFolderRemovesReadOnlyFilesAndSubfolders()
        {
            File.SetAttributes(Path.Combine(_dir, "src", "a.txt"), FileAttributes.ReadOnly);

            // The read-only attribute does not block deletion, and the folder itself is removed
            // too.
            FileHelper.DeleteFolder(Path.Combine(_dir, "src"));

            Assert.Empty(Directory.GetFileSystemEntries(_dir));
        }

        [Fact]
        public void DeleteEmptyParentFolderStopsAtTheFirstFolderThatIsNotEmpty()
        {
            string leaf = Path.Combine(_dir, "src", "sub", "x", "y");
            Directory.CreateDirectory(leaf);
            // With b.txt gone, sub holds only the empty x/y chain, so deleting upward from y
            // removes y, x and sub, then stops at src, which still has a.txt.
            File.Delete(Path.Combine(_dir, "src", "sub", "b.txt"));

            FileHelper.DeleteEmptyParentFolder(leaf);

            Assert.False(Directory.Exists(Path.Combine(_dir, "src", "sub")));
            Assert.True(File.Exists(Path.Combine(_dir, "src", "a.txt")));
        }

        [Fact]
        public void SizeTextChangesTierAtEachBoundary()
        {
            // The invariant culture fixes "." as the decimal separator in the expected text.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // FormatFileSize counts kilobytes: below 1024 it prints whole Kb, with 0 shown as 1.
            // Each further factor of 1024 steps up a unit with two decimals, and negatives throw.
            Assert.Equal("1 Kb", FileHelper.FormatFileSize(0));
            Assert.Equal("1023 Kb", FileHelper.FormatFileSize(1023));
            Assert.Equal("1.00 Mb", FileHelper.FormatFileSize(1024));
            Assert.Equal("1.00 Gb", FileHelper.FormatFileSize(1024 * 1024));
            Assert.Equal("1.00 Tb", FileHelper.FormatFileSize(1024 * 1024 * 1024));
            Assert.Throws<ArgumentOutOfRangeException>(() => FileHelper.FormatFileSize(-1));

            // ConvertFileSize counts bytes: 511 shows as 1 Kb, and exactly 1024 × 1024 stays "1024
            // Kb" while one byte more becomes "1.00 Mb".
            Assert.Equal("1 Kb", FileHelper.ConvertFileSize(511));
            Assert.Equal("1024 Kb", FileHelper.ConvertFileSize(1024 * 1024));
            Assert.Equal("1.00 Mb", FileHelper.ConvertFileSize(1024 * 1024 + 1));
            Assert.Equal("1.00 Gb", FileHelper.ConvertFileSize(1024 * 1024 * 1024 + 1L));
        }
    }
}
