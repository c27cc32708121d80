// Stand-in for Sidexis's COM options manager (ProgID SIDEXISNG.OptionsManager), which comes with
// Sidexis and can't be had here. An option "<file>.ini/<Section>/<Key>" is that key in that ini file
// in the working directory; any other option is a key of [Options] in OptionsManager.ini there.
namespace SIDEXISNG {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NetNGOptMan;

    public class OptionsManager : IOptionsManager {
        public string GetOption(string strOption, string strDefault) {
            string[] path = SplitOption(strOption);
            List<string> lines = ReadLines(path[0]);
            int sectionEnd;
            int index = FindKey(lines, path[1], path[2], out sectionEnd);
            return index < 0 ? strDefault : lines[index].Substring(lines[index].IndexOf('=') + 1);
        }

        public int SetOption(string strOption, string strValue) {
            string[] path = SplitOption(strOption);
            List<string> lines = ReadLines(path[0]);
            string line = path[2] + "=" + strValue;
            int sectionEnd;
            int index = FindKey(lines, path[1], path[2], out sectionEnd);
            if (index >= 0) {
                lines[index] = line;
            } else if (sectionEnd >= 0) {
                lines.Insert(sectionEnd, line);
            } else {
                lines.Add("[" + path[1] + "]");
                lines.Add(line);
            }
            try {
                File.WriteAllLines(path[0], lines);
                return 0;
            } catch (Exception) {
                return 1;
            }
        }

        public int SetOptionLong(string strOption, int lValue) {
            return SetOption(strOption, lValue.ToString());
        }

        public string GetSectionNames(string FileName) {
            return string.Join("\n", ReadLines(FileName).Where(IsSection).Select(SectionName));
        }

        private static string[] SplitOption(string option) {
            string[] path = option.Split(new[] { '/' }, 3);
            if (path.Length < 3) {
                return new[] { "OptionsManager.ini", "Options", option };
            }
            return path;
        }

        private static List<string> ReadLines(string fileName) {
            return File.Exists(fileName) ? File.ReadAllLines(fileName).ToList() : new List<string>();
        }

        private static bool IsSection(string line) {
            return line.Trim().StartsWith("[");
        }

        private static string SectionName(string line) {
            return line.Trim().Trim('[', ']');
        }

        // Gives the line of the key, or -1; sectionEnd is the line after the section, or -1 when it is missing.
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd) {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++) {
                if (IsSection(lines[i])) {
                    inSection = SectionName(lines[i]).Equals(section, StringComparison.OrdinalIgnoreCase);
                } else if (inSection && lines[i].Split('=')[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase)) {
                    return i;
                }
                if (inSection) {
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }
    }
}
