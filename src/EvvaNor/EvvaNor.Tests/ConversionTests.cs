/*
 * End-to-end tests run the built program as a child process inside a fresh temporary folder of
 * preset .ini files, then check both its console report and the files it leaves behind. Run starts
 * it through dotnet with redirected streams, reads all output, waits for exit and requires a zero
 * exit code. The tests expect a '+' flair suffix to become '|', with a Flairs line inserted before
 * Techniques. Files already holding a Flairs line, or having no flairs, must stay byte-for-byte
 * unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EvvaNor.Tests
{
    public class ConversionTests
    {
        // Starts the built program as a user does, in a fresh folder holding the given presets.
        static string Run(string folder)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "EvvaNor.dll"));
            start.WorkingDirectory = folder;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe while the test waits for it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        static string NewFolder()
        {
            // A random name gives each test its own folder, so one test never sees another's
            // presets.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void PresetInSubfolderIsConvertedWithDistinctFlairsInOrder()
        {
            string folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            string file = Path.Combine(folder, "sub", "a.ini");
            File.WriteAllText(file, "[Preset]\r\nName=A\r\nTechniques=[Jab+B1],[Hook+A],[Kick+B1]\r\nEnd=1\r\n");

            string output = Run(folder);

            Assert.Contains("Successfully converted: a.ini\n", output);
            // B1 occurs twice but is listed once, and B1,A follows the order of first appearance.
            Assert.Equal("[Preset]\r\nName=A\r\nFlairs=B1,A\r\nTechniques=[Jab|B1],[Hook|A],[Kick|B1]\r\nEnd=1\r\n", File.ReadAllText(file));
        }

        [Fact]
        public void PresetsWithFlairsLineOrNoFlairsAreReportedAndLeftAsTheyWere()
        {
            string folder = NewFolder();
            string done = "[Preset]\r\nFlairs=A\r\nTechniques=[Jab|A]\r\n";
            string plain = "[Preset]\r\nTechniques=[Jab],[Hook]\r\n";
            File.WriteAllText(Path.Combine(folder, "done.ini"), done);
            File.WriteAllText(Path.Combine(folder, "plain.ini"), plain);

            string output = Run(folder);

            Assert.Contains("Conversion for done.ini is not necessary.\n", output);
            Assert.Contains("Failed to convert: plain.ini (No Flairs Found)\n", output);
            // Comparing the whole text shows that no rewrite happened, not even a change of line
            // endings.
            Assert.Equal(done, File.ReadAllText(Path.Combine(folder, "done.ini")));
            Assert.Equal(plain, File.ReadAllText(Path.Combine(folder, "plain.ini")));
        }
    }
}
