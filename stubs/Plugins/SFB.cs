// Stand-in for StandaloneFileBrowser (SFB): the native file dialogs become a prompt on the
// console that reads one path from standard input.
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        // The chosen path as a one-element array; an empty line or end of input cancels (empty array).
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string path = Ask(title);
            return string.IsNullOrEmpty(path) ? new string[0] : new[] { path };
        }

        // The chosen path; an empty line or end of input cancels (empty string).
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return Ask(title);
        }

        private static string Ask(string title)
        {
            Console.WriteLine(title);
            string line = Console.In.ReadLine();
            return line == null ? "" : line.Trim();
        }
    }
}
