/*
 * Declares the slice of the IDE automation object model that the program calls through COM: the
 * top-level automation object, its solution and projects, and the Visual C++ project, file and
 * NMake tool interfaces. Each interface carries the GUID of its COM counterpart and
 * TypeIdentifier, so the runtime treats it as equivalent to any other declaration with that GUID.
 * Each member's DispId names the COM member it maps to. Control runs from DTE2.Solution to
 * Solution.Projects, whose enumerator yields Project objects. A Project's Kind picks out Visual
 * C++ projects, whose Object can then be cast to VCProject, and VCProject's collection members
 * return untyped IDispatch objects that callers cast themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace EnvDTE
{
    /// <summary>
    /// Base automation interface shared by DTE and DTE2, so MainWindow is reachable from whichever
    /// of them the caller holds.
    /// </summary>
    [ComImport]
    [Guid("04A72314-32E9-48E2-9B87-A63603454F3E")]
    [TypeIdentifier]
    [DefaultMember("Name")]
    public interface _DTE
    {
        
        // 204
        [DispId(204)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Window MainWindow { get; }
    }

    /// <summary>
    /// The automation object as the IDE hands it out; its members are those of _DTE.
    /// </summary>
    [ComImport]
    [Guid("04A72314-32E9-48E2-9B87-A63603454F3E")]
    [TypeIdentifier]
    public interface DTE : _DTE
    {
    }

    /// <summary>
    /// A project of the solution. Kind tells Visual C++ projects apart, and Object is then their
    /// VCProject.
    /// </summary>
    [ComImport]
    [Guid("866311E6-C887-4143-9833-645F5B93F6F1")]
    [TypeIdentifier]
    [DefaultMember("Name")]
    public interface Project
    {
        // 201
        [DispId(201)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String Kind { get; }

        // 205
        [DispId(205)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Object { get; }
    }


    /// <summary>
    /// Collection of the solution's projects; only enumeration is declared, so callers walk it with
    /// foreach and inspect each Project's Kind.
    /// </summary>
    [ComImport]
    [Guid("E3EC0ADD-31B3-461F-8303-8A5E6931257A")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface Projects : IEnumerable
    {

        /// <summary>
        /// DispId -4 is the standard COM new-enumerator id; the custom marshaler wraps the returned
        /// IEnumVARIANT as a .NET IEnumerator, and new hides IEnumerable.GetEnumerator so that a
        /// foreach over a Projects reference uses these marshaling attributes.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalCookie = null, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Solution operations: Create, Open, AddFromFile, SaveAs and Close act on the solution file,
    /// IsOpen and FullName report its state, and Projects leads to its projects. The default values
    /// on AddFromFile and Close let C# callers omit those arguments, which are then passed as
    /// false.
    /// </summary>
    [ComImport]
    [Guid("26F6CC4B-7A48-4E4D-8AF5-9E960232E05F")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface _Solution : IEnumerable
    {
        // 14
        [DispId(14)]
        void SaveAs([In][MarshalAs(UnmanagedType.BStr)] String FileName);


        // 16
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Project AddFromFile([In][MarshalAs(UnmanagedType.BStr)] String FileName, [In] bool Exclusive = false); // Exclusive = False

        // 17
        [DispId(17)]
        void Open([In][MarshalAs(UnmanagedType.BStr)] String FileName);

        // 18
        [DispId(18)]
        void Close([In] Boolean SaveFirst = false);   // SaveFirst = False

        // 28
        [DispId(28)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String FullName { get; }

        // 36
        [DispId(36)]
        Boolean IsOpen { get; }

        // 40
        [DispId(40)]
        void Create([MarshalAs(UnmanagedType.BStr)] String Destination, [MarshalAs(UnmanagedType.BStr)] String Name);

        // 41
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Projects Projects { get; }
    }

    /// <summary>
    /// The solution as the IDE hands it out; its members are those of _Solution.
    /// </summary>
    [ComImport]
    [Guid("26F6CC4B-7A48-4E4D-8AF5-9E960232E05F")]
    [TypeIdentifier]
    public interface Solution : _Solution
    {
    }

    /// <summary>
    /// Only the window handle is declared on this interface, which is what MainWindow returns.
    /// </summary>
    [ComImport]
    [Guid("0BEAB46B-4C07-4F94-A8D7-1626020E4E53")]
    [TypeIdentifier]
    [DefaultMember("Caption")]
    public interface Window
    {
        /// <summary>
        /// Native handle of the window, returned as a 32-bit int rather than an IntPtr.
        /// </summary>
        [DispId(120)]
        int HWnd { get; }
    }
}

namespace EnvDTE80
{
    using EnvDTE;

    /// <summary>
    /// Extended automation interface with its own GUID; besides the inherited MainWindow it adds
    /// Version, Quit and Solution, and Solution is the way in to the projects.
    /// </summary>
    [ComImport]
    [Guid("2EE1E9FA-0AFE-4348-A89F-ED9CB45C99CF")]
    [TypeIdentifier]
    [DefaultMember("Name")]
    public interface DTE2 : _DTE
    {

        // 100
        [DispId(100)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String Version { get; }

        // 207
        [DispId(207)]
        void Quit();

        // 209
        [DispId(209)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Solution Solution { get; }
    }
}

namespace Microsoft.VisualStudio.VCProjectEngine
{
    /// <summary>
    /// NMake tool of a configuration; IncludeSearchPath is read and written as a single BStr string
    /// rather than a list.
    /// </summary>
    [ComImport]
    [Guid("6B8DDD86-1278-401E-996B-C41D8292900D")]
    [TypeIdentifier]
    [DefaultMember("toolName")]
    public interface VCNMakeTool
    {
        // 11
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String IncludeSearchPath { get; [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }
    }

    /// <summary>
    /// File inside a Visual C++ project, described by Name, FullPath and Extension; deriving from
    /// VCProjectItem lets it be handled alongside filters and projects.
    /// </summary>
    [ComImport]
    [Guid("20324235-49B5-4426-8507-3626E4A31182")]
    [TypeIdentifier]
    public interface VCFile : VCProjectItem    
    {
        // 403
        [DispId(403)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String Name { get; }
        
        // 401
        [DispId(401)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String FullPath { get; }
        
        // 407
        [DispId(407)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String Extension { get; }
    }

    /// <summary>
    /// Visual C++ project reached by casting Project.Object. Configurations, Files and Filters are
    /// declared as IDispatch objects, so the caller picks the interface to cast them to, such as
    /// IVCCollection. AddFile and AddFilter likewise return untyped objects. ProjectFile and
    /// keyword are read-write strings, and Save takes no arguments.
    /// </summary>
    [ComImport]
    [Guid("885C172E-5B7A-43B9-8AD0-697F48233772")]
    [TypeIdentifier]
    public interface VCProject : VCProjectItem
    {
        // 816
        [DispId(816)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String ProjectFile { get; [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }

        // 808
        [DispId(808)]
        [return: MarshalAs(UnmanagedType.IDispatch )]
        object Configurations { get; }

        // 807
        [DispId(807)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Files { get; }

        // 803
        [DispId(803)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object AddFile([MarshalAs(UnmanagedType.BStr)] String bstrPath);

        // 818
        [DispId(818)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Filters { get; }

        // 814
        [DispId(814)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object AddFilter([MarshalAs(UnmanagedType.BStr)] String bstrFilterName);

        // 809
        [DispId(809)]
        void Save();

        // 834
        [DispId(834)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String keyword { get; [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }
    }
}
