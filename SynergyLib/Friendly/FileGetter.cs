using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace SynergyLib.Friendly
{
    /// <summary>
    /// The directory whose wav files the patches offer; it starts at the working directory.
    /// </summary>
    public static class FileGetter
    {
        private static string currentDirectory = Directory.GetCurrentDirectory();

        /// <summary>
        /// The .wav files of the current directory, by name.
        /// </summary>
        public static FileInfo[] GetFilesList()
        {
            return new DirectoryInfo(currentDirectory).GetFiles("*.wav").OrderBy(file => file.Name).ToArray();
        }

        /// <summary>
        /// Asks for a new directory; a cancel keeps the current one.
        /// </summary>
        /// <returns>The current directory.</returns>
        public static string ChangeDirectory()
        {
            OpenFolderDialog dialog = new OpenFolderDialog { InitialDirectory = currentDirectory };
            if (dialog.ShowDialog() == true)
            {
                currentDirectory = dialog.FolderName;
            }
            return currentDirectory;
        }
    }
}
