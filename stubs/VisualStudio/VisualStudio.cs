// Stand-in for the Visual Studio 2010 automation server (VisualStudio.DTE.10.0), not Visual
// Studio: it keeps one solution, reads and writes .sln and .vcxproj files, and implements only the
// members that the program calls; no IDE, window or build is behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.VCProjectEngine;

namespace VisualStudio
{
    /// <summary>
    /// The automation object that CreateObject("VisualStudio.DTE.10.0") makes
    /// </summary>
    [ProgId("VisualStudio.DTE.10.0")]
    public class DTEObject : DTE2, DTE, Window
    {
        private SolutionObject _solution = new SolutionObject();

        public string Version { get { return "10.0"; } }

        public Solution Solution { get { return _solution; } }

        /// <summary>
        /// There is no window: the main window is this object, with no handle
        /// </summary>
        public Window MainWindow { get { return this; } }

        /// <summary>
        /// Always 0 in this stub, where Visual Studio gives the handle of its main window.
        /// </summary>
        public int HWnd { get { return 0; } }

        /// <summary>
        /// Does nothing in this stub, where Visual Studio's Quit shuts the IDE down.
        /// </summary>
        public void Quit()
        {
        }
    }

    /// <summary>
    /// The open solution, which is also its own collection of projects
    /// </summary>
    public class SolutionObject : Solution, Projects
    {
        private List<ProjectObject> _projects = new List<ProjectObject>();

        public string FullName { get; private set; }

        public bool IsOpen { get; private set; }

        public Projects Projects { get { return this; } }

        public IEnumerator GetEnumerator()
        {
            return _projects.GetEnumerator();
        }

        public void Create(string Destination, string Name)
        {
            Close(false);
            FullName = Path.Combine(Path.GetFullPath(Destination), Name + ".sln");
            IsOpen = true;
        }

        public void Open(string FileName)
        {
            Create(Path.GetDirectoryName(Path.GetFullPath(FileName)), Path.GetFileNameWithoutExtension(FileName));
            foreach (Match match in Regex.Matches(File.ReadAllText(FileName), "^Project\\(\"[^\"]*\"\\) = \"[^\"]*\", \"([^\"]*)\"", RegexOptions.Multiline))
            {
                AddFromFile(Path.Combine(Path.GetDirectoryName(FullName), match.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar)), false);
            }
        }

        /// <summary>
        /// Exclusive is ignored in this stub; in Visual Studio, true first closes the open
        /// solution.
        /// </summary>
        public Project AddFromFile(string FileName, bool Exclusive)
        {
            ProjectObject project = new ProjectObject(Path.GetFullPath(FileName));
            _projects.Add(project);
            return project;
        }

