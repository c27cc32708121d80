/*
 * Declares a late-bound COM automation (IDispatch) interface through which the program reads and
 * writes settings as strings or integers. Callers address each setting by a path such as
 * sifiledb.ini/Section/Key. With PreserveSig the values come back unchanged, and callers treat an
 * int result of 0 from a setter as success.
 */
namespace NetNGOptMan {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("FC3E676D-0835-4821-AEE9-B29DDA0C127D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComImport]
    public interface IOptionsManager {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        string GetOption([MarshalAs(UnmanagedType.BStr)] string strOption, [MarshalAs(UnmanagedType.BStr)] string strDefault);
        [return: MarshalAs(UnmanagedType.Error)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [DispId(4)]
        int SetOption([MarshalAs(UnmanagedType.BStr)] string strOption, [MarshalAs(UnmanagedType.BStr)] string strValue);
        [return: MarshalAs(UnmanagedType.Error)]
        [DispId(5)]
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetOptionLong([MarshalAs(UnmanagedType.BStr)] string strOption, int lValue);
        /// <summary>
        /// Callers split the returned section names on newline characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(6)]
        string GetSectionNames([MarshalAs(UnmanagedType.BStr)] string FileName);
    }
}
