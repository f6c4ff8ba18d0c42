/*
 * Constant texts shown to the user or written into projects: the E_ texts report errors, one is a
 * prompt, and the last two name target kinds.
 */
namespace Talvavan.BREWMPVsPkg
{
    /// <summary>
    /// The strings shown to the user and recorded in the projects
    /// </summary>
    internal static class Resources
    {
        internal const string E_SrcDirNotSpecified = "No source directory was given: use -S <folder>[;<folder>...].";
        internal const string E_SourcePathDoesntExist = "The source directory does not exist:";
        internal const string E_InvalidSrcDir = "A drive or root directory cannot be imported.";
        internal const string E_SlnPathDoesntExist = "The solution file does not exist:";
        internal const string E_InvalidCharInSlnName = "The solution name holds a character that a file name cannot hold:";
        internal const string E_UnableToFindPlatform = "Unable to find the BREW MP platform:";
        /// <summary>
        /// Importer throws this text, a space and the full solution path when the file exists,
        /// overwriting is not allowed and the console answer is not y.
        /// </summary>
        internal const string E_SlnAlreadyExists = "The solution file already exists (-O overwrites it):";
        /// <summary>
        /// AskToOverwrite prints this after the path and counts only an exact lowercase y as yes,
        /// so Y or yes keeps the file.
        /// </summary>
        internal const string OverwriteSolutionPrompt = "Overwrite the existing solution file? (y/n)";
        internal const string BrewMPPhysicalTarget = "Physical";
        internal const string BrewMPSimulationTarget = "Simulation";
    }
}
