#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using START.Project.Desktop;
using EnvDTE;
using EnvDTE80;

#endregion

namespace Talvavan.BREWMPVsPkg
{
    /// <summary>
    /// Drives the project importer from command line arguments
    /// </summary>
    class CommandLineShim
    {
        /// <summary>
        /// Reference to the project importer
        /// </summary>
        private Importer _importer;

        /// <summary>
        /// A reference to a new DTE object
        /// </summary>
        private DTE2 _dte;

        /// <summary>
        /// The name of the target from command line
        /// </summary>
        string _sTargetName;

        /// <summary>
        /// The type of the target
        /// </summary>
        string _sTargetType;

        /// <summary>
        /// The target directory for the project
        /// </summary>
        string _sTargetDirectory;

        /// <summary>
        /// The solution file path if one has been set
        /// </summary>
        string _sSolutionFilePath;

        /// <summary>
        /// A list of the source directories to import
        /// </summary>
        List<string> _sSourceDirectories;

        /// <summary>
        /// The name of the new solution
        /// </summary>
        string _sSolutionFileName;

        /// <summary>
        /// The targeted platform version
        /// </summary>
        string _sPlatformVersion;

        /// <summary>
        /// Whether this project should create a new solution
        /// </summary>
        bool _bCreateNewSolution = true;

        /// <summary>
        /// The IDE Environment we should save the solution as
        /// </summary>
        IDEVersion _IDEVersion;

        /// <summary>
        /// Whether to launch the IDE with the new solution at the end
        /// </summary>
        bool _bLaunchIDEonFinish;

        /// <summary>
        /// If it is OK to overwrite an existing solution file
        /// if one matches the name we are trying to pump out
        /// </summary>
        bool _okToOverwrite = true;

        /// <summary>
        /// Whether this should be interactive, prompting for info
        /// on the command line if needed.
        /// </summary>
        bool _bInteractiveMode;

        /// <summary>
        /// Constructor
        /// </summary>
        public CommandLineShim(CommandArguments arguments)
        {
            // Create the importer
            CreateImporter(arguments);
        }

        /// <summary>
        /// Calls all the members to import the project
        /// </summary>
        internal void Import()
        {
            /// hand off to importer
            _importer.Import();
        }

        /// <summary>
        /// Cleanup function
        /// </summary>
        /// <param name="tearDown"></param>
        internal void Cleanup(bool tearDown)
        {
            // foward cleanup
            _importer.Cleanup(tearDown);
        }

        /// <summary>
        /// Create a new importer based on the command line arguments we got
        /// </summary>
        /// <param name="arguments"></param>
        public void CreateImporter(CommandArguments arguments)
        {
            // parse argument strings
            ProcessCommmandLineArguments(arguments);

            // create a new IDE environment to use
            _dte = CreateIDEInstance(_IDEVersion);

            // create a new importer
            _importer = new Importer(_sSourceDirectories,
                _dte,
                _bLaunchIDEonFinish,
                _sPlatformVersion,
                _sTargetDirectory,
                _bCreateNewSolution,
                _sSolutionFileName,
                _sSolutionFilePath,
                _sTargetName,
                _sTargetType,
                _IDEVersion,
                _bInteractiveMode,
                _okToOverwrite);
        }

