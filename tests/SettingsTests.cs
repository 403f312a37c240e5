/*
 * Settings tests run Host.dll as a separate process through Host, with a fresh config folder from
 * TempDir that Dispose deletes afterwards. Host feeds the commands on standard input and returns
 * standard output and standard error joined together. Edit rewrites one key's value in the file
 * text between two starts, so the second start reads the change. After slices the output between
 * the echoes of two commands, so a check can be tied to a single step. All checks look for
 * substrings in the file text or in that output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using StandIn;
using UnityEngine;
using Xunit;

namespace Lemurian.Tests
{
    // The settings file and the options menu as Loader.ReadConfig and SetRiskOfOptions bind them.
    // Starts with an edited file or with/without --with run the host as its own process; the
    // options read at each use are switched in-process (as the options menu does) and restored.
    public class SettingsTests : GameTest, IDisposable
    {
        public SettingsTests(PluginFixture f) : base(f) { }

        /// <summary>
        /// xUnit makes a new instance for each test and calls Dispose after it, so every folder a
        /// test created is deleted with all its contents.
        /// </summary>
        private readonly System.Collections.Generic.List<string> dirs = new System.Collections.Generic.List<string>();
        public void Dispose() { foreach (var d in dirs) Directory.Delete(d, true); }

        /// <summary>
        /// This constant is named File, which hides System.IO.File inside the class; that is why
        /// file calls are written out in full.
        /// </summary>
        const string File = "com.Lanvalix.Lemurian.cfg";

        // Starts Host.dll with the given arguments, feeds it the commands and returns its output.
        private static string Host(string args, params string[] commands)
        {
            // The Host.dll path is quoted so that a path with spaces stays one argument; args is
            // appended as it is.
            var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" {args}")
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using var p = Process.Start(info);
            // Standard error is read in the background before anything is written, so the host
            // cannot block on a full error pipe while stdout is being read.
            var error = p.StandardError.ReadToEndAsync();
            foreach (var c in commands) p.StandardInput.WriteLine(c);
            // Closing standard input tells the host there are no more commands, which lets it
            // finish so that ReadToEnd returns.
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(60000), "host did not end");
            return output + error.Result;
        }

        private string TempDir()
        {
            // The folder is recorded before it is returned, so it is deleted even if the test
            // fails straight after creating it.
            dirs.Add(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lemurian-settings-" + Guid.NewGuid().ToString("N"))).FullName);
            return dirs[dirs.Count - 1];
        }

        private static string Edit(string text, string section, string key, string value)
        {
            int start = text.IndexOf("[" + section + "]");
            // The key is searched from the section header onward as "\nkey = ", and the +1 moves
            // past that newline to the start of the line. If the key is missing, IndexOf gives -1
            // and at becomes 0.
            int at = text.IndexOf("\n" + key + " = ", start) + 1;
            int end = text.IndexOf('\n', at);
            // This check runs before Substring, so a missing section or key fails with its name
            // instead of throwing. For example, "Health = 150\n" under the Lemurian section
            // becomes "Health = 300\n".
            Assert.True(start >= 0 && at > start, $"{section}/{key} not in the file");
            return text.Substring(0, at) + key + " = " + value + text.Substring(end);
        }


        private static string After(string output, string command, string until)
        {
            // The host echoes each command as "> command", so the slice runs from this command's
            // echo up to the next echo of until. The search starts at from + 1, so the slice
            // cannot end at its own start.
            int from = output.IndexOf("> " + command + "\n");
            return output.Substring(from, output.IndexOf("> " + until, from + 1) - from);
        }

        [Fact]
        public void FirstStartWritesTheFileAndASecondStartReadsTheEdits()
        {
            string dir = TempDir(), path = Path.Combine(dir, File);
            // Without commands, the first start only writes the default file, which the checks
            // below read.
            Host($"--config \"{dir}\"");
            string text = System.IO.File.ReadAllText(path);
            Assert.Contains("[1 - Lemurian]", text);
            Assert.Contains("## Base health\n# Setting type: Single\n# Default value: 150\nHealth = 150\n", text);
            Assert.Contains("# Acceptable values: Fire, Ice, Thunder", text);
            Assert.Contains("Horns = Fire\n", text);
            Assert.Contains("[2 - Imp]", text);
            Assert.Contains("Primary Switch Key = T\n", text);
            Assert.Contains("[3 - LunarExploder]", text);
            Assert.Contains("Sprinting animation enabled = false\n", text);

            text = Edit(text, "1 - Lemurian", "Health", "300");
            text = Edit(text, "1 - Lemurian", "Horns", "Ice");
            text = Edit(text, "1 - Lemurian", "Transformation Key", "Y");
            text = Edit(text, "1 - Lemurian", "Drop Pod", "false");
            text = Edit(text, "2 - Imp", "Imp Enabled", "false");
            System.IO.File.WriteAllText(path, text);

            // "key T" presses the old transformation key and "key Y" the new one.
            string output = Host($"--config \"{dir}\"", "pick Lemurian_Survivor", "show", "loop", "key T", "key Y", "wait 0.5");
            // Turning Imp off hides its survivor. Turning Drop Pod off gives the body CrocoPod
            // instead of the plugin's LemPodPrefab.
            Assert.Contains("survivor Imp_Survivor: Imp (hidden)", output);
            Assert.Contains("survivor LunarExploder_Survivor: Lunar Exploder -", output);
            Assert.Contains("pod CrocoPod brings Lemurian_Survivor", output);
            string show = After(output, "show", "loop");
            Assert.Contains("Lemurian_Survivor (Lemurian) team Player level 1 health 300/300", show);
            Assert.Contains("displays: DisplayAffixWhite(Clone)", show);
            // After the key is rebound, T no longer starts the transformation; Y does.
            Assert.DoesNotContain("-> Switch", After(output, "key T", "key Y"));
            Assert.Contains("state Lemurian_Survivor Body: LemurianMain -> Switch", output.Substring(output.IndexOf("> key Y")));
            // Without the options-menu plugin, no option entries are added.
            Assert.DoesNotContain("option ", output);

            // The second start saves the file again but keeps the edited values.
            text = System.IO.File.ReadAllText(path);
            Assert.Contains("Health = 300\n", text);
            Assert.Contains("Horns = Ice\n", text);
            Assert.Contains("Imp Enabled = false\n", text);
        }

        [Fact]
        public void UnreadableValuesFallBackToTheirDefaults()
        {
            string dir = TempDir(), path = Path.Combine(dir, File);
            // Every value is unreadable, and the Imp and LunarExploder sections are missing
            // altogether.
            System.IO.File.WriteAllText(path, "[1 - Lemurian]\nHealth = abc\nHorns = Purple\nTransformation Key = NoSuchKey\nDrop Pod = maybe\n");
            string output = Host($"--config \"{dir}\"", "pick Lemurian_Survivor", "show");
            Assert.Contains("cannot read \"abc\" as Single; keeping 150", output);
            // "maybe" for Drop Pod falls back to true, so the plugin's own pod is used.
            Assert.Contains("pod LemPodPrefab brings Lemurian_Survivor", output);
            Assert.Contains("health 150/150", output);
            Assert.Contains("displays: DisplayAffixRed(Clone)", output);
            // The file is written back with the default values in place of the unreadable ones.
            string text = System.IO.File.ReadAllText(path);
            Assert.Contains("Health = 150\n", text);
            Assert.Contains("Horns = Fire\n", text);
            Assert.Contains("Transformation Key = T\n", text);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OptionsMenuEntriesAreAddedOnlyWithItsPlugin(bool with)
        {
            // The --with flag makes the options-menu plugin present in the host, and the menu
            // entries depend on it.
            string output = Host($"--config \"{TempDir()}\"" + (with ? " --with com.rune580.riskofoptions" : ""));
            var options = output.Split('\n').Where(l => l.StartsWith("option ")).ToList();
            Assert.Equal(with, output.Contains("options menu icon: texLemurianWalkBW"));
            // With the plugin present, 12 option entries are added in all; a few of them are
            // checked by name below.
            Assert.Equal(with ? 12 : 0, options.Count);
            if (!with) return;
            Assert.Contains("option checkbox [1 - Lemurian] Laser Aim Assist", options);
            Assert.Contains("option checkbox [1 - Lemurian] Drop Pod (restart required)", options);
            Assert.Contains("option keybind [1 - Lemurian] Transformation Key", options);
            Assert.Contains("option checkbox [2 - Imp] Imp Enabled (restart required)", options);
            Assert.Contains("option keybind [2 - Imp] Primary Switch Key", options);
            Assert.Contains("option checkbox [3 - LunarExploder] Lunar Exploder Enabled (restart required)", options);
            Assert.Contains("option checkbox [3 - LunarExploder] Sprinting animation enabled", options);
            Assert.Contains("option choice [1 - Lemurian] Horns", options);
        }
    }
}
