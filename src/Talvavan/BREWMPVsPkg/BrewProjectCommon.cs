using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;

namespace Talvavan.BREWMPVsPkg
{
    internal static class BrewProjectCommon
    {
        private static StringComparison _stringComparison = StringComparison.InvariantCulture;
        private static CultureInfo _cultureInfo = CultureInfo.InvariantCulture;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder shortPath, int shortPathLength);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetLongPathName([MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder longPath, int longPathLength);

        private static string VCPROJECT_GUID = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";


        public static IWin32Window GetVSWindow(DTE dte)
        {
            return new VSWindow(dte);
        }

        /// <summary>
        /// Return all the files in a directory and subdirectories
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="list"></param>
        /// <returns>all the files in a directory</returns>
        public static ArrayList GetAllFiles(string dir, ArrayList list)
        {
            string[] fileEntries = Directory.GetFiles(dir);
            foreach (string fileName in fileEntries)
            {
                list.Add(fileName);
            }

            string[] fileDirectories = Directory.GetDirectories(dir);
            foreach (string subdir in fileDirectories)
            {
                list = GetAllFiles(subdir, list);
            }
            return list;
        }


        /// <summary>
        /// This function will the directory and create all the parent directories
        /// requried to create the directory specified by 'dir'. As this function uses
        /// recursion the length of the path that can be specified is restricted to
        /// 'MAX_PATH'. This should not be a serious restriction as it is applicable
        /// only to relative paths.
        /// </summary>
        /// <param name="directory">absolute or relative path of the directory to create.</param>
        public static void CreateDirectory(string directory)
        {
            try
            {
                // For a path with no separator, LastIndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException. The catch below then creates that directory itself,
                // and ends the recursion at the root, where the parent is empty.
                string parentDirectory = directory.Substring(0, directory.LastIndexOf(Path.DirectorySeparatorChar));

                if (!Directory.Exists(parentDirectory))
                    CreateDirectory(parentDirectory);

                Directory.CreateDirectory(directory);
            }
            catch (ArgumentOutOfRangeException)
            {
                if (directory != "")
                    Directory.CreateDirectory(directory);
            }
        } // end BrewProjectCommon.CreateDirectory()

        public static bool IsBrewMPProject(VCProject vcProj)
        {
            // In VS 2013 with BREW MP 1, some projects do not have their keywords set correctly. Resort to looking
            // for specific files.
            bool isBrewMPProject = false;

            // The keyword check is a fast path. Projects without the keyword are recognized by
            // carrying a .cif file or one of the generated AEEAppGen.c / AEEModGen.c sources.
            if (!string.IsNullOrEmpty(vcProj.keyword) && vcProj.keyword.Contains("Brew MP 1.0"))
            {
                return true;
            }
            try
            {
                foreach (VCFile file in (IVCCollection)vcProj.Files)
                {
                    if (file.Extension.ToUpper(CultureInfo.InvariantCulture) == ".CIF" || 
                        file.Name.ToUpper(CultureInfo.InvariantCulture) == "AEEAPPGEN.C" || 
                        file.Name.ToUpper(CultureInfo.InvariantCulture) == "AEEMODGEN.C")
                    {
                        return true;
                    }
                }
            }
            catch (InvalidCastException)
            {
                isBrewMPProject = false;
            }

            return isBrewMPProject;
        } // end BrewProjectCommon.IsBrewMPProject()

        public static bool IsBrewMPProject(Project project)
        {
            // Only Visual C++ projects are checked. Other project kinds, such as solution folders,
            // do not expose a VCProject through Object and return false here.
            if (project.Kind == VCPROJECT_GUID)
            {
                return (IsBrewMPProject((VCProject)project.Object));
            }
            return false;
        }

        public static bool IsMod1Project(VCProject vcProj)
        {
            if (IsBrewMPProject(vcProj))
            {
                if (!string.IsNullOrEmpty(vcProj.keyword))
                {
                    if (vcProj.keyword.Contains("Brew MP ") && vcProj.keyword.Contains("MOD1"))
                        return true;
                }
                // In VS 2013, the keyword is not set correctly for a BREW MP project, so
                // find out whether or not this is a MOD1 project by checking the config
                // out filename extension.
                else
                {
                    try
                    {
                        {
                            IVCCollection configs = (IVCCollection)vcProj.Configurations;
                            // Item is 1-based in the VC project model. Only the first
                            // configuration's output extension or type decides the result.
                            VCConfiguration config = (VCConfiguration)configs.Item(1);
                            string configOutput = config.PrimaryOutput;
                            if (!string.IsNullOrEmpty(configOutput))
                            {
                                // ToLower here uses the current culture, unlike the invariant
                                // comparisons above.
                                if (configOutput.ToLower().EndsWith(".dll1") || configOutput.ToLower().EndsWith(".mod1"))
                                    return true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        public static bool IsMakefileProject(VCProject vcProj)
        {
            if (IsBrewMPProject(vcProj))
            {
                try
                {
                    IVCCollection configs = (IVCCollection)vcProj.Configurations;
                    VCConfiguration config = (VCConfiguration)configs.Item(1);
                    // Generic or unknown configuration types are what a makefile project reports,
                    // and there is no compiler/linker configuration to inspect.
                    if (config.ConfigurationType == ConfigurationTypes.typeGeneric || config.ConfigurationType == ConfigurationTypes.typeUnknown)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns if this is an OAT Module or a CTF module
        /// </summary>
        /// <param name="vcProj"></param>
        public static bool IsTestModuleProject(VCProject vcProj)
        {
            if (!string.IsNullOrEmpty(vcProj.keyword) && vcProj.keyword.Contains("Brew MP "))
            {
                if (vcProj.keyword.Contains("OAT Module") || vcProj.keyword.Contains("CTF Module") || vcProj.keyword.Contains("UITF Module") || vcProj.keyword.Contains("CTFA Module"))
                    return true;
            }
            return false;
        }

        public static string GetRelativePath(string pathRelativeTo, string pathToConvert)
        { // NOTE: THIS FUNCTIONS WHEN THE GIVEN PATHS ARE FULLY QUALIFIED NOT PARTIALLY QUALIFIED 
            string relativePath;
            string[] pathDirectories;
            string[] convertedPathDirectories;
            int commonDirectories;
            int minLength;
            string lastCommonDirectoryPath;
            int count;
            int count1;
            int count2;

            // Remove seperators at start and end so that code below does not have to deal with this scenario
            pathRelativeTo = pathRelativeTo.Trim(Path.DirectorySeparatorChar);
            // Both paths must be absolute. Trimming separators means a leading "\\" on a UNC path
            // is dropped before splitting.
            pathDirectories = pathRelativeTo.Split(Path.DirectorySeparatorChar);

            pathToConvert = pathToConvert.Trim(Path.DirectorySeparatorChar);
            convertedPathDirectories = pathToConvert.Split(Path.DirectorySeparatorChar);

            commonDirectories = 0;
            minLength = 0;
            lastCommonDirectoryPath = "";

            if (pathDirectories.Length <= convertedPathDirectories.Length)
            {
                minLength = pathDirectories.Length;
            }
            else
            {
                minLength = convertedPathDirectories.Length;
            }
            for (count = 0; count < minLength; count++)
            {
                // Segments are compared case-insensitively to match Windows file system rules.
                if (pathDirectories[count].ToUpper() != convertedPathDirectories[count].ToUpper())
                {
                    break;
                }
                commonDirectories++;
            }
            // With no common root, such as different drives, the path is returned unchanged apart
            // from trimmed separators.
            if (commonDirectories > 0)
            {
                // One ".." is added for each remaining directory of the base path. For example,
                // base C:\a\b\c and target C:\a\x\f.h share 1 segment, giving "..\..\x\f.h".
                for (count1 = commonDirectories; count1 < pathDirectories.Length; count1++)
                {
                    if (count1 > commonDirectories)
                        lastCommonDirectoryPath += Path.DirectorySeparatorChar;

                    lastCommonDirectoryPath += "..";
                }
                // When the base is itself an ancestor of the target, the result starts with ".",
                // as in ".\sub\f.h".
                if (lastCommonDirectoryPath.Length == 0)
                    lastCommonDirectoryPath = ".";

                for (count2 = commonDirectories; count2 < convertedPathDirectories.Length; count2++)
                {
                    lastCommonDirectoryPath += Path.DirectorySeparatorChar;
                    lastCommonDirectoryPath += convertedPathDirectories[count2];
                }
            }
            else
            {
                lastCommonDirectoryPath = pathToConvert;
            }

            relativePath = lastCommonDirectoryPath;
            return relativePath;
        }


        /// <summary>
        /// This function will return the value of the sSymbolicName initialized in the text that resides
        /// in the file stated by sFilePath. If the Symbolic name is defined as done in C style programming
        /// with #define then the comments included in the value provided is removed. But there is no easy
        /// way of removing comments for all situations, therefore some comments are still present.
        /// If the Symbolic name is not defined using #defined, then any comments provided at the end of 
        /// line in which the //value of the symbol is provided, are removed. 
        /// Comments of the form /* */ provided on a line other then the line containing the value of 
        /// symbol are not to removed.
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="sSymbolicName"></param>
        public static string GetSymbolValue(String sFilePath, String sSymbolicName)
        {
            // An emty string is a valid return value, so set it to the value for not found.
            string retSymbolValue = "";
            Regex cDefSymbol = null;
            Regex cppSymbol = null;

            if (File.Exists(sFilePath))
            {
                string sFileContents = File.ReadAllText(sFilePath);

                // remove comments according to the file extension.
                if (sFilePath.Contains("."))
                {
                    // The extension is taken from the last '.', which may lie in a directory name
                    // when the file itself has no extension.
                    sFileContents = BrewProjectCommon.GetStringWithoutComments(sFileContents, sFilePath.Substring(sFilePath.LastIndexOf(".")));
                }
                else
                {
                    sFileContents = BrewProjectCommon.GetStringWithoutComments(sFileContents, "");
                }

                // sSymbolicName is inserted into the pattern without escaping, so a name
                // containing regex metacharacters changes what is matched. The value runs lazily
                // up to the first newline after the name, and [^\S\n] keeps the separators on the
                // same line as the #define.
                cDefSymbol = new Regex(@"(#define)[^\S\n]+(" + sSymbolicName + @")[^\S\n]+(.*?)(\n)", RegexOptions.Compiled);
                // This fallback catches assignments such as "name = value;" or a line ending in a
                // newline. The name is not anchored, so a symbol whose name ends with
                // sSymbolicName also matches.
                cppSymbol = new Regex(@"(" + sSymbolicName + @")(\s*?)=(\s*?)(.*?)(;|\n)", RegexOptions.Compiled);

                Match cMatch = cDefSymbol.Match(sFileContents);

                if (cMatch.Success)
                {
                    // The matched text is re-matched to find the "#define NAME " prefix so that
                    // Replace can strip it and leave only the value.
                    Regex cDefine = new Regex(@"(#define)[^\S\n]+(" + sSymbolicName + @")[^\S\n]+", RegexOptions.Compiled);
                    retSymbolValue = cMatch.Value;
                    Match cDefineMatch = cDefine.Match(retSymbolValue);
                    // Replace removes every occurrence of the prefix text, not just the first, so
                    // a value that repeats the prefix is shortened as well.
                    retSymbolValue = retSymbolValue.Replace(cDefineMatch.Value, "");
                    retSymbolValue = retSymbolValue.Trim();
                }
                else
                {
                    cMatch = cppSymbol.Match(sFileContents);
                    if (cMatch.Success)
                    {
                        Regex cppCmp = new Regex(@"(" + sSymbolicName + @")(\s*?)=(\s*?)", RegexOptions.Compiled);
                        retSymbolValue = cMatch.Value;
                        Match cppMatch = cppCmp.Match(retSymbolValue);
                        retSymbolValue = retSymbolValue.Replace(cppMatch.Value, "");
                        retSymbolValue = retSymbolValue.Trim();

                        // After trimming, a value of one character or less, including a bare ";",
                        // counts as not found and returns an empty string.
                        if (retSymbolValue.Length > 1)
                        {
                            // Only one trailing ';' or ',' is removed. For example "0x0103A3F1;"
                            // becomes "0x0103A3F1".
                            if (retSymbolValue.EndsWith(";") || retSymbolValue.EndsWith(","))
                            {
                                retSymbolValue = retSymbolValue.Substring(0, retSymbolValue.Length - 1);
                            }
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            return retSymbolValue;
        }

        /// <summary>
        /// This will remove the comments from the file type indicated by sFileExt
        /// </summary>
        /// <param name="sContent">content of the file as a string</param>
        /// <param name="sFileExt">extension of the file where sContent lies</param>
        /// <returns>string without comments</returns>
        public static string GetStringWithoutComments(String sContent, String sFileExt)
        {
            String ret = sContent;
            String sCif_Comm = @"--";
            String sCif_BlkCom_s = @"--\[";
            String sCif_BlkCom_e = @"\]";
            String sCpp_Comm = @"//";
            String sCpp_BlkCom_s = @"/\*";
            String sCpp_BlkCom_e = @"\*/";

            if (sFileExt.ToLower() == ".cif")
            {
                if (ret.Contains("--["))
                {
                    // The character class [^\]] stops the block at the first ']', so a "--[" block
                    // whose text contains ']' is only partly removed.
                    Regex header_blkComm = new Regex(sCif_BlkCom_s + @"([^" + sCif_BlkCom_e + @"]*?)" + sCif_BlkCom_e, RegexOptions.Compiled);
                    ret = header_blkComm.Replace(ret, "");
                }
                if (ret.Contains("--"))
                {
                    // Whole-line "--" comments are replaced with "\n" so that line structure stays
                    // intact for the newline-terminated patterns in GetSymbolValue. The second
                    // pattern catches a trailing comment on a last line that has no newline.
                    Regex commLine = new Regex(sCif_Comm + @"(.*?)\n", RegexOptions.Compiled);
                    Regex commEnd = new Regex(sCif_Comm + @"(.*?)$", RegexOptions.Compiled);
                    ret = commLine.Replace(ret, "\n");
                    ret = commEnd.Replace(ret, "");
                }
            }
            else if (sFileExt.ToLower() == ".c" || sFileExt.ToLower() == ".h" || sFileExt.ToLower() == ".cpp" || sFileExt.ToLower() == ".idl" || sFileExt.ToLower() == ".bid")
            {
                if (ret.Contains("/*"))
                {
                    Regex header_blkComm = new Regex(sCpp_BlkCom_s + @"(.*?)" + sCpp_BlkCom_e, RegexOptions.Compiled | RegexOptions.Singleline);
                    ret = header_blkComm.Replace(ret, "");
                }

                if (ret.Contains("//"))
                {
                    // Line comments are handled after block comments. Any other extension,
                    // including an empty one, is returned unchanged.
                    Regex commLine = new Regex(sCpp_Comm + @"(.*?)\n", RegexOptions.Compiled);
                    Regex commEnd = new Regex(sCpp_Comm + @"(.*?)$", RegexOptions.Compiled);
                    ret = commLine.Replace(ret, "\n");
                    ret = commEnd.Replace(ret, "");
                }
            }
            return ret;
        }


        /// <summary>
        /// Parses a decimal or hexadecimal value. Returns false if the value is not numeric.
        /// </summary>
        /// <param name="sValue"></param>
        public static bool GetNumericValue(String sValue, out uint clsID)
        {
            clsID = 0;

            if (sValue == null || sValue == "")
                return false;
            try
            {
                // Decimal is tried first, so an all-digit string such as "100" is read as decimal
                // 100 and never as hexadecimal 0x100. Only strings that fail to parse as decimal
                // fall through to base 16. Convert.ToUInt32 with base 16 accepts an optional "0x"
                // prefix.
                if (uint.TryParse(sValue, out clsID) == false)
                {
                    // A non-numeric symbol name raises FormatException here and yields false. A
                    // value above uint.MaxValue raises OverflowException.
                    clsID = System.Convert.ToUInt32(sValue, 16);
                    return true;
                }
                return true;
            }
            catch (System.FormatException)
            {
                return false;
            }
            catch (System.ArgumentException)
            {
                return false;
            }
            catch (System.OverflowException)
            {
                return false;
            }
        }

        /// <summary>
        /// Collect the Applet IDs for all projects in a solution.
        /// </summary>
        /// <param name="solution">Parent solution</param>
        public static List<string> GetSolutionAppletIDs(Solution solution)
        {
            List<string> appletIDs = new List<string>();
            foreach (Project project in solution.Projects)
            {
                if (IsBrewMPProject(project))
                {
                    // Only projects accepted by IsBrewMPProject reach this point, and for them
                    // Object is a VCProject.
                    VCProject vcProj = (VCProject)project.Object;
                    IVCCollection projectFiles = (IVCCollection)vcProj.Files;
                    bool bFoundCif = false;
                    foreach (VCFile vcFile in projectFiles)
                    {
                        if (vcFile.Extension.ToLower() == ".cif")
                        {
                            bFoundCif = true;
                            List<string> cifAppletIDs = BrewProjectCommon.GetAppletIDsInCif(vcFile.FullPath);
                            if (cifAppletIDs.Count > 0)
                            {
                                foreach (string appletID in cifAppletIDs)
                                {
                                    if (!appletIDs.Contains(appletID))
                                    {
                                        appletIDs.Add(appletID);
                                    }
                                }
                            }
                        }
                    }
                    // Projects without a .cif take IDs from #define lines in .bid files, but only
                    // when the keyword contains "App".
                    if (!bFoundCif)
                    {
                        // This is a V1 project
                        foreach (VCFile vcFile in projectFiles)
                        {
                            if (vcProj.keyword != null && vcProj.keyword.Contains("App") && vcFile.Extension.ToLower() == ".bid" && File.Exists(vcFile.FullPath))
                            {
                                String sFileContent = File.ReadAllText(vcFile.FullPath);
                                if (sFileContent.Contains("#define"))
                                {

                                    sFileContent = sFileContent.Substring(sFileContent.IndexOf("#define"));
                                    string[] stringSeparator = new string[] { "#define" };
                                    // Splitting on "#define" gives one entry per definition. Only
                                    // the first line of each entry is kept, so any continuation
                                    // text is ignored.
                                    string[] sDefineArray = sFileContent.Split(stringSeparator, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (string sDefine in sDefineArray)
                                    {
                                        string sValue = sDefine.Trim();
                                        if (sValue.Contains("\n"))
                                        {
                                            sValue = sValue.Substring(0, sValue.IndexOf("\n")).Trim();
                                        }
                                        sValue = GetStringWithoutComments(sValue, ".bid");
                                        string sSymbol = "";
                                        string sSymbolValue = "";
                                        if (sValue.Contains(" "))
                                        {
                                            sSymbol = sValue.Substring(0, sValue.IndexOf(" ")).Trim();
                                            sSymbolValue = sValue.Substring(sValue.IndexOf(" ")).Trim();

                                        }
                                        // When both a space and a tab are present, the tab split
                                        // wins because it runs last.
                                        if (sValue.Contains("\t"))
                                        {
                                            sSymbol = sValue.Substring(0, sValue.IndexOf("\t")).Trim();
                                            sSymbolValue = sValue.Substring(sValue.IndexOf("\t")).Trim();
                                        }

                                        uint clsIDFromIDL = 0;
                                        // Only defines whose value parses as a number are
                                        // collected, and the symbol name is what gets stored, not
                                        // its value. A duplicate name across projects is added
                                        // once.
                                        if (GetNumericValue(sSymbolValue, out clsIDFromIDL))
                                        {
                                            if (!appletIDs.Contains(sSymbol))
                                            {
                                                appletIDs.Add(sSymbol);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

            return appletIDs;
        }


        internal static List<string> GetAppletIDsInCif(string cifFilePath)
        {
            List<string> appletIDs = new List<string>();
            if (File.Exists(cifFilePath))
            {
                string sFileContents = File.ReadAllText(cifFilePath);
                sFileContents = BrewProjectCommon.GetStringWithoutComments(sFileContents, ".cif");
                // The value must be followed by a comma. A final appletid entry without one is not
                // found.
                Regex cAppletIdExpression = new Regex(@"appletid(\s*?)=(\s*?)(\S*?)(\s*?),", RegexOptions.Compiled);
                MatchCollection matches = cAppletIdExpression.Matches(sFileContents);
                foreach (Match match in matches)
                {
                    // A Match has a single capture here, so this inner loop runs once per match.
                    foreach (System.Text.RegularExpressions.Capture capture in match.Captures)
                    {
                        string sAppletID = match.Value;
                        Regex cAppletID = new Regex(@"appletid(\s*?)=(\s*?)", RegexOptions.Compiled);
                        Match cMatch = cAppletID.Match(sAppletID);
                        sAppletID = sAppletID.Replace(cMatch.Value, "");
                        // The length check keeps a lone "," from producing an empty ID.
                        if (sAppletID.EndsWith(",") && sAppletID.Length > 1)
                        {
                            sAppletID = sAppletID.Substring(0, sAppletID.Length - 1).Trim();
                            appletIDs.Add(sAppletID);
                        }
                    }
                }
            }
            return appletIDs;
        }

        /// <summary>
        /// This function will return the appletID of the applet dentoted as the startup applet or modules
        /// entry point
        /// </summary>
        /// <param name="files">files of the project</param>
        /// <param name="sProjectDir">the directory of the project file</param>
        /// <param name="includeDirectories">directories searched for included files</param>
        public static uint GetStartupClassID(ArrayList files, String sProjectDir, ArrayList includeDirectories)
        {
            uint classID = 0;
            String sClsID_Symb = "";

            bool bCifAppletIDFound = false;

            foreach (object o in files)
            {
                string sFilePath = o.ToString();
                // Only the first existing .cif file is used. Once it is found, the loop breaks and
                // the .bid fallback is skipped, even if no ID resolved, in which case 0 is
                // returned.
                if (sFilePath.ToLower(_cultureInfo).EndsWith(".cif", _stringComparison) && File.Exists(sFilePath))
                {

                    string sCifContents = File.ReadAllText(sFilePath);
                    sCifContents = GetStringWithoutComments(sCifContents, ".cif");

                    Regex cappletidExpression = new Regex(@"appletid(\s*?)=(\s*?)(\S*?)(\s*?),", RegexOptions.Compiled);
                    Match cMatch = cappletidExpression.Match(sCifContents);
                    if (cMatch.Success)
                    {
                        sClsID_Symb = cMatch.Value;
                        Regex cnameExpression = new Regex(@"appletid(\s*?)=(\s*?)", RegexOptions.Compiled);
                        Match namematch = cnameExpression.Match(sClsID_Symb);
                        sClsID_Symb = sClsID_Symb.Replace(namematch.Value, "");
                        if (sClsID_Symb.EndsWith(",") && sClsID_Symb.Length > 1)
                        {
                            sClsID_Symb = sClsID_Symb.Substring(0, sClsID_Symb.Length - 1).Trim();
                        }
                    }
                    // The appletid value is tried first as a literal number, then as a symbol
                    // defined in the .cif itself, and then in the files the .cif includes, in
                    // include order.
                    if (BrewProjectCommon.GetNumericValue(sClsID_Symb, out classID))
                    {
                        return classID;
                    }

                    // When there is no appletid match, sClsID_Symb is empty and no symbol is looked up.
                    string sClsIdValue = sClsID_Symb != "" ? GetSymbolValue(sFilePath, sClsID_Symb) : "";
                    if (BrewProjectCommon.GetNumericValue(sClsIdValue, out classID))
                    {
                        return classID;
                    }

                    // The AppletID is defined as a numeric value in one of the included header or bid
                    // files. 
                    if (sClsID_Symb != "")
                    {
                        ArrayList includedFiles = GetIncludeFiles(sFilePath, sProjectDir,  includeDirectories);
                        {
                            for (int count = 0; count < includedFiles.Count; count++)
                            {
                                sClsIdValue = BrewProjectCommon.GetSymbolValue(includedFiles[count].ToString(), sClsID_Symb);
                                if (BrewProjectCommon.GetNumericValue(sClsIdValue, out classID))
                                {
                                    return classID;
                                }
                            }
                        }
                    }
                    bCifAppletIDFound = true;
                    break;
                }
            }

            // This will succeed in a V1 project
            if (!bCifAppletIDFound)
            {
                foreach (string sFilePath in files)
                {
                    if (sFilePath.ToLower().EndsWith(".bid") && File.Exists(sFilePath))
                    {
                        string sFileContents = File.ReadAllText(sFilePath);
                        if (sFileContents.Contains("#define"))
                        {
                            sFileContents = sFileContents.Substring(sFileContents.IndexOf("#define"));
                            string[] stringSeparator = new string[] { "#define" };
                            string[] sDefineArray = sFileContents.Split(stringSeparator, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string sDefine in sDefineArray)
                            {
                                string sValue = sDefine.Trim();
                                if (sValue.Contains("\n"))
                                {
                                    sValue = sValue.Substring(0, sValue.IndexOf("\n")).Trim();
                                }
                                sValue = BrewProjectCommon.GetStringWithoutComments(sValue, ".bid");
                                if (sValue.Contains(" "))
                                {
                                    sValue = sValue.Substring(sValue.IndexOf(" ")).Trim();
                                }
                                if (sValue.Contains("\t"))
                                {
                                    sValue = sValue.Substring(sValue.IndexOf("\t")).Trim();
                                }
                                // The first .bid #define with a numeric value wins, whatever its
                                // name.
                                if (BrewProjectCommon.GetNumericValue(sValue, out classID))
                                {
                                    return classID;
                                }
                            }
                        }
                    }
                }
            }

            // 0 means no class ID was found. A failed GetNumericValue always leaves classID at 0.
            return classID;
        }




        /// <summary>
        /// returns an ArrayList of all the included Files in the directory.
        /// </summary>
        /// <param name="sFilePath">path to the file that needs to be parsed for included header or bid files</param>
        /// <param name="sProjectDir">path to the directory where the file lies</param>
        public static ArrayList GetIncludeFiles(String sFilePath, String sProjectDir, ArrayList includePaths)
        {
            ArrayList includeFiles = new ArrayList();

            if (File.Exists(sFilePath))
            {
                string sFileContents = File.ReadAllText(sFilePath);

                if (sFileContents.Contains("include"))
                {
                    // This lets you identify header file names between double quotes, "" or in between <>
                    string sQuote = "\"";
                    // The include regex runs on the text after comments are stripped, but the
                    // "include" precheck uses the raw text.
                    Regex headerExpression = new Regex(@"include(\s*?)[" + sQuote + @"<](\S*?)[" + sQuote + @">]", RegexOptions.Compiled);

                    if (sFilePath.Contains("."))
                    {
                        sFileContents = BrewProjectCommon.GetStringWithoutComments(sFileContents, sFilePath.Substring(sFilePath.LastIndexOf(".")));
                    }
                    else
                    {
                        sFileContents = BrewProjectCommon.GetStringWithoutComments(sFileContents, "");
                    }

                    MatchCollection matches = headerExpression.Matches(sFileContents);
                    foreach (Match match in matches)
                    {
                        foreach (System.Text.RegularExpressions.Capture capture in match.Captures)
                        {
                            // search for in directory containing the file
                            string sHeaderPath = capture.Value;
                            string sDir = Path.GetDirectoryName(sFilePath);

                            Regex includeExpression = new Regex(@"include(\s*?)[" + sQuote + @"<]", RegexOptions.Compiled);
                            Regex endofincludeExpr = new Regex(@"[" + sQuote + @">]", RegexOptions.Compiled);

                            // The include keyword and delimiters are stripped, leaving the bare
                            // file name that the include names.
                            sHeaderPath = includeExpression.Replace(sHeaderPath, "");
                            sHeaderPath = endofincludeExpr.Replace(sHeaderPath, "");

                            if (!sDir.EndsWith("\\"))
                                sDir = sDir + "\\";

                            if (!sProjectDir.EndsWith("\\"))
                                sProjectDir = sProjectDir + "\\";

                            // Resolution order is the path as given (absolute or relative to the
                            // working directory), then the including file's directory, then each
                            // include path, first as given and then relative to the project
                            // directory. The first hit wins.
                            if (File.Exists(sHeaderPath))
                            {
                                includeFiles.Add(sHeaderPath.Trim());
                            }
                            // Check if header resides in the same dir
                            else if (File.Exists(sDir + sHeaderPath))
                            {
                                includeFiles.Add(sDir + sHeaderPath);
                            }
                            else
                            {
                                // search in the included directories.
                                for (int count = 0; count < includePaths.Count; count++)
                                {
                                    string dir = includePaths[count].ToString();
                                    dir = dir.Replace("\"", "");

                                    // check if the current included directory contains env Var, 
                                    // First convert $() to % % and then call expandEnv
                                    if (dir.Contains("$("))
                                    {
                                        // The MSBuild-style $(Name) becomes %Name% so that
                                        // ExpandEnvironmentVariables can expand it. Every ')' in
                                        // the path is replaced, and undefined variables stay as
                                        // %Name%.
                                        dir = dir.Replace("$(", "%");
                                        dir = dir.Replace(")", "%");
                                        dir = System.Environment.ExpandEnvironmentVariables(dir);
                                    }
                                    if (dir.EndsWith("\\") && dir.Length > 1)
                                    {
                                        dir = dir.Substring(0, dir.Length - 1);
                                    }

                                    if (File.Exists(dir + "\\" + sHeaderPath))
                                    {
                                        includeFiles.Add(dir + "\\" + sHeaderPath);
                                        break;
                                    }
                                    // Once the file is not well is resolved. then do the relative
                                    // path conversions

                                    string sFullPath = sProjectDir + dir + "\\" + sHeaderPath;
                                    if (File.Exists(sFullPath))
                                    {
                                        includeFiles.Add(sFullPath);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return includeFiles;
        }


        /// <summary>Gets the short path name.</summary>
        /// <param name="longPath"></param>
        public static string GetShortPath(string longPath)
        {
            // The buffer holds 255 characters. The API return value is ignored, so on failure or a
            // longer result an empty string is returned.
            StringBuilder shortPath = new StringBuilder(255);
            GetShortPathName(longPath, shortPath, shortPath.Capacity);

            return shortPath.ToString();
        }

        /// <summary>Gets the long path name.</summary>
        /// <param name="shortPath"></param>
        public static string GetLongPath(string shortPath)
        {
            // Same 255-character limit as GetShortPath. A failure returns an empty string rather
            // than throwing.
            StringBuilder longPath = new StringBuilder(255);
            GetLongPathName(shortPath, longPath, longPath.Capacity);

            return longPath.ToString();
        }
    }
}
