/*
 * Declares the Visual C++ project engine interfaces for build configurations, the C/C++ compiler
 * tool, generic collections and filters, plus the configuration type enumeration. As with the
 * other automation declarations, each interface is matched to its COM counterpart by GUID and
 * TypeIdentifier, and its members map by DispId. Collection-valued members such as
 * VCConfiguration.Tools return untyped IDispatch objects. IVCCollection offers foreach and an
 * indexed Item over such a collection object.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Microsoft.VisualStudio.VCProjectEngine
{
    /// <summary>
    /// Build configuration of a project: PrimaryOutput is read-only, Tools is an untyped
    /// collection, and ConfigurationType can be both read and set.
    /// </summary>
    [ComImport]
    [Guid("0168EA0D-6DB0-457E-BDDD-27FD7A3EDFBB")]
    [TypeIdentifier]
    public interface VCConfiguration
    {

        // 721
        [DispId(721)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PrimaryOutput { get; }

        // 707
        [DispId(707)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Tools { get; }

        // 732
        [DispId(732)]
        ConfigurationTypes ConfigurationType { get; [param: In] set; }
    }

    /// <summary>
    /// TypeIdentifier gives the COM type library scope and full name, so this enum is treated as
    /// equivalent to the same enum declared elsewhere.
    /// </summary>
    [TypeIdentifier("0CD36BB6-D828-4DB9-91BF-AD493EE76B79", "Microsoft.VisualStudio.VCProjectEngine.ConfigurationTypes")]
    public enum ConfigurationTypes
    {
        /// <summary>
        /// These numbers must equal those of the COM enumeration because ConfigurationType crosses
        /// as the plain integer; the values are not contiguous, so range checks or arithmetic on
        /// them do not hold.
        /// </summary>
        typeUnknown = 0,
        typeApplication = 1,
        typeDynamicLibrary = 2,
        typeStaticLibrary = 4,
        typeGeneric = 10
    }

    /// <summary>
    /// C/C++ compiler tool; AdditionalIncludeDirectories is read and written as one BStr string.
    /// </summary>
    [ComImport]
    [Guid("F6DEA060-B8B5-48BC-8986-AC2BB5E4788C")]
    [TypeIdentifier]
    [DefaultMember("toolName")]
    public interface VCCLCompilerTool
    {
        // 10
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string AdditionalIncludeDirectories { get; [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }
    }

    /// <summary>
    /// Generic collection for untyped collection members. Item has DispId 0, the COM default
    /// member, and its Index is marshaled as a VARIANT, so a number or a string can be passed, as
    /// far as the collection accepts it.
    /// </summary>
    [ComImport]
    [Guid("CE4191C3-0F46-4F66-ACF2-BBFECE3B8B7B")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface IVCCollection : IEnumerable
    {
        /// <summary>
        /// Uses the same new-enumerator id and custom marshaler as Projects, so foreach yields the
        /// collection's items as objects.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalCookie = null, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        // 0
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item([MarshalAs(UnmanagedType.Struct)] object Index);
    }
    
    /// <summary>
    /// Common base of files, filters and projects; none of its members are called.
    /// </summary>
    [ComImport]
    [Guid("60DDDAB8-1862-477F-8995-BB83FB33FCDA")]
    [TypeIdentifier]
    public interface VCProjectItem
    {
    }

    /// <summary>
    /// Named grouping of files within a project; Name and Filter are read-write strings, and
    /// AddFile returns the added item untyped.
    /// </summary>
    [ComImport]
    [Guid("CC65DE59-52AB-4360-BB2E-8305ED9BA151")]
    [TypeIdentifier]
    public interface VCFilter : VCProjectItem
    {
        // 2342
        [DispId(2342)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Name { get; [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }

        // 2341
        [DispId(2341)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Filter { get; [param: In][param: MarshalAs(UnmanagedType.BStr)] set; }

        // 2348
        [DispId(2348)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object AddFile([MarshalAs(UnmanagedType.BStr)] String bstrPath);
    }
}
