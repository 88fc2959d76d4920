/*
 * Tests quavavex_zip with xUnit by building real files in a fresh temporary folder, zipping them
 * with one of its methods, then unzipping and comparing file contents. Each file's text is its own
 * relative name, so a match shows both that the bytes survived and where the entry landed.
 * Progress callbacks are recorded in a list and checked as counting sequences, and an Ionic.Zip
 * reader checks encryption directly. Failure cases expect a false return, not an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace dravalio.lanlerix.tests
{
    public class quavavex_zip_tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, named by a
        /// Guid in "N" form (32 hex digits, no hyphens), and its own empty counts list.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string zip, outdir;
        private readonly quavavex_zip zipper = new quavavex_zip();
        private readonly List<int> counts = new List<int>();

        public quavavex_zip_tests()
        {
            Directory.CreateDirectory(dir);
            zip = Path.Combine(dir, "a.zip");
            outdir = Path.Combine(dir, "out");
            // Every number the zipper reports through progress_num is appended here, in the order
            // it arrives.
            zipper.progress_num += counts.Add;
        }

        public void Dispose()
        {
            // Deletes the folder recursively, removing the archive, the sources and the unzipped
            // output together.
            Directory.Delete(dir, true);
        }

        // Writes a file under the temporary folder, its text being its own relative name.
        private string make(string name)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, name);
            return path;
        }

        private static void assert_text(string folder, params string[] names)
        {
            foreach (string name in names)
            {
                Assert.Equal(name, File.ReadAllText(Path.Combine(folder, name)));
            }
        }

        /// <summary>
        /// Returns true only if the archive has at least one entry and every entry is encrypted, so
        /// an empty archive counts as not encrypted.
        /// </summary>
        private static bool encrypted(string archive)
        {
            using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(archive))
            {
                foreach (Ionic.Zip.ZipEntry e in zip)
                {
                    if (!e.UsesEncryption) { return false; }
                }
                return zip.Count > 0;
            }
        }

        [Fact]
        public void zip_files_with_password_puts_files_at_root_encrypted()
        {
            Assert.True(zipper.zip_files(new[] { make("x/a.txt"), make("y/b.txt") }, zip, "secret"));
            Assert.True(encrypted(zip));
            Assert.True(zipper.unzip_files(zip, outdir, "secret"));
            // Files from different folders come out at the output root, so zip_files drops the
            // folder part of each path.
            Assert.Equal("x/a.txt", File.ReadAllText(Path.Combine(outdir, "a.txt")));
            Assert.Equal("y/b.txt", File.ReadAllText(Path.Combine(outdir, "b.txt")));
        }

        [Fact]
        public void zip_files_withdir_keeps_folder_paths_and_0_means_no_password()
        {
            Assert.True(zipper.zip_files_withdir(new List<string> { make("x/a.txt") }, zip, "0"));
            Assert.False(encrypted(zip));
            Assert.True(zipper.unzip_files(zip, outdir));
            // The entry keeps the file's full path with the leading separator trimmed, so for dir
            // /tmp/abc the file lands at out/tmp/abc/x/a.txt.
            assert_text(Path.Combine(outdir, dir.TrimStart(Path.DirectorySeparatorChar)), "x/a.txt");
        }

        [Fact]
        public void zip_files_progressbar_counts_each_file()
        {
            Assert.True(zipper.zip_files_progressbar(new[] { make("a.txt"), make("b.txt"), make("c.txt") }, zip, "secret"));
            // The progress count rises by one for each file, ending at the file count.
            Assert.Equal(new[] { 1, 2, 3 }, counts);
            Assert.True(zipper.unzip_files(zip, outdir, "secret"));
            assert_text(outdir, "a.txt", "b.txt", "c.txt");
        }

        [Fact]
        public void zip_folder_adds_contents_recursively_relative_to_folder()
        {
            make("src/a.txt");
            make("src/sub/b.txt");
            // An empty password also gives an unencrypted archive, and entry paths are relative to
            // src, so src itself is not part of any name.
            Assert.True(zipper.zip_folder(Path.Combine(dir, "src"), zip, ""));
            Assert.False(encrypted(zip));
            Assert.True(zipper.unzip_files(zip, outdir));
            Assert.Equal("src/a.txt", File.ReadAllText(Path.Combine(outdir, "a.txt")));
            Assert.Equal("src/sub/b.txt", File.ReadAllText(Path.Combine(outdir, "sub/b.txt")));
        }

        [Theory]
        [InlineData("secret")]
        [InlineData(null)]
        public void unzip_files_progressbar_counts_each_entry(string passw)
        {
            string[] files = { make("a.txt"), make("b.txt") };
            // A null case calls the overloads that take no password.
            Assert.True(passw == null ? zipper.zip_files(files, zip) : zipper.zip_files(files, zip, passw));
            Assert.True(passw == null ? zipper.unzip_files_progressbar(zip, outdir) : zipper.unzip_files_progressbar(zip, outdir, passw));
            Assert.Equal(new[] { 1, 2 }, counts);
            assert_text(outdir, "a.txt", "b.txt");
        }

        [Fact]
        public void unzip_files_unico_keeps_non_latin_names()
        {
            Assert.True(zipper.zip_files(make("Ελληνικά_文件.txt"), zip));
            Assert.True(zipper.unzip_files_unico(zip, outdir));
            assert_text(outdir, "Ελληνικά_文件.txt");
        }

        [Fact]
        public void wrong_or_missing_password_gives_false()
        {
            Assert.True(zipper.zip_files(make("a.txt"), zip, "secret"));
            // A wrong password and an absent password both give false on an encrypted archive.
            Assert.False(zipper.unzip_files(zip, outdir, "wrong"));
            Assert.False(zipper.unzip_files(zip, outdir));
            Assert.False(zipper.unzip_files_progressbar(zip, outdir, "wrong"));
        }

        [Fact]
        public void entry_outside_target_gives_false_and_writes_nothing_there()
        {
            using (Ionic.Zip.ZipFile evil = new Ionic.Zip.ZipFile())
            {
                // The entry name climbs one level above the folder it is unzipped into.
                evil.AddEntry("../x.txt", "evil");
                evil.Save(zip);
            }
            Assert.False(zipper.unzip_files(zip, outdir, null));
            // Nothing may appear in the folder above outdir, even though the call returned.
            Assert.False(File.Exists(Path.Combine(dir, "x.txt")));
        }

        [Fact]
        public void missing_file_or_two_files_of_one_name_give_false()
        {
            Assert.False(zipper.zip_files(Path.Combine(dir, "missing.txt"), zip));
            // Both files would land at the root under the same name a.txt, so the call is expected
            // to return false.
            Assert.False(zipper.zip_files(new[] { make("x/a.txt"), make("y/a.txt") }, zip));
        }
    }
}
