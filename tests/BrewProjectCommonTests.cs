/*
 * Tests BrewProjectCommon's rules for startup class IDs, symbol values, comment removal, number
 * parsing, include search, relative paths and directory creation, and how it tells kinds of
 * projects apart. Each test instance gets its own temporary folder, which Write fills with small
 * files and Dispose deletes with everything in it. The project tests take a solution from the
 * VisualStudio.DTE.10.0 automation object, write minimal .vcxproj files through LoadProject and
 * reach BrewProjectCommon methods that take interop interfaces through Call, by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Talvavan.BREWMPVsPkg.Tests
{
    /// <summary>
    /// The rules that the import rests on: class IDs, paths and telling projects apart
    /// </summary>
    public class BrewProjectCommonTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so tests do not share files; the N format
        /// gives 32 hex digits with no dashes.
        /// </summary>
        private string _sRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brewmp-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // Recursive, so the folder goes with all that a test wrote into it, even when the test
            // failed.
            Directory.Delete(_sRoot, true);
        }

        private string Write(string name, string contents)
        {
            string path = Path.Combine(_sRoot, name);
            // Makes parent folders such as app for "app/app.cif"; it does nothing when they
            // already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, contents);
            return path;
        }

        [Fact]
        public void StartupClassIDComesFromTheCifElseFromABid()
        {
            string cif = Write("app/app.cif", "appletid = 0x01020304,\n");
            string bid = Write("app/app.bid", "#define AEECLSID_APP 0x0A0B0C0D\n");
            // The cif wins although the bid is listed first: 0x01020304 rather than 0x0A0B0C0D.
            Assert.Equal(0x01020304u, BrewProjectCommon.GetStartupClassID(new ArrayList { bid, cif }, _sRoot, new ArrayList()));
            Assert.Equal(0x0A0B0C0Du, BrewProjectCommon.GetStartupClassID(new ArrayList { bid }, _sRoot, new ArrayList()));
            // This appletid is a symbol with no trailing comma; the expected 0 shows that neither
            // it nor the bid listed after it supplies the ID.
            string noComma = Write("other/other.cif", "version = 256\napplet { appletid = AEECLSID_APP }\n");
            Assert.Equal(0u, BrewProjectCommon.GetStartupClassID(new ArrayList { noComma, bid }, _sRoot, new ArrayList()));
        }

        [Fact]
        public void SymbolValuesAreReadFromDefinesAndAssignments()
        {
            // A #define and an assignment ending in ; are both matched, and the trailing //
            // comment and ; are not part of the value.
            string header = Write("app.h", "/* ids */\n#define AEECLSID_APP 0x0103A3F1 // the applet\nconst int AEECLSID_MOD = 0x0103A3F2;\n");
            Assert.Equal("0x0103A3F1", BrewProjectCommon.GetSymbolValue(header, "AEECLSID_APP"));
            Assert.Equal("0x0103A3F2", BrewProjectCommon.GetSymbolValue(header, "AEECLSID_MOD"));
            // An absent symbol gives "", not null.
            Assert.Equal("", BrewProjectCommon.GetSymbolValue(header, "AEECLSID_NONE"));
        }

        [Fact]
        public void CommentsAreRemovedByFileKind()
        {
            // A .cif uses -- line comments and --[ ] blocks; each comment goes up to its newline,
            // leaving the space before it.
            Assert.Equal("a \nb \n", BrewProjectCommon.GetStringWithoutComments("a --[block]\nb -- line\n", ".cif"));
            Assert.Equal("a \nb \n", BrewProjectCommon.GetStringWithoutComments("a /* block */\nb // line\n", ".c"));
            // An extension with no comment rules keeps the text unchanged.
            Assert.Equal("a // kept", BrewProjectCommon.GetStringWithoutComments("a // kept", ".txt"));
        }

        [Fact]
        public void NumbersAreDecimalBeforeHexadecimal()
        {
            uint value;
            // Decimal is tried first, so "100" gives 100, not 0x100 = 256.
            Assert.True(BrewProjectCommon.GetNumericValue("100", out value));
            Assert.Equal(100u, value);
            Assert.True(BrewProjectCommon.GetNumericValue("0x1F", out value));
            Assert.Equal(0x1Fu, value);
            // A symbol name is not a number, so the result is false.
            Assert.False(BrewProjectCommon.GetNumericValue("AEECLSID_APP", out value));
        }

        [Fact]
        public void AppletIDsAreListedFromACif()
        {
            // The line commented out with -- is skipped, and symbol and number IDs are both
            // listed, in file order.
            string cif = Write("two.cif", "-- appletid = 0x9,\nappletid = AEECLSID_ONE,\nappletid = 0x2,\n");
            Assert.Equal(new List<string> { "AEECLSID_ONE", "0x2" }, BrewProjectCommon.GetAppletIDsInCif(cif));
        }

        [Fact]
        public void IncludesAreFoundInAnIncludeFolderNamedByAVariable()
        {
            string header = Write("sdk/inc/AEEShell.h", "");
            string source = Write("app/app.c", "#include <AEEShell.h>\n");
            // Sets the variable for the whole process, so that $(BREWMP_TEST_SDK) in the include
            // folder expands to sdk and AEEShell.h is found in sdk/inc.
            Environment.SetEnvironmentVariable("BREWMP_TEST_SDK", Path.Combine(_sRoot, "sdk"));
            ArrayList files = BrewProjectCommon.GetIncludeFiles(source, Path.Combine(_sRoot, "app"), new ArrayList { "$(BREWMP_TEST_SDK)" + Path.DirectorySeparatorChar + "inc" });
            // GetFullPath makes another form of the same path compare equal.
            Assert.Equal(header, Path.GetFullPath((string)files.Cast<object>().Single()));
        }

        [Fact]
        public void RelativePathsClimbToTheCommonRoot()
        {
            char s = Path.DirectorySeparatorChar;
            string root = s + "work";
            // From /work/a/b to /work/x/f.h: two levels up to /work, then down, giving
            // ../../x/f.h.
            Assert.Equal(string.Join(s.ToString(), "..", "..", "x", "f.h"), BrewProjectCommon.GetRelativePath(root + s + "a" + s + "b", root + s + "x" + s + "f.h"));
            // A file below the folder starts with a . step.
            Assert.Equal(string.Join(s.ToString(), ".", "sub", "f.h"), BrewProjectCommon.GetRelativePath(root, root + s + "sub" + s + "f.h"));
            // With only the root in common, the expected result is other/f.h, with no .. steps.
            Assert.Equal(string.Join(s.ToString(), "other", "f.h"), BrewProjectCommon.GetRelativePath(root, s + "other" + s + "f.h"));
        }

        [Fact]
        public void CreateDirectoryMakesTheMissingParents()
        {
            // Three levels, none of which exist beforehand.
            string directory = Path.Combine(_sRoot, "out", "new", "deep");
            BrewProjectCommon.CreateDirectory(directory);
            Assert.True(Directory.Exists(directory));
        }

        /// <summary>
        /// Writes a .vcxproj with the given files and loads it through the stand-in automation server
        /// </summary>
        private static dynamic LoadProject(dynamic solution, string directory, string keyword, string configurationType, string targetExt, params string[] files)
        {
            // A GUID name lets several projects share one folder.
            string path = Path.Combine(directory, Guid.NewGuid().ToString("N") + ".vcxproj");
            // One Debug|Win32 configuration, Keyword, ConfigurationType and TargetExt in one
            // PropertyGroup, and each given file as a None item.
            File.WriteAllText(path, "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">"
                + "<ItemGroup><ProjectConfiguration Include=\"Debug|Win32\" /></ItemGroup>"
                + "<PropertyGroup><Keyword>" + keyword + "</Keyword><ConfigurationType>" + configurationType + "</ConfigurationType><TargetExt>" + targetExt + "</TargetExt></PropertyGroup>"
                + "<ItemGroup>" + string.Concat(files.Select(file => "<None Include=\"" + file + "\" />")) + "</ItemGroup></Project>");
            return solution.AddFromFile(path, false);
        }

        /// <summary>
        /// Calls a BrewProjectCommon method whose parameter is one of the program's interop interfaces
        /// </summary>
        private static object Call(string method, string parameterType, object argument)
        {
            // Matching the first parameter's type name as well as the method name keeps a method
            // of the same name with another parameter type from being picked; Single throws when
            // none or several match.
            return typeof(BrewProjectCommon).GetMethods()
                .Single(m => m.Name == method && m.GetParameters()[0].ParameterType.Name == parameterType)
                .Invoke(null, new[] { argument });
        }

        [Fact]
        public void ProjectsAreToldApartByKeywordFilesAndConfiguration()
        {
            // Create starts the solution empty in the test's own folder.
            dynamic solution = ((dynamic)Microsoft.VisualBasic.Interaction.CreateObject("VisualStudio.DTE.10.0", "")).Solution;
            solution.Create(_sRoot, "kinds");

            dynamic app = LoadProject(solution, _sRoot, "Brew MP 1.0 App", "DynamicLibrary", ".dll");
            // No keyword, but a .cif file and a .mod1 extension; it is expected to count as both
            // BREW MP and MOD1.
            dynamic cifOnly = LoadProject(solution, _sRoot, "", "DynamicLibrary", ".mod1", "app.cif");
            // No keyword, no cif and a .mod1 extension: expected to be neither BREW MP, nor MOD1,
            // nor a makefile project.
            dynamic plain = LoadProject(solution, _sRoot, "", "Makefile", ".mod1", "main.c");
            // The MOD1 keyword counts even though TargetExt is .dll.
            dynamic mod1 = LoadProject(solution, _sRoot, "Brew MP 1.0 MOD1", "Makefile", ".dll");
            dynamic test = LoadProject(solution, _sRoot, "Brew MP 1.0 OAT Module", "Application", ".exe");

            Assert.True((bool)Call("IsBrewMPProject", "Project", app));
            Assert.True((bool)Call("IsBrewMPProject", "Project", cifOnly));
            Assert.False((bool)Call("IsBrewMPProject", "Project", plain));

            Assert.True((bool)Call("IsMod1Project", "VCProject", mod1.Object));
            Assert.True((bool)Call("IsMod1Project", "VCProject", cifOnly.Object));
            Assert.False((bool)Call("IsMod1Project", "VCProject", app.Object));
            Assert.False((bool)Call("IsMod1Project", "VCProject", plain.Object));

            // A Makefile ConfigurationType alone is not enough: plain has it too, yet only mod1 is
            // expected to be true.
            Assert.True((bool)Call("IsMakefileProject", "VCProject", mod1.Object));
            Assert.False((bool)Call("IsMakefileProject", "VCProject", app.Object));
            Assert.False((bool)Call("IsMakefileProject", "VCProject", plain.Object));

            // Told apart by the OAT Module keyword, not by the Application type.
            Assert.True((bool)Call("IsTestModuleProject", "VCProject", test.Object));
            Assert.False((bool)Call("IsTestModuleProject", "VCProject", app.Object));
        }

        [Fact]
        public void SolutionAppletIDsComeFromCifsElseFromBidSymbols()
        {
            // one names its applet by a symbol in a cif; two has no cif, only a bid whose
            // AEECLSID_ define is expected and whose other define is not.
            Write("one/one.cif", "appletid = AEECLSID_ONE,\n");
            Write("two/two.bid", "#define AEECLSID_TWO 0x2\n#define TWO_NAME \"two\"\n");
            dynamic solution = ((dynamic)Microsoft.VisualBasic.Interaction.CreateObject("VisualStudio.DTE.10.0", "")).Solution;
            solution.Create(_sRoot, "ids");
            LoadProject(solution, Path.Combine(_sRoot, "one"), "Brew MP 1.0 App", "DynamicLibrary", ".dll", "one.cif");
            LoadProject(solution, Path.Combine(_sRoot, "two"), "Brew MP 1.0 App", "DynamicLibrary", ".dll", "two.bid");

            // IDs come in project order, and symbols are returned as names, not as their values.
            Assert.Equal(new List<string> { "AEECLSID_ONE", "AEECLSID_TWO" }, Call("GetSolutionAppletIDs", "Solution", solution));
        }
    }
}
