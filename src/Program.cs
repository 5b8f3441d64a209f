/*
 * Imports loose .snr audio tracks from the working directory into three folders, audio~,
 * ci_thumbs~ and PaletteItems, creating any that are absent. Main runs in two passes. The first
 * pass scans the directory, records each track's base name and copies SongName.png as that track's
 * thumbnail. The second pass moves each recorded track into audio~ and writes two XML property
 * files for it. The base name ties all four outputs together, so a track named Foo yields
 * audio~\Foo.snr, ci_thumbs~\Foo.png, PaletteItems\Foo.prop.xml and audio~\Foo.soundProp.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace SporeSNR
{
    public static class Program
    {
        public static void Main()
        {
            Console.Title = "Spore SNR Importer";
            // Seconds since the Unix epoch, as a double; only its difference from the end reading
            // is used.
            var startTimeSeconds = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

            // Paths are built by joining backslash-separated strings onto the current directory,
            // so they assume Windows separators.
            if (!Directory.Exists(Environment.CurrentDirectory + "\\audio~"))
            {
                Console.WriteLine("\\audio~\\ folder doesn't exist; creating it.");
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\audio~");
            }
            if (!Directory.Exists(Environment.CurrentDirectory + "\\ci_thumbs~"))
            {
                Console.WriteLine("\\ci_thumbs~\\ folder doesn't exist; creating it.");
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\ci_thumbs~");
            }
            if (!Directory.Exists(Environment.CurrentDirectory + "\\PaletteItems"))
            {
                Console.WriteLine("\\PaletteItems\\ folder doesn't exist; creating it.");
                Directory.CreateDirectory(Environment.CurrentDirectory + "\\PaletteItems");
            }

            List<string> foundSongs = new List<string>();

            Console.WriteLine("Searching for files.");
            // GetFiles lists only the top level of the current directory, not subfolders, and the
            // array is a snapshot taken before any file is moved.
            var files = Directory.GetFiles(Environment.CurrentDirectory);
            Console.WriteLine("Search complete: " + files.Length + " files discovered.");
            foreach (string file in files)
            {
                string extension = Path.GetExtension(file);
                string fileNameNoExt = Path.GetFileNameWithoutExtension(file);
                // string.Equals compares ordinally, so the match is case-sensitive and a file
                // named Song.SNR is not collected.
                if (extension.Equals(".snr"))
                {
                    Console.WriteLine("Added " + fileNameNoExt + ".snr");
                    foundSongs.Add(fileNameNoExt);
                    // Any exception from the copy is caught and logged, so a thumbnail failure
                    // never blocks the track import. File.Copy without overwrite also throws when
                    // the png already exists in ci_thumbs~.
                    try
                    {
                        File.Copy(Environment.CurrentDirectory + "\\SongName.png", Environment.CurrentDirectory + "\\ci_thumbs~\\" + fileNameNoExt + ".png");
                    } catch(Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                        Console.WriteLine("\tSongName.png doesn't exist!");
                        Console.WriteLine("\tSkipping icon moving!");
                    }
                }
            }

            foreach (string foundSong in foundSongs)
            {
                Console.WriteLine("Found match for " + foundSong);
                // A track of that name already in audio~, as on a rerun, is replaced; File.Move
                // alone would throw and stop the whole run.
                File.Delete(Environment.CurrentDirectory + "\\audio~\\" + foundSong + ".snr");
                File.Move(Environment.CurrentDirectory + "\\" + foundSong + ".snr", Environment.CurrentDirectory + "\\audio~\\" + foundSong + ".snr");
                // File.Create truncates an existing file, so a rerun rewrites the palette property
                // file instead of appending to it.
                StreamWriter writer = new StreamWriter(File.Create(Environment.CurrentDirectory + "\\PaletteItems\\" + foundSong + ".prop.xml"));
                writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                writer.WriteLine("<properties>");
                writer.WriteLine("  <key name=\"parent\" groupid=\"PaletteItems\" instanceid=\"#2DF0C3D9\" typeid=\"prop\" />");
                // SecurityElement.Escape replaces XML special characters, so a name like Rock &
                // Roll is written as Rock &amp; Roll and the file stays well-formed.
                writer.WriteLine("  <uint32 name=\"adventureMusicId\">$" + SecurityElement.Escape(foundSong) + "</uint32>");
                writer.WriteLine("  <key name=\"modelMeshLOD0\" groupid=\"#AB977819\" instanceid=\"#937B42A1\" typeid=\"rw4\" />");
                writer.WriteLine("  <key name=\"paletteItemPlacedAsset\" groupid=\"civicobjects\" instanceid=\"#E5855B05\" typeid=\"#074E0069\" />");
                writer.WriteLine("  <texts name=\"sporepediaName\">");
                writer.WriteLine("    <text>" + SecurityElement.Escape(foundSong) + "</text>");
                writer.WriteLine("  </texts>");
                writer.WriteLine("  <bool name=\"sporepediaShow\">true</bool>");
                writer.WriteLine("</properties>");
                writer.Flush();
                writer.Close();

                // The sound property follows the same pattern and lists the track's base name as
                // its single sample key.
                writer = new StreamWriter(File.Create(Environment.CurrentDirectory + "\\audio~\\" + foundSong + ".soundProp.xml"));
                writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                writer.WriteLine("<properties>");
                writer.WriteLine("  <float name=\"gain\">0.8</float>");
                writer.WriteLine("  <bool name=\"islooped\">true</bool>");
                writer.WriteLine("  <key name=\"musicTemplate\" instanceid=\"#869DB904\" />");
                writer.WriteLine("  <keys name=\"samples\">");
                writer.WriteLine("    <key instanceid=\"" + SecurityElement.Escape(foundSong) + "\" />");
                writer.WriteLine("  </keys>");
                writer.WriteLine("  <uint32 name=\"#BA03D0CD\">5</uint32>");
                writer.WriteLine("</properties>");
                writer.Flush();
                writer.Close();

            }



            var endTimeSeconds = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            // The cast to int drops fractional seconds, so a run of 0.9 seconds reports 0.
            Console.WriteLine("Completed after " + (int)(endTimeSeconds - startTimeSeconds) + " seconds.");
            Console.WriteLine("Press any key to continue...");
            // Waits for a key so the console window stays open long enough to read the log.
            Console.ReadKey();
        }
    }
}
