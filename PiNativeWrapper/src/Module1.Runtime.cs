/*
 * Declares the start-up and shut-down state shared with the rest of Module1: the recorded DllMain
 * and vcclrit reasons, start-up flags, the active-domain count, the module exit list, the facet
 * list head and one lock-object slot. Many helpers here are empty or return 0. The rest compare a
 * reason code, or read or write a single field or pointer slot.
 */
using System;

/// <summary>
/// State and helpers of the C++ runtime start-up/shut-down code that the mixed-mode module carried
/// (module and app-domain state, the exit list, the cookie lock, facets, COM pointers): plain
/// declarations. Nothing in a managed build runs that start-up code.
/// </summary>
internal partial class Module1
{
    internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

    /// <summary>
    /// uint.MaxValue means no reason has been recorded yet. IsDllProcessAttach and
    /// IsDllProcessDetach test for 1 and 0.
    /// </summary>
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static bool perProcessActive;
    internal static bool perAppDomainActive;
    internal static bool nativeStarted;
    internal static bool moduleFlag;
    /// <summary>
    /// LoadNativeModule raises this count, and OnAppDomainUnload and ReleaseAppDomainRef lower it.
    /// When it reaches 0, RunLastDomainExit runs.
    /// </summary>
    internal static int activeDomainCount;
    internal static unsafe delegate*<void>* onExitBegin;
    internal static unsafe delegate*<void>* onExitEnd;
    internal static uint onExitListSize;
    internal static unsafe std._Fac_node* facetListHead;
    private static object s_cookie;

    internal static bool IsDllProcessAttach() { return __native_dllmain_reason == 1U; }

    internal static bool IsDllProcessDetach() { return __native_dllmain_reason == 0U; }

    internal static void _app_exit_callback() { }

    internal static void _exit_callback() { }

    internal static void RunLastDomainExit() { }

    internal static unsafe void RunModuleInitialization(CrtImplementation.LanguageSupport* a) { }

    internal static void InitializeDefaultAppDomain() { }

    /// <summary>
    /// Because this returns 0, _AtModuleExit_m never reaches its abort call.
    /// </summary>
    internal static unsafe int _atexit_m_appdomain(delegate*<void> pf) { return 0; }

    internal static void StoreCookieObject(object value) { s_cookie = value; }

    internal static object GetCookieObject() { return s_cookie; }

    internal static void ReleaseCookieObject() { s_cookie = null; }

    internal static unsafe void DestroyFacetNodeContents(std._Fac_node* node) { }

    internal static unsafe void ComPtrAssignCore(ATL.ComPtrCore* p, IUnknown* lp) { *(IUnknown**)p = lp; }

    internal static unsafe void ComPtrAssignFromUnknown(ATL.ComPtrBaseCore* p, IUnknown* lp) { *(IUnknown**)p = lp; }

    /// <summary>
    /// Only writes null into the slot. Nothing is called on the old pointer.
    /// </summary>
    internal static unsafe void ComPtrReleaseCore(ATL.ComPtrBaseCore* p) { *(IUnknown**)p = null; }

    internal static unsafe void InterfaceAddRef(InterfacePtrHolder* p) { }

    internal static unsafe void InterfaceRelease(InterfacePtrHolder* p) { }
}
