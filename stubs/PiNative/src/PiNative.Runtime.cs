// Stands in for the C++ runtime, ATL/MFC and Win32 calls that PiNativeWrapper's mixed-mode module
// imported. The module start-up/shut-down code that uses them does not run in a managed build; they
// are plain portable equivalents.
using System;
using System.Runtime.InteropServices;
using System.Threading;

public static unsafe partial class PiNative
{
    static readonly object s_lockit = new object();

    /// <summary>
    /// A null handle, or one whose GCHandle target is not a WaitHandle, gives 0 at once here,
    /// unlike Win32, where an invalid handle makes the wait fail.
    /// </summary>
    public static uint WaitForSingleObject(void* handle, uint milliseconds)
    {
        WaitHandle h = handle == null ? null : GCHandle.FromIntPtr((IntPtr)handle).Target as WaitHandle;
        return h == null || h.WaitOne(milliseconds == uint.MaxValue ? Timeout.Infinite : (int)milliseconds) ? 0u : 258u;
    }

    public static void Sleep(uint milliseconds) { Thread.Sleep((int)milliseconds); }

    public static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p) { }

    public static char* SysAllocStringByteLen(sbyte* p, uint length)
    {
        byte* b = (byte*)@new(length + 2);
        if (p != null)
        {
            memcpy(b, p, length);
        }
        return (char*)b;
    }

    public static uint SysStringByteLen(char* p) { uint n = 0; while (p != null && p[n] != 0) n++; return n * 2; }

    /// <summary>
    /// Copies 16 raw bytes, unlike OLE's VariantCopy, which clears the destination and duplicates
    /// any BSTR or interface reference it holds.
    /// </summary>
    public static int VariantCopy(tagVARIANT* d, tagVARIANT* s) { memcpy(d, s, 16); return 0; }

    public static void AfxThrowOleException(int hr) { Marshal.ThrowExceptionForHR(hr); }

    public static void AfxThrowMemoryException() { throw new OutOfMemoryException(); }

    public static ATL.StringHolder* ConstructArchiveString(ATL.StringHolder* p) { return p; }

    public static std.NarrowString* CopyStdString(std.NarrowString* d, std.NarrowString* s) { *(void**)d = NewString(Str(GetStdStringChars(s))); return d; }

    public static void DestroyStdString(std.NarrowString* p) { delete(*(void**)p); }

    public static sbyte* GetStdStringChars(std.NarrowString* p) { return *(sbyte**)p; }

    public static std.CppSwapHelper* AssignCppSwapHelper(std.CppSwapHelper* d, std.CppSwapHelper* s) { return d; }

    public static std.exception* CopyStdException(std.exception* d, std.exception* s) { return d; }

    public static void DestroyStdException(std.exception* p) { }

    public static void* _getFiberPtrId() { return (void*)Thread.CurrentThread.ManagedThreadId; }

    public static void _amsg_exit(int code) { Environment.Exit(255); }

    public static void __security_init_cookie() { }

    public static void ThrowModuleLoadException(string message) { throw new TypeInitializationException(message, null); }

    public static void ThrowModuleLoadException(string message, Exception inner) { throw new TypeInitializationException(message, inner); }

    public static void ReportModuleFailure() { }

    public static void ThrowNestedModuleLoadException(Exception inner, Exception nested) { throw new TypeInitializationException(inner?.Message, nested ?? inner); }

    public static void RegisterModuleUninitializer(EventHandler handler) { AppDomain.CurrentDomain.DomainUnload += handler; }

    public static void _cexit() { }

    public static int __FrameUnwindFilter(_EXCEPTION_POINTERS* p) { return 0; }

    public static void* _encode_pointer(void* p) { return p; }

    public static void* _decode_pointer(void* p) { return p; }

    public static void* _encoded_null() { return null; }

    public static void terminate() { Environment.FailFast("terminate"); }

    public static std.locale.facet* ReleaseFacet(std.locale.facet* p) { return null; }

    /// <summary>
    /// The id is ignored and all ids share one monitor, unlike the C++ library's _Lockit, which
    /// keeps a lock per id.
    /// </summary>
    public static void EnterLockit(int id) { Monitor.Enter(s_lockit); }

    public static void LeaveLockit(int id) { Monitor.Exit(s_lockit); }

    public static void abort() { Environment.FailFast("abort"); }
}
