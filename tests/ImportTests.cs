/*
 * Runs Program.Main end to end and checks the .sln and .vcxproj text it writes or the error text
 * it prints. xUnit builds a new instance for each test, so the constructor and Dispose wrap every
 * test with a fresh temporary folder holding a "hello" applet. The tests share process-wide state
 * (the current directory, an environment variable, Console.Error and Console.In), which is why the
 * assembly attribute turns off parallel runs.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talvavan.BREWMPVsPkg.Tests
{
    /// <summary>
    /// Runs the tool as its start does, against the stand-ins, in a folder of its own
    /// </summary>
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so this folder exists before it
        /// becomes the current directory. The "N" GUID format gives a unique name of 32 hex digits.
        /// </summary>
        private string _sRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brewmp-" + Guid.NewGuid().ToString("N"))).FullName;

        private string _sPreviousDirectory = Environment.CurrentDirectory;

        public ImportTests()
        {
            // Resolved from the test assembly's base directory, not the current one, and set
            // before any Main call reads it.
            Environment.SetEnvironmentVariable("BREWMP_TOOLSET", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "stubs"));
            // Every relative path below, in the tests and in the tool, resolves inside _sRoot.
            Environment.CurrentDirectory = _sRoot;
            MakeApplet("hello");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _sPreviousDirectory;
            // This runs after the directory is restored, so the folder is not the current
            // directory while it is deleted recursively.
            Directory.Delete(_sRoot, true);
        }

        /// <summary>
        /// A folder of applet sources whose startup class ID is defined in the .bid the .cif includes
        /// </summary>
        private static void MakeApplet(string name)
        {
            Directory.CreateDirectory(name);
            File.WriteAllText(Path.Combine(name, name + ".c"), "int main(void) { return 0; }\n");
            File.WriteAllText(Path.Combine(name, name + ".h"), "int main(void);\n");
            File.WriteAllText(Path.Combine(name, name + ".cif"), "#include \"" + name + ".bid\"\nApplet {\n   appletid = AEECLSID_APP,\n}\n");
            File.WriteAllText(Path.Combine(name, name + ".bid"), "#define AEECLSID_APP 0x0103A3F1\n");
        }

        /// <summary>
        /// Runs Main and returns what it wrote on standard error
        /// </summary>
        private static string Run(int expectedExitCode, params string[] args)
        {
            TextWriter error = Console.Error;
            StringWriter writer = new StringWriter();
            // Swapped in before Main runs and restored in finally, so a failed exit-code assert
            // still leaves Console.Error as it was.
            Console.SetError(writer);
            try
            {
                // A wrong exit code fails the test here, before callers inspect the returned text.
                Assert.Equal(expectedExitCode, Program.Main(args));
            }
            finally
            {
                Console.SetError(error);
            }
            return writer.ToString();
        }

        [Fact]
        public void ImportsIntoANewSolutionInTheSourceFolder()
        {
            Run(0, "-S", "hello");

            Assert.Contains("\"hello\", \"hello.vcxproj\"", File.ReadAllText("hello/hello.sln"));
            string project = File.ReadAllText("hello/hello.vcxproj");
            foreach (string file in new[] { "hello.c", "hello.h", "hello.cif", "hello.bid" })
            {
                Assert.Contains("Include=\"" + file + "\"", project);
            }
            // With no -T or -P given, the project records platform 1.0.4.
            Assert.Contains("<Keyword>Brew MP 1.0 App</Keyword>", project);
            Assert.Contains("<BrewMPPlatform>1.0.4</BrewMPPlatform>", project);
            Assert.Contains("<BrewMPStartupClassID>0x0103A3F1</BrewMPStartupClassID>", project);
        }

        [Fact]
        public void ImportsIntoATargetFolderUnderAGivenName()
        {
            MakeApplet("other");

            // A ';' separates several source folders. -D names a target that does not exist yet,
            // and -N gives the solution name.
            Run(0, "-S", "hello;other", "-D", "out/new", "-N", "Both");

            string solution = File.ReadAllText("out/new/Both.sln");
            Assert.Contains("\"hello\", \"hello.vcxproj\"", solution);
            Assert.Contains("\"other\", \"other.vcxproj\"", solution);
            // Projects written away from their sources point back to them with relative backslash
            // paths.
            Assert.Contains("Include=\"..\\..\\other\\other.c\"", File.ReadAllText("out/new/other.vcxproj"));
        }

        [Fact]
        public void AddsToAnExistingSolution()
        {
            MakeApplet("other");
            Run(0, "-S", "hello");

            // -A adds to the named solution. The project for "other" stays beside its sources and
            // is referenced relative to hello.sln.
            Run(0, "-A", "hello/hello.sln", "-S", "other");

            string solution = File.ReadAllText("hello/hello.sln");
            Assert.Contains("\"hello\", \"hello.vcxproj\"", solution);
            Assert.Contains("\"other\", \"..\\other\\other.vcxproj\"", solution);
        }

        [Fact]
        public void RecordsASimulatedOrAPhysicalTarget()
        {
            Run(0, "-S", "hello", "-T", "Simulator WVGA");
            string project = File.ReadAllText("hello/hello.vcxproj");
            Assert.Contains("<BrewMPTargetName>Simulator WVGA</BrewMPTargetName>", project);
            Assert.Contains("<BrewMPTargetType>Simulation</BrewMPTargetType>", project);

            Run(0, "-S", "hello", "-T", "phone", "-O");
            project = File.ReadAllText("hello/hello.vcxproj");
            Assert.Contains("<BrewMPTargetName>usb phone</BrewMPTargetName>", project);
            Assert.Contains("<BrewMPTargetType>Physical</BrewMPTargetType>", project);
        }

        [Fact]
        public void RecordsAnInstalledPlatformAndRefusesAnUnknownOne()
        {
            Run(0, "-S", "hello", "-P", "1.0.3");
            Assert.Contains("<BrewMPPlatform>1.0.3</BrewMPPlatform>", File.ReadAllText("hello/hello.vcxproj"));

            Assert.Contains(Resources.E_UnableToFindPlatform, Run(1, "-S", "hello", "-P", "9.9"));
        }

        [Fact]
        public void OverwritesAnExistingSolutionOnlyWhenAllowed()
        {
            Run(0, "-S", "hello");
            File.WriteAllText("hello/hello.sln", "kept");

            Assert.Contains(Resources.E_SlnAlreadyExists, Run(1, "-S", "hello"));
            // With -I the answer is read from Console.In. "n" gives exit code 1 and leaves the
            // file untouched.
            Console.SetIn(new StringReader("n\n"));
            Run(1, "-S", "hello", "-I");
            Assert.Equal("kept", File.ReadAllText("hello/hello.sln"));

            Console.SetIn(new StringReader("y\n"));
            Run(0, "-S", "hello", "-I");
            Assert.Contains("hello.vcxproj", File.ReadAllText("hello/hello.sln"));
            File.WriteAllText("hello/hello.sln", "kept");
            // -O overwrites with no prompt.
            Run(0, "-S", "hello", "-O");
            Assert.Contains("hello.vcxproj", File.ReadAllText("hello/hello.sln"));
        }

        [Fact]
        public void RefusesBadArguments()
        {
            Assert.Contains(Resources.E_SrcDirNotSpecified, Run(1));
            Assert.Contains(Resources.E_SourcePathDoesntExist, Run(1, "-S", "missing"));
            // The root of the temp folder's drive is refused as a source.
            Assert.Contains(Resources.E_InvalidSrcDir, Run(1, "-S", Path.GetPathRoot(_sRoot)));
            Assert.Contains(Resources.E_InvalidCharInSlnName, Run(1, "-S", "hello", "-N", "a/b"));
            // None of the refused calls left a solution behind.
            Assert.False(File.Exists("hello/hello.sln"));
        }
    }
}
