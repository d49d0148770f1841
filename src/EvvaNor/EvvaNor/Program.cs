/*
 * Walks every .ini file under the current directory, including subfolders. For each file without a
 * "Flairs=" entry, it turns "+" separators that come before a [A-z] character into "|". It then
 * collects the distinct tokens that sit between a "|" and a "]", and inserts them as a
 * comma-separated "Flairs=" line ahead of "\r\nTechniques=". Errors are reported per file and do
 * not stop the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace EvvaNor
{
    class Program
    {
        static void Main(string[] args)
        {
            // Passing false means files are written back without a UTF-8 byte-order mark.
            UTF8Encoding encoding = new UTF8Encoding(false);
            try
            {
                IEnumerable<string> fileList = Directory.EnumerateFiles(".", "*.ini", SearchOption.AllDirectories);
                if (fileList != null)
                {
                    Console.Write("Beginning conversion process...\n");
                    foreach (string file in fileList)
                    {
                        List<string> newFlairs = new List<string>();
                        string fileName = Path.GetFileName(file);
                        try
                        {
                            string content = File.ReadAllText(file, encoding);
                            // A file containing "Flairs=" anywhere counts as already converted, so
                            // running the tool again skips it.
                            if (content.IndexOf("Flairs=") != -1)
                            {
                                Console.Write("Conversion for " + fileName + " is not necessary.\n");
                                continue;
                            }
                            Console.Write("Beginning conversion of preset: " + fileName + "\n");

                            // Each replacement swaps one character for one character, so the match
                            // indexes taken from the original text stay valid after every rewrite.
                            MatchCollection matches = Regex.Matches(content, "\\+(?=[A-z][0-9]*)");
                            foreach (Match match in matches)
                            {
                                StringBuilder sb = new StringBuilder(content);
                                sb[match.Index] = '|';
                                content = sb.ToString();
                            }

                            // For example "|A12]" yields the key "A12"; repeats are kept once, in
                            // first-seen order.
                            MatchCollection flairMatches = Regex.Matches(content, "\\|[A-z]*[0-9]*\\]");
                            foreach (Match flairMatch in flairMatches)
                            {
                                string key = flairMatch.Value.Replace("|", "").Replace("]", "");
                                if (newFlairs.IndexOf(key) == -1)
                                    newFlairs.Add(key);
                            }

                            if (newFlairs == null || newFlairs.Count() < 1)
                            {
                                Console.Write("Failed to convert: " + fileName + " (No Flairs Found)\n");
                            }
                            else
                            {
                                // The keys are distinct, so skipping values equal to the first one
                                // drops only that entry: ["A1","B2"] becomes "A1,B2".
                                var flairs = newFlairs[0];
                                foreach (var flair in newFlairs)
                                {
                                    if (flair == newFlairs[0])
                                        continue;
                                    flairs += "," + flair;
                                }
                                // Every "\r\nTechniques=" gets the line; if none exists, the text
                                // is written back unchanged and still reported as converted.
                                content = content.Replace("\r\nTechniques=", "\r\nFlairs=" + flairs + "\r\nTechniques=");
                                File.WriteAllText(file, content, encoding);
                                Console.Write("Successfully converted: " + fileName + "\n");
                            }
                        }
                        catch
                        {
                            // Any exception while reading, matching or writing lands here, and the
                            // loop moves on to the next file.
                            Console.Write("Failed to convert " + fileName + " (Read Error)\n");
                        }
                    }
                }
            }
            catch
            {
                Console.Write("Failed to build list of preset files. No presets were converted.\n");
            }
            Console.WriteLine("Press any key to exit.");
            // Console.ReadKey throws when input is redirected, so the pause happens only on an
            // interactive console.
            if (!Console.IsInputRedirected)
                Console.ReadKey();
        }
    }
}
