using System;
using System.IO;

namespace START.Project.Desktop
{
    /// <summary>
    /// Finds the BREW MP platforms installed under the toolset named by BREWMP_TOOLSET
    /// </summary>
    public static class PlatformManager
    {
        /// <summary>
        /// The names of the folders in the toolset's platforms folder, in ordinal order
        /// </summary>
        /// <returns>the installed platforms, an empty array when there are none</returns>
        public static string[] GetAllPlatforms()
        {
            string platformsDirectory = Path.Combine(Environment.GetEnvironmentVariable("BREWMP_TOOLSET") ?? "", "platforms");
            if (!Directory.Exists(platformsDirectory))
            {
                return new string[0];
            }

            string[] platforms = Directory.GetDirectories(platformsDirectory);
            for (int i = 0; i < platforms.Length; i++)
            {
                platforms[i] = Path.GetFileName(platforms[i]);
            }
            Array.Sort(platforms, StringComparer.Ordinal);
            return platforms;
        }

        /// <summary>
        /// The platform a project targets when none is given
        /// </summary>
        /// <returns>the last installed platform, null when there are none</returns>
        public static string GetDefaultPlatform()
        {
            string[] platforms = GetAllPlatforms();
            return platforms.Length == 0 ? null : platforms[platforms.Length - 1];
        }
    }
}
