using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using START.Project.Desktop;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.VCProjectEngine;

namespace Talvavan.BREWMPVsPkg
{
    /// <summary>
    /// Imports folders of BREW MP applet sources into a Visual Studio solution
    /// </summary>
    class Importer
    {
        /// <summary>
        /// The source directories to import, each ending in a separator
        /// </summary>
        private List<string> _sSourceDirectories;

        /// <summary>
        /// The IDE that does the work
        /// </summary>
        private DTE2 _dte;

        /// <summary>
        /// Whether to open the solution in the IDE at the end
        /// </summary>
        private bool _bLaunchIDEonFinish;

        /// <summary>
        /// The targeted platform version
        /// </summary>
        private string _sPlatformVersion;

        /// <summary>
        /// Where the project files go, null to put each beside its sources
        /// </summary>
        private string _sTargetDirectory;

        /// <summary>
        /// Whether a new solution is created, else the existing one is opened
        /// </summary>
        private bool _bCreateNewSolution;

        /// <summary>
        /// The name of the solution
        /// </summary>
        private string _sSolutionFileName;

        /// <summary>
        /// The path of the solution file
        /// </summary>
        private string _sSolutionFilePath;

        /// <summary>
        /// The name of the target device
        /// </summary>
        private string _sTargetName;

        /// <summary>
        /// Whether the target device is simulated or physical
        /// </summary>
        private string _sTargetType;

        /// <summary>
        /// Whether to ask on the console before overwriting a solution
        /// </summary>
        private bool _bInteractiveMode;

        /// <summary>
        /// If it is OK to overwrite an existing solution file
        /// </summary>
        private bool _okToOverwrite;

        /// <summary>
        /// Constructor
        /// </summary>
        public Importer(List<string> sourceDirectories,
            DTE2 dte,
            bool launchIDEonFinish,
            string platformVersion,
            string targetDirectory,
            bool createNewSolution,
            string solutionFileName,
            string solutionFilePath,
            string targetName,
            string targetType,
            IDEVersion ideVersion,
            bool interactiveMode,
            bool okToOverwrite)
        {
            // the IDE runs in a process and folder of its own, so it is given full paths
            _sSourceDirectories = sourceDirectories.ConvertAll(Path.GetFullPath);
            _dte = dte;
            _bLaunchIDEonFinish = launchIDEonFinish;
            _sPlatformVersion = platformVersion;
            _sTargetDirectory = string.IsNullOrEmpty(targetDirectory) ? null : Path.GetFullPath(targetDirectory);
            _bCreateNewSolution = createNewSolution;
            _sSolutionFileName = solutionFileName;
            _sSolutionFilePath = Path.GetFullPath(solutionFilePath);
            _sTargetName = targetName;
            _sTargetType = targetType;
            _bInteractiveMode = interactiveMode;
            _okToOverwrite = okToOverwrite;
        }

        /// <summary>
        /// Creates or opens the solution, adds a project per source directory and saves it
        /// </summary>
        internal void Import()
        {
            if (_bCreateNewSolution)
            {
                if (File.Exists(_sSolutionFilePath) && !_okToOverwrite && !(_bInteractiveMode && AskToOverwrite()))
                {
                    throw new Exception(Resources.E_SlnAlreadyExists + " " + _sSolutionFilePath);
                }

                // the target directory may not exist yet
                string solutionDirectory = Path.GetDirectoryName(_sSolutionFilePath);
                if (!Directory.Exists(solutionDirectory))
                {
                    BrewProjectCommon.CreateDirectory(solutionDirectory);
                }
                _dte.Solution.Create(solutionDirectory, _sSolutionFileName);
            }
            else
            {
                _dte.Solution.Open(_sSolutionFilePath);
            }

            foreach (string sourceDir in _sSourceDirectories)
            {
                ImportProject(sourceDir);
            }

            _dte.Solution.SaveAs(_sSolutionFilePath);
        }

        /// <summary>
        /// Closes the solution and the IDE, then opens the solution in the IDE if asked to
        /// </summary>
        /// <param name="tearDown">true when the import failed</param>
        internal void Cleanup(bool tearDown)
        {
            if (_dte.Solution.IsOpen)
            {
                _dte.Solution.Close(false);
            }
            _dte.Quit();

            if (!tearDown && _bLaunchIDEonFinish)
            {
                Process.Start("devenv.exe", "\"" + _sSolutionFilePath + "\"");
            }
        }

        /// <summary>
        /// Asks on the console whether the existing solution file may be overwritten
        /// </summary>
        /// <returns>true when the answer is y</returns>
        private bool AskToOverwrite()
        {
            Console.WriteLine(_sSolutionFilePath);
            Console.Write(Resources.OverwriteSolutionPrompt + " ");
            return Console.ReadLine() == "y";
        }

        /// <summary>
        /// Writes a project for one source directory and adds it and its files to the solution
        /// </summary>
        /// <param name="sourceDir">the source directory, ending in a separator</param>
        private void ImportProject(string sourceDir)
        {
            string projectName = Path.GetFileName(sourceDir.TrimEnd(Path.DirectorySeparatorChar));

            // leave out the solution and project files that an earlier import wrote
            ArrayList files = new ArrayList();
            foreach (string file in BrewProjectCommon.GetAllFiles(sourceDir, new ArrayList()))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (extension != ".sln" && extension != ".vcxproj")
                {
                    files.Add(file);
                }
            }
            uint classID = BrewProjectCommon.GetStartupClassID(files, sourceDir, new ArrayList(_sSourceDirectories));

            string projectPath = Path.Combine(string.IsNullOrEmpty(_sTargetDirectory) ? sourceDir : _sTargetDirectory, projectName + ".vcxproj");
            string template;
            using (StreamReader reader = new StreamReader(typeof(Importer).Assembly.GetManifestResourceStream(typeof(Importer), "ProjectTemplate.vcxproj")))
            {
                template = reader.ReadToEnd();
            }
            File.WriteAllText(projectPath, template
                .Replace("$ProjectGuid$", Guid.NewGuid().ToString("B").ToUpperInvariant())
                .Replace("$BrewMPPlatform$", SecurityElement.Escape(_sPlatformVersion))
                .Replace("$BrewMPTargetName$", SecurityElement.Escape(_sTargetName))
                .Replace("$BrewMPTargetType$", SecurityElement.Escape(_sTargetType))
                .Replace("$BrewMPStartupClassID$", string.Format("0x{0:X8}", classID)));

            Project project = _dte.Solution.AddFromFile(projectPath, false);
            VCProject vcProj = (VCProject)project.Object;
            foreach (string file in files)
            {
                vcProj.AddFile(file);
            }
            vcProj.Save();
        }
    }
}
