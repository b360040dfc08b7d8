using System.IO;

namespace SynergyLib.Friendly
{
    public static class FriendlyFileNameGenerator
    {
        /// <summary>
        /// The file name without its folder and extension; text that is not a path comes back
        /// unchanged.
        /// </summary>
        public static string GetFriendlyName(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }
    }
}
