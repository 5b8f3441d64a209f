/*
 * Tests the importer end to end by running Program.Main inside a fresh temporary folder, with the
 * current directory and console output swapped for the run and restored afterward. Each test
 * writes placeholder files whose content is their own name, so assertions can tell which source
 * ended up where. Dispose removes the folder and everything the importer made in it.
 */
using System;
using System.IO;
using Xunit;

namespace SporeSNR.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            // Recursive, because the importer leaves subfolders such as audio~ and PaletteItems
            // behind.
            Directory.Delete(folder, true);
        }

        // Runs the importer in a new folder holding the given files and returns what it printed.
        private string Import(params string[] fileNames)
        {
            Directory.CreateDirectory(folder);
            foreach (string fileName in fileNames)
            {
                // Content equals the name, so a copy of SongName.png still reads "SongName.png"
                // wherever it lands.
                File.WriteAllText(Path.Combine(folder, fileName), fileName);
            }
            string previousDirectory = Environment.CurrentDirectory;
            TextWriter previousOut = Console.Out;
            var captured = new StringWriter();
            try
            {
                Environment.CurrentDirectory = folder;
                Console.SetOut(captured);
                Program.Main();
            }
            finally
            {
                // Restoring in finally keeps later tests from inheriting the temp directory or a
                // dead writer if Main throws.
                Console.SetOut(previousOut);
                Environment.CurrentDirectory = previousDirectory;
            }
            return captured.ToString();
        }

        [Fact]
        public void ImportsEachTrackIntoTheModLayout()
        {
            string output = Import("Main Theme.snr", "Battle.snr", "SongName.png", "notes.txt");

            foreach (string track in new[] { "Main Theme", "Battle" })
            {
                Assert.False(File.Exists(Path.Combine(folder, track + ".snr")));
                Assert.Equal(track + ".snr", File.ReadAllText(Path.Combine(folder, "audio~", track + ".snr")));
                // A single SongName.png becomes every track's thumbnail.
                Assert.Equal("SongName.png", File.ReadAllText(Path.Combine(folder, "ci_thumbs~", track + ".png")));
                string prop = File.ReadAllText(Path.Combine(folder, "PaletteItems", track + ".prop.xml"));
                Assert.Contains("<uint32 name=\"adventureMusicId\">$" + track + "</uint32>", prop);
                Assert.Contains("<text>" + track + "</text>", prop);
                string soundProp = File.ReadAllText(Path.Combine(folder, "audio~", track + ".soundProp.xml"));
                Assert.Contains("<key instanceid=\"" + track + "\" />", soundProp);
            }
            // Files that aren't .snr, and the source image, stay in place.
            Assert.True(File.Exists(Path.Combine(folder, "notes.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "SongName.png")));
            Assert.Contains("Completed after", output);

            // A rerun replaces the track already in audio~ and still writes the other track's files.
            File.WriteAllText(Path.Combine(folder, "Battle.snr"), "new");
            // Same folder again; CreateDirectory does nothing when the folder exists, so earlier
            // output remains.
            Import("Intro.snr");
            Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "audio~", "Battle.snr")));
            Assert.True(File.Exists(Path.Combine(folder, "PaletteItems", "Intro.prop.xml")));
        }

        [Fact]
        public void ImportsTheTrackWithoutAThumbnailWhenSongNamePngIsMissing()
        {
            string output = Import("Battle.snr");

            Assert.Contains("SongName.png doesn't exist!", output);
            // The thumbnail folder still exists, just empty.
            Assert.Empty(Directory.GetFiles(Path.Combine(folder, "ci_thumbs~")));
            Assert.True(File.Exists(Path.Combine(folder, "audio~", "Battle.snr")));
            Assert.True(File.Exists(Path.Combine(folder, "audio~", "Battle.soundProp.xml")));
            Assert.True(File.Exists(Path.Combine(folder, "PaletteItems", "Battle.prop.xml")));
        }
    }
}
