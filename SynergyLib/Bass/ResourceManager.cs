using System.Globalization;
using System.IO;

namespace SynergyLib.Bass
{
    /// <summary>
    /// The samples bundled in this assembly.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// The bundled wav named <paramref name="name"/>, or null for an unknown name. The samples
        /// are the same in every culture.
        /// </summary>
        public static UnmanagedMemoryStream GetStream(string name, CultureInfo culture)
        {
            return typeof(ResourceManager).Assembly.GetManifestResourceStream(name) as UnmanagedMemoryStream;
        }
    }
}