        /// <summary>
        /// Process our command line arguments
        /// </summary>
        /// <param name="arguments"></param>
        private void ProcessCommmandLineArguments(CommandArguments arguments)
        {
            // get all our expected strings
            string solutionName = arguments["N"];
            string srcDirectories = arguments["S"];
            string targetDirectory = arguments["D"];
            string platformVersion = arguments["P"];
            string solutionFilePath = arguments["A"];
            string launchIDE = arguments["L"];
            string device = arguments["T"];
            string interactive = arguments["I"];
            string allowOverWrite = arguments["O"];

            // check for errors, throwing on the first one found
            CheckForErrors(
                srcDirectories,
                solutionFilePath,
                solutionName,
                platformVersion);

            // see if we have a target name
            if (!string.IsNullOrEmpty(device))
            {
                // the target name as given
                _sTargetName = device;

                // determine whether it is a simulated or physical target
                _sTargetType = GetTargetType(device);

                // A target not listed as simulated by tm is treated as physical, and physical
                // names get a "usb " prefix unless they already carry one, so "foo" becomes "usb
                // foo".
                if (_sTargetType == Talvavan.BREWMPVsPkg.Resources.BrewMPPhysicalTarget)
                {
                    if (!_sTargetName.StartsWith("usb "))
                    {
                        _sTargetName = "usb " + _sTargetName;
                    }
                }
            }
          
            // get our target directory if we have one
            if (!string.IsNullOrEmpty(targetDirectory))
            {
                // modify to proper format
                targetDirectory = targetDirectory.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                // The target directory gets the same trailing separator so the solution path can
                // be joined directly.
                if (!targetDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    targetDirectory += Path.DirectorySeparatorChar;
                }
                _sTargetDirectory = targetDirectory;
            }

            // replace / with proper slash
            String format = srcDirectories.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            // The same list was split and checked in CheckForErrors, so every entry here names an
            // existing directory longer than three characters.
            string[] rawSourceDirectories = format.Split(';');

            // create our source directories
            _sSourceDirectories = new List<string>();

            // iterate through our source directories
            // ensuring they all end correctly
            foreach (string s in rawSourceDirectories)
            {
                // set our string
                string sourceDir = s;

                // ensure it ends in a path, due to concatenation
                // that assumes this
                if (!sourceDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // Each source directory ends in a separator because later paths are built by
                    // plain concatenation, for example "C:\src\app" + "app.sln".
                    sourceDir += Path.DirectorySeparatorChar;
                }
                _sSourceDirectories.Add(sourceDir);
            }

            // do we have a solution path already
            if (!string.IsNullOrEmpty(solutionFilePath))
            {
                // replace / with proper slash
                _sSolutionFilePath = solutionFilePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar); ;
                // The name is taken from the raw argument, while the stored path has its slashes
                // normalized; an existing solution means no new one is created.
                _sSolutionFileName = Path.GetFileNameWithoutExtension(solutionFilePath);
                _bCreateNewSolution = false;
            }
            else
            {
                _bCreateNewSolution = true;

                // check to see if we have a target directory
                if (!string.IsNullOrEmpty(_sTargetDirectory))
                {
                    if (!string.IsNullOrEmpty(solutionName))
                    {
                        _sSolutionFileName = solutionName;
                    }
                    else
                    {
                        // default to the last item in the first source directory
                        string lastDir = _sSourceDirectories[0];
                        // Trims separators from both ends before taking the last segment, so
                        // "C:\work\game\" gives "game".
                        lastDir = lastDir.Trim(Path.DirectorySeparatorChar);
                        lastDir = lastDir.Substring(lastDir.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        _sSolutionFileName = lastDir;
                    }
                    // With a target directory the new solution goes there, for example "D:\out\" +
                    // "game" + ".sln".
                    _sSolutionFilePath = _sTargetDirectory + _sSolutionFileName + ".sln";
                }
                else
                {
                    if (!string.IsNullOrEmpty(solutionName))
                    {
                        _sSolutionFileName = solutionName;
                    }
                    else
                    {
                        // default to the last item in the first source directory
                        string lastDir = _sSourceDirectories[0];
                        lastDir = lastDir.Trim(Path.DirectorySeparatorChar);
                        lastDir = lastDir.Substring(lastDir.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        _sSolutionFileName = lastDir;
                    }
                    // Without a target directory the new solution is placed in the first source
                    // directory.
                    _sSolutionFilePath = _sSourceDirectories[0] + _sSolutionFileName + ".sln";
                }
            }
            // do we have a platform version string ?
            if (!string.IsNullOrEmpty(platformVersion))
            {
                _sPlatformVersion = platformVersion;
            }
            else
            {
                // set it to the default platform
                _sPlatformVersion = PlatformManager.GetDefaultPlatform();
            }

            // should we do this
            if (launchIDE == null)
            {
                // Flags are switches: their presence with any value, even empty, turns them on,
                // and only absence turns them off.
                _bLaunchIDEonFinish = false;
            }
            else
            {
                _bLaunchIDEonFinish = true;
            }

            // should we do this
            if (allowOverWrite == null)
            {
                _okToOverwrite = false;
            }
            else
            {
                _okToOverwrite = true;
            }

            // should we do this
            if (interactive == null)
            {
                _bInteractiveMode = false;
            }
            else
            {
                _bInteractiveMode = true;
            }

            // set the IDE we're saving the project for
            _IDEVersion = IDEVersion.VS2010;	// support VS2010
        }

        /// <summary>
        /// Check various strings to be valid pathes or other errors
        /// </summary>
        /// <param name="srcDirectories"></param>
        /// <param name="solutionFilePath"></param>
        /// <param name="solutionName"></param>
        /// <param name="platformVersion"></param>
        private void CheckForErrors(string srcDirectories,
            string solutionFilePath,
            string solutionName,
            string platformVersion)
        {
            // check to see if source directories are valid
            if (string.IsNullOrEmpty(srcDirectories))
            {
                // Source directories are required; all other arguments are optional.
                throw new Exception(Resources.E_SrcDirNotSpecified);
            }

            // we can have multiple, split if we do
            string[] rawSourceDirectories = srcDirectories.Split(';');

            // validate each
            foreach (string sourceDir in rawSourceDirectories)
            {
                // validate directories exist
                if (!Directory.Exists(sourceDir))
                {
                    // Entries are checked before the separator normalization done by the caller,
                    // as given on the command line.
                    throw new Exception(Resources.E_SourcePathDoesntExist + " " + sourceDir);
                }

                // check for drive/system directories
                if (sourceDir.Length <= 3)
                {
                    // Paths of three characters or fewer, such as "C:\" or "C:", are rejected so a
                    // whole drive is never imported.
                    throw new Exception(Resources.E_InvalidSrcDir);
                }
            }

            // validate solution file exists
            if (!string.IsNullOrEmpty(solutionFilePath))
            {
                // A given solution must already exist, since it is opened rather than created.
                if (!File.Exists(solutionFilePath))
                {
                    throw new Exception(Resources.E_SlnPathDoesntExist + " " + solutionFilePath);
                }
            }

            // validate solution name
            if (!string.IsNullOrEmpty(solutionName))
            {
                // reject any character not allowed in a file name
                char[] invalidChars = Path.GetInvalidFileNameChars();
                foreach (char c in invalidChars)
                {
                    // Throws on the first invalid character found and names it in the message.
                    if (solutionName.Contains(c.ToString()))
                    {
                        throw new Exception(Resources.E_InvalidCharInSlnName + " " + c);
                    }
                }
            }

            // check target version passed in
            if (!string.IsNullOrEmpty(platformVersion))
            {
                // the platform must be one of the installed ones
                if (!DoesPlatformExist(platformVersion))
                {
                    // An unknown platform is rejected here rather than replaced by the default.
                    throw new Exception(Resources.E_UnableToFindPlatform + " " + platformVersion);
                }
            }
        }

        /// <summary>
        /// Create the IDE we're targeting
        /// </summary>
        /// <param name="ideVersion"></param>
        /// <returns></returns>
        private static DTE2 CreateIDEInstance(IDEVersion ideVersion)
        {
            DTE2 dte = null;

            // create the dte object
            try
            {
                // Only VS2005, VS2008 and VS2010 are handled; any other value leaves dte null and
                // the wait loop below then throws on every pass.
                switch (ideVersion)
                {
                    case IDEVersion.VS2005:
                        // VS 2005 version
                        dte = (DTE2)Microsoft.VisualBasic.Interaction.CreateObject("VisualStudio.DTE.8.0", "");
                        break;
                    case IDEVersion.VS2008:
                        // VS 2008 version
                        dte = (DTE2)Microsoft.VisualBasic.Interaction.CreateObject("VisualStudio.DTE.9.0", "");
                        break;
                    case IDEVersion.VS2010:
                        // VS 2010 version
                        dte = (DTE2)Microsoft.VisualBasic.Interaction.CreateObject("VisualStudio.DTE.10.0", "");
                        break;
                }
            }
            catch (Exception e)
            {
                // Rethrows with only the message, so the original exception type and stack are not
                // passed on.
                throw new Exception(e.Message);
            }

            // wait for IDE to initialize
            bool looping = false;
            // Polls every 100 ms until the automation object answers a property read, because a
            // newly created IDE instance can reject calls while it starts; there is no timeout, so
            // an IDE that never answers keeps this loop running.
            while (!looping)
            {
                try
                {
                    string x = dte.Version;
                    looping = true;
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(100);
                    looping = false;
                }
            }

            // return this value
            return dte;
        }

        /// <summary>
        /// Get the new target type
        /// </summary>
        /// <param name="targetName"></param>
        /// <returns></returns>
        private static string GetTargetType(string targetName)
        {
            // determine the type          
            string[] possibleSimDevices = GetSimulationTargets();
            foreach (string s in possibleSimDevices)
            {
                // The comparison is exact and case sensitive against each line tm prints.
                if (s == targetName)
                {
                    return Resources.BrewMPSimulationTarget;
                }
            }

            return Resources.BrewMPPhysicalTarget;
        }

        /// <summary>
        /// Get a list of simulated targets
        /// </summary>
        /// <returns></returns>
        private static string[] GetSimulationTargets()
        {
            // for tm
            System.Diagnostics.Process tm = new System.Diagnostics.Process();
            // The tool path is built from BREWMP_TOOLSET, and if that variable is unset the path
            // becomes "\bin\tm.exe".
            tm.StartInfo.FileName = Environment.GetEnvironmentVariable("BREWMP_TOOLSET") + "\\bin\\tm.exe";
            tm.StartInfo.Arguments = "lt -s";
            tm.StartInfo.RedirectStandardOutput = true;
            tm.StartInfo.RedirectStandardError = true;
            tm.StartInfo.CreateNoWindow = true;
            tm.StartInfo.UseShellExecute = false;
            tm.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

            // Start whatever program this process represents.
            tm.Start();

            // get the tm output, and drain its error text, before waiting: a full pipe blocks tm
            tm.BeginErrorReadLine();
            string tmOutput = tm.StandardOutput.ReadToEnd();

            // wait for tm to exit
            tm.WaitForExit();

            // just exit
            if (tm.ExitCode != 0)
            {
                // A failing tm yields no simulated targets, which makes every named target count
                // as physical.
                tm.Dispose();
                return new string[0];
            }
            tm.Dispose();
            string[] possibleSimDevices = new string[0];

            // there will be a \n on the end always
            if (tmOutput.EndsWith("\n"))
            {
                // Drops the single trailing newline, then carriage returns, so both "\n" and
                // "\r\n" line endings split into the same names, and empty lines are discarded.
                tmOutput = tmOutput.Substring(0, tmOutput.Length - 1);
            }

            // remove possible carriage returns
            tmOutput = tmOutput.Replace("\r", "");

            // split at each line return
            possibleSimDevices = tmOutput.Split(new char[1] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            // return the possible
            return possibleSimDevices;
        }

        /// <summary>
        /// Determine whether the platform exists
        /// </summary>
        /// <param name="platformName"></param>
        /// <returns></returns>
        private bool DoesPlatformExist(string platformName)
        {
            // get all our supported platforms
            string[] platforms = PlatformManager.GetAllPlatforms();

            // of the ones we support
            foreach (string s in platforms)
            {
                // if we have one that matches
                if (s == platformName)
                {
                    // Match is exact and case sensitive.
                    return true;
                }

            }

            // all done
            return false;
        }
    }
}