        public void SaveAs(string FileName)
        {
            FullName = Path.GetFullPath(FileName);
            StringBuilder sln = new StringBuilder("\r\nMicrosoft Visual Studio Solution File, Format Version 11.00\r\n# Visual Studio 2010\r\n");
            foreach (ProjectObject project in _projects)
            {
                sln.AppendFormat("Project(\"{0}\") = \"{1}\", \"{2}\", \"{3}\"\r\nEndProject\r\n",
                    project.Kind,
                    Path.GetFileNameWithoutExtension(project.ProjectFile),
                    ProjectObject.RelativePath(Path.GetDirectoryName(FullName), project.ProjectFile),
                    project.Property("ProjectGuid"));
            }
            // Only Project entries are written, with no Global section of configurations such as
            // Visual Studio writes.
            File.WriteAllText(FullName, sln.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// SaveFirst is ignored and nothing is saved, unlike Visual Studio when it is true.
        /// </summary>
        public void Close(bool SaveFirst)
        {
            _projects.Clear();
            FullName = "";
            IsOpen = false;
        }
    }

    /// <summary>
    /// A Visual C++ project over its .vcxproj's XML; as a DTE project its Object is itself
    /// </summary>
    public class ProjectObject : Project, VCProject
    {
        private static XNamespace _msbuild = "http://schemas.microsoft.com/developer/msbuild/2003";

        private XDocument _xml;

        public ProjectObject(string path)
        {
            ProjectFile = path;
            _xml = XDocument.Load(path);
        }

        public string Kind { get { return "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}"; } }

        public object Object { get { return this; } }

        public string ProjectFile { get; set; }

        public string keyword
        {
            get { return Property("Keyword"); }
            // Visual Studio lets keyword be set; this stub throws.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The first value of an MSBuild property in the project, null when it has none
        /// </summary>
        public string Property(string name)
        {
            XElement property = _xml.Root.Elements(_msbuild + "PropertyGroup").Elements(_msbuild + name).FirstOrDefault();
            return property == null ? null : property.Value;
        }

        public object Files
        {
            get
            {
                return new Collection(_xml.Root.Elements(_msbuild + "ItemGroup").Elements()
                    .Where(item => item.Name.LocalName == "ClCompile" || item.Name.LocalName == "ClInclude" || item.Name.LocalName == "None")
                    .Select(item => new VCFileObject(Path.Combine(Path.GetDirectoryName(ProjectFile), ((string)item.Attribute("Include")).Replace('\\', Path.DirectorySeparatorChar)))));
            }
        }

        public object AddFile(string bstrPath)
        {
            string extension = Path.GetExtension(bstrPath).ToLowerInvariant();
            XName itemName = _msbuild + (extension == ".c" || extension == ".cpp" ? "ClCompile" : extension == ".h" ? "ClInclude" : "None");
            XElement group = _xml.Root.Elements(_msbuild + "ItemGroup").FirstOrDefault(g => g.Elements(itemName).Any());
            if (group == null)
            {
                group = new XElement(_msbuild + "ItemGroup");
                _xml.Root.Add(group);
            }
            group.Add(new XElement(itemName, new XAttribute("Include", RelativePath(Path.GetDirectoryName(ProjectFile), Path.GetFullPath(bstrPath)))));
            return new VCFileObject(Path.GetFullPath(bstrPath));
        }

        public object Configurations
        {
            get
            {
                // Every configuration reads the first value of each property, whatever its
                // condition, unlike Visual Studio's values per configuration.
                return new Collection(_xml.Root.Elements(_msbuild + "ItemGroup").Elements(_msbuild + "ProjectConfiguration")
                    .Select(configuration => new VCConfigurationObject(this)));
            }
        }

        /// <summary>
        /// Filters and AddFilter throw in this stub, where Visual Studio supports them.
        /// </summary>
        public object Filters { get { throw new NotSupportedException(); } }

        public object AddFilter(string bstrFilterName)
        {
            throw new NotSupportedException();
        }

        public void Save()
        {
            _xml.Save(ProjectFile);
        }

        /// <summary>
        /// A path as Visual Studio writes it into .sln and .vcxproj files: relative, with backslashes
        /// </summary>
        public static string RelativePath(string fromDirectory, string path)
        {
            Uri from = new Uri(fromDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            return Uri.UnescapeDataString(from.MakeRelativeUri(new Uri(path)).ToString()).Replace('/', '\\');
        }
    }

    /// <summary>
    /// A configuration; all configurations read the project's own properties
    /// </summary>
    public class VCConfigurationObject : VCConfiguration
    {
        private ProjectObject _project;

        public VCConfigurationObject(ProjectObject project)
        {
            _project = project;
        }

        public string PrimaryOutput
        {
            get { return (_project.Property("TargetName") ?? Path.GetFileNameWithoutExtension(_project.ProjectFile)) + _project.Property("TargetExt"); }
        }

        /// <summary>
        /// Throws in this stub, where Visual Studio gives the configuration's tools.
        /// </summary>
        public object Tools { get { throw new NotSupportedException(); } }

        public ConfigurationTypes ConfigurationType
        {
            get
            {
                switch (_project.Property("ConfigurationType"))
                {
                    case "Makefile": return ConfigurationTypes.typeGeneric;
                    case "Application": return ConfigurationTypes.typeApplication;
                    case "DynamicLibrary": return ConfigurationTypes.typeDynamicLibrary;
                    case "StaticLibrary": return ConfigurationTypes.typeStaticLibrary;
                    default: return ConfigurationTypes.typeUnknown;
                }
            }
            set { throw new NotSupportedException(); }
        }
    }

    /// <summary>
    /// A file of a project
    /// </summary>
    public class VCFileObject : VCFile
    {
        public VCFileObject(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; private set; }

        public string Name { get { return Path.GetFileName(FullPath); } }

        public string Extension { get { return Path.GetExtension(FullPath); } }
    }

    /// <summary>
    /// A collection whose Item is 1-based
    /// </summary>
    public class Collection : IVCCollection
    {
        private List<object> _items;

        public Collection(IEnumerable<object> items)
        {
            _items = items.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public object Item(object Index)
        {
            // Only a number works in this stub; Visual Studio also takes a name, which
            // Convert.ToInt32 rejects.
            return _items[Convert.ToInt32(Index) - 1];
        }
    }
}
