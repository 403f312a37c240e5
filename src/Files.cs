/*
 * Stores the plugin info passed to Init and builds paths under the folder that holds its assembly,
 * so Init must run before assemblyDir or GetPathToFile is read.
 */
using BepInEx;
using System.IO;

namespace Lemurian {

    internal static class Files {
        internal static string assemblyDir {
            get {
                return Path.GetDirectoryName(Files.PluginInfo.Location);
            }
        }

        internal static void Init(PluginInfo info) {
            Files.PluginInfo = info;
        }

        internal static string GetPathToFile(string folderName, string fileName) {
            return Path.Combine(Files.assemblyDir, folderName, fileName);
        }

        public static PluginInfo PluginInfo;
    }
}
