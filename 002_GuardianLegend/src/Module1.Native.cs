/*
 * Binds the native glnative library for graphics, sound, input, file, string, stream and C++
 * runtime calls. It also supplies the managed helpers that load, track and unload the native
 * module, and that work directly on native objects by byte offset. Module start runs through
 * RegisterCppModule, which stores a failure message for each step in a GC handle, raises
 * moduleCount and reports any failure with that message; OnDomainUnload and CleanupAfterFailure
 * lower the count and tear the native side down when it reaches zero. The list helpers share one
 * layout: begin, end and capacity-end pointers at offsets 4, 8 and 12, with counts taken as (end -
 * begin) divided by the element size. Pointers are stored and read as 32-bit ints throughout, so
 * every offset here relies on 4-byte pointers.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using GlEdit.Classes;

internal partial class Module1
{
    /// <summary>
    /// Set to 1 by the first OnDomainUnload that passes its armed check, through
    /// Interlocked.Exchange, so the exit callback and teardown run once; ClearExitHandled sets it
    /// back to 0. FixedAddressValueType keeps each of these statics at one address, so native code
    /// can hold pointers to them.
    /// </summary>
    [FixedAddressValueType]
    internal static int exitHandled;

    /// <summary>
    /// Progress state that ResetDxState returns to NoData.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State dxState;

    /// <summary>
    /// Cleared to false by ClearAppDomainUnloading.
    /// </summary>
    [FixedAddressValueType]
    internal static bool appDomainUnloading;

    /// <summary>
    /// Progress state that ResetEcState returns to NoData.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State ecState;

    /// <summary>
    /// OnDomainUnload does nothing while this is 0; ClearExitArmed puts it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int exitArmed;

    /// <summary>
    /// Progress state that ResetEhState returns to NoData.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State ehState;

    /// <summary>
    /// Progress state that ResetEkState returns to NoData.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State ekState;

    /// <summary>
    /// Capacity, in slots, of the app-domain exit list; _initatexit_app_domain sets it to 32 to
    /// match the 32 pointers it allocates.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Of the HandleSlot type read by GetHandleValue, which treats a stored 0 as no handle.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.HandleSlot handleSlot;

    /// <summary>
    /// Start of the app-domain exit list; _initatexit_app_domain points it and
    /// __onexitend_app_domain at the same fresh block, which marks the list as empty.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static void** __onexitbegin_app_domain;

    /// <summary>
    /// One past the last registered entry, so the list holds (end - begin) divided by the pointer
    /// size entries, which is 0 right after initialization.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static void** __onexitend_app_domain;

    /// <summary>
    /// Has no DllImport, unlike most declarations here; the Unmanaged flag alone marks the body as
    /// native, and PreserveSig returns the uint unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint _WinMainCRTStartup();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* _getFiberPtrId();

    [DllImport("glnative", EntryPoint = "_amsg_exit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    /// <summary>
    /// Win32 functions in this list (Sleep, ReleaseMutex, WaitForSingleObject, CloseHandle,
    /// CreateMutexA, TranslateMessage, PeekMessageA, PostMessageA, DispatchMessageA, timeGetTime)
    /// are bound with StdCall, while most others use Cdecl or ThisCall; a wrong convention leaves
    /// the stack unbalanced after the call.
    /// </summary>
    [DllImport("glnative", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// Both ThrowModuleLoadException overloads share one managed name but bind to different entry
    /// points; RegisterCppModule uses this two-argument one to attach the exception that caused the
    /// failure.
    /// </summary>
    [DllImport("glnative", EntryPoint = "ThrowModuleLoadExceptionInner", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(String p0, Exception p1);

    [DllImport("glnative", EntryPoint = "ThrowModuleLoadException", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(String p0);

    [DllImport("glnative", EntryPoint = "RaiseModuleError", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RaiseModuleError();

    [DllImport("glnative", EntryPoint = "ThrowNestedModuleLoadException", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowNestedModuleLoadException(Exception p0, Exception p1);

    /// <summary>
    /// RegisterUnloadStep passes OnDomainUnload through this declaration.
    /// </summary>
    [DllImport("glnative", EntryPoint = "RegisterUnloadHandler", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterUnloadHandler(EventHandler p0);

    [DllImport("glnative", EntryPoint = "_cexit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    [DllImport("glnative", EntryPoint = "terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    [DllImport("glnative", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// ThisCall entries take the native object as p0, passed as the hidden this pointer; here p0 is
    /// the string being constructed and p1 the string copied from.
    /// </summary>
    [DllImport("glnative", EntryPoint = "ConstructStringCopy", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.basic_string* ConstructString(std.basic_string* p0, std.basic_string* p1);

    [DllImport("glnative", EntryPoint = "DestroyString", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyString(std.basic_string* p0);

    [DllImport("glnative", EntryPoint = "GetStringChars", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* GetStringChars(std.basic_string* p0);

    /// <summary>
    /// The one-argument delete frees native memory; the two-argument managed overload further down
    /// has an empty body, and the two are told apart only by argument count.
    /// </summary>
    [DllImport("glnative", EntryPoint = "delete", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void delete(void* p0);

    [DllImport("glnative", EntryPoint = "DeleteArray", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DeleteArray(void* p0);

    [DllImport("glnative", EntryPoint = "ConstructExceptionCopy", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.exception* ConstructException(std.exception* p0, std.exception* p1);

    [DllImport("glnative", EntryPoint = "DestroyException", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyException(std.exception* p0);

    [DllImport("glnative", EntryPoint = "GetExceptionMessage", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* GetExceptionMessage(std.exception* p0);

    [DllImport("glnative", EntryPoint = "ConstructStringChars", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.basic_string* ConstructString(std.basic_string* p0, sbyte* p1);

    /// <summary>
    /// Returns raw memory of p0 bytes; the Create*Enemy factories ask for 120 and treat a null
    /// result as a failed allocation.
    /// </summary>
    [DllImport("glnative", EntryPoint = "new", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* @new(uint p0);

    [DllImport("glnative", EntryPoint = "__CxxQueryExceptionSize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("glnative", EntryPoint = "__CxxDetectRethrow", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxDetectRethrow(void* p0);

    [DllImport("glnative", EntryPoint = "_CxxThrowException", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("glnative", EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("glnative", EntryPoint = "__CxxExceptionFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("glnative", EntryPoint = "_invalid_parameter_noinfo", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _invalid_parameter_noinfo();

    [DllImport("glnative", EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("glnative", EntryPoint = "ConstructExceptionChars", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.exception* ConstructException(std.exception* p0, sbyte** p1);

    [DllImport("glnative", EntryPoint = "ConstructException", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.exception* ConstructException(std.exception* p0);

    /// <summary>
    /// UnmanagedType.U1 makes the marshaller read a one-byte native bool; the default four-byte
    /// BOOL would also take in the bytes next to it.
    /// </summary>
    [DllImport("glnative", EntryPoint = "StringEqualsChars", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool StringEquals(std.basic_string* p0, sbyte* p1);

    [DllImport("glnative", EntryPoint = "ConstructString", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.basic_string* ConstructString(std.basic_string* p0);

    [DllImport("glnative", EntryPoint = "AssignString", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.basic_string* AssignString(std.basic_string* p0, std.basic_string* p1);

    [DllImport("glnative", EntryPoint = "AssignStringChars", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.basic_string* AssignString(std.basic_string* p0, sbyte* p1);

    [DllImport("glnative", EntryPoint = "fclose", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int fclose(_iobuf* p0);

    [DllImport("glnative", EntryPoint = "ftell", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ftell(_iobuf* p0);

    [DllImport("glnative", EntryPoint = "rand", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int rand();

    [DllImport("glnative", EntryPoint = "fread", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint fread(void* p0, uint p1, uint p2, _iobuf* p3);

    [DllImport("glnative", EntryPoint = "_fseeki64", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int _fseeki64(_iobuf* p0, long p1, int p2);

    [DllImport("glnative", EntryPoint = "play_sample", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int play_sample(SAMPLE* p0, int p1, int p2, int p3, int p4);

    /// <summary>
    /// The Move*Range helpers pass the same byte count as the destination size and the copy length,
    /// so the size check inside memmove_s never shortens a copy.
    /// </summary>
    [DllImport("glnative", EntryPoint = "memmove_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int memmove_s(void* p0, uint p1, void* p2, uint p3);

    [DllImport("glnative", EntryPoint = "line", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void line(BITMAP* p0, int p1, int p2, int p3, int p4, int p5);

    [DllImport("glnative", EntryPoint = "rect", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void rect(BITMAP* p0, int p1, int p2, int p3, int p4, int p5);

    [DllImport("glnative", EntryPoint = "__RTtypeid", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* __RTtypeid(void* p0);

    [DllImport("glnative", EntryPoint = "makecol", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int makecol(int p0, int p1, int p2);

    [DllImport("glnative", EntryPoint = "GetTypeName", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* GetTypeName(type_info* p0, __type_info_node* p1);

    [DllImport("glnative", EntryPoint = "ReleaseMutex", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ReleaseMutex(void* p0);

    [DllImport("glnative", EntryPoint = "wcsrtombs", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint wcsrtombs(sbyte* p0, char** p1, uint p2, int* p3);

    [DllImport("glnative", EntryPoint = "WaitForSingleObject", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint WaitForSingleObject(void* p0, uint p1);

    [DllImport("glnative", EntryPoint = "_purecall", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _purecall();

    [DllImport("glnative", EntryPoint = "logg_destroy_stream", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void logg_destroy_stream(LOGG_Stream* p0);

    [DllImport("glnative", EntryPoint = "GetStringLength", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint GetStringLength(sbyte* p0);

    [DllImport("glnative", EntryPoint = "IntLess", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool IntLess(int* p0, int* p1);

    [DllImport("glnative", EntryPoint = "IsStreamGood", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool IsStreamGood(std.ios_base* p0);

    [DllImport("glnative", EntryPoint = "GetStreamFlags", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GetStreamFlags(std.ios_base* p0);

    [DllImport("glnative", EntryPoint = "StreamWidth", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int StreamWidth(std.ios_base* p0);

    [DllImport("glnative", EntryPoint = "StreamWidthSet", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int StreamWidth(std.ios_base* p0, int p1);

    [DllImport("glnative", EntryPoint = "rectfill", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void rectfill(BITMAP* p0, int p1, int p2, int p3, int p4, int p5);

    [DllImport("glnative", EntryPoint = "draw_sprite", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void draw_sprite(BITMAP* p0, BITMAP* p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "draw_trans_sprite", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void draw_trans_sprite(BITMAP* p0, BITMAP* p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "DestroyInputFile", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyInputFile(std.ifstream* p0);

    [DllImport("glnative", EntryPoint = "DestroyOutputFile", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyOutputFile(std.ofstream* p0);

    [DllImport("glnative", EntryPoint = "SetStreamState", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SetStreamState(std.ios* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [DllImport("glnative", EntryPoint = "GetStreamBuffer", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.streambuf* GetStreamBuffer(std.ios* p0);

    [DllImport("glnative", EntryPoint = "ConstructLocale", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.locale* ConstructLocale(std.locale* p0);

    /// <summary>
    /// The ReadValue overloads choose int or float parsing by pointer type and map to separate
    /// entry points; each returns a stream pointer.
    /// </summary>
    [DllImport("glnative", EntryPoint = "ReadValueInt", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.istream* ReadValue(std.istream* p0, int* p1);

    [DllImport("glnative", EntryPoint = "ReadValueFloat", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.istream* ReadValue(std.istream* p0, float* p1);

    [DllImport("glnative", EntryPoint = "ConstructInputFile", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.ifstream* ConstructInputFile(std.ifstream* p0, int p1);

    [DllImport("glnative", EntryPoint = "OpenInputFile", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void OpenInputFile(std.ifstream* p0, sbyte* p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "CloseInputFile", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void CloseInputFile(std.ifstream* p0);

    [DllImport("glnative", EntryPoint = "ConstructOutputFile", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.ofstream* ConstructOutputFile(std.ofstream* p0, int p1);

    [DllImport("glnative", EntryPoint = "OpenOutputFile", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void OpenOutputFile(std.ofstream* p0, sbyte* p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "PutChar", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int PutChar(std.streambuf* p0, sbyte p1);

    [DllImport("glnative", EntryPoint = "LockBuffer", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void LockBuffer(std.streambuf* p0);

    [DllImport("glnative", EntryPoint = "UnlockBuffer", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void UnlockBuffer(std.streambuf* p0);

    [DllImport("glnative", EntryPoint = "GetLocale", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.locale* GetLocale(std.ios* p0);

    [DllImport("glnative", EntryPoint = "DestroyLocale", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyLocale(std.locale* p0);

    [DllImport("glnative", EntryPoint = "WriteChars", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int WriteChars(std.streambuf* p0, sbyte* p1, int p2);

    [DllImport("glnative", EntryPoint = "GetFillChar", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte GetFillChar(std.ios* p0);

    [DllImport("glnative", EntryPoint = "SwapStrings", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SwapStrings(std.basic_string* p0, std.basic_string* p1);

    [DllImport("glnative", EntryPoint = "_time64", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern long _time64(long* p0);

    [DllImport("glnative", EntryPoint = "CloseHandle", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int CloseHandle(void* p0);

    [DllImport("glnative", EntryPoint = "load_bitmap", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern BITMAP* load_bitmap(sbyte* p0, RGB* p1);

    [DllImport("glnative", EntryPoint = "vsync", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void vsync();

    [DllImport("glnative", EntryPoint = "set_gfx_mode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int set_gfx_mode(int p0, int p1, int p2, int p3, int p4);

    [DllImport("glnative", EntryPoint = "CreateMutexA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* CreateMutexA(_SECURITY_ATTRIBUTES* p0, int p1, sbyte* p2);

    [DllImport("glnative", EntryPoint = "install_sound", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int install_sound(int p0, int p1, sbyte* p2);

    [DllImport("glnative", EntryPoint = "load_datafile", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern DATAFILE* load_datafile(sbyte* p0);

    [DllImport("glnative", EntryPoint = "set_display_switch_mode", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int set_display_switch_mode(int p0);

    [DllImport("glnative", EntryPoint = "stretch_blit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void stretch_blit(BITMAP* p0, BITMAP* p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9);

    [DllImport("glnative", EntryPoint = "install_mouse", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int install_mouse();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern LOGG_Stream* logg_get_stream(sbyte* p0, int p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "srand", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void srand(uint p0);

    [DllImport("glnative", EntryPoint = "blit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void blit(BITMAP* p0, BITMAP* p1, int p2, int p3, int p4, int p5, int p6, int p7);

    [DllImport("glnative", EntryPoint = "clear_bitmap", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void clear_bitmap(BITMAP* p0);

    [DllImport("glnative", EntryPoint = "TranslateMessage", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int TranslateMessage(tagMSG* p0);

    [DllImport("glnative", EntryPoint = "unload_datafile", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void unload_datafile(DATAFILE* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int logg_update_stream(LOGG_Stream* p0);

    [DllImport("glnative", EntryPoint = "uvszprintf", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int uvszprintf(sbyte* p0, int p1, sbyte* p2, sbyte* p3);

    [DllImport("glnative", EntryPoint = "timeGetTime", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint timeGetTime();

    [DllImport("glnative", EntryPoint = "PeekMessageA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int PeekMessageA(tagMSG* p0, void* p1, uint p2, uint p3, uint p4);

    [DllImport("glnative", EntryPoint = "_errno", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int* _errno();

    [DllImport("glnative", EntryPoint = "atoi", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int atoi(sbyte* p0);

    [DllImport("glnative", EntryPoint = "destroy_bitmap", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void destroy_bitmap(BITMAP* p0);

    [DllImport("glnative", EntryPoint = "__iob_func", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern _iobuf* __iob_func();

    [DllImport("glnative", EntryPoint = "PostMessageA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int PostMessageA(void* p0, uint p1, uint p2, int p3);

    [DllImport("glnative", EntryPoint = "DispatchMessageA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int DispatchMessageA(tagMSG* p0);

    [DllImport("glnative", EntryPoint = "create_bitmap", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern BITMAP* create_bitmap(int p0, int p1);

    [DllImport("glnative", EntryPoint = "ceil", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern double ceil(double p0);

    [DllImport("glnative", EntryPoint = "set_color_depth", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void set_color_depth(int p0);

    [DllImport("glnative", EntryPoint = "install_timer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int install_timer();

    [DllImport("glnative", EntryPoint = "install_keyboard", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int install_keyboard();

    [DllImport("glnative", EntryPoint = "IsUncaught", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool IsUncaught();

    [DllImport("glnative", EntryPoint = "ConcatStringsChars", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.basic_string* ConcatStrings(std.basic_string* p0, std.basic_string* p1, sbyte* p2);

    [DllImport("glnative", EntryPoint = "ConcatStrings", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.basic_string* ConcatStrings(std.basic_string* p0, std.basic_string* p1, std.basic_string* p2);

    [DllImport("glnative", EntryPoint = "StringEquals", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool StringEquals(std.basic_string* p0, std.basic_string* p1);

    /// <summary>
    /// WinMain calls this with gameMainPointer in front of the four usual entry arguments.
    /// </summary>
    [DllImport("glnative", EntryPoint = "_WinMain", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int _WinMain(void* p0, void* p1, void* p2, sbyte* p3, int p4);

    [DllImport("glnative", EntryPoint = "install_joystick", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int install_joystick(int p0);

    [DllImport("glnative", EntryPoint = "set_trans_blender", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void set_trans_blender(int p0, int p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "destroy_font", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void destroy_font(FONT* p0);

    [DllImport("glnative", EntryPoint = "load_font", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern FONT* load_font(sbyte* p0, RGB* p1, void* p2);

    [DllImport("glnative", EntryPoint = "IsStreamFailed", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool IsStreamFailed(std.ios_base* p0);

    [DllImport("glnative", EntryPoint = "IsStreamAtEnd", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool IsStreamAtEnd(std.ios_base* p0);

    [DllImport("glnative", EntryPoint = "ReadChar", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ReadChar(std.istream* p0);

    [DllImport("glnative", EntryPoint = "ReadStringValue", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.istream* ReadStringValue(std.istream* p0, std.basic_string* p1);

    [DllImport("glnative", EntryPoint = "ReadCharBuffer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.istream* ReadCharBuffer(std.istream* p0, sbyte* p1);

    [DllImport("glnative", EntryPoint = "poll_joystick", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int poll_joystick();

    [DllImport("glnative", EntryPoint = "StringNotEqualsChars", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool StringNotEquals(std.basic_string* p0, sbyte* p1);

    [DllImport("glnative", EntryPoint = "draw_sprite_v_flip", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void draw_sprite_v_flip(BITMAP* p0, BITMAP* p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "draw_sprite_h_flip", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void draw_sprite_h_flip(BITMAP* p0, BITMAP* p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "draw_sprite_vh_flip", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void draw_sprite_vh_flip(BITMAP* p0, BITMAP* p1, int p2, int p3);

    [DllImport("glnative", EntryPoint = "StringNotEquals", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool StringNotEquals(std.basic_string* p0, std.basic_string* p1);

    [DllImport("glnative", EntryPoint = "StreamAsPointer", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* StreamAsPointer(std.ios_base* p0);

    [DllImport("glnative", EntryPoint = "load_bmp", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern BITMAP* load_bmp(sbyte* p0, RGB* p1);

    /// <summary>
    /// Returns false only when __native_dllmain_reason is 0 or 1 and __native_vcclrit_reason is
    /// still uint.MaxValue; every other combination skips shutdown. For example, reasons (1,
    /// MaxValue) give false, (2, MaxValue) give true and (1, 0) give true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldSkipShutdown()
    {
        if (__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }

        if (__native_vcclrit_reason != uint.MaxValue)
        {
            return true;
        }

        // MaxValue was already handled above, so this test only catches other values such as 2 or
        // 3.
        if (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The cookie is never read and the result is always 0; the KeepAlive call is given a boxed
    /// constant, not the cookie.
    /// </summary>
    internal unsafe static int IgnoreCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// Two separate reasons to initialize: per-process setup wanted while hasPerProcess is false,
    /// or native setup wanted while hasNative is false and the native startup state is still
    /// __uninitialized. A native state that has left __uninitialized counts as started even if
    /// hasNative is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool DefaultDomainNeedsInit()
    {
        if (PerProcessNeedsInit() && !hasPerProcess)
        {
            return true;
        }

        if (NativeNeedsInit() && !hasNative && __native_startup_state == __enative_startup_state.__uninitialized)
        {
            return true;
        }

        return false;
    }

    internal static void ClearExitArmed()
    {
        // With exitArmed at 0, OnDomainUnload skips the exit callback and the teardown entirely.
        exitArmed = 0;
    }

    internal static void ClearExitHandled()
    {
        // After this, the next armed OnDomainUnload wins the Interlocked.Exchange again and runs
        // its body a second time.
        exitHandled = 0;
    }

    internal static void ClearAppDomainUnloading()
    {
        appDomainUnloading = false;
    }

    /// <summary>
    /// Each Reset*State method returns exactly one progress field to NoData and leaves the others
    /// alone.
    /// </summary>
    internal static void ResetEhState()
    {
        ehState = CrtImplementationDetails.Progress.State.NoData;
    }

    internal static void ResetEcState()
    {
        ecState = CrtImplementationDetails.Progress.State.NoData;
    }

    internal static void ResetEkState()
    {
        ekState = CrtImplementationDetails.Progress.State.NoData;
    }

    internal static void ResetDxState()
    {
        dxState = CrtImplementationDetails.Progress.State.NoData;
    }

    internal unsafe static void InitializeDefaultDomainStep(CrtImplementationDetails.LanguageSupport* this_)
    {
        // The message is stored before the step runs so that, if InitializeDefaultDomain throws,
        // the catch in RegisterCppModule reads this text through GetGcHandleTarget and reports
        // which step failed.
        SetGcHandleTarget((NativeCookie*)this_, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomain();
    }

    [DebuggerStepThrough]
    internal unsafe static void RegisterUnloadStep(CrtImplementationDetails.LanguageSupport* this_)
    {
        // Same pattern: the message names this step until a later step replaces it.
        SetGcHandleTarget((NativeCookie*)this_, "The C++ module failed to load during registration for the unload events.\n");
        // OnDomainUnload becomes the handler that later lowers moduleCount and may tear the native
        // side down.
        RegisterUnloadHandler(OnDomainUnload);
    }

    internal static void RunAppExitCallback()
    {
        // CleanupAfterFailure runs the exit callback through this wrapper, while OnDomainUnload
        // calls _app_exit_callback directly.
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the process exit callbacks, then undoes only the native startup that this module
    /// performed itself, and always returns 0.
    /// </summary>
    internal unsafe static int OnProcessExit(void* cookie)
    {
        _exit_callback();
        // Cleared after the callback, so per-process state counts as gone even when native startup
        // happened elsewhere.
        hasPerProcess = false;
        // _cexit and the reset happen only if this module started the native runtime, so a runtime
        // started by other code is left running.
        if (nativeStartedHere)
        {
            _cexit();
            // Resetting the state lets DefaultDomainNeedsInit report again that native setup is
            // needed.
            __native_startup_state = __enative_startup_state.__uninitialized;
            nativeStartedHere = false;
        }

        hasNative = false;
        return 0;
    }

    /// <summary>
    /// PrePrepareMethod asks for the method to be prepared in advance, and the ReliabilityContract
    /// declares that it will not corrupt state, which matters because it runs while the domain is
    /// being torn down.
    /// </summary>
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnDomainUnload(object source, EventArgs arguments)
    {
        // Two gates: exitArmed must be nonzero, and Interlocked.Exchange lets through only the
        // caller that finds exitHandled at 0. A repeated or concurrent unload sees 1 and returns
        // without touching moduleCount.
        if (exitArmed != 0 && Interlocked.Exchange(ref exitHandled, 1) == 0)
        {
            // The count is lowered before the callback, and only the caller that takes it to 0
            // tears down. With two modules registered, the first unload goes from 2 to 1 and keeps
            // the native side; the second goes from 1 to 0 and calls TeardownNative.
            bool lastModule = Interlocked.Decrement(ref moduleCount) == 0;
            _app_exit_callback();
            if (lastModule)
            {
                TeardownNative();
            }
        }
    }

    /// <summary>
    /// Undoes the moduleCount increment that RegisterCppModule made before a later step failed. It
    /// mirrors OnDomainUnload without the armed and handled gates, because the caller calls it only
    /// after its own increment.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void CleanupAfterFailure(CrtImplementationDetails.LanguageSupport* this_, Exception innerException)
    {
        try
        {
            bool lastModule = Interlocked.Decrement(ref moduleCount) == 0;
            RunAppExitCallback();
            if (lastModule)
            {
                TeardownNative();
            }
        }
        catch (Exception ex)
        {
            // A failure during cleanup is reported together with the original load failure,
            // innerException first, so neither one is lost.
            ThrowNestedModuleLoadException(innerException, ex);
        }
        catch
        {
            // This catch takes thrown objects that are not Exception; there is no object to pass,
            // so null goes in as the second exception.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void RegisterCppModule(CrtImplementationDetails.LanguageSupport* this_)
    {
        // Tracks whether moduleCount was raised, so the catch blocks undo the increment only when
        // it actually happened.
        bool registered = false;
        // Constrained regions make the runtime prepare the catch and finally code before the try
        // starts, so the cleanup paths are ready before any failure.
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The default message covers any failure until a later step sets its own text.
            SetGcHandleTarget((NativeCookie*)this_, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The empty try with a finally is used because a thread abort does not cut a finally
            // block short, so the increment and the flag are set together or not at all.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref moduleCount);
                registered = true;
            }

            // InitializeModule runs after the increment; any exception from it reaches the catches
            // below with registered already true.
            InitializeModule(this_);
        }
        catch (Exception innerException)
        {
            // Without the increment there is nothing to undo, so a failure in SetGcHandleTarget
            // goes straight to the module load exception.
            if (registered)
            {
                CleanupAfterFailure(this_, innerException);
            }

            // The message comes from the handle, so it names the last step that set one before the
            // failure.
            ThrowModuleLoadException(GetGcHandleTarget((NativeCookie*)this_), innerException);
        }
        catch
        {
            if (registered)
            {
                CleanupAfterFailure(this_, null);
            }

            ThrowModuleLoadException(GetGcHandleTarget((NativeCookie*)this_), null);
        }
    }

    /// <summary>
    /// Puts a GC handle into the first 4 bytes of the object and returns this_, so the call can be
    /// used inline.
    /// </summary>
    internal unsafe static CrtImplementationDetails.LanguageSupport* AllocHandleStorage(CrtImplementationDetails.LanguageSupport* this_)
    {
        AllocGcHandle((NativeCookie*)this_);
        return this_;
    }

    internal unsafe static void FreeHandleStorage(CrtImplementationDetails.LanguageSupport* this_)
    {
        // Pair each call with one AllocHandleStorage; afterwards the slot holds 0.
        FreeGcHandle((NativeCookie*)this_);
    }

    /// <summary>
    /// Allocates a normal handle with a null target and stores its value as a 32-bit int in the
    /// first four bytes of the object, where SetGcHandleTarget, GetGcHandleTarget and FreeGcHandle
    /// look for it.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static NativeCookie* AllocGcHandle(NativeCookie* this_)
    {
        *(int*)this_ = (int)(IntPtr)GCHandle.Alloc(null);
        return this_;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot, so the object no longer refers to a freed handle.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeGcHandle(NativeCookie* this_)
    {
        ((GCHandle)new IntPtr(*(int*)this_)).Free();
        *(int*)this_ = 0;
    }

    /// <summary>
    /// Replaces the handle's target with newValue while the handle itself stays the same, so
    /// earlier messages are simply overwritten. Returns this_ for chaining.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static NativeCookie* SetGcHandleTarget(NativeCookie* this_, String newValue)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)this_);
        handle.Target = newValue;
        return this_;
    }

    /// <summary>
    /// Casts the target to String, so the handle must hold a string or null; the calls in this file
    /// store strings or leave the initial null.
    /// </summary>
    internal unsafe static String GetGcHandleTarget(NativeCookie* this_)
    {
        return (String)((GCHandle)new IntPtr(*(int*)this_)).Target;
    }

    internal unsafe static void RegisterAtexitCallback()
    {
        // OnDomainExit goes into the app-domain exit list, not into the module list that the
        // RegisterExitCallback methods use.
        _atexit_m_appdomain(&OnDomainExit);
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureAtexitInitialized()
    {
        // InitializeNative runs only when needed; the second check reports whether it actually
        // succeeded.
        if (!IsNativeInitialized())
        {
            InitializeNative();
        }

        return IsNativeInitialized();
    }

    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        // Returns 1 only when native setup is in place; otherwise it returns 0 and the module exit
        // list pointers keep their old values.
        int result = 0;
        if (EnsureAtexitInitialized())
        {
            // The block holds 32 function pointers, which matches the stored size of 32. Begin and
            // end start equal, so the list is empty.
            __onexitbegin_m = (void**)Marshal.AllocHGlobal(32 * sizeof(void*));
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32u;
            result = 1;
        }

        return result;
    }

    [DebuggerStepThrough]
    internal unsafe static int _initatexit_app_domain()
    {
        // Unlike _initatexit_m, this returns 1 even when native setup is not in place, and in that
        // case the app-domain list is not allocated.
        if (EnsureAtexitInitialized())
        {
            // 32 pointer-sized slots, matching the size of 32 stored two lines below.
            __onexitbegin_app_domain = (void**)Marshal.AllocHGlobal(32 * sizeof(void*));
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }

        return 1;
    }

    [DebuggerStepThrough]
    internal unsafe static ValueType GetHandleValue(CrtImplementationDetails.HandleSlot* this_)
    {
        // The slot stores the handle as a 32-bit value; 0 means no handle and gives null, and
        // anything else comes back as a boxed GCHandle.
        uint handle = (uint)(*(int*)this_);
        if (handle != 0)
        {
            return GCHandle.FromIntPtr(new IntPtr(handle));
        }

        return null;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        // ThisModule is used only to reach the module that contains it.
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    [DebuggerStepThrough]
    internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        // The pointer value is treated as a metadata method token, not an address: it is cast to
        // int, resolved in this module and replaced by the method's native entry point.
        return (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
    }

    internal unsafe static sbyte* GetLogicErrorMessage(std.logic_error* this_)
    {
        // The message string of a logic_error sits 12 bytes into the object; the returned chars
        // belong to that string and change or go away with it.
        return GetStringChars((std.basic_string*)((byte*)this_ + 12));
    }

    internal unsafe static EntityStatus GetEntityStatus(Entity* this_)
    {
        // Status is the int at offset 84; GetShooterBounds reads the same field and handles the
        // value 2 separately.
        return (EntityStatus)(*(int*)((byte*)this_ + 84));
    }

    /// <summary>
    /// Both EntityNoOpA and EntityNoOpB have empty bodies.
    /// </summary>
    internal unsafe static void EntityNoOpA(Entity* this_)
    {
    }

    internal unsafe static void EntityNoOpB(Entity* this_)
    {
    }

    internal unsafe static void ReleaseBulletEntity(BulletEntity* this_)
    {
        // A bullet entity starts with an Entity, so it is released through the shared
        // ReleaseEntity.
        ReleaseEntity((Entity*)this_);
    }

    /// <summary>
    /// Vector layout: begin at +4, end at +8, capacity end at +12. A null begin means no storage
    /// and a count of 0. Entries are 12 bytes, so begin 0x1000 and end 0x1024 give 36 / 12 = 3.
    /// </summary>
    internal unsafe static uint GetTouchEntryCount(std.TouchEntryList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            count = (*(int*)((byte*)this_ + 8) - (int)begin) / 12;
        }

        return (uint)count;
    }

    internal unsafe static TouchEntry* GetTouchEntryAt(std.TouchEntryList* this_, uint _Pos)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        // Empty storage, or a position at or past the count, is reported through
        // _invalid_parameter_noinfo; with three entries, positions 0 to 2 pass and 3 is reported.
        if (begin == 0 || _Pos >= (uint)((*(int*)((byte*)this_ + 8) - (int)begin) / 12))
        {
            _invalid_parameter_noinfo();
        }

        // The address is begin plus 12 bytes per position: position 2 lands at begin + 24.
        return (TouchEntry*)((int)(_Pos * 12) + *(int*)((byte*)this_ + 4));
    }

    internal unsafe static uint GetLinkCount(std.EntityList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            // Elements are 4-byte pointers, so the byte span is shifted right by 2: a 16-byte span
            // holds 4 links.
            count = *(int*)((byte*)this_ + 8) - (int)begin >> 2;
        }

        return (uint)count;
    }

    internal unsafe static void DeallocateTouchEntries(std.TouchEntryAllocator* this_, TouchEntry* _Ptr, uint __unnamed001)
    {
        // Frees the block; the count argument is ignored, as in the other Deallocate* methods.
        delete(_Ptr);
    }

    /// <summary>
    /// Shares its name with the one-argument native delete but has an empty body, so the finally
    /// blocks in the Construct*At methods that call it release nothing.
    /// </summary>
    internal unsafe static void delete(void* this_, void* __unnamed001)
    {
    }

    internal unsafe static int UpdateEnemyEntity(EnemyEntity* this_, float deltaTime, float deltaScroll)
    {
        // Enemy update adds nothing of its own and passes the same arguments to the shared
        // UpdateEntity.
        return UpdateEntity((Entity*)this_, deltaTime, deltaScroll);
    }

    /// <summary>
    /// Returns -1 for a null file without calling into the runtime; otherwise it returns the result
    /// of _fseeki64 with the full 64-bit offset.
    /// </summary>
    internal unsafe static int SeekFileSafe(_iobuf* f, long off, int whence)
    {
        if (f == null)
        {
            return -1;
        }

        return _fseeki64(f, off, whence);
    }

    internal unsafe static Entity* CreateShipCurvePathEnemy(float x, float y, int param1, int param2, int param3, int param4)
    {
        // All four enemy factories here request 120 bytes, so each of these enemy types must fit
        // in that size.
        ShipCurvePathEnemy* block = (ShipCurvePathEnemy*)@new(120u);
        bool constructed = false;
        ShipCurvePathEnemy* result;
        try
        {
            // A null block skips construction and gives null; constructed still becomes true, so
            // the finally does not delete a null pointer.
            if (block != null)
            {
                result = ConstructShipCurvePathEnemy(block, x, y, param1, param2, param3, param4);
            }
            else
            {
                result = null;
            }

            // constructed is set only after the constructor returns. If the constructor throws, the
            // finally block frees the raw block so it does not leak, and the exception keeps
            // going.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(block);
            }
        }

        // The enemy starts with an Entity, so the cast hands back the same address as a base
        // pointer.
        return (Entity*)result;
    }

    internal unsafe static void RegisterExitCallbackA()
    {
        // Registers ExitCallbackA through _atexit_m; the other RegisterExitCallback methods do the
        // same for their own callbacks.
        _atexit_m(&ExitCallbackA);
    }

    internal unsafe static void ReleaseEnemyEntity(EnemyEntity* this_)
    {
        ReleaseEntity((Entity*)this_);
    }

    /// <summary>
    /// Same allocate, construct or free pattern as CreateShipCurvePathEnemy, with the MeteorEnemy
    /// constructor.
    /// </summary>
    internal unsafe static Entity* CreateMeteorEnemy(float x, float y, int param1, int param2, int param3, int param4)
    {
        MeteorEnemy* block = (MeteorEnemy*)@new(120u);
        bool constructed = false;
        MeteorEnemy* result;
        try
        {
            if (block != null)
            {
                result = ConstructMeteorEnemy(block, x, y, param1, param2, param3, param4);
            }
            else
            {
                result = null;
            }

            // Reached only if the constructor returned; a throw leaves this false, and the finally
            // frees the block.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(block);
            }
        }

        return (Entity*)result;
    }

    internal unsafe static void RegisterExitCallbackB()
    {
        _atexit_m(&ExitCallbackB);
    }

    internal unsafe static int UpdateMeteorEnemy(MeteorEnemy* this_, float deltaTime, float deltaScroll)
    {
        // Passes straight to UpdateEntity, as UpdateEnemyEntity does.
        return UpdateEntity((Entity*)this_, deltaTime, deltaScroll);
    }

    /// <summary>
    /// Same pattern as CreateShipCurvePathEnemy, with the RedShipEnemy constructor.
    /// </summary>
    internal unsafe static Entity* CreateRedShipEnemy(float x, float y, int param1, int param2, int param3, int param4)
    {
        RedShipEnemy* block = (RedShipEnemy*)@new(120u);
        bool constructed = false;
        RedShipEnemy* result;
        try
        {
            if (block != null)
            {
                result = ConstructRedShipEnemy(block, x, y, param1, param2, param3, param4);
            }
            else
            {
                result = null;
            }

            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(block);
            }
        }

        return (Entity*)result;
    }

    internal unsafe static void RegisterExitCallbackC()
    {
        _atexit_m(&ExitCallbackC);
    }

    internal unsafe static int UpdateRedShipEnemy(RedShipEnemy* this_, float deltaTime, float deltaScroll)
    {
        return UpdateEntity((Entity*)this_, deltaTime, deltaScroll);
    }

    /// <summary>
    /// Same pattern as CreateShipCurvePathEnemy, with the MetalRingEnemy constructor.
    /// </summary>
    internal unsafe static Entity* CreateMetalRingEnemy(float x, float y, int param1, int param2, int param3, int param4)
    {
        MetalRingEnemy* block = (MetalRingEnemy*)@new(120u);
        bool constructed = false;
        MetalRingEnemy* result;
        try
        {
            if (block != null)
            {
                result = ConstructMetalRingEnemy(block, x, y, param1, param2, param3, param4);
            }
            else
            {
                result = null;
            }

            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(block);
            }
        }

        return (Entity*)result;
    }

    internal unsafe static void RegisterExitCallbackD()
    {
        _atexit_m(&ExitCallbackD);
    }

    internal unsafe static int UpdateMetalRingEnemy(MetalRingEnemy* this_, float deltaTime, float deltaScroll)
    {
        return UpdateEntity((Entity*)this_, deltaTime, deltaScroll);
    }

    /// <summary>
    /// Entries are 32 bytes, hence the shift by 5: a 96-byte span is 3 entries.
    /// </summary>
    internal unsafe static uint GetEnemyCreationCount(std.EnemyCreationList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            count = *(int*)((byte*)this_ + 8) - (int)begin >> 5;
        }

        return (uint)count;
    }

    internal unsafe static EnemyCreationEntry* GetEnemyCreationAt(std.EnemyCreationList* this_, uint _Pos)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        // Same range check as GetTouchEntryAt, here with 32-byte entries.
        if (begin == 0 || _Pos >= (uint)(*(int*)((byte*)this_ + 8) - (int)begin >> 5))
        {
            _invalid_parameter_noinfo();
        }

        // Position 4 lands at begin + 128.
        return (EnemyCreationEntry*)((int)(_Pos * 32) + *(int*)((byte*)this_ + 4));
    }

    internal unsafe static void ReleaseEnemyCreationEntry(EnemyCreationEntry* this_)
    {
        // The entry's string sits at offset 0, so destroying it through the entry pointer releases
        // what the entry owns; the int at +28 needs no cleanup.
        DestroyString((std.basic_string*)this_);
    }

    internal unsafe static void ClearEnemyCreationList(std.EnemyCreationList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        if (begin != 0)
        {
            // Each entry's string is destroyed before the block is freed, because freeing the
            // block alone would not release the strings' own storage.
            EnemyCreationEntry* end = (EnemyCreationEntry*)*(int*)((byte*)this_ + 8);
            for (EnemyCreationEntry* entry = (EnemyCreationEntry*)begin; entry != end; entry = (EnemyCreationEntry*)((byte*)entry + 32))
            {
                DestroyString((std.basic_string*)entry);
            }

            // Freed through the stored begin pointer. The three pointers are then zeroed even when
            // begin was already null, leaving an empty list that later counts read as 0.
            delete((void*)*(int*)((byte*)this_ + 4));
        }

        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
    }

    /// <summary>
    /// Same 4-byte pointer count as GetLinkCount.
    /// </summary>
    internal unsafe static uint GetSpriteListCount(std.SpriteList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            count = *(int*)((byte*)this_ + 8) - (int)begin >> 2;
        }

        return (uint)count;
    }

    /// <summary>
    /// Writes the value at _Val into _Count consecutive pointer slots and returns the slot just
    /// past them. _Val is read again on each pass, and a count of 0 writes nothing and returns
    /// _Ptr.
    /// </summary>
    internal unsafe static Sprite** FillSpritePointers(std.SpriteList* this_, Sprite** _Ptr, uint _Count, Sprite** _Val)
    {
        Sprite** slot = _Ptr;
        for (uint remaining = _Count; remaining > 0; remaining--)
        {
            *(int*)slot = *(int*)_Val;
            slot = (Sprite**)((byte*)slot + 4);
        }

        return (Sprite**)((int)(_Count * 4) + (byte*)_Ptr);
    }

    internal unsafe static void DestroyEnemyCreationRange(std.EnemyCreationList* this_, EnemyCreationEntry* _First, EnemyCreationEntry* _Last)
    {
        // Destroys each entry's string but frees no memory; the block stays owned by the list.
        for (EnemyCreationEntry* entry = _First; entry != _Last; entry = (EnemyCreationEntry*)((byte*)entry + 32))
        {
            DestroyString((std.basic_string*)entry);
        }
    }

    internal unsafe static void DeallocateEnemyCreations(std.EnemyCreationAllocator* this_, EnemyCreationEntry* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    internal unsafe static void DeallocateSpritePointers(std.SpriteAllocator* this_, Sprite** _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Copies entries forward into live destination entries. offset is the fixed distance from each
    /// source entry to its target, and the result is the end of the destination: copying 3 entries
    /// to _Dest returns _Dest + 96.
    /// </summary>
    internal unsafe static EnemyCreationEntry* CopyEnemyCreationRange(EnemyCreationEntry* _First, EnemyCreationEntry* _Last, EnemyCreationEntry* _Dest)
    {
        EnemyCreationEntry* end = (EnemyCreationEntry*)(((byte*)_Last - (byte*)_First >> 5) * 32 + (byte*)_Dest);
        int offset = (int)((byte*)_Dest - (byte*)_First);
        for (EnemyCreationEntry* entry = _First; entry != _Last; entry = (EnemyCreationEntry*)((byte*)entry + 32))
        {
            // Each 32-byte entry is a 28-byte string followed by an int at +28, the same 28-byte
            // stride that StringList uses for bare strings. The string is assigned, not
            // constructed, so targets must already hold live strings.
            AssignString((std.basic_string*)((byte*)entry + offset), (std.basic_string*)entry);
            *(int*)((byte*)entry + offset + 28) = *(int*)((byte*)entry + 28);
        }

        return end;
    }

    internal unsafe static EnemyCreationEntry* CopyEnemyCreationRangeBack(EnemyCreationEntry* _First, EnemyCreationEntry* _Last, EnemyCreationEntry* _Dest)
    {
        // _Dest here is the end of the destination range; the result is its start, _Dest minus 32
        // bytes per entry.
        EnemyCreationEntry* start = (EnemyCreationEntry*)((byte*)_Dest - ((byte*)_Last - (byte*)_First >> 5) * 32);
        int offset = (int)((byte*)_Dest - (byte*)_Last);
        EnemyCreationEntry* entry = _Last;
        // Walking from the back means that, when the destination overlaps the source at a higher
        // address, each source entry is read before anything is written over it.
        while (entry != _First)
        {
            entry = (EnemyCreationEntry*)((byte*)entry - 32);
            AssignString((std.basic_string*)((byte*)entry + offset), (std.basic_string*)entry);
            *(int*)((byte*)entry + offset + 28) = *(int*)((byte*)entry + 28);
        }

        return start;
    }

    internal unsafe static Sprite** MoveSpriteRangeLeft(std.SpriteList* this_, Sprite** _First, Sprite** _Last, Sprite** _Ptr)
    {
        // Counts the 4-byte pointers in the source and returns _Ptr plus that many bytes.
        // memmove_s copes with overlap, and a count of 0 skips the call.
        uint count = (uint)((byte*)_Last - (byte*)_First >> 2);
        int byteCount = (int)count * 4;
        Sprite** end = (Sprite**)(byteCount + (byte*)_Ptr);
        if (count > 0)
        {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }

        return end;
    }

    internal unsafe static Sprite** MoveSpriteRangeRight(Sprite** _First, Sprite** _Last, Sprite** _Dest)
    {
        // _Dest is the end of the target range; the block is moved so it ends there, and its new
        // start is returned.
        int count = (int)((byte*)_Last - (byte*)_First >> 2);
        int byteCount = count * 4;
        Sprite** start = (Sprite**)((byte*)_Dest - byteCount);
        if (count > 0)
        {
            memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
        }

        return start;
    }

    /// <summary>
    /// Same null check and seek as SeekFileSafe.
    /// </summary>
    internal unsafe static int SeekFileSafeAlt(_iobuf* f, long off, int whence)
    {
        if (f == null)
        {
            return -1;
        }

        return _fseeki64(f, off, whence);
    }

    /// <summary>
    /// Zeroes the int at offset 100 and changes nothing else in the entity.
    /// </summary>
    internal unsafe static void ResetEntityCounter(Entity* this_)
    {
        *(int*)((byte*)this_ + 100) = 0;
    }

    /// <summary>
    /// Always true; the time and scroll arguments are not read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool EntityStillActive(Entity* this_, float deltaTime, float deltaScroll)
    {
        return true;
    }

    /// <summary>
    /// Empty: a collision has no effect through this method.
    /// </summary>
    internal unsafe static void OnEntityCollision(Entity* this_, Entity* other)
    {
    }

    /// <summary>
    /// Subtracts amount from the float at +68 with no lower bound, so the value can drop below
    /// zero, and a negative amount raises it. UpdatePlayerEntity eases its display value toward
    /// this same field.
    /// </summary>
    internal unsafe static void ReduceEntityHealth(Entity* this_, float amount)
    {
        *(float*)((byte*)this_ + 68) = *(float*)((byte*)this_ + 68) - amount;
    }

    /// <summary>
    /// The int at +88 indexes SoundData, whose entries are 16 bytes with the SAMPLE pointer first:
    /// index 3 reads the pointer at SoundData + 48. Nothing here checks the index, so it must
    /// already be in range.
    /// </summary>
    internal unsafe static void PlayEntitySound(Entity* this_)
    {
        play_sample((SAMPLE*)*(int*)(*(int*)((byte*)this_ + 88) * 16 + (byte*)SoundData), 168, 128, 1000, 0);
    }

    /// <summary>
    /// Frees only the pointer block; the entities it points to are not released here.
    /// </summary>
    internal unsafe static void ClearEntityList(std.EntityList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        if (begin != 0)
        {
            delete((void*)begin);
        }

        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
    }

    internal unsafe static Entity** FillEntityPointers(std.EntityList* this_, Entity** _Ptr, uint _Count, Entity** _Val)
    {
        // Same fill as FillSpritePointers, for entity pointers.
        Entity** slot = _Ptr;
        for (uint remaining = _Count; remaining > 0; remaining--)
        {
            *(int*)slot = *(int*)_Val;
            slot = (Entity**)((byte*)slot + 4);
        }

        return (Entity**)((int)(_Count * 4) + (byte*)_Ptr);
    }

    internal unsafe static void ReleaseEntityBuffer(std.EntityAllocator* this_, Entity** _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Same memmove-based move as MoveSpriteRangeLeft, for entity pointers.
    /// </summary>
    internal unsafe static Entity** MoveEntityRangeLeft(std.EntityList* this_, Entity** _First, Entity** _Last, Entity** _Ptr)
    {
        uint count = (uint)((byte*)_Last - (byte*)_First >> 2);
        int byteCount = (int)count * 4;
        Entity** end = (Entity**)(byteCount + (byte*)_Ptr);
        if (count > 0)
        {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }

        return end;
    }

    /// <summary>
    /// Same as MoveSpriteRangeRight: _Dest is the end of the target, and the new start is returned.
    /// </summary>
    internal unsafe static Entity** MoveEntityRangeRight(Entity** _First, Entity** _Last, Entity** _Dest)
    {
        int count = (int)((byte*)_Last - (byte*)_First >> 2);
        int byteCount = count * 4;
        Entity** start = (Entity**)((byte*)_Dest - byteCount);
        if (count > 0)
        {
            memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
        }

        return start;
    }

    /// <summary>
    /// Same null check and seek as SeekFileSafe.
    /// </summary>
    internal unsafe static int SeekFileSafeB(_iobuf* f, long off, int whence)
    {
        if (f == null)
        {
            return -1;
        }

        return _fseeki64(f, off, whence);
    }

    /// <summary>
    /// Same null check and seek as SeekFileSafe.
    /// </summary>
    internal unsafe static int SeekFileSafeC(_iobuf* f, long off, int whence)
    {
        if (f == null)
        {
            return -1;
        }

        return _fseeki64(f, off, whence);
    }

    /// <summary>
    /// Empty: nothing is drawn through this method.
    /// </summary>
    internal unsafe static void DrawGameEngine(GameEngine* this_, BITMAP* dst)
    {
    }

    /// <summary>
    /// Destroys the string it was given, so the caller hands over ownership and must not destroy
    /// fileName again. Nothing is loaded, and the result is always 0.
    /// </summary>
    internal unsafe static int LoadGameEngineFile(GameEngine* this_, std.basic_string* fileName)
    {
        DestroyString(fileName);
        return 0;
    }

    /// <summary>
    /// Empty: nothing is updated through this method.
    /// </summary>
    internal unsafe static void UpdateGameEngine(GameEngine* this_)
    {
    }

    /// <summary>
    /// Reads the float at +36, which is a different field from the +24 upper limit that
    /// AddEngineScroll clamps against.
    /// </summary>
    internal unsafe static float GetEngineScrollMax(GameEngine* this_)
    {
        return *(float*)((byte*)this_ + 36);
    }

    /// <summary>
    /// Reads the float at +32, which is separate from the +28 lower limit used by AddEngineScroll.
    /// </summary>
    internal unsafe static float GetEngineScrollMin(GameEngine* this_)
    {
        return *(float*)((byte*)this_ + 32);
    }

    /// <summary>
    /// Current scroll position, the float at +20 that AddEngineScroll and SetEngineScroll write.
    /// </summary>
    internal unsafe static float GetEngineScroll(GameEngine* this_)
    {
        return *(float*)((byte*)this_ + 20);
    }

    /// <summary>
    /// Adds amount to the scroll at +20, then clamps it to the +24 upper and +28 lower limits. With
    /// scroll 100, amount 50 and limits 120 and 0, the sum 150 is cut to 120.
    /// </summary>
    internal unsafe static void AddEngineScroll(GameEngine* this_, float amount)
    {
        float scroll = amount + *(float*)((byte*)this_ + 20);
        *(float*)((byte*)this_ + 20) = scroll;
        if (scroll > *(float*)((byte*)this_ + 24))
        {
            *(float*)((byte*)this_ + 20) = *(float*)((byte*)this_ + 24);
        }

        // The lower bound is checked last, so if the limits cross, the lower one wins: with upper
        // 10 and lower 20, any result ends at 20.
        if (*(float*)((byte*)this_ + 20) < *(float*)((byte*)this_ + 28))
        {
            *(float*)((byte*)this_ + 20) = *(float*)((byte*)this_ + 28);
        }
    }

    /// <summary>
    /// Stores the value with no clamping, so it can sit outside the limits until the next
    /// AddEngineScroll.
    /// </summary>
    internal unsafe static void SetEngineScroll(GameEngine* this_, float scrollY)
    {
        *(float*)((byte*)this_ + 20) = scrollY;
    }

    internal unsafe static void StopEngineStream(GameEngine* this_)
    {
        // The byte at +108 marks whether the stream pointer at +104 is live; only then is the
        // stream destroyed and the pointer cleared. A second call finds the flag clear and only
        // writes it to 0 again.
        if (*((byte*)this_ + 108) != 0)
        {
            logg_destroy_stream((LOGG_Stream*)*(int*)((byte*)this_ + 104));
            *(int*)((byte*)this_ + 104) = 0;
        }

        *((sbyte*)this_ + 108) = 0;
    }

    /// <summary>
    /// Same null check and seek as SeekFileSafe.
    /// </summary>
    internal unsafe static int SeekFileSafeD(_iobuf* f, long off, int whence)
    {
        if (f == null)
        {
            return -1;
        }

        return _fseeki64(f, off, whence);
    }

    /// <summary>
    /// Same null check and seek as SeekFileSafe.
    /// </summary>
    internal unsafe static int SeekFileSafeE(_iobuf* f, long off, int whence)
    {
        if (f == null)
        {
            return -1;
        }

        return _fseeki64(f, off, whence);
    }

    internal unsafe static void RegisterExitCallbackE()
    {
        _atexit_m(&ExitCallbackE);
    }

    internal unsafe static void RegisterExitCallbackF()
    {
        _atexit_m(&ExitCallbackF);
    }

    /// <summary>
    /// Always empties the table. Bit 0 of flags also frees the table itself, so a table embedded
    /// in another object must be destroyed with that bit clear.
    /// </summary>
    internal unsafe static void* DestroyCreationTable(CreationTable* this_, uint flags)
    {
        // The table begins with the EnemyCreationList layout, so clearing it destroys each entry's
        // string and frees the entry block.
        ClearEnemyCreationList((std.EnemyCreationList*)this_);
        if ((flags & 1) != 0)
        {
            delete(this_);
        }

        // The returned pointer equals this_; when bit 0 was set it points at freed memory and must
        // not be used.
        return this_;
    }

    internal unsafe static void DestroyStarField(StarField* this_)
    {
        // The bitmap pointer at +808 is destroyed when non-null but not zeroed, so this must run
        // only once per star field.
        uint bitmap = (uint)(*(int*)((byte*)this_ + 808));
        if (bitmap != 0)
        {
            destroy_bitmap((BITMAP*)bitmap);
        }
    }

    internal unsafe static void DrawStarField(StarField* this_, BITMAP* dst)
    {
        // Layout: 100 stars of 8 bytes starting at +8 (an x float, then a y float), which ends at
        // +808 where the bitmap pointer sits, followed by the flag byte at +812.
        byte* useBitmap = (byte*)this_ + 812;
        byte* star = (byte*)this_ + 8;
        for (uint remaining = 100u; remaining > 0; remaining--)
        {
            // A nonzero flag draws the star bitmap with its corner at the truncated coordinates;
            // otherwise a small filled rectangle is drawn.
            if (*useBitmap != 0)
            {
                draw_sprite(dst, (BITMAP*)*(int*)((byte*)this_ + 808), (int)*(float*)star, (int)*(float*)(star + 4));
            }
            else
            {
                // rectfill covers both corners, so x to x + 1 and y to y + 1 give a 2 by 2 block:
                // a star at (10.7, 5.2) fills from (10, 5) to (11, 6). The colour comes from
                // makecol, called for every star.
                rectfill(dst, (int)*(float*)star, (int)*(float*)(star + 4), (int)(*(float*)star + 1.0), (int)(*(float*)(star + 4) + 1.0), makecol(35, 0, 133));
            }

            star += 8;
        }
    }

    internal unsafe static int WinMain(void* hInst, void* hPrev, sbyte* Cmd, int nShow)
    {
        // Puts gameMainPointer in front of the four entry arguments and returns whatever _WinMain
        // returns.
        return _WinMain((void*)gameMainPointer, hInst, hPrev, Cmd, nShow);
    }

    internal unsafe static void ReleaseStringList(std.StringList* this_)
    {
        ClearStringList(this_);
    }

    internal unsafe static uint GetStringCount(std.StringList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            // Strings are 28 bytes each here: an 84-byte span holds 3.
            count = (*(int*)((byte*)this_ + 8) - (int)begin) / 28;
        }

        return (uint)count;
    }

    internal unsafe static void ClearStringList(std.StringList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        if (begin != 0)
        {
            // Destroys each 28-byte string, then frees the block and zeroes begin, end and
            // capacity, which also happens when the list had no storage.
            std.basic_string* end = (std.basic_string*)*(int*)((byte*)this_ + 8);
            for (std.basic_string* entry = (std.basic_string*)begin; entry != end; entry = (std.basic_string*)((byte*)entry + 28))
            {
                DestroyString(entry);
            }

            delete((void*)*(int*)((byte*)this_ + 4));
        }

        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
    }

    internal unsafe static void DestroyStringRange(std.StringList* this_, std.basic_string* _First, std.basic_string* _Last)
    {
        for (std.basic_string* entry = _First; entry != _Last; entry = (std.basic_string*)((byte*)entry + 28))
        {
            DestroyString(entry);
        }
    }

    internal unsafe static void DeallocateStrings(std.StringAllocator* this_, std.basic_string* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Moves a string range so that it ends at _Dest, walking backward, and returns the new start.
    /// Each step swaps rather than copies, so the source slots end up holding whatever the target
    /// slots held before.
    /// </summary>
    internal unsafe static std.basic_string* MoveStringRangeBack(std.basic_string* _First, std.basic_string* _Last, std.basic_string* _Dest)
    {
        // The byte span is divided by 28 and multiplied back to count whole strings: a 56-byte
        // span puts the start 56 bytes before _Dest.
        std.basic_string* start = (std.basic_string*)((byte*)_Dest - ((byte*)_Last - (byte*)_First) / 28 * 28);
        int offset = (int)((byte*)_Dest - (byte*)_Last);
        std.basic_string* entry = _Last;
        while (entry != _First)
        {
            entry = (std.basic_string*)((byte*)entry - 28);
            SwapStrings((std.basic_string*)((byte*)entry + offset), entry);
        }

        return start;
    }

    /// <summary>
    /// A null slot is skipped and constructed still marks success. On a throw, the placement delete in
    /// the finally block does nothing, because that overload is empty.
    /// </summary>
    internal unsafe static void ConstructStringAt(std.StringAllocator* this_, std.basic_string* _Ptr, std.basic_string* _Val)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                // Copy-constructs into raw memory, so _Ptr must not already hold a live string.
                ConstructString(_Ptr, _Val);
            }

            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal unsafe static int UpdatePlayerEntity(PlayerEntity* this_, float deltaTime, float deltaScroll)
    {
        // The float at +120 is eased toward the float at +68 at 48 units per unit of deltaTime and
        // never overshoots. With +68 at 50, +120 at 60 and deltaTime 0.1, it drops to 55.2; with
        // deltaTime 0.5 it would reach 36 and is clamped to 50.
        if (*(float*)((byte*)this_ + 68) < *(float*)((byte*)this_ + 120))
        {
            float displayed = (float)(*(float*)((byte*)this_ + 120) - deltaTime * 48.0);
            *(float*)((byte*)this_ + 120) = displayed;
            if (displayed < *(float*)((byte*)this_ + 68))
            {
                *(float*)((byte*)this_ + 120) = *(float*)((byte*)this_ + 68);
            }
        }

        // Upward case. After a downward clamp the two values are equal, so at most one branch
        // changes the value in a single call.
        if (*(float*)((byte*)this_ + 68) > *(float*)((byte*)this_ + 120))
        {
            float displayed = (float)(deltaTime * 48.0 + *(float*)((byte*)this_ + 120));
            *(float*)((byte*)this_ + 120) = displayed;
            if (displayed > *(float*)((byte*)this_ + 68))
            {
                *(float*)((byte*)this_ + 120) = *(float*)((byte*)this_ + 68);
            }
        }

        // The base update runs last, with the eased value already stored.
        return UpdateEntity((Entity*)this_, deltaTime, deltaScroll);
    }

    /// <summary>
    /// Same null check and seek as SeekFileSafe.
    /// </summary>
    internal unsafe static int SeekFileSafeG(_iobuf* f, long off, int whence)
    {
        if (f == null)
        {
            return -1;
        }

        return _fseeki64(f, off, whence);
    }

    internal unsafe static void ClearStreamList(std.StreamList* this_)
    {
        // Frees the block without any cleanup for each element; entries are 8 bytes each, as
        // GetStreamCount counts them.
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        if (begin != 0)
        {
            delete((void*)begin);
        }

        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
    }

    internal unsafe static uint GetStreamCount(std.StreamList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            // 8-byte entries, hence the shift by 3: a 24-byte span holds 3.
            count = *(int*)((byte*)this_ + 8) - (int)begin >> 3;
        }

        return (uint)count;
    }

    /// <summary>
    /// Frees the pointer block and zeroes the three pointers; the SubMaps it points to are not
    /// released here.
    /// </summary>
    internal unsafe static void ClearSubMapList(std.SubMapList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        if (begin != 0)
        {
            delete((void*)begin);
        }

        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
    }

    internal unsafe static uint GetSubMapCount(std.SubMapList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            count = *(int*)((byte*)this_ + 8) - (int)begin >> 2;
        }

        return (uint)count;
    }

    /// <summary>
    /// Same slot fill as FillSpritePointers, for SubMap pointers.
    /// </summary>
    internal unsafe static SubMap** FillSubMapPointers(std.SubMapList* this_, SubMap** _Ptr, uint _Count, SubMap** _Val)
    {
        SubMap** slot = _Ptr;
        for (uint remaining = _Count; remaining > 0; remaining--)
        {
            *(int*)slot = *(int*)_Val;
            slot = (SubMap**)((byte*)slot + 4);
        }

        return (SubMap**)((int)(_Count * 4) + (byte*)_Ptr);
    }

    internal unsafe static void DeallocateSpeedChanges(std.SpeedChangeAllocator* this_, SpeedChange* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    internal unsafe static void DeallocateSubMapPointers(std.SubMapAllocator* this_, SubMap** _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Same memmove-based move as MoveSpriteRangeLeft, for SubMap pointers.
    /// </summary>
    internal unsafe static SubMap** MoveSubMapRangeLeft(std.SubMapList* this_, SubMap** _First, SubMap** _Last, SubMap** _Ptr)
    {
        uint count = (uint)((byte*)_Last - (byte*)_First >> 2);
        int byteCount = (int)count * 4;
        SubMap** end = (SubMap**)(byteCount + (byte*)_Ptr);
        if (count > 0)
        {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }

        return end;
    }

    /// <summary>
    /// Same as MoveSpriteRangeRight, for SubMap pointers.
    /// </summary>
    internal unsafe static SubMap** MoveSubMapRangeRight(SubMap** _First, SubMap** _Last, SubMap** _Dest)
    {
        int count = (int)((byte*)_Last - (byte*)_First >> 2);
        int byteCount = count * 4;
        SubMap** start = (SubMap**)((byte*)_Dest - byteCount);
        if (count > 0)
        {
            memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
        }

        return start;
    }

    /// <summary>
    /// Same null check and seek as SeekFileSafe.
    /// </summary>
    internal unsafe static int SeekFileSafeF(_iobuf* f, long off, int whence)
    {
        if (f == null)
        {
            return -1;
        }

        return _fseeki64(f, off, whence);
    }

    internal unsafe static BoundingBox* GetShooterBounds(ShooterPlayer* this_, BoundingBox* _result, float scale)
    {
        // For status 2 the result is an all-zero box of four floats and scale is ignored; any
        // other status takes the base entity bounds.
        if (*(int*)((byte*)this_ + 84) == 2)
        {
            *(float*)_result = 0f;
            *(float*)((byte*)_result + 4) = 0f;
            *(float*)((byte*)_result + 8) = 0f;
            *(float*)((byte*)_result + 12) = 0f;
            return _result;
        }

        GetEntityBounds((Entity*)this_, _result, scale);
        return _result;
    }

    internal unsafe static void ReleaseSimpleEntity(SimpleEntity* this_)
    {
        ReleaseEntity((Entity*)this_);
    }

    /// <summary>
    /// Empty body.
    /// </summary>
    internal unsafe static void SpriteNoOp(Sprite* this_)
    {
    }

    internal unsafe static Animation* GetSpriteAnimation(Sprite* this_)
    {
        // The animation pointer at +60, or null when none is attached; DrawSpriteAt reads the same
        // field.
        return (Animation*)*(int*)((byte*)this_ + 60);
    }

    /// <summary>
    /// RegisterExitCallbackG through RegisterExitCallbackZ each pass one callback to _atexit_m, in
    /// the same way as RegisterExitCallbackA.
    /// </summary>
    internal unsafe static void RegisterExitCallbackG()
    {
        _atexit_m(&ExitCallbackG);
    }

    internal unsafe static void RegisterExitCallbackH()
    {
        _atexit_m(&ExitCallbackH);
    }

    internal unsafe static void RegisterExitCallbackI()
    {
        _atexit_m(&ExitCallbackI);
    }

    internal unsafe static void RegisterExitCallbackJ()
    {
        _atexit_m(&ExitCallbackJ);
    }

    internal unsafe static void RegisterExitCallbackK()
    {
        _atexit_m(&ExitCallbackK);
    }

    internal unsafe static void RegisterExitCallbackL()
    {
        _atexit_m(&ExitCallbackL);
    }

    internal unsafe static void RegisterExitCallbackM()
    {
        _atexit_m(&ExitCallbackM);
    }

    internal unsafe static void RegisterExitCallbackN()
    {
        _atexit_m(&ExitCallbackN);
    }

    internal unsafe static void RegisterExitCallbackO()
    {
        _atexit_m(&ExitCallbackO);
    }

    internal unsafe static void RegisterExitCallbackP()
    {
        _atexit_m(&ExitCallbackP);
    }

    internal unsafe static void RegisterExitCallbackQ()
    {
        _atexit_m(&ExitCallbackQ);
    }

    internal unsafe static void RegisterExitCallbackR()
    {
        _atexit_m(&ExitCallbackR);
    }

    internal unsafe static void RegisterExitCallbackS()
    {
        _atexit_m(&ExitCallbackS);
    }

    internal unsafe static void RegisterExitCallbackT()
    {
        _atexit_m(&ExitCallbackT);
    }

    internal unsafe static void RegisterExitCallbackU()
    {
        _atexit_m(&ExitCallbackU);
    }

    internal unsafe static void RegisterExitCallbackV()
    {
        _atexit_m(&ExitCallbackV);
    }

    internal unsafe static void RegisterExitCallbackW()
    {
        _atexit_m(&ExitCallbackW);
    }

    internal unsafe static void RegisterExitCallbackX()
    {
        _atexit_m(&ExitCallbackX);
    }

    internal unsafe static void RegisterExitCallbackY()
    {
        _atexit_m(&ExitCallbackY);
    }

    internal unsafe static void RegisterExitCallbackZ()
    {
        _atexit_m(&ExitCallbackZ);
    }

    internal unsafe static void ReleaseSpriteQueue(std.AnimQueue* this_)
    {
        // The queue's storage is a deque, released by DestroyAnimDeque.
        DestroyAnimDeque((std.AnimDeque*)this_);
    }

    internal unsafe static void ReleaseAnimFrame(AnimFrame* this_)
    {
        // An AnimFrame is 20 bytes of plain fields followed by a 28-byte string at +20, 48 bytes
        // in all; only the string needs destroying.
        DestroyString((std.basic_string*)((byte*)this_ + 20));
    }

    internal unsafe static void DrawSpriteAt(Sprite* this_, BITMAP* dst, int x, int y)
    {
        // The +36 field points to a BitmapList; without one, nothing is drawn.
        uint bitmaps = (uint)(*(int*)((byte*)this_ + 36));
        if (bitmaps != 0)
        {
            uint animation = (uint)(*(int*)((byte*)this_ + 60));
            // An attached animation at +60 is drawn through DrawAnimationFrame with the bitmap
            // list. Without one, the first bitmap is drawn if that slot is non-null; that fallback
            // needs at least one slot, since GetBitmapSlotAt reports an empty list as an invalid
            // parameter.
            if (animation != 0)
            {
                DrawAnimationFrame((Animation*)animation, (std.BitmapList*)bitmaps, dst, x, y);
            }
            else if (*(int*)GetBitmapSlotAt((std.BitmapList*)bitmaps, 0u) != 0)
            {
                // The list pointer is read again from +36 rather than reused; the slot it returns
                // is the one just tested.
                BITMAP** slot = GetBitmapSlotAt((std.BitmapList*)*(int*)((byte*)this_ + 36), 0u);
                draw_sprite(dst, (BITMAP*)*(int*)slot, x, y);
            }
        }
    }

    internal unsafe static void ReleaseAnimQueueEntry(AnimQueueEntry* this_)
    {
        // The entry's string sits at offset 0, so destroying it releases what the entry owns.
        DestroyString((std.basic_string*)this_);
    }

    internal unsafe static void ClearSpriteQueue(Sprite* this_)
    {
        // Pops until the count at +80 reaches 0, so each PopAnimDeque call on the deque at +64
        // must lower that count, or the loop never ends.
        while (*(int*)((byte*)this_ + 80) != 0)
        {
            PopAnimDeque((std.AnimDeque*)((byte*)this_ + 64));
        }
    }

    /// <summary>
    /// The frame list sits at the start of the Animation and the current index at +52. An empty
    /// list returns null; otherwise the index is range-checked and the frame at begin plus 48 bytes
    /// per index is returned, for example index 2 at begin + 96.
    /// </summary>
    internal unsafe static AnimFrame* GetAnimationFrameAt(Animation* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        if (begin == 0 || (*(int*)((byte*)this_ + 8) - (int)begin) / 48 == 0)
        {
            return null;
        }

        uint index = (uint)(*(int*)((byte*)this_ + 52));
        int count = (*(int*)((byte*)this_ + 8) - (int)begin) / 48;
        if (index >= (uint)count)
        {
            _invalid_parameter_noinfo();
        }

        return (AnimFrame*)((int)(index * 48) + *(int*)((byte*)this_ + 4));
    }

    internal unsafe static void ReleaseAnimFrameList(std.AnimFrameList* this_)
    {
        ClearAnimFrames(this_);
    }

    internal unsafe static std.AnimFrameList* AssignAnimFrameList(std.AnimFrameList* this_, std.AnimFrameList* _Right)
    {
        // Assigning a list to itself returns at once without touching any frame.
        if (this_ != _Right)
        {
            uint rightBegin = (uint)(*(int*)((byte*)_Right + 4));
            int rightCount = 0;
            int rightEnd = 0;
            if (rightBegin != 0)
            {
                rightEnd = *(int*)((byte*)_Right + 8);
                rightCount = (rightEnd - (int)rightBegin) / 48;
            }

            // An empty source empties this list through EraseAnimFrames.
            if (rightCount == 0)
            {
                EraseAnimFrames(this_);
            }
            else
            {
                uint begin = (uint)(*(int*)((byte*)this_ + 4));
                int count;
                if (begin == 0)
                {
                    count = 0;
                }
                else
                {
                    count = (*(int*)((byte*)this_ + 8) - (int)begin) / 48;
                }

                // Three cases by size. If the source fits in the frames already here, those are
                // overwritten and the surplus destroyed; if it fits the capacity, existing frames
                // are overwritten and the rest constructed in the spare space; otherwise the
                // storage is replaced. With 2 frames and capacity 4 here and 3 in _Right, the
                // middle case copies 2 and constructs 1.
                if ((uint)rightCount <= (uint)count)
                {
                    AnimFrame* copiedEnd = CopyAnimFrames((AnimFrame*)rightBegin, (AnimFrame*)rightEnd, (AnimFrame*)begin);
                    // Frames past the copied ones are destroyed, but their storage is kept, so the
                    // capacity does not shrink.
                    ReleaseAnimFrameRange(this_, copiedEnd, (AnimFrame*)*(int*)((byte*)this_ + 8));
                    // The source count is read again after the copy, and end is set to begin plus
                    // 48 bytes per source frame.
                    uint rightBeginAfterCopy = (uint)(*(int*)((byte*)_Right + 4));
                    int rightCountAfterCopy;
                    if (rightBeginAfterCopy == 0)
                    {
                        rightCountAfterCopy = 0;
                    }
                    else
                    {
                        rightCountAfterCopy = (*(int*)((byte*)_Right + 8) - (int)rightBeginAfterCopy) / 48;
                    }

                    *(int*)((byte*)this_ + 8) = rightCountAfterCopy * 48 + *(int*)((byte*)this_ + 4);
                }
                else
                {
                    int capacity;
                    if (begin == 0)
                    {
                        capacity = 0;
                    }
                    else
                    {
                        capacity = (*(int*)((byte*)this_ + 12) - (int)begin) / 48;
                    }

                    if ((uint)rightCount <= (uint)capacity)
                    {
                        // rightTail splits the source at this list's current count: frames before
                        // it are assigned over live frames, and those after it are constructed
                        // past the old end.
                        AnimFrame* rightTail = (AnimFrame*)(GetAnimFrameCount(this_) * 48 + rightBegin);
                        CopyAnimFrames((AnimFrame*)rightBegin, rightTail, (AnimFrame*)begin);
                        *(int*)((byte*)this_ + 8) = (int)ConstructAnimFrameCopies(this_, rightTail, (AnimFrame*)*(int*)((byte*)_Right + 8), (AnimFrame*)*(int*)((byte*)this_ + 8));
                    }
                    else
                    {
                        // Old frames are destroyed and the block freed before a new one is
                        // reserved, sized exactly to the source.
                        if (begin != 0)
                        {
                            ReleaseAnimFrameRange(this_, (AnimFrame*)begin, (AnimFrame*)*(int*)((byte*)this_ + 8));
                            delete((void*)*(int*)((byte*)this_ + 4));
                        }

                        // ReserveAnimFrames zeroes the pointers first, so if it throws, the list
                        // is left empty rather than pointing at the freed block.
                        if (ReserveAnimFrames(this_, GetAnimFrameCount(_Right)))
                        {
                            *(int*)((byte*)this_ + 8) = (int)ConstructAnimFrameCopies(this_, (AnimFrame*)*(int*)((byte*)_Right + 4), (AnimFrame*)*(int*)((byte*)_Right + 8), (AnimFrame*)*(int*)((byte*)this_ + 4));
                        }
                    }
                }
            }
        }

        return this_;
    }

    /// <summary>
    /// Count of 48-byte frames, 0 when there is no storage.
    /// </summary>
    internal unsafe static uint GetAnimFrameCount(std.AnimFrameList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            count = (*(int*)((byte*)this_ + 8) - (int)begin) / 48;
        }

        return (uint)count;
    }

    internal unsafe static void ReleaseAnimSet(std.AnimationList* this_)
    {
        ClearAnimationList(this_);
    }

    /// <summary>
    /// Animations are 60 bytes: a frame list at 0, a 28-byte string at +16 and small fields from
    /// +44 to +57, as the copy routines below show.
    /// </summary>
    internal unsafe static uint GetAnimSetCount(std.AnimationList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            count = (*(int*)((byte*)this_ + 8) - (int)begin) / 60;
        }

        return (uint)count;
    }

    internal unsafe static Animation* GetAnimationAt(std.AnimationList* this_, uint _Pos)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        // Range check as in the other element getters; position 1 lands at begin + 60.
        if (begin == 0 || _Pos >= (uint)((*(int*)((byte*)this_ + 8) - (int)begin) / 60))
        {
            _invalid_parameter_noinfo();
        }

        return (Animation*)((int)(_Pos * 60) + *(int*)((byte*)this_ + 4));
    }

    internal unsafe static uint GetBitmapListCount(std.BitmapList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        int count = 0;
        if (begin != 0)
        {
            count = *(int*)((byte*)this_ + 8) - (int)begin >> 2;
        }

        return (uint)count;
    }

    internal unsafe static BITMAP** GetBitmapSlotAt(std.BitmapList* this_, uint _Pos)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        // Bitmap slots are 4-byte pointers: position 3 lands at begin + 12.
        if (begin == 0 || _Pos >= (uint)(*(int*)((byte*)this_ + 8) - (int)begin >> 2))
        {
            _invalid_parameter_noinfo();
        }

        return (BITMAP**)((int)(_Pos * 4) + *(int*)((byte*)this_ + 4));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ReserveAnimFrames(std.AnimFrameList* this_, uint _Capacity)
    {
        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
        // The pointers are zeroed before anything else, so a request for 0 leaves an empty list
        // and returns false without allocating.
        if (_Capacity == 0)
        {
            return false;
        }

        // 89478485 is the largest count whose size in 48-byte frames fits in 32 bits: 89478485
        // times 48 is 4294967280, and one more would pass 4294967295.
        if (89478485u < _Capacity)
        {
            ThrowAnimFramesTooLong();
        }

        // The new storage starts empty: begin and end are equal, and the capacity end is begin
        // plus 48 bytes per frame.
        AnimFrame* frames = AllocateAnimFrames((std.AnimFrameAllocator*)this_, _Capacity);
        *(int*)((byte*)this_ + 4) = (int)frames;
        *(int*)((byte*)this_ + 8) = (int)frames;
        *(int*)((byte*)this_ + 12) = (int)((int)_Capacity * 48 + (byte*)frames);
        return true;
    }

    internal unsafe static void ReleaseAnimFrameRange(std.AnimFrameList* this_, AnimFrame* _First, AnimFrame* _Last)
    {
        // Destroys the string of each frame in the range and frees nothing.
        for (AnimFrame* entry = _First; entry != _Last; entry = (AnimFrame*)((byte*)entry + 48))
        {
            DestroyString((std.basic_string*)((byte*)entry + 20));
        }
    }

    /// <summary>
    /// Destroys each frame's string, frees the block and zeroes the three pointers, which also
    /// happens when there was no storage.
    /// </summary>
    internal unsafe static void ClearAnimFrames(std.AnimFrameList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        if (begin != 0)
        {
            AnimFrame* end = (AnimFrame*)*(int*)((byte*)this_ + 8);
            for (AnimFrame* entry = (AnimFrame*)begin; entry != end; entry = (AnimFrame*)((byte*)entry + 48))
            {
                DestroyString((std.basic_string*)((byte*)entry + 20));
            }

            delete((void*)*(int*)((byte*)this_ + 4));
        }

        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
    }

    internal unsafe static void DeallocateAnimFrames(std.AnimFrameAllocator* this_, AnimFrame* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    internal unsafe static void ClearAnimationList(std.AnimationList* this_)
    {
        uint begin = (uint)(*(int*)((byte*)this_ + 4));
        if (begin != 0)
        {
            Animation* end = (Animation*)*(int*)((byte*)this_ + 8);
            for (Animation* entry = (Animation*)begin; entry != end; entry = (Animation*)((byte*)entry + 60))
            {
                // Each Animation owns a frame list and a string, so it goes through
                // DestroyAnimationAt rather than a plain string destroy.
                DestroyAnimationAt((std.AnimationAllocator*)this_, entry);
            }

            delete((void*)*(int*)((byte*)this_ + 4));
        }

        *(int*)((byte*)this_ + 4) = 0;
        *(int*)((byte*)this_ + 8) = 0;
        *(int*)((byte*)this_ + 12) = 0;
    }

    internal unsafe static BITMAP** FillBitmapPointers(std.BitmapList* this_, BITMAP** _Ptr, uint _Count, BITMAP** _Val)
    {
        BITMAP** slot = _Ptr;
        for (uint remaining = _Count; remaining > 0; remaining--)
        {
            *(int*)slot = *(int*)_Val;
            slot = (BITMAP**)((byte*)slot + 4);
        }

        return (BITMAP**)((int)(_Count * 4) + (byte*)_Ptr);
    }

    internal unsafe static std.AnimFrameIterator* GetAnimFrameIterator(std.AnimFrameList* this_, std.AnimFrameIterator* _result)
    {
        // The iterator holds the owning list at +0 and the position at +4; begin must not lie past
        // end, or _invalid_parameter_noinfo is called.
        AnimFrame* position = (AnimFrame*)*(int*)((byte*)this_ + 4);
        *(int*)_result = 0;
        if ((uint)position > (uint)(*(int*)((byte*)this_ + 8)))
        {
            _invalid_parameter_noinfo();
        }

        *(int*)_result = (int)this_;
        *(int*)((byte*)_result + 4) = (int)position;
        return _result;
    }

    internal unsafe static std.AnimFrameIterator* GetAnimFrameIteratorReverse(std.AnimFrameList* this_, std.AnimFrameIterator* _result)
    {
        // Same as GetAnimFrameIterator, but positioned at end.
        AnimFrame* position = (AnimFrame*)*(int*)((byte*)this_ + 8);
        *(int*)_result = 0;
        if ((uint)(*(int*)((byte*)this_ + 4)) > (uint)position)
        {
            _invalid_parameter_noinfo();
        }

        *(int*)_result = (int)this_;
        *(int*)((byte*)_result + 4) = (int)position;
        return _result;
    }

    internal unsafe static void DestroyAnimationRange(std.AnimationList* this_, Animation* _First, Animation* _Last)
    {
        for (Animation* entry = _First; entry != _Last; entry = (Animation*)((byte*)entry + 60))
        {
            DestroyAnimationAt((std.AnimationAllocator*)this_, entry);
        }
    }

    internal unsafe static void DeallocateAnimations(std.AnimationAllocator* this_, Animation* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    internal unsafe static void DeallocateBitmapPointers(std.BitmapAllocator* this_, BITMAP** _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Despite the assignment-style name, the string at +20 is copy-constructed, so this_ must be
    /// raw memory; the 20 bytes of plain fields are copied one by one.
    /// </summary>
    [SpecialName]
    internal unsafe static AnimFrame* MoveAssignAnimFrame(AnimFrame* this_, AnimFrame* _Right)
    {
        *(float*)this_ = *(float*)_Right;
        *(int*)((byte*)this_ + 4) = *(int*)((byte*)_Right + 4);
        *(int*)((byte*)this_ + 8) = *(int*)((byte*)_Right + 8);
        *((byte*)this_ + 12) = ((byte*)_Right)[12];
        *((byte*)this_ + 13) = ((byte*)_Right)[13];
        *(int*)((byte*)this_ + 16) = *(int*)((byte*)_Right + 16);
        ConstructString((std.basic_string*)((byte*)this_ + 20), (std.basic_string*)((byte*)_Right + 20));
        return this_;
    }

    internal unsafe static BITMAP** MoveBitmapRangeLeft(std.BitmapList* this_, BITMAP** _First, BITMAP** _Last, BITMAP** _Ptr)
    {
        // Same memmove-based move as MoveSpriteRangeLeft, for bitmap pointers.
        uint count = (uint)((byte*)_Last - (byte*)_First >> 2);
        int byteCount = (int)count * 4;
        BITMAP** end = (BITMAP**)(byteCount + (byte*)_Ptr);
        if (count > 0)
        {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }

        return end;
    }

    internal unsafe static BITMAP** MoveBitmapRangeRight(BITMAP** _First, BITMAP** _Last, BITMAP** _Dest)
    {
        int count = (int)((byte*)_Last - (byte*)_First >> 2);
        int byteCount = count * 4;
        BITMAP** start = (BITMAP**)((byte*)_Dest - byteCount);
        if (count > 0)
        {
            memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
        }

        return start;
    }

    /// <summary>
    /// Assigns the frame at _Val to each frame in the range. The string is assigned, not
    /// constructed, so every target must be a live frame; an empty range is left untouched.
    /// </summary>
    internal unsafe static void FillAnimFrameRange(AnimFrame* _First, AnimFrame* _Last, AnimFrame* _Val)
    {
        if (_First != _Last)
        {
            do
            {
                *(float*)_First = *(float*)_Val;
                *(int*)((byte*)_First + 4) = *(int*)((byte*)_Val + 4);
                *(int*)((byte*)_First + 8) = *(int*)((byte*)_Val + 8);
                *((byte*)_First + 12) = ((byte*)_Val)[12];
                *((byte*)_First + 13) = ((byte*)_Val)[13];
                *(int*)((byte*)_First + 16) = *(int*)((byte*)_Val + 16);
                AssignString((std.basic_string*)((byte*)_First + 20), (std.basic_string*)((byte*)_Val + 20));
                _First = (AnimFrame*)((byte*)_First + 48);
            }
            while (_First != _Last);
        }
    }

    /// <summary>
    /// Assigns the source Animation to each element in turn, copying its frame list, its string at
    /// +16 and the plain fields from +44 to +57.
    /// </summary>
    internal unsafe static void FillAnimationRange(Animation* _First, Animation* _Last, Animation* _Val)
    {
        if (_First != _Last)
        {
            do
            {
                AssignAnimFrameList((std.AnimFrameList*)_First, (std.AnimFrameList*)_Val);
                AssignString((std.basic_string*)((byte*)_First + 16), (std.basic_string*)((byte*)_Val + 16));
                *((byte*)_First + 44) = ((byte*)_Val)[44];
                *(float*)((byte*)_First + 48) = *(float*)((byte*)_Val + 48);
                *(int*)((byte*)_First + 52) = *(int*)((byte*)_Val + 52);
                *((byte*)_First + 56) = ((byte*)_Val)[56];
                *((byte*)_First + 57) = ((byte*)_Val)[57];
                _First = (Animation*)((byte*)_First + 60);
            }
            while (_First != _Last);
        }
    }

    internal unsafe static void ConstructAnimFrameAt(std.AnimFrameAllocator* this_, AnimFrame* _Ptr, AnimFrame* _Val)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                // Constructs a copy in raw storage through MoveAssignAnimFrame; a null slot is
                // skipped but still counts as done.
                MoveAssignAnimFrame(_Ptr, _Val);
            }

            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    internal unsafe static void DestroyAnimFrameAt(std.AnimFrameAllocator* this_, AnimFrame* _Ptr)
    {
        DestroyString((std.basic_string*)((byte*)_Ptr + 20));
    }

    internal unsafe static void ConstructAnimationAt(std.AnimationAllocator* this_, Animation* _Ptr, Animation* _Val)
    {
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                // ConstructAnimationCopy builds a full copy in raw storage; on a throw, the empty
                // two-argument delete frees nothing.
                ConstructAnimationCopy(_Ptr, _Val);
            }

            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// The three tag parameters only select this overload and are never read. Frames are copied
    /// forward into live frames, and the end of the written destination is returned.
    /// </summary>
    internal unsafe static AnimFrame* CopyAnimFrameRange(AnimFrame* _First, AnimFrame* _Last, AnimFrame* _Dest, std.forward_iterator_tag __unnamed003, std._Nonscalar_ptr_iterator_tag __unnamed004, std._Range_checked_iterator_tag __unnamed005)
    {
        if (_First != _Last)
        {
            do
            {
                *(float*)_Dest = *(float*)_First;
                *(int*)((byte*)_Dest + 4) = *(int*)((byte*)_First + 4);
                *(int*)((byte*)_Dest + 8) = *(int*)((byte*)_First + 8);
                *((byte*)_Dest + 12) = ((byte*)_First)[12];
                *((byte*)_Dest + 13) = ((byte*)_First)[13];
                *(int*)((byte*)_Dest + 16) = *(int*)((byte*)_First + 16);
                AssignString((std.basic_string*)((byte*)_Dest + 20), (std.basic_string*)((byte*)_First + 20));
                _Dest = (AnimFrame*)((byte*)_Dest + 48);
                _First = (AnimFrame*)((byte*)_First + 48);
            }
            while (_First != _Last);
        }

        return _Dest;
    }

    /// <summary>
    /// Forward copy of whole Animations into live targets, returning the end of the destination;
    /// the tags are not read.
    /// </summary>
    internal unsafe static Animation* CopyAnimationRange(Animation* _First, Animation* _Last, Animation* _Dest, std.forward_iterator_tag __unnamed003, std._Nonscalar_ptr_iterator_tag __unnamed004, std._Range_checked_iterator_tag __unnamed005)
    {
        if (_First != _Last)
        {
            do
            {
                AssignAnimFrameList((std.AnimFrameList*)_Dest, (std.AnimFrameList*)_First);
                AssignString((std.basic_string*)((byte*)_Dest + 16), (std.basic_string*)((byte*)_First + 16));
                *((byte*)_Dest + 44) = ((byte*)_First)[44];
                *(float*)((byte*)_Dest + 48) = *(float*)((byte*)_First + 48);
                *(int*)((byte*)_Dest + 52) = *(int*)((byte*)_First + 52);
                *((byte*)_Dest + 56) = ((byte*)_First)[56];
                *((byte*)_Dest + 57) = ((byte*)_First)[57];
                _Dest = (Animation*)((byte*)_Dest + 60);
                _First = (Animation*)((byte*)_First + 60);
            }
            while (_First != _Last);
        }

        return _Dest;
    }

    /// <summary>
    /// _Dest marks the end of the target range. Both pointers step back 48 bytes before each copy,
    /// and the result is the start of what was written.
    /// </summary>
    internal unsafe static AnimFrame* MoveAnimFrameRangeBack(AnimFrame* _First, AnimFrame* _Last, AnimFrame* _Dest, std.forward_iterator_tag __unnamed003, std._Nonscalar_ptr_iterator_tag __unnamed004, std._Range_checked_iterator_tag __unnamed005)
    {
        if (_First != _Last)
        {
            do
            {
                _Last = (AnimFrame*)((byte*)_Last - 48);
                _Dest = (AnimFrame*)((byte*)_Dest - 48);
                *(float*)_Dest = *(float*)_Last;
                *(int*)((byte*)_Dest + 4) = *(int*)((byte*)_Last + 4);
                *(int*)((byte*)_Dest + 8) = *(int*)((byte*)_Last + 8);
                *((byte*)_Dest + 12) = ((byte*)_Last)[12];
                *((byte*)_Dest + 13) = ((byte*)_Last)[13];
                *(int*)((byte*)_Dest + 16) = *(int*)((byte*)_Last + 16);
                AssignString((std.basic_string*)((byte*)_Dest + 20), (std.basic_string*)((byte*)_Last + 20));
            }
            while (_Last != _First);
        }

        return _Dest;
    }

    /// <summary>
    /// Backward counterpart of CopyAnimationRange in 60-byte steps, returning the start of the
    /// target range.
    /// </summary>
    internal unsafe static Animation* MoveAnimationRangeBack(Animation* _First, Animation* _Last, Animation* _Dest, std.forward_iterator_tag __unnamed003, std._Nonscalar_ptr_iterator_tag __unnamed004, std._Range_checked_iterator_tag __unnamed005)
    {
        if (_First != _Last)
        {
            do
            {
                _Last = (Animation*)((byte*)_Last - 60);
                _Dest = (Animation*)((byte*)_Dest - 60);
                AssignAnimFrameList((std.AnimFrameList*)_Dest, (std.AnimFrameList*)_Last);
                AssignString((std.basic_string*)((byte*)_Dest + 16), (std.basic_string*)((byte*)_Last + 16));
                *((byte*)_Dest + 44) = ((byte*)_Last)[44];
                *(float*)((byte*)_Dest + 48) = *(float*)((byte*)_Last + 48);
                *(int*)((byte*)_Dest + 52) = *(int*)((byte*)_Last + 52);
                *((byte*)_Dest + 56) = ((byte*)_Last)[56];
                *((byte*)_Dest + 57) = ((byte*)_Last)[57];
            }
            while (_Last != _First);
        }

        return _Dest;
    }

    internal unsafe static void DrawSubMapGrid(SubMap* this_, BITMAP* dst, int dstX, int dstY)
    {
        // The background bitmap at +0 is blitted at 512 by 768, exactly the area that the 16 by 24
        // grid of 32-pixel tiles covers.
        blit((BITMAP*)*(int*)this_, dst, 0, 0, dstX, dstY, 512, 768);
        // Tile indices are stored column by column from +4, 24 bytes per column, so row r of
        // column c is at +4 + r + 24c; 16 columns fill 384 bytes and end at +388.
        byte* rowTiles = (byte*)this_ + 4;
        int rowY = dstY;
        for (uint rowsLeft = 24u; rowsLeft > 0; rowsLeft--)
        {
            int tileX = dstX;
            byte* tile = rowTiles;
            uint columnsLeft = 16u;
            while (true)
            {
                // The tile byte is read as signed and indexes a table of 8-byte entries at +392
                // whose first 4 bytes are the BITMAP pointer, so only values 0 to 127 index
                // forward. Row 2, column 3 reads +78; a tile value of 5 draws the bitmap from +432
                // at (dstX + 96, dstY + 64).
                draw_sprite(dst, (BITMAP*)*(int*)(*(sbyte*)tile * 8 + (byte*)this_ + 392), tileX, rowY);
                tileX += 32;
                tile += 24;
                columnsLeft--;
                // columnsLeft is unsigned, so this test is true only at 0, after 16 tiles.
                if (columnsLeft <= 0)
                {
                    break;
                }
            }

            rowY += 32;
            rowTiles++;
        }
    }
}
