/*
 * Bridges native command processing and managed analysis objects. Thin forwarders call PiNative,
 * and other helpers read and write native structures at fixed byte offsets, many of them holding
 * pointers as 32-bit ints. Each instrument command enters through a Func_gpibBasicCmds_N wrapper,
 * which calls one handler inside a try block and passes any exception with the parse status to
 * CA.HandleException. Most handlers read their argument from the DTO input list, look up an
 * analysis, reanalysis, HI or correction object, and do nothing further when that lookup returns
 * null. The last part keeps module load and unload state: a GC handle holding a failure message,
 * an active-domain count, a depth-counted lock object and encoded exit lists. Defining DEBUG at
 * the top keeps every Debug.Assert in this file compiled in, whatever the build configuration.
 */
#define DEBUG
#pragma warning disable 109
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CA = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA;

internal partial class Module1
{
/// <summary>
/// FixedAddressValueType keeps each of these static value fields at one address for its whole
/// lifetime. OnAppDomainUnload sets this one to 1 through Interlocked.Exchange, and
/// ResetAppExitSignal puts it back to 0.
/// </summary>
[FixedAddressValueType]
internal static int appExitSignaled;
/// <summary>
/// ResetAppDomainState sets this to NotStarted.
/// </summary>
[FixedAddressValueType]
internal static CrtImplementation.Progress.State appDomainState;
/// <summary>
/// ResetUnloadHandled sets this back to false.
/// </summary>
[FixedAddressValueType]
internal static bool unloadHandled;
/// <summary>
/// ResetModuleState sets this to NotStarted.
/// </summary>
[FixedAddressValueType]
internal static CrtImplementation.Progress.State moduleState;
/// <summary>
/// While this is 0, OnAppDomainUnload returns without running any exit callback.
/// ResetEventRegistrationCount sets it back to 0.
/// </summary>
[FixedAddressValueType]
internal static int eventRegistrationCount;
/// <summary>
/// ResetFiberState returns this to NotStarted.
/// </summary>
[FixedAddressValueType]
internal static CrtImplementation.Progress.State fiberState;
/// <summary>
/// ResetOperationState returns this to NotStarted.
/// </summary>
[FixedAddressValueType]
internal static CrtImplementation.Progress.State operationState;
/// <summary>
/// Capacity, in entries, of the per-domain exit list. _initatexit_app_domain sets it to 32 after
/// allocating 128 bytes.
/// </summary>
[FixedAddressValueType]
internal static uint __exit_list_size_app_domain;
/// <summary>
/// Holds the value returned by _encode_pointer for the per-domain exit list block, not the block
/// address itself.
/// </summary>
[FixedAddressValueType]
internal static unsafe delegate*<void>* __onexitbegin_app_domain;
/// <summary>
/// _initatexit_app_domain sets this equal to the begin pointer, so begin and end match while the
/// list holds no entries.
/// </summary>
[FixedAddressValueType]
internal static unsafe delegate*<void>* __onexitend_app_domain;
/// <summary>
/// GetCookieValue turns a non-null value into a GCHandle. SetCookieValue and EnsureCookieValue both
/// set it to null.
/// </summary>
[FixedAddressValueType]
internal static unsafe void* cookieHandle;
/// <summary>
/// Counts EnsureCookieValue calls that have not yet been balanced. ReleaseLockDepth and
/// DecrementLockDepth lower it and drop the lock object when it reaches 0.
/// </summary>
[FixedAddressValueType]
internal static int lockDepth;

/// <summary>
/// Every member from here down to abort passes its arguments unchanged to the PiNative member of
/// the same name and returns that result. CLSCompliant(false) marks these signatures because they
/// use pointers and unsigned types.
/// </summary>
[CLSCompliant(false)]
public static unsafe void EnumListAddItem(EnumListSrun* p0, sbyte* p1) => PiNative.EnumListAddItem(p0, p1);

/// <summary>
/// p0 is the list, followed by 48 string pointers, p1 through p48, passed on in the same order.
/// </summary>
[CLSCompliant(false)]
public static unsafe EnumListSrun* ConstructEnumList(EnumListSrun* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6, sbyte* p7, sbyte* p8, sbyte* p9, sbyte* p10, sbyte* p11, sbyte* p12, sbyte* p13, sbyte* p14, sbyte* p15, sbyte* p16, sbyte* p17, sbyte* p18, sbyte* p19, sbyte* p20, sbyte* p21, sbyte* p22, sbyte* p23, sbyte* p24, sbyte* p25, sbyte* p26, sbyte* p27, sbyte* p28, sbyte* p29, sbyte* p30, sbyte* p31, sbyte* p32, sbyte* p33, sbyte* p34, sbyte* p35, sbyte* p36, sbyte* p37, sbyte* p38, sbyte* p39, sbyte* p40, sbyte* p41, sbyte* p42, sbyte* p43, sbyte* p44, sbyte* p45, sbyte* p46, sbyte* p47, sbyte* p48) => PiNative.ConstructEnumList(p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20, p21, p22, p23, p24, p25, p26, p27, p28, p29, p30, p31, p32, p33, p34, p35, p36, p37, p38, p39, p40, p41, p42, p43, p44, p45, p46, p47, p48);

/// <summary>
/// DestroyFacetNode and RegisterFacet free 8-byte facet nodes through this.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void delete(void* p0) => PiNative.delete(p0);

/// <summary>
/// The @ prefix allows the C# keyword new to be used as the method name. RegisterFacet asks for 8
/// bytes here and handles a null result.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void* @new(uint p0) => PiNative.@new(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe uint WaitForSingleObject(void* p0, uint p1) => PiNative.WaitForSingleObject(p0, p1);

/// <summary>
/// gpibOpcOperationComplete calls this with -1.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void AILsetOperationComplete(int p0) => PiNative.AILsetOperationComplete(p0);

/// <summary>
/// gpibSetOperationPending calls this with -1.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void AILsetOperationPending(int p0) => PiNative.AILsetOperationPending(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void FreeNativeMemory(void* p0) => PiNative.FreeNativeMemory(p0);

/// <summary>
/// Like EnumListAddItem and ConstructEnumList, this forwarder carries only CLSCompliant(false),
/// without SuppressUnmanagedCodeSecurity.
/// </summary>
[CLSCompliant(false)]
public static unsafe void AILReportError(int p0, sbyte* p1) => PiNative.AILReportError(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe sbyte* strcat(sbyte* p0, sbyte* p1) => PiNative.strcat(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe sbyte* strcpy(sbyte* p0, sbyte* p1) => PiNative.strcpy(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe uint strlen(sbyte* p0) => PiNative.strlen(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void* AllocateNativeArray(uint p0) => PiNative.AllocateNativeArray(p0);

/// <summary>
/// AssignArchive calls this with the address 20 bytes into a CArchive.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe ATL.StringHolder* ConstructArchiveString(ATL.StringHolder* p0) => PiNative.ConstructArchiveString(p0);

/// <summary>
/// DeleteComCriticalSection reaches this by reinterpreting a CComCriticalSection pointer.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0) => PiNative.DeleteCriticalSection(p0);

/// <summary>
/// CopyComBstrToNative passes this byte count to SysAllocStringByteLen, so the copy has exactly the
/// source's byte length.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe uint SysStringByteLen(char* p0) => PiNative.SysStringByteLen(p0);

/// <summary>
/// ThrowIfFailed calls this for every HRESULT except the out-of-memory code.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void AfxThrowOleException(int p0) => PiNative.AfxThrowOleException(p0);

/// <summary>
/// ThrowIfFailed calls this, and so does AssignComBstr through it, when a non-empty source gives an
/// empty copy.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void AfxThrowMemoryException() => PiNative.AfxThrowMemoryException();

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1) => PiNative.SysAllocStringByteLen(p0, p1);

/// <summary>
/// CopyVariant forwards here. SetVariantFromSource treats any negative result as a failure.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1) => PiNative.VariantCopy(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe std.NarrowString* CopyStdString(std.NarrowString* p0, std.NarrowString* p1) => PiNative.CopyStdString(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void DestroyStdString(std.NarrowString* p0) => PiNative.DestroyStdString(p0);

/// <summary>
/// GetLogicErrorMessage and GetRuntimeErrorMessage call this on the string member at offset 12 of
/// the exception.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe sbyte* GetStdStringChars(std.NarrowString* p0) => PiNative.GetStdStringChars(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe std.CppSwapHelper* AssignCppSwapHelper(std.CppSwapHelper* p0, std.CppSwapHelper* p1) => PiNative.AssignCppSwapHelper(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe BoolSrun HasParseTreeError(PTErrorSrun* p0) => PiNative.HasParseTreeError(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void ParseCommandTree(ParseTreeSrun* p0, sbyte* p1, int* p2, CRRSrun p3, int p4, PTErrorSrun* p5) => PiNative.ParseCommandTree(p0, p1, p2, p3, p4, p5);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe SuffixDTO* ConstructSuffixDto(SuffixDTO* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6) => PiNative.ConstructSuffixDto(p0, p1, p2, p3, p4, p5, p6);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe EnumDTO* ConstructEnumDto(EnumDTO* p0, EnumListSrun* p1, sbyte* p2) => PiNative.ConstructEnumDto(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void SetStringBufValue(StringBufDTO* p0, sbyte* p1, int p2, BoolSrun p3, BoolSrun p4) => PiNative.SetStringBufValue(p0, p1, p2, p3, p4);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe StringBufDTO* ConstructStringBufDto(StringBufDTO* p0, int p1, BoolSrun p2) => PiNative.ConstructStringBufDto(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe sbyte* GetErrorMessage(EEInfoSrun* p0) => PiNative.GetErrorMessage(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe sbyte* GetErrorDetail(EEInfoSrun* p0) => PiNative.GetErrorDetail(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe sbyte* GetErrorCommand(EEInfoSrun* p0) => PiNative.GetErrorCommand(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe NumericDTO* ConstructNumericDto(NumericDTO* p0, double p1, NumericOutputTypesSrun p2) => PiNative.ConstructNumericDto(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe ErrorCodeSrun GetErrorCode(EEInfoSrun* p0) => PiNative.GetErrorCode(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void ReportErrorInfo(StatusHandlerSrun* p0, EEInfoSrun* p1, DriverSrun* p2) => PiNative.ReportErrorInfo(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe int GetStatusErrorCount(StatusHandlerSrun* p0) => PiNative.GetStatusErrorCount(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void DestroyErrorInfo(EEInfoSrun* p0) => PiNative.DestroyErrorInfo(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe EEInfoSrun* ConstructErrorInfo(EEInfoSrun* p0) => PiNative.ConstructErrorInfo(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void DestroyParseStatus(ParseStatusSrun* p0) => PiNative.DestroyParseStatus(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe ParseStatusSrun* ConstructParseStatus(ParseStatusSrun* p0) => PiNative.ConstructParseStatus(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe int strncpy_s(sbyte* p0, uint p1, sbyte* p2, uint p3) => PiNative.strncpy_s(p0, p1, p2, p3);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe sbyte* GetEnumText(EnumDTO* p0, sbyte* p1, int p2) => PiNative.GetEnumText(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe DTO* GetDtoAt(DTOListSrun* p0, int p1) => PiNative.GetDtoAt(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe BlockDTO* ConstructBlockDto(BlockDTO* p0, sbyte* p1, int p2, BoolSrun p3, BoolSrun p4) => PiNative.ConstructBlockDto(p0, p1, p2, p3, p4);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void SetEnumValue(EnumDTO* p0, sbyte* p1, ParseStatusSrun* p2) => PiNative.SetEnumValue(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe EnumDTO* ConstructEnumDto(EnumDTO* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6, sbyte* p7, sbyte* p8) => PiNative.ConstructEnumDto(p0, p1, p2, p3, p4, p5, p6, p7, p8);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe BoolDTO* ConstructBoolDto(BoolDTO* p0, BoolSrun p1) => PiNative.ConstructBoolDto(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void* memcpy(void* p0, void* p1, uint p2) => PiNative.memcpy(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe NrfArrayDTO* ConstructNrfArrayDto(NrfArrayDTO* p0, int p1, NumericOutputTypesSrun p2) => PiNative.ConstructNrfArrayDto(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe NrfDTO* ConstructNrfDto(NrfDTO* p0, double p1, NumericOutputTypesSrun p2) => PiNative.ConstructNrfDto(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe StringBufDTO* ConstructStringBufDto(StringBufDTO* p0, sbyte* p1, int p2, BoolSrun p3, BoolSrun p4) => PiNative.ConstructStringBufDto(p0, p1, p2, p3, p4);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe ArbAsciiDTO* ConstructArbAsciiDto(ArbAsciiDTO* p0, sbyte* p1, int p2, BoolSrun p3, BoolSrun p4) => PiNative.ConstructArbAsciiDto(p0, p1, p2, p3, p4);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void AppendDto(DTOListSrun* p0, DTO* p1, ParseStatusSrun* p2) => PiNative.AppendDto(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe NrfDTO* ConstructNrfDto(NrfDTO* p0) => PiNative.ConstructNrfDto(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void TraceCommandHeaders(int p0, sbyte* p1, sbyte* p2, sbyte* p3) => PiNative.TraceCommandHeaders(p0, p1, p2, p3);

/// <summary>
/// abortCmd calls this only after Abort has been set on the selected parameters.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void ClearParseStatus(ParseStatusSrun* p0) => PiNative.ClearParseStatus(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void SetParseError(ParseStatusSrun* p0, ErrorCodeSrun p1, sbyte* p2, sbyte* p3) => PiNative.SetParseError(p0, p1, p2, p3);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe std.exception* CopyStdException(std.exception* p0, std.exception* p1) => PiNative.CopyStdException(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void* memset(void* p0, int p1, uint p2) => PiNative.memset(p0, p1, p2);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void DestroyStdException(std.exception* p0) => PiNative.DestroyStdException(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void* _getFiberPtrId() => PiNative._getFiberPtrId();

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void _amsg_exit(int p0) => PiNative._amsg_exit(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void __security_init_cookie() => PiNative.__security_init_cookie();

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void Sleep(uint p0) => PiNative.Sleep(p0);

/// <summary>
/// LoadNativeModule uses this two-argument form, with the message read from its GC handle and the
/// caught exception or null.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void ThrowModuleLoadException(string p0, Exception p1) => PiNative.ThrowModuleLoadException(p0, p1);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void ThrowModuleLoadException(string p0) => PiNative.ThrowModuleLoadException(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void ReportModuleFailure() => PiNative.ReportModuleFailure();

/// <summary>
/// ReleaseAppDomainRef calls this with the original load failure first and the cleanup failure, or
/// null, second.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void ThrowNestedModuleLoadException(Exception p0, Exception p1) => PiNative.ThrowNestedModuleLoadException(p0, p1);

/// <summary>
/// FailUnloadEventRegistration passes an EventHandler that wraps OnAppDomainUnload.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void RegisterModuleUninitializer(EventHandler p0) => PiNative.RegisterModuleUninitializer(p0);

/// <summary>
/// ExitCallbackCookie calls this only while nativeStarted is true.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void _cexit() => PiNative._cexit();

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0) => PiNative.__FrameUnwindFilter(p0);

/// <summary>
/// _initatexit_m and _initatexit_app_domain store this result as the start of their exit lists.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void* _encode_pointer(void* p0) => PiNative._encode_pointer(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void* _decode_pointer(void* p0) => PiNative._decode_pointer(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe void* _encoded_null() => PiNative._encoded_null();

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void terminate() => PiNative.terminate();

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static unsafe std.locale.facet* ReleaseFacet(std.locale.facet* p0) => PiNative.ReleaseFacet(p0);

/// <summary>
/// _Fac_tidy_m takes lock id 0 through this before walking the facet list, and leaves it with
/// LeaveLockit in its finally block.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void EnterLockit(int p0) => PiNative.EnterLockit(p0);

[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void LeaveLockit(int p0) => PiNative.LeaveLockit(p0);

/// <summary>
/// _AtModuleExit_m calls this when exit-function registration returns anything other than 0.
/// </summary>
[CLSCompliant(false), SuppressUnmanagedCodeSecurity]
public static void abort() => PiNative.abort();
        /// <summary>
        /// The AnsiString holds two 32-bit slots: offset 0 owns an HGlobal copy made here, and
        /// offset 4 borrows a native pointer. This path clears the borrowed slot and fills only the
        /// owned one. A null string leaves both slots zero.
        /// </summary>
        internal static unsafe AnsiString* SetAnsiStringFromManaged(AnsiString* a, string s) { *(int*)((byte*)a + 4) = 0; if (s != null) { IntPtr result = Marshal.StringToHGlobalAnsi(s); *(int*)a = result.ToInt32(); } else { *(int*)a = 0; } return a; }

        /// <summary>
        /// Returns the owned HGlobal copy from offset 0, or null when the string was set from null
        /// or from a native pointer.
        /// </summary>
        internal static unsafe sbyte* GetAnsiNativePointer(AnsiString* a) { sbyte* result; if (*(int*)a != 0) { result = (sbyte*)*(int*)a; } else { result = null; } return result; }

        /// <summary>
        /// Frees only the owned slot, so a pointer borrowed through SetAnsiStringFromNative is
        /// never released here. The slot is not zeroed afterwards, so calling this twice on the
        /// same value frees the same block twice.
        /// </summary>
        internal static unsafe void FreeAnsiString(AnsiString* a) { if (*(int*)a != 0) { IntPtr ptr = new IntPtr(*(int*)a); Marshal.FreeHGlobal(ptr); } }

        /// <summary>
        /// The GPIB entry points from here on have empty bodies. Calls to them succeed without
        /// doing anything.
        /// </summary>
        internal static void gpibSetGPIBPrimaryAddress(ushort address)
        {
        }

        /// <summary>
        /// Each of these GPIB methods accepts its argument and returns without side effects.
        /// </summary>
        internal static void gpibSetAllOperationsComplete()
        {
        }

        internal static void gpibSetOpcEnableStatusBit([MarshalAs(UnmanagedType.U1)] bool b)
        {
        }

        internal static void gpibSetOpcEnableQueueEntry([MarshalAs(UnmanagedType.U1)] bool b)
        {
        }

        internal static void GpibInitialize()
        {
        }

        internal static void GpibStartRunning()
        {
        }

        internal static void AppsInterfaceStartup()
        {
        }

        internal static void GpibShutdown()
        {
        }

        /// <summary>
        /// Unlike the empty GPIB methods above, this one and gpibOpcOperationComplete call into
        /// native code, through AILsetOperationPending and AILsetOperationComplete.
        /// </summary>
        internal static void gpibSetOperationPending(OpcCommandType cmd)
        {
            // -1 is passed for every command type, so the cmd argument has no effect on the
            // pending state.
            AILsetOperationPending(-1);
        }

        internal static void gpibOpcOperationComplete(OpcCommandType cmd)
        {
            // Same as above: completion is signalled with -1 whatever the command.
            AILsetOperationComplete(-1);
        }

        /// <summary>
        /// Zeroes the owned slot first so FreeAnsiString will not free a pointer this object does
        /// not own. The caller keeps ownership of c and must keep it alive while this value is in
        /// use.
        /// </summary>
        internal static unsafe AnsiString* SetAnsiStringFromNative(AnsiString* a, sbyte* c) { *(int*)a = 0; *(int*)((byte*)a + 4) = (int)c; return a; }

        /// <summary>
        /// Reads only the borrowed slot at offset 4. A value filled by SetAnsiStringFromManaged has
        /// that slot zeroed, so reading it back returns null rather than the managed text.
        /// </summary>
        internal static unsafe string ReadAnsiString(AnsiString* a) { string result; if (*(int*)((byte*)a + 4) != 0) { IntPtr ptr = new IntPtr(*(int*)((byte*)a + 4)); result = Marshal.PtrToStringAnsi(ptr); } else { result = null; } return result; }

        /// <summary>
        /// -2147024882 is E_OUTOFMEMORY, which is raised as a memory exception. Every other
        /// HRESULT, including success codes, is passed on as an OLE exception, so call this only
        /// after a failure.
        /// </summary>
        internal static void ThrowIfFailed(int hr) { if (hr == -2147024882) { AfxThrowMemoryException(); } else { AfxThrowOleException(hr); } }

        /// <summary>
        /// The cast assumes the critical section structure starts at offset 0 of the
        /// CComCriticalSection. The result is always 0.
        /// </summary>
        internal static unsafe int DeleteComCriticalSection(ATL.CComCriticalSection* a) { DeleteCriticalSection((_RTL_CRITICAL_SECTION*)a); return 0; }

        /// <summary>
        /// Reads lp's first 32-bit slot as an interface pointer and stores it in a through
        /// ComPtrAssignCore, which only writes the pointer. Returning a lets assignments chain.
        /// </summary>
        [SpecialName]
        internal static unsafe ATL.ComPtrHolder* AssignComPtr(ATL.ComPtrHolder* a, ATL.ComPtrHolder* lp) { ComPtrAssignCore((ATL.ComPtrCore*)a, (IUnknown*)*(int*)lp); return a; }

        /// <summary>
        /// Goes through AssignComPtrFromUnknown rather than ComPtrAssignCore. Both end in a plain
        /// store of lp's first slot into a.
        /// </summary>
        [SpecialName]
        internal static unsafe ATL.ComQIPtrHolder* AssignComQIPtr(ATL.ComQIPtrHolder* a, ATL.ComQIPtrHolder* lp) { AssignComPtrFromUnknown((ATL.ComPtrBaseHolder*)a, (IUnknown*)*(int*)lp); return a; }

        /// <summary>
        /// ComPtrReleaseCore only sets the slot to null. No method is called on the interface that
        /// was there.
        /// </summary>
        internal static unsafe void ReleaseComPtr(ATL.ComPtrBaseHolder* a) { ComPtrReleaseCore((ATL.ComPtrBaseCore*)a); }

        /// <summary>
        /// A source that is not empty but yields an empty copy means the allocation failed. That
        /// case is reported as out of memory instead of silently storing an empty string.
        /// </summary>
        [SpecialName]
        internal static unsafe ATL.ComBstrWrapper* AssignComBstr(ATL.ComBstrWrapper* a, ATL.ComBstrWrapper* src) { *(int*)a = (int)CopyComBstrToNative(src); if (!IsComBstrEmpty(src) && IsComBstrEmpty(a)) { ThrowIfFailed(-2147024882); } return a; }

        /// <summary>
        /// Copies by byte length rather than by terminator, so embedded nulls and odd byte counts
        /// survive the copy. An empty source gives null.
        /// </summary>
        internal static unsafe char* CopyComBstrToNative(ATL.ComBstrWrapper* a) { char* result; if (IsComBstrEmpty(a)) { result = null; } else if (*(int*)a != 0) { result = SysAllocStringByteLen((sbyte*)*(int*)a, SysStringByteLen((char*)*(int*)a)); } else { result = SysAllocStringByteLen(null, 0U); } return result; }

        /// <summary>
        /// Empty here means only that the first 32-bit slot is 0. A non-null BSTR of length 0 is
        /// not empty by this test. Example: slot 0 gives true, any non-zero slot gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsComBstrEmpty(ATL.ComBstrWrapper* a)
        {
            bool result;
            if (*(int*)a == 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Sets the type tag (the first short) to 0 before copying so the variant holds no stale
        /// value if the copy fails.
        /// </summary>
        [SpecialName]
        internal static unsafe ATL.CComVariant* AssignComVariant(ATL.CComVariant* a, ATL.CComVariant* varSrc) { *(short*)a = 0; SetVariantFromSource(a, (tagVARIANT*)varSrc); return a; }

        /// <summary>
        /// Returns the HRESULT from VariantCopy unchanged. Success codes are zero or positive.
        /// </summary>
        internal static unsafe int CopyVariant(ATL.CComVariant* a, tagVARIANT* pSrc) { return VariantCopy((tagVARIANT*)a, pSrc); }

        /// <summary>
        /// On a failed copy, the destination is left as type 10 with the failure code at offset 8,
        /// and then the failure is thrown. The variant therefore never keeps a half-copied value.
        /// </summary>
        internal static unsafe void SetVariantFromSource(ATL.CComVariant* a, tagVARIANT* pSrc) { int hr = CopyVariant(a, pSrc); if (hr < 0) { *(short*)a = 10; *(int*)((byte*)a + 8) = hr; ThrowIfFailed(hr); } }

        /// <summary>
        /// Copies the single 64-bit value from span into a, then returns a for chaining.
        /// </summary>
        [SpecialName]
        internal static unsafe ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* a, ATL.CFileTimeSpan* span) { *(long*)a = *(long*)span; return a; }

        /// <summary>
        /// Returns 0 and does nothing else.
        /// </summary>
        internal static int _AfxInitManaged()
        { return 0; }
        /// <summary>
        /// Only rebuilds the string member at offset 20 of a through ConstructArchiveString. No
        /// field of arSrc is read.
        /// </summary>
        [SpecialName]
        internal static unsafe CArchive* AssignArchive(CArchive* a, CArchive* arSrc) { ConstructArchiveString((ATL.StringHolder*)((byte*)a + 20)); return a; }

        /// <summary>
        /// Returns a as it is.
        /// </summary>
        [SpecialName]
        internal static unsafe CDumpContext* AssignDumpContext(CDumpContext* a, CDumpContext* dcSrc) { return a; }

        /// <summary>
        /// Treats both connection-point holders as interface-pointer holders, so the first slot is
        /// copied and InterfaceAddRef runs on a.
        /// </summary>
        [SpecialName]
        internal static unsafe ConnectionPointHolder* AssignConnectionPoint(ConnectionPointHolder* a, ConnectionPointHolder* cp) { AssignInterfacePtr((InterfacePtrHolder*)a, (InterfacePtrHolder*)cp); return a; }

        /// <summary>
        /// Moves the handle rather than copying it. Example: a holds 0 and h holds 0x1C; afterwards
        /// a holds 0x1C and h holds 0.
        /// </summary>
        [SpecialName]
        internal static unsafe ATL.CHandle* AssignHandle(ATL.CHandle* a, ATL.CHandle* h) { *(int*)a = 0; SetHandleValue(a, DetachHandle(h)); return a; }

        /// <summary>
        /// Stores the handle as a 32-bit int in the first slot.
        /// </summary>
        internal static unsafe void SetHandleValue(ATL.CHandle* a, void* h) { *(int*)a = (int)h; }

        internal static unsafe void* DetachHandle(ATL.CHandle* a)
        {
            // Reads the handle before zeroing the slot. After this the caller owns the handle and
            // must close it.
            void* h = (void*)*(int*)a;
            *(int*)a = 0;
            return h;
        }

        /// <summary>
        /// Returns a as it is.
        /// </summary>
        internal static unsafe ATL.CAtlReleaseManagedClassFactories* ReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* a) { return a; }

        /// <summary>
        /// Example: key holds handle 0x40 and second field 7. After the call, a holds 0x40 and 0,
        /// and key holds 0 and 0, because DetachRegistryKey empties key and AttachRegistryKey
        /// rewrites offset 4.
        /// </summary>
        [SpecialName]
        internal static unsafe ATL.CRegKey* AssignRegistryKey(ATL.CRegKey* a, ATL.CRegKey* key) { *(int*)a = 0; *(int*)((byte*)a + 4) = *(int*)((byte*)key + 4); AttachRegistryKey(a, DetachRegistryKey(key)); return a; }

        internal static unsafe HKEY__* DetachRegistryKey(ATL.CRegKey* a)
        {
            // Both the handle and the second field at offset 4 are cleared, so the source object
            // is left fully empty.
            HKEY__* hKey = (HKEY__*)*(int*)a;
            *(int*)a = 0;
            *(int*)((byte*)a + 4) = 0;
            return hKey;
        }

        /// <summary>
        /// Attaching always resets the field at offset 4 to 0, so any value copied there beforehand
        /// does not survive.
        /// </summary>
        internal static unsafe void AttachRegistryKey(ATL.CRegKey* a, HKEY__* hKey) { *(int*)a = (int)hKey; *(int*)((byte*)a + 4) = 0; }

        /// <summary>
        /// ComPtrAssignFromUnknown stores lp in the first slot of a, and a is returned for
        /// chaining.
        /// </summary>
        internal static unsafe ATL.ComPtrBaseHolder* AssignComPtrFromUnknown(ATL.ComPtrBaseHolder* a, IUnknown* lp) { ComPtrAssignFromUnknown((ATL.ComPtrBaseCore*)a, lp); return a; }

        /// <summary>
        /// Copies the raw pointer and then calls InterfaceAddRef on the destination. Its body is
        /// empty, so no reference count changes here.
        /// </summary>
        [SpecialName]
        internal static unsafe InterfacePtrHolder* AssignInterfacePtr(InterfacePtrHolder* a, InterfacePtrHolder* cp) { *(int*)a = *(int*)cp; InterfaceAddRef(a); return a; }

        /// <summary>
        /// InterfaceRelease has an empty body, so the slot keeps its value after this call.
        /// </summary>
        internal static unsafe void ReleaseInterfacePtr(InterfacePtrHolder* a) { InterfaceRelease(a); }

        /// <summary>
        /// The status counts as clear when the 32-bit field at offset 2060 is 0. Example: a field
        /// of 0 gives BoolSrun 1, and a field of 5 gives BoolSrun 0.
        /// </summary>
        internal static unsafe BoolSrun IsParseStatusClear(ParseStatusSrun* a)
        {
            int value;
            if (*(int*)((byte*)a + 2060) == 0)
            {
                value = 1;
            }
            else
            {
                value = 0;
            }
            return (BoolSrun)value;
        }

        /// <summary>
        /// The keyword's numeric value, such as a suffix number, is read from offset 24 of the
        /// keyword.
        /// </summary>
        internal static unsafe uint GetKeywordValue(KeywordSrun* a) { return (uint)(*(int*)((byte*)a + 24)); }

        /// <summary>
        /// Keywords start 16 bytes into the header and are 36 bytes each. Example: index 3 is at
        /// offset 16 + 3*36 = 124. No bounds check is made on i.
        /// </summary>
        internal static unsafe KeywordSrun* GetHeaderKeyword(HeaderSrun* a, int i) { return (KeywordSrun*)((byte*)a + 16 + i * 36); }

        /// <summary>
        /// Same arithmetic as GetHeaderKeyword. With i = 3, GetKeywordValue then reads offset 124 +
        /// 24 = 148 from the start of the header.
        /// </summary>
        internal static unsafe KeywordSrun* GetHeaderKeywordAt(HeaderSrun* a, int i) { return (KeywordSrun*)((byte*)a + 16 + i * 36); }

        /// <summary>
        /// Returns a as it is.
        /// </summary>
        [SpecialName]
        internal static unsafe std._Container_base_aux* AssignContainerBase(std._Container_base_aux* a, std._Container_base_aux* b) { return a; }

        /// <summary>
        /// The message text is held in the std string member at offset 12 of the exception object.
        /// </summary>
        internal static unsafe sbyte* GetLogicErrorMessage(std.logic_error* a) { return GetStdStringChars((std.NarrowString*)((byte*)a + 12)); }

        /// <summary>
        /// Same layout as logic_error: the message string member sits at offset 12.
        /// </summary>
        internal static unsafe sbyte* GetRuntimeErrorMessage(std.runtime_error* a) { return GetStdStringChars((std.NarrowString*)((byte*)a + 12)); }

        /// <summary>
        /// The element count is stored after an 8196-byte block of the list.
        /// </summary>
        internal static unsafe int GetDtoListCount(DTOListSrun* a) { return *(int*)((byte*)a + 8196); }

        /// <summary>
        /// The status handler is read as a raw pointer from offset 1044. It may be null if it was
        /// never set.
        /// </summary>
        internal static unsafe StatusHandlerSrun* GetStatusHandler(CPSrun* a) { return *(StatusHandlerSrun**)((byte*)a + 1044); }

        /// <summary>
        /// Writes 1 into the 32-bit field at offset 4 of the DTO. Nothing here sets it back.
        /// </summary>
        internal static unsafe void MarkDtoDirty(DTO* a) { *(int*)((byte*)a + 4) = 1; }

        /// <summary>
        /// Stores the output-type enum as a 32-bit int at offset 44.
        /// </summary>
        internal static unsafe void SetNrfOutputType(NrfDTO* a, NumericOutputTypesSrun fType) { *(int*)((byte*)a + 44) = (int)fType; }

        /// <summary>
        /// Returns the buffer pointer from offset 36 and writes its size, taken from offset 24,
        /// through strsiz. The buffer belongs to the DTO.
        /// </summary>
        internal static unsafe sbyte* GetStringBufValue(StringBufDTO* a, int* strsiz) { *strsiz = *(int*)((byte*)a + 24); return *(sbyte**)((byte*)a + 36); }

        /// <summary>
        /// The element count for the float data at offset 48. A caller reading n floats from
        /// GetNrfArrayData needs n no larger than this count.
        /// </summary>
        internal static unsafe int GetNrfArrayCount(NrfArrayDTO* a) { return *(int*)((byte*)a + 56); }

        /// <summary>
        /// Returns the pointer stored at offset 48. The floats it points to stay owned by the DTO.
        /// </summary>
        internal static unsafe float* GetNrfArrayData(NrfArrayDTO* a) { return *(float**)((byte*)a + 48); }

        /// <summary>
        /// Stores the format enum as a 32-bit int at offset 40.
        /// </summary>
        internal static unsafe void SetBlockFormat(BlockDTO* a, BlockFormatSrun f) { *(int*)((byte*)a + 40) = (int)f; }

        /// <summary>
        /// Writes buffer size (offset 24) and data size (offset 28), and returns the data pointer
        /// at offset 32. The data size may be smaller than the buffer size.
        /// </summary>
        internal static unsafe sbyte* GetBlockSizes(BlockDTO* a, int* bufsiz, int* datasiz) { *bufsiz = *(int*)((byte*)a + 24); *datasiz = *(int*)((byte*)a + 28); return *(sbyte**)((byte*)a + 32); }

        /// <summary>
        /// The 32-bit field at offset 24 is cast to BoolSrun without a range check, so any stored
        /// value passes through as it is.
        /// </summary>
        internal static unsafe BoolSrun GetBoolValue(BoolDTO* a) { return (BoolSrun)(*(int*)((byte*)a + 24)); }

        /// <summary>
        /// Func_gpibBasicCmds_47 and Func_gpibBasicCmds_62 call this inside their try blocks.
        /// </summary>
        internal static unsafe void verifyHeaderTraces(HeaderSrun* header, ParseStatusSrun* status)
        {
            // Checks the keyword at position 0 against the bounds 1 and 5.
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.VerifyHeader(0, 1U, 5U, header, status);
        }

        internal static unsafe void verifyNodeSuffix(HeaderSrun* header, ParseStatusSrun* status)
        {
            // Checks the keyword at position 3 against the bounds 1 and 9999.
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.VerifyHeader(3, 1U, 9999U, header, status);
        }

        /// <summary>
        /// Func_gpibBasicCmds_49 and Func_gpibBasicCmds_64 pass 5, and Func_gpibBasicCmds_144,
        /// _147, _150 and _152 pass 3.
        /// </summary>
        internal static unsafe void verifyHeaderEdits(HeaderSrun* header, ParseStatusSrun* status, int SuffixPos)
        {
            // The caller chooses the keyword position that is checked against the bounds 1 and 3.
            // The edit handlers pass 3 or 5 to match where the table suffix sits in their header.
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.VerifyHeader(SuffixPos, 1U, 3U, header, status);
        }

        /// <summary>
        /// This query and the next two pass only outputlist and status on to CA. Everything they
        /// output comes from that call.
        /// </summary>
        internal static unsafe void selectActiveWindowQuery(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SelectActiveWindowQuery(outputlist, status);
        }

        internal static unsafe void selectAllWindowQuery(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SelectAllWindowQuery(outputlist, status);
        }

        internal static unsafe void optimizeMeasWindowsQuery(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OptimizeMeasWindowQuery(outputlist, status);
        }

        internal static unsafe void abortCmd(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            // The status is cleared only after the abort has been requested. When no analysis
            // parameters are available, whatever status the lookup set is left in place.
            Zalrotor.RF.RSA.Shared.IAnalysisParameters iAnalysisParameters = null;
            iAnalysisParameters = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.GetSelectedAnalysisParameters(status);
            if (null != iAnalysisParameters)
            {
                iAnalysisParameters.Abort.SetValue(true);
                ClearParseStatus(status);
            }
        }

        internal static unsafe void setInitCont(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.Shared.IAnalysisParameters iAnalysisParameters = null;
            // The boolean is read before the parameters are fetched, so the input list is consumed
            // even if no analysis is selected.
            bool enabled = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputBool(inputlist);
            iAnalysisParameters = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.GetSelectedAnalysisParameters(status);
            if (null != iAnalysisParameters)
            {
                // FreeRun is passed alongside the parameters so that the continuous flag and the
                // free-run setting are changed together by one call.
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetInitContinuous(iAnalysisParameters, iAnalysisParameters.FreeRun, enabled, status);
            }
        }

        /// <summary>
        /// Reports FreeRun, the same parameter setInitCont hands to SetInitContinuous, so the query
        /// reads back what the setter wrote. Nothing is output when no analysis is selected.
        /// </summary>
        internal static unsafe void qryInitCont(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.Shared.IAnalysisParameters iAnalysisParameters = null;
            iAnalysisParameters = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.GetSelectedAnalysisParameters(status);
            if (null != iAnalysisParameters)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputBooleanParameter(iAnalysisParameters.FreeRun, status, outputlist);
            }
        }

        /// <summary>
        /// Outputs the Paused flag of the reanalysis object. When GetReanalysis returns null, this
        /// handler writes nothing to outputlist.
        /// </summary>
        internal static unsafe void qryReanalyzePause(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputBooleanParameter(iReAnalyze.Paused, status, outputlist);
            }
        }

        /// <summary>
        /// Example: START with input 4 sets AcquisitionStart to 4. SELECT_ALL leaves value at 0,
        /// reads nothing from the input list and calls SelectAll.
        /// </summary>
        internal static unsafe void setReanalyzeAcqSelect(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status, ReanalyzeSelect which)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            int value = 0;

            // SELECT_ALL takes no argument, so the input list is read only for the START and STOP
            // selections.
            if (which != ReanalyzeSelect.SELECT_ALL)
            {
                value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputInteger(inputlist);
            }
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                switch (which)
                {
                case ReanalyzeSelect.SELECT_ALL:
                    iReAnalyze.SelectAll();
                    break;
                case ReanalyzeSelect.START:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetNumericParameter(iReAnalyze.AcquisitionStart, value, status);
                    break;
                case ReanalyzeSelect.STOP:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetNumericParameter(iReAnalyze.AcquisitionStop, value, status);
                    break;
                default:
                    // Only SELECT_ALL, START and STOP are valid here. Any other selection asserts
                    // in debug builds and does nothing in release builds.
                    Debug.Assert(false);
                    break;
                }
            }
        }

        /// <summary>
        /// Each handled case returns right after writing one value. The assert after the switch
        /// therefore runs only for a selection not listed, such as SELECT_ALL.
        /// </summary>
        internal static unsafe void qryReanalyzeAcqSelect(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status, ReanalyzeSelect which)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            int acqId;
            int frameId;
            string indexText = null;
            string timeStampText = null;
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                switch (which)
                {
                case ReanalyzeSelect.START:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputNumericParameter(iReAnalyze.AcquisitionStart, status, outputlist);
                    return;
                case ReanalyzeSelect.STOP:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputNumericParameter(iReAnalyze.AcquisitionStop, status, outputlist);
                    return;
                case ReanalyzeSelect.MIN:
                    // The minimum acquisition number is fixed at 1. The maximum comes from the
                    // upper limit of the stop parameter, so both ends follow the acquisitions held
                    // for replay.
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputInteger(1, status, outputlist);
                    return;
                case ReanalyzeSelect.MAX:
                    // Maximum is cast to int, which drops any fraction: a maximum of 12.0 outputs
                    // 12.
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputInteger((int)iReAnalyze.AcquisitionStop.Maximum, status, outputlist);
                    return;
                case ReanalyzeSelect.PLAYING:
                    // Only the acquisition id is reported. The two text outputs and the frame id
                    // are discarded.
                    iReAnalyze.GetCurrentAnalysis(out indexText, out timeStampText, out acqId, out frameId);
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputInteger(acqId, status, outputlist);
                    return;
                }
                // Reached only for a selection not handled above. Nothing is written to the output
                // list.
                Debug.Assert(false);
            }
        }

        internal static unsafe void qryReanalyzeAcqSelectTimestamp(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status, ReanalyzeSelect which)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            int acqId;
            int frameId;
            string timestampString = null;
            string timeStampText = null;
            string indexText = null;
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                // Both ids default to -1. An unhandled selection passes -1, -1 to
                // GetTimestampString after the debug assert.
                acqId = -1;
                frameId = -1;
                switch (which)
                {
                case ReanalyzeSelect.START:
                    // The explicit decimal-to-int cast truncates toward zero, so a ValueDecimal of
                    // 3.7 gives acquisition 3.
                    acqId = (int)iReAnalyze.AcquisitionStart.ValueDecimal;
                    // An acquisition timestamp is taken from that acquisition's earliest frame.
                    frameId = GetEarliestFrameId(acqId, status);
                    break;
                case ReanalyzeSelect.STOP:
                    acqId = (int)iReAnalyze.AcquisitionStop.ValueDecimal;
                    frameId = GetEarliestFrameId(acqId, status);
                    break;
                case ReanalyzeSelect.MIN:
                    acqId = 1;
                    frameId = GetEarliestFrameId(1, status);
                    break;
                case ReanalyzeSelect.MAX:
                    // MaximumDecimal is the upper limit of the stop parameter, not its current
                    // value. The returned timestamp is therefore for the last stored acquisition.
                    acqId = (int)iReAnalyze.AcquisitionStop.MaximumDecimal;
                    frameId = GetEarliestFrameId(acqId, status);
                    break;
                case ReanalyzeSelect.PLAYING:
                    // PLAYING reports the frame currently being analysed rather than the earliest
                    // frame of its acquisition.
                    iReAnalyze.GetCurrentAnalysis(out indexText, out timeStampText, out acqId, out frameId);
                    break;
                default:
                    Debug.Assert(false);
                    break;
                }
                // The string comes from the reanalysis object for the chosen pair, and
                // CA.OutputString then writes it to the output list.
                timestampString = iReAnalyze.GetTimestampString(acqId, frameId);
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputString(timestampString, status, outputlist);
            }
        }

        /// <summary>
        /// Example: STOP with input 20 sets FrameStop to 20. SELECT_ALL, MIN, MAX and PLAYING reach
        /// the assert only after the input has already been read.
        /// </summary>
        internal static unsafe void setReanalyzeFrameSelect(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status, ReanalyzeSelect which)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            // The frame number is read unconditionally, so the input list is consumed even when no
            // reanalysis object exists.
            int value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputInteger(inputlist);
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                switch (which)
                {
                case ReanalyzeSelect.START:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetNumericParameter(iReAnalyze.FrameStart, value, status);
                    return;
                case ReanalyzeSelect.STOP:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetNumericParameter(iReAnalyze.FrameStop, value, status);
                    return;
                }
                // Only START and STOP can be set for frames.
                Debug.Assert(false);
            }
        }

        /// <summary>
        /// Mirrors qryReanalyzeAcqSelect for frames. MAX uses the upper limit of FrameStop, and
        /// PLAYING outputs frameId instead of acqId.
        /// </summary>
        internal static unsafe void qryReanalyzeFrameSelect(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status, ReanalyzeSelect which)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            int acqId;
            int frameId;
            string indexText = null;
            string timeStampText = null;
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                switch (which)
                {
                case ReanalyzeSelect.START:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputNumericParameter(iReAnalyze.FrameStart, status, outputlist);
                    return;
                case ReanalyzeSelect.STOP:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputNumericParameter(iReAnalyze.FrameStop, status, outputlist);
                    return;
                case ReanalyzeSelect.MIN:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputInteger(1, status, outputlist);
                    return;
                case ReanalyzeSelect.MAX:
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputInteger((int)iReAnalyze.FrameStop.Maximum, status, outputlist);
                    return;
                case ReanalyzeSelect.PLAYING:
                    iReAnalyze.GetCurrentAnalysis(out indexText, out timeStampText, out acqId, out frameId);
                    Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputInteger(frameId, status, outputlist);
                    return;
                }
                Debug.Assert(false);
            }
        }

        internal static unsafe void qryReanalyzeFrameSelectTimestamp(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status, ReanalyzeSelect which)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            int acqId;
            int frameId;
            string timestampString = null;
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                // Frame timestamps pair the acquisition start with the frame start, and the
                // acquisition stop with the frame stop. MIN is fixed at acquisition 1, frame 1.
                frameId = -1;
                acqId = -1;
                switch (which)
                {
                // Unlike the acquisition timestamp query, START and STOP here use the current
                // frame start and stop values rather than an earliest frame from
                // GetEarliestFrameId.
                case ReanalyzeSelect.START:
                    acqId = (int)iReAnalyze.AcquisitionStart.ValueDecimal;
                    frameId = (int)iReAnalyze.FrameStart.ValueDecimal;
                    break;
                case ReanalyzeSelect.STOP:
                    acqId = (int)iReAnalyze.AcquisitionStop.ValueDecimal;
                    frameId = (int)iReAnalyze.FrameStop.ValueDecimal;
                    break;
                case ReanalyzeSelect.MIN:
                    acqId = 1;
                    frameId = 1;
                    break;
                case ReanalyzeSelect.MAX:
                    acqId = (int)iReAnalyze.AcquisitionStop.MaximumDecimal;
                    frameId = (int)iReAnalyze.FrameStop.MaximumDecimal;
                    break;
                // PLAYING is not handled here. It falls through to the assert and queries the
                // timestamp for -1, -1.
                default:
                    Debug.Assert(false);
                    break;
                }
                timestampString = iReAnalyze.GetTimestampString(acqId, frameId);
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputString(timestampString, status, outputlist);
            }
        }

        /// <summary>
        /// Example: input 3 is handed to SetNumericParameter for TimestampDecimalPlaces. Nothing is
        /// set when GetReanalysis returns null.
        /// </summary>
        internal static unsafe void setReanalyzeTimestampDecimalPlaces(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            int value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputInteger(inputlist);
            // As in the other setters, the integer is read before the reanalysis object is
            // fetched.
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetNumericParameter(iReAnalyze.TimestampDecimalPlaces, value, status);
            }
        }

        /// <summary>
        /// Reads back the same TimestampDecimalPlaces parameter the setter above writes.
        /// </summary>
        internal static unsafe void qryReanalyzeTimestampDecimalPlaces(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputNumericParameter(iReAnalyze.TimestampDecimalPlaces, status, outputlist);
            }
        }

        /// <summary>
        /// The speed is read as an integer, so the value that reaches ReplaySpeed is always whole.
        /// </summary>
        internal static unsafe void setReanalyzeSpeed(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            int value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputInteger(inputlist);
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetNumericParameter(iReAnalyze.ReplaySpeed, value, status);
            }
        }

        /// <summary>
        /// Outputs ReplaySpeed through OutputNumericParameter, the same parameter setReanalyzeSpeed
        /// writes.
        /// </summary>
        internal static unsafe void qryReanalyzeSpeed(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.Shared.IReAnalyze iReAnalyze = null;
            iReAnalyze = GetReanalysis(status);
            if (null != iReAnalyze)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputNumericParameter(iReAnalyze.ReplaySpeed, status, outputlist);
            }
        }

        /// <summary>
        /// This handler and the two after it pass only status to CA. The input list goes no
        /// further.
        /// </summary>
        internal static unsafe void turnMarkersOff(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetAllMarkersDisabled(status);
        }

        internal static unsafe void addMarker(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.MarkerAdd(status);
        }

        internal static unsafe void deleteMarker(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.MarkerDelete(status);
        }

        /// <summary>
        /// InputEnum returns a pointer, not a managed string, and SetMarkerMode receives that
        /// pointer directly.
        /// </summary>
        internal static unsafe void setMarkerMode(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            // The returned enum text points into the native input list and is valid only for the
            // duration of this command.
            sbyte* gmode = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputEnum(inputlist);
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetMarkerMode(gmode, status);
        }

        internal static unsafe void qryMarkerMode(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.QueryMarkerMode(outputlist, status);
        }

        /// <summary>
        /// The marker threshold, excursion and smoothing setters hand the whole input list to CA
        /// instead of reading the value here first, as the reanalysis setters do.
        /// </summary>
        internal static unsafe void setPeakThreshold(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetPeakThreshold(inputlist, status);
        }

        /// <summary>
        /// Queries pass outputlist and status in that order, the reverse of most numeric output
        /// helpers, which take status first.
        /// </summary>
        internal static unsafe void qryPeakThreshold(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.QueryPeakThreshold(outputlist, status);
        }

        internal static unsafe void setPeakExcursion(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetPeakExcursion(inputlist, status);
        }

        internal static unsafe void qryPeakExcursion(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.QueryPeakExcursion(outputlist, status);
        }

        internal static unsafe void setMarkerSignalDensityThreshold(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetMarkerSignalDensityThreshold(inputlist, status);
        }

        internal static unsafe void qryMarkerSignalDensityThreshold(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.QryMarkerSignalDensityThreshold(outputlist, status);
        }

        internal static unsafe void setMarkerSignalDensityExcursion(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetMarkerSignalDensityExcursion(inputlist, status);
        }

        internal static unsafe void qryMarkerSignalDensityExcursion(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.QryMarkerSignalDensityExcursion(outputlist, status);
        }

        internal static unsafe void setMarkerSignalDensitySmoothing(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetMarkerSignalDensitySmoothing(inputlist, status);
        }

        internal static unsafe void qryMarkerSignalDensitySmoothing(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.QryMarkerSignalDensitySmoothing(outputlist, status);
        }

        /// <summary>
        /// CA.UpdateRatio takes the parameters in a different order: dpsa, then status, then
        /// outputList.
        /// </summary>
        internal static unsafe void updateRatio(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputList, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status, [MarshalAs(UnmanagedType.U1)] bool dpsa)
        {
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.UpdateRatio(dpsa, status, outputList);
        }

        internal static unsafe void setRefLevel(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.ILancerAnalysisParameters iLancerAnalysisParameters = null;
            // The level is read as a double and passed unchanged. Any range checking happens in
            // SetNumericParameter.
            double value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputDouble(inputlist);
            iLancerAnalysisParameters = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.GetSelectedLancerAnalysisParameters(status);
            if (null != iLancerAnalysisParameters)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetNumericParameter(iLancerAnalysisParameters.RFReferenceLevel, value, status);
            }
        }

        /// <summary>
        /// Uses the parameters returned by GetSelectedLancerAnalysisParameters, the same object
        /// setRefLevel writes to, not the shared analysis parameters used by abortCmd.
        /// </summary>
        internal static unsafe void queryRefLevel(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.ILancerAnalysisParameters iLancerAnalysisParameters = null;
            iLancerAnalysisParameters = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.GetSelectedLancerAnalysisParameters(status);
            if (null != iLancerAnalysisParameters)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputNumericParameter(iLancerAnalysisParameters.RFReferenceLevel, status, outputlist);
            }
        }

        internal static unsafe void setUpdateSettings(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.RSA.Shared.IAnalysisParameters iAnalysisParameters = null;
            iAnalysisParameters = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.GetSelectedAnalysisParameters(status);
            if (null != iAnalysisParameters)
            {
                // Always writes true; this command takes no argument.
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetBooleanParameter(iAnalysisParameters.RefreshHardwareSettings, true, status);
            }
        }

        internal static unsafe void ResetCommand(CPSrun* cp, DTOListSrun* __unnamed001, DriverSrun* driver, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            // The cp and driver arguments are not used; the reset is done entirely through
            // SystemReset.
            Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SystemReset(status);
        }

        /// <summary>
        /// The value is turned into text through the AppGlobals.MapSaveDataTime table before it is
        /// output.
        /// </summary>
        internal static unsafe void qrySaveDataTime(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IGlobalHIParameters iGlobalHIParameters = null;
            iGlobalHIParameters = GetGlobalHIParameters(status);
            if (null != iGlobalHIParameters)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputEnumParameter(iGlobalHIParameters.SaveDataTime, AppGlobals.MapSaveDataTime, status, outputlist);
            }
        }

        /// <summary>
        /// Same pattern as qrySaveDataTime, with the AppGlobals.MapSaveDataRecords table.
        /// </summary>
        internal static unsafe void qrySaveDataRecords(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IGlobalHIParameters iGlobalHIParameters = null;
            iGlobalHIParameters = GetGlobalHIParameters(status);
            if (null != iGlobalHIParameters)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputEnumParameter(iGlobalHIParameters.SaveDataRecords, AppGlobals.MapSaveDataRecords, status, outputlist);
            }
        }

        internal static unsafe void setColorSchemes(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IGlobalHIParameters iGlobalHIParameters = null;
            sbyte* scheme = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputEnum(inputlist);
            iGlobalHIParameters = GetGlobalHIParameters(status);
            if (null != iGlobalHIParameters)
            {
                // new string(sbyte*) copies the native text into a managed string before the input
                // list can be released. The mapping table turns the text into a scheme value.
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetEnumParameter(iGlobalHIParameters.ColorScheme, new string(scheme), AppGlobals.MapColorSchemes, status);
            }
        }

        /// <summary>
        /// Output goes through AppGlobals.MapColorSchemes, the same table setColorSchemes uses, so
        /// the text written matches the text accepted.
        /// </summary>
        internal static unsafe void qryColorSchemes(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IGlobalHIParameters iGlobalHIParameters = null;
            iGlobalHIParameters = GetGlobalHIParameters(status);
            if (null != iGlobalHIParameters)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputEnumParameter(iGlobalHIParameters.ColorScheme, AppGlobals.MapColorSchemes, status, outputlist);
            }
        }

        /// <summary>
        /// Example: input true sets GainCorrectionEnabled to true. If GetExternalCorrections
        /// returns null, the value has still been read and is discarded.
        /// </summary>
        internal static unsafe void setExtGainState(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            bool enabled = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputBool(inputlist);
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetBooleanParameter(iExternalCorrections.GainCorrectionEnabled, enabled, status);
            }
        }

        /// <summary>
        /// Reads back the GainCorrectionEnabled flag that setExtGainState writes.
        /// </summary>
        internal static unsafe void extGainStateQry(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputList, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputBooleanParameter(iExternalCorrections.GainCorrectionEnabled, status, outputList);
            }
        }

        /// <summary>
        /// The magnitude is read as a double and passed to SetNumericParameter for GainCorrection.
        /// </summary>
        internal static unsafe void setExtGainMag(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* __unnamed003, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            double value = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.InputDouble(inputlist);
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetNumericParameter(iExternalCorrections.GainCorrection, value, status);
            }
        }

        /// <summary>
        /// Outputs the GainCorrection parameter that setExtGainMag writes.
        /// </summary>
        internal static unsafe void queryExtGainMag(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputNumericParameter(iExternalCorrections.GainCorrection, status, outputlist);
            }
        }

        /// <summary>
        /// The correction type is turned into text through AppGlobals.MapExternalCorrectionType.
        /// </summary>
        internal static unsafe void queryExtType(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* __unnamed004, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputEnumParameter(iExternalCorrections.CorrectionType, AppGlobals.MapExternalCorrectionType, status, outputlist);
            }
        }

        internal static unsafe void setExtEditState(CPSrun* __unnamed000, DTOListSrun* inputlist, DriverSrun* __unnamed002, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            // The input is read before the corrections object is fetched, so it is consumed even
            // when that object is unavailable.
            bool enable = CA.InputBool(inputlist);
            // The header suffix is 1-based and the table list is 0-based: a suffix of 1 selects
            // CorrectionTables[0]. This relies on the suffix having been checked by the paired
            // verifyHeaderEdits call, because the indexer is not guarded here.
            int index = (int)GetKeywordValue(GetHeaderKeywordAt(header, 3)) - 1;
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.SetBooleanParameter(iExternalCorrections.CorrectionTables[index].Enabled, enable, status);
            }
        }

        internal static unsafe void queryExtEditState(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputList, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            // Same 1-based to 0-based mapping as setExtEditState. Suffix 3 selects
            // CorrectionTables[2].
            int index = (int)GetKeywordValue(GetHeaderKeywordAt(header, 3)) - 1;
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputBooleanParameter(iExternalCorrections.CorrectionTables[index].Enabled, status, outputList);
            }
        }

        /// <summary>
        /// Example: a keyword value of 2 at position 3 gives index 1, so the label of
        /// CorrectionTables[1] is output.
        /// </summary>
        internal static unsafe void queryExtEditLabel(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            int index = (int)GetKeywordValue(GetHeaderKeywordAt(header, 3)) - 1;
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputStringParameter(iExternalCorrections.CorrectionTables[index].Label, status, outputlist);
            }
        }

        /// <summary>
        /// Uses the same suffix-to-index step as the label query, then maps the interpolation value
        /// to text through AppGlobals.MapExternalCorrectionInterpolation.
        /// </summary>
        internal static unsafe void queryExtEditInterpolation(CPSrun* __unnamed000, DTOListSrun* __unnamed001, DTOListSrun* outputlist, DriverSrun* __unnamed003, HeaderSrun* header, ParseStatusSrun* status)
        {
            Zalrotor.RF.Lancer.IExternalCorrections iExternalCorrections = null;
            int index = (int)GetKeywordValue(GetHeaderKeywordAt(header, 3)) - 1;
            iExternalCorrections = AppGlobals.GetExternalCorrections(status);
            if (null != iExternalCorrections)
            {
                Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA.OutputEnumParameter(iExternalCorrections.CorrectionTables[index].Interpolation, AppGlobals.MapExternalCorrectionInterpolation, status, outputlist);
            }
        }

        /// <summary>
        /// Command entry point: runs updateRatio in a try block, so an exception from it reaches
        /// CA.HandleException with this command's status instead of the native caller.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_0(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                // The false argument selects the non-DPSA ratio; Func_gpibBasicCmds_1 passes true
                // for the same query.
                updateRatio(cp, inlist, outlist, driver, header, status, false);
            }
            catch (Exception ex)
            {
                // Every wrapper below catches Exception in the same way. An exception thrown by
                // CA.HandleException itself is not caught and leaves the wrapper.
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// The same ratio query as Func_gpibBasicCmds_0, with dpsa set to true.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_1(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                updateRatio(cp, inlist, outlist, driver, header, status, true);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form: selectAllActiveMeasurementQuery gets inlist and outlist in that order,
        /// before driver, header and status.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_2(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                selectAllActiveMeasurementQuery(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Routes to optimizeMeasWindowsQuery, which passes only outlist and status on to
        /// CA.OptimizeMeasWindowQuery.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_3(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                optimizeMeasWindowsQuery(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form with one dtolist. setColorSchemes reads the scheme text from it before it looks
        /// up the HI parameters.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_4(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setColorSchemes(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads the color scheme back through the same AppGlobals.MapColorSchemes table the setter
        /// uses.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_5(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryColorSchemes(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form. Of its arguments only status travels on to CA.SetAllMarkersDisabled.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_6(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                turnMarkersOff(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Marker add. As with Func_gpibBasicCmds_6 and _8, only status reaches CA.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_7(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                addMarker(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Marker delete, through deleteMarker and CA.MarkerDelete.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_8(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                deleteMarker(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// setMarkerMode reads an enum text pointer from dtolist and hands it to CA.SetMarkerMode
        /// while the list is still in use.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_9(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setMarkerMode(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query partner of Func_gpibBasicCmds_9. The marker mode is written to outlist.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_10(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryMarkerMode(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Peak threshold setter. The whole dtolist goes to CA.SetPeakThreshold.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_11(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setPeakThreshold(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Peak threshold query. Its output goes to outlist through CA.QueryPeakThreshold.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_12(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryPeakThreshold(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Peak excursion setter. Like the threshold setter, it hands the whole list to CA.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_13(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setPeakExcursion(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Peak excursion query, writing to outlist.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_14(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryPeakExcursion(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Signal density threshold setter. Commands 15 to 20 are set and query pairs for
        /// threshold, excursion and smoothing.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_15(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setMarkerSignalDensityThreshold(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Signal density threshold query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_16(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryMarkerSignalDensityThreshold(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Signal density excursion setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_17(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setMarkerSignalDensityExcursion(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Signal density excursion query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_18(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryMarkerSignalDensityExcursion(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Signal density smoothing setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_19(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setMarkerSignalDensitySmoothing(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Signal density smoothing query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_20(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryMarkerSignalDensitySmoothing(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for enableSearch, given the single dtolist.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_21(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                enableSearch(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for enableSearchQry, given both lists.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_22(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                enableSearchQry(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Commands 23 to 32 are set and query pairs of matchFeed and matchFeedQry, one pair for
        /// each FeedType in the order RF, IF, IQ, AUDIO, OTHER_TD. This one sets RF.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_23(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeed(cp, dtolist, driver, header, status, FeedType.FEED_RF);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Queries the RF feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_24(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.FEED_RF);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Sets the IF feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_25(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeed(cp, dtolist, driver, header, status, FeedType.FEED_IF);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Queries the IF feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_26(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.FEED_IF);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Sets the IQ feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_27(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeed(cp, dtolist, driver, header, status, FeedType.FEED_IQ);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Queries the IQ feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_28(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.FEED_IQ);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Sets the AUDIO feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_29(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeed(cp, dtolist, driver, header, status, FeedType.FEED_AUDIO);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Queries the AUDIO feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_30(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.FEED_AUDIO);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Sets the OTHER_TD feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_31(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeed(cp, dtolist, driver, header, status, FeedType.FEED_OTHER_TD);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Queries the OTHER_TD feed match.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_32(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                matchFeedQry(cp, inlist, outlist, driver, header, status, FeedType.FEED_OTHER_TD);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for searchOperation.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_33(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                searchOperation(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for searchOperationQry.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_34(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                searchOperationQry(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for selectFeed.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_35(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                selectFeed(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for selectFeedQry.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_36(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                selectFeedQry(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// loadLimitMask with true. Func_gpibBasicCmds_38 calls the same handler with false.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_37(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                loadLimitMask(cp, dtolist, driver, header, status, true);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// loadLimitMask with false. The flag is the only difference from Func_gpibBasicCmds_37.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_38(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                loadLimitMask(cp, dtolist, driver, header, status, false);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for setScalarLimit.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_39(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setScalarLimit(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for scalarLimitQry.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_40(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                scalarLimitQry(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form: failQry receives inlist and outlist.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_41(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                failQry(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form: reportQry receives inlist and outlist.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_42(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                reportQry(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form: pointsQry receives inlist and outlist.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_43(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                pointsQry(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for loadIQ.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_44(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                loadIQ(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for loadSetup.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_45(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                loadSetup(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for loadGenericTrace.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_46(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                loadGenericTrace(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Header verifiers take only the header and status. They run before the matching command
        /// handler and reject suffixes outside their bounds.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_47(HeaderSrun* header, ParseStatusSrun* status)
        {
            // Verifier wrappers catch exceptions the same way as command wrappers, so a check that
            // throws also ends in CA.HandleException.
            try
            {
                verifyHeaderTraces(header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for loadExtEditArray.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_48(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                loadExtEditArray(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Verifier that reads the table suffix from keyword position 5 of the header.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_49(HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                // For the load and save edit-array commands the table suffix sits at keyword
                // position 5.
                verifyHeaderEdits(header, status, 5);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for saveIQ.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_50(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                saveIQ(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for setSaveDataTime. Func_gpibBasicCmds_52 is its query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_51(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setSaveDataTime(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs SaveDataTime as text mapped through AppGlobals.MapSaveDataTime.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_52(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qrySaveDataTime(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for setSaveDataRecords. Func_gpibBasicCmds_54 is its query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_53(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setSaveDataRecords(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs SaveDataRecords as text mapped through AppGlobals.MapSaveDataRecords.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_54(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qrySaveDataRecords(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// exportAcqData with true. Func_gpibBasicCmds_56 passes false.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_55(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                exportAcqData(cp, dtolist, driver, header, status, true);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// exportAcqData with false. The flag is the only difference from Func_gpibBasicCmds_55.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_56(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                exportAcqData(cp, dtolist, driver, header, status, false);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for exportMeasurementSettings.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_57(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                exportMeasurementSettings(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for exportPicture.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_58(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                exportPicture(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for exportResults.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_59(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                exportResults(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for saveSetup.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_60(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                saveSetup(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for saveGenericTrace.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_61(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                saveGenericTrace(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Runs the same trace header check as Func_gpibBasicCmds_47.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_62(HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                verifyHeaderTraces(header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for saveExtEditArray.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_63(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                saveExtEditArray(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Runs the same position-5 edit header check as Func_gpibBasicCmds_49.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_64(HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                verifyHeaderEdits(header, status, 5);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// From here to Func_gpibBasicCmds_90 the wrappers call CA methods directly with the full
        /// argument list, with no Module1 handler in between.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_65(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetAnalysisLength(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Analysis length query, passing both lists to CA.QueryAnalysisLength.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_66(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryAnalysisLength(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query of the actual analysis length, through CA.QueryAnalysisLengthActual.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_67(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryAnalysisLengthActual(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Automatic analysis length setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_68(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetAutoAnalysisLength(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Automatic analysis length query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_69(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryAutoAnalysisLength(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Analysis start reference setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_70(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetAnalysisStartReference(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Analysis start reference query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_71(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryAnalysisStartReference(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Analysis start setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_72(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetAnalysisStart(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Analysis start query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_73(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryAnalysisStart(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Automatic analysis start setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_74(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetAnalysisStartAuto(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Automatic analysis start query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_75(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryAnalysisStartAuto(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Power units setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_76(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetPowerUnits(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Power units query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_77(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryPowerUnits(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Measurement frequency setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_78(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetMeasurementFrequency(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Measurement frequency query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_79(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryMeasurementFrequency(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Center frequency lock setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_80(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetFreqCenterLock(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Center frequency lock query, through CA.QryFreqCenterLock.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_81(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QryFreqCenterLock(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Spectrum time mode setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_82(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetSpectrumTimeMode(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Spectrum time mode query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_83(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QuerySpectrumTimeMode(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Spectrum start setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_84(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetSpectrumStart(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Spectrum start query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_85(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QuerySpectrumStart(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Spectrum length setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_86(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetSpectrumLength(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Spectrum length query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_87(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QuerySpectrumLength(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Automatic spectrum length setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_88(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.SetAutoSpectrumLength(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Automatic spectrum length query.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_89(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QueryAutoSpectrumLength(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query of the actual spectrum length. This is the last of the direct CA wrappers.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_90(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                CA.QuerySpectrumLengthActual(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Commands 91 to 98 all call Reanalyze and differ only in the ReanalysisSelection value.
        /// This one passes FirstOfSelected.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_91(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                Reanalyze(cp, dtolist, driver, header, status, Zalrotor.RF.RSA.Shared.ReanalysisSelection.FirstOfSelected);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reanalyze with AllOfSelected.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_92(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                Reanalyze(cp, dtolist, driver, header, status, Zalrotor.RF.RSA.Shared.ReanalysisSelection.AllOfSelected);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reanalyze with None.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_93(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                Reanalyze(cp, dtolist, driver, header, status, Zalrotor.RF.RSA.Shared.ReanalysisSelection.None);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reanalyze with SingleRecord.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_94(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                Reanalyze(cp, dtolist, driver, header, status, Zalrotor.RF.RSA.Shared.ReanalysisSelection.SingleRecord);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reanalyze with Current.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_95(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                Reanalyze(cp, dtolist, driver, header, status, Zalrotor.RF.RSA.Shared.ReanalysisSelection.Current);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reanalyze with NextInSelected.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_96(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                Reanalyze(cp, dtolist, driver, header, status, Zalrotor.RF.RSA.Shared.ReanalysisSelection.NextInSelected);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reanalyze with PreviousInSelected.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_97(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                Reanalyze(cp, dtolist, driver, header, status, Zalrotor.RF.RSA.Shared.ReanalysisSelection.PreviousInSelected);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reanalyze with LastOfSelected.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_98(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                Reanalyze(cp, dtolist, driver, header, status, Zalrotor.RF.RSA.Shared.ReanalysisSelection.LastOfSelected);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for setReanalyzePause. Func_gpibBasicCmds_100 reads the Paused flag back.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_99(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setReanalyzePause(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the Paused flag. If no reanalysis object exists, nothing is written.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_100(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzePause(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for ReanalyzeStop.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_101(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                ReanalyzeStop(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// SELECT_ALL reads nothing from dtolist and calls SelectAll on the reanalysis object.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_102(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setReanalyzeAcqSelect(cp, dtolist, driver, header, status, ReanalyzeSelect.SELECT_ALL);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads an integer from dtolist into AcquisitionStart.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_103(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setReanalyzeAcqSelect(cp, dtolist, driver, header, status, ReanalyzeSelect.START);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs AcquisitionStart.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_104(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.START);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp of the earliest frame of the start acquisition.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_105(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.START);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads an integer from dtolist into AcquisitionStop.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_106(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setReanalyzeAcqSelect(cp, dtolist, driver, header, status, ReanalyzeSelect.STOP);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs AcquisitionStop.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_107(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.STOP);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp of the earliest frame of the stop acquisition.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_108(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.STOP);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the fixed minimum acquisition number, 1.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_109(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.MIN);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp of the earliest frame of acquisition 1.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_110(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.MIN);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the upper limit of AcquisitionStop, truncated to an int.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_111(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.MAX);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp of the earliest frame of the acquisition given by
        /// AcquisitionStop's upper limit.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_112(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.MAX);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads an integer from dtolist into FrameStart.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_113(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setReanalyzeFrameSelect(cp, dtolist, driver, header, status, ReanalyzeSelect.START);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs FrameStart.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_114(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.START);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp for the current acquisition start and frame start pair.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_115(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.START);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads an integer from dtolist into FrameStop.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_116(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setReanalyzeFrameSelect(cp, dtolist, driver, header, status, ReanalyzeSelect.STOP);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs FrameStop.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_117(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.STOP);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp for the current acquisition stop and frame stop pair.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_118(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.STOP);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the fixed minimum frame number, 1.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_119(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.MIN);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp for acquisition 1, frame 1.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_120(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.MIN);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the upper limit of FrameStop, truncated to an int.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_121(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.MAX);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp for the upper limits of AcquisitionStop and FrameStop.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_122(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.MAX);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for qryReanalyzeSettings.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_123(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeSettings(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads an integer from dtolist into TimestampDecimalPlaces.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_124(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setReanalyzeTimestampDecimalPlaces(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs TimestampDecimalPlaces.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_125(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeTimestampDecimalPlaces(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads an integer from dtolist into ReplaySpeed.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_126(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setReanalyzeSpeed(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs ReplaySpeed.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_127(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeSpeed(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for ReanalyzeDeleteData.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_128(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                ReanalyzeDeleteData(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the timestamp of the frame being analysed now, taken from GetCurrentAnalysis.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_129(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelectTimestamp(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.PLAYING);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the acquisition id of the analysis in progress.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_130(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeAcqSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.PLAYING);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the frame id of the analysis in progress.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_131(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryReanalyzeFrameSelect(cp, inlist, outlist, driver, header, status, ReanalyzeSelect.PLAYING);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads a double from dtolist into RFReferenceLevel.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_132(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setRefLevel(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs RFReferenceLevel.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_133(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                queryRefLevel(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        internal static unsafe void Func_gpibBasicCmds_134(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                // Same handler as Func_gpibBasicCmds_132, so two command forms share one
                // reference-level setter.
                setRefLevel(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Same query as Func_gpibBasicCmds_133, the partner of the second reference-level setter.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_135(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                queryRefLevel(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads a bool from dtolist into GainCorrectionEnabled.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_136(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setExtGainState(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs GainCorrectionEnabled.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_137(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                extGainStateQry(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads a double from dtolist into GainCorrection.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_138(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setExtGainMag(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs GainCorrection.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_139(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                queryExtGainMag(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for setExtType. Func_gpibBasicCmds_141 outputs the type through
        /// AppGlobals.MapExternalCorrectionType.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_140(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setExtType(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs CorrectionType as mapped text.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_141(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                queryExtType(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Sets Enabled on the correction table picked by the suffix at keyword position 3.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_142(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setExtEditState(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs Enabled of the correction table picked by the suffix at keyword position 3.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_143(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                queryExtEditState(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        internal static unsafe void Func_gpibBasicCmds_144(HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                // For the state, label, interpolation and array commands the table suffix sits at
                // keyword position 3. This matches the index read in those handlers.
                verifyHeaderEdits(header, status, 3);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for setExtEditLabel.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_145(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setExtEditLabel(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the label of the table picked by the position-3 suffix.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_146(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                queryExtEditLabel(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Runs the same position-3 edit header check as Func_gpibBasicCmds_144.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_147(HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                verifyHeaderEdits(header, status, 3);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for setExtEditInterpolation.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_148(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setExtEditInterpolation(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs the interpolation of the table picked by the position-3 suffix.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_149(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                queryExtEditInterpolation(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Position-3 edit header check, as in Func_gpibBasicCmds_144.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_150(HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                verifyHeaderEdits(header, status, 3);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Set form for setExtEditArray.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_151(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setExtEditArray(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Position-3 edit header check, as in Func_gpibBasicCmds_144.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_152(HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                verifyHeaderEdits(header, status, 3);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Writes true to RefreshHardwareSettings when analysis parameters are selected.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_153(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setUpdateSettings(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Sets Abort on the selected analysis parameters, then clears the status.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_154(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                abortCmd(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for querySystErrAll.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_155(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                querySystErrAll(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for querySystErrCodeAll.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_156(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                querySystErrCodeAll(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for querySystErrCode.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_157(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                querySystErrCode(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for querySystErrCount.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_158(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                querySystErrCount(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for querySystErr.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_159(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                querySystErr(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Query form for queryOptions.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_160(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                queryOptions(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Runs ResetCommand, which hands status to CA.SystemReset.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_161(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                ResetCommand(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Reads a bool and passes it, with FreeRun, to SetInitContinuous.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_162(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setInitCont(cp, dtolist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// Outputs FreeRun.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_163(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                qryInitCont(cp, inlist, outlist, driver, header, status);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        internal static unsafe void Func_gpibBasicCmds_164(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                // The false and true arguments distinguish the two forms of the immediate-initiate
                // command.
                setInitImmediate(cp, dtolist, driver, header, status, false);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// setInitImmediate with true. This is the only difference from Func_gpibBasicCmds_164.
        /// </summary>
        internal static unsafe void Func_gpibBasicCmds_165(CPSrun* cp, DTOListSrun* dtolist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            try
            {
                setInitImmediate(cp, dtolist, driver, header, status, true);
            }
            catch (Exception ex)
            {
                CA.HandleException(status, ex);
            }
        }

        /// <summary>
        /// True once any reason has been stored over the uint.MaxValue default.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNativeDllMainReasonSet() { return __native_dllmain_reason != uint.MaxValue; }

        /// <summary>
        /// True only when the recorded reason is 1.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNativeDllMainAttached() { return 1U == __native_dllmain_reason; }

        /// <summary>
        /// True only when the recorded reason is 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNativeDllMainDetached() { return 0U == __native_dllmain_reason; }

        /// <summary>
        /// True once a vcclrit reason has been stored over the uint.MaxValue default.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNativeVcclritReasonSet() { return __native_vcclrit_reason != uint.MaxValue; }

        /// <summary>
        /// The runtime counts as shutting down when the DllMain reason was never recorded, when a
        /// vcclrit reason is set, or when the recorded reason is neither attach (1) nor detach (0).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNativeRuntimeShuttingDown() { return __native_dllmain_reason == uint.MaxValue || __native_vcclrit_reason != uint.MaxValue || 1U != __native_dllmain_reason && 0U != __native_dllmain_reason; }

        /// <summary>
        /// Keeps a value alive and always returns 0. It is used as a callback.
        /// </summary>
        internal static unsafe int KeepAliveCookieCallback(void* cookie) { GC.KeepAlive(int.MaxValue); return 0; }

        /// <summary>
        /// Example: reason 1 with perProcessActive false gives true. Reason 0 gives true only when
        /// perAppDomainActive is false and the start-up state is __uninitialized. Any other reason,
        /// including uint.MaxValue, gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool ShouldRunNativeExit() { return IsDllProcessAttach() && !perProcessActive || IsDllProcessDetach() && !perAppDomainActive && __native_startup_state == __enative_startup_state.__uninitialized; }

        /// <summary>
        /// Returns moduleFlag as stored.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsModuleFlagSet() { return moduleFlag; }

        /// <summary>
        /// These reset methods each put one field back to its starting value: 0, false or
        /// NotStarted.
        /// </summary>
        internal static void ResetEventRegistrationCount() { eventRegistrationCount = 0; }

        internal static void ResetAppExitSignal() { appExitSignaled = 0; }

        internal static void ResetUnloadHandled() { unloadHandled = false; }

        internal static void ResetFiberState() { fiberState = CrtImplementation.Progress.State.NotStarted; }

        internal static void ResetModuleState() { moduleState = CrtImplementation.Progress.State.NotStarted; }

        internal static void ResetOperationState() { operationState = CrtImplementation.Progress.State.NotStarted; }

        internal static void ResetAppDomainState() { appDomainState = CrtImplementation.Progress.State.NotStarted; }

        /// <summary>
        /// Stores the failure message before initializing the default app domain, so a failure
        /// there reports this stage.
        /// </summary>
        internal static unsafe void FailAppDomainInit(CrtImplementation.LanguageSupport* a) { SetGcHandleTarget((GcHandleSlot*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n"); InitializeDefaultAppDomain(); }

        /// <summary>
        /// The failure message is stored before the call, so an exception from the registration is
        /// reported with this text.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe void FailUnloadEventRegistration(CrtImplementation.LanguageSupport* a) { SetGcHandleTarget((GcHandleSlot*)a, "The C++ module failed to load during registration for the unload events.\n"); RegisterModuleUninitializer(new EventHandler(OnAppDomainUnload)); }

        /// <summary>
        /// _app_exit_callback has an empty body, so this returns at once.
        /// </summary>
        internal static void RunAppExitCallback() { _app_exit_callback(); }

        /// <summary>
        /// Always returns 0. Example: with nativeStarted true, afterwards __native_startup_state is
        /// __uninitialized and perProcessActive, nativeStarted and perAppDomainActive are all
        /// false.
        /// </summary>
        internal static unsafe int ExitCallbackCookie(void* cookie)
        {
            // The managed exit callback runs before the C runtime is shut down, so it can still
            // use CRT state.
            _exit_callback();
            perProcessActive = false;
            // _cexit runs only if native startup happened. The state is reset afterwards so a
            // later load starts again from uninitialized.
            if (nativeStarted)
            {
                _cexit();
                __native_startup_state = __enative_startup_state.__uninitialized;
                nativeStarted = false;
            }
            perAppDomainActive = false;
            return 0;
        }

        /// <summary>
        /// The signature matches EventHandler, which is how FailUnloadEventRegistration wraps it.
        /// The two attributes ask for the method to be prepared ahead of time and declare that it
        /// will not corrupt state.
        /// </summary>
        [PrePrepareMethod, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        internal static void OnAppDomainUnload(object source, EventArgs arguments)
        {
            // Interlocked.Exchange lets only the first unload notification through, so the exit
            // callbacks run once even if several events fire. Nothing runs if no event was ever
            // registered.
            if (0 != eventRegistrationCount && Interlocked.Exchange(ref appExitSignaled, 1) == 0)
            {
                // The count is decremented before the callback, but the last-domain exit is run
                // only after the per-domain callback has finished.
                bool lastDomain = Interlocked.Decrement(ref activeDomainCount) == 0;
                _app_exit_callback();
                if (lastDomain)
                {
                    RunLastDomainExit();
                }
            }
        }

        /// <summary>
        /// Called only from LoadNativeModule's catch blocks, and only after the domain was counted.
        /// The general catch passes null as the cleanup exception because there is no Exception
        /// object to hand on.
        /// </summary>
        [DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        internal static unsafe void ReleaseAppDomainRef(CrtImplementation.LanguageSupport* a, Exception innerException)
        {
            try
            {
                // Undoes the increment made in LoadNativeModule. If this was the last domain,
                // process-wide exit also runs.
                bool lastDomain = 0 == Interlocked.Decrement(ref activeDomainCount);
                RunAppExitCallback();
                if (lastDomain)
                {
                    RunLastDomainExit();
                }
            }
            catch (Exception ex)
            {
                // A failure during cleanup is reported together with the original load failure so
                // neither is lost.
                ThrowNestedModuleLoadException(innerException, ex);
            }
            catch
            {
                ThrowNestedModuleLoadException(innerException, null);
            }
        }

        /// <summary>
        /// Precondition: a must already hold a handle from AllocateGcHandleSlot, because
        /// SetGcHandleTarget converts the stored int to a GCHandle and a zero slot would make that
        /// conversion throw. Every failure path ends in ThrowModuleLoadException, so this method
        /// either returns normally or throws.
        /// </summary>
        [DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        internal static unsafe void LoadNativeModule(CrtImplementation.LanguageSupport* a)
        {
            bool domainCounted = false;
            // The increment is done in the finally block of a constrained region so a thread abort
            // cannot split it from setting domainCounted. domainCounted then tells the catch blocks whether the
            // count must be undone.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                // The message is set first so that a failure at any later step is reported with
                // it. Each initialization stage replaces it with a more specific one.
                SetGcHandleTarget((GcHandleSlot*)a, "The C++ module failed to load.\n");
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    Interlocked.Increment(ref activeDomainCount);
                    domainCounted = true;
                }
                // Any stage inside RunModuleInitialization that fails is caught below. At that
                // point domainCounted is already true, so the count is undone.
                RunModuleInitialization(a);
            }
            catch (Exception ex)
            {
                if (domainCounted)
                {
                    ReleaseAppDomainRef(a, ex);
                }
                // The message is read from the handle after cleanup, so it reflects the stage that
                // failed.
                ThrowModuleLoadException(GetGcHandleTarget((GcHandleSlot*)a), ex);
            }
            catch
            {
                if (domainCounted)
                {
                    ReleaseAppDomainRef(a, null);
                }
                ThrowModuleLoadException(GetGcHandleTarget((GcHandleSlot*)a), null);
            }
        }

        /// <summary>
        /// Gives a a fresh GCHandle with no target. LoadNativeModule, FailAppDomainInit and
        /// FailUnloadEventRegistration then store their message strings in it.
        /// </summary>
        internal static unsafe CrtImplementation.LanguageSupport* AllocateGcHandleSlot(CrtImplementation.LanguageSupport* a) { AllocateGcHandle((GcHandleSlot*)a); return a; }

        /// <summary>
        /// Frees the handle and zeroes the slot. The slot needs AllocateGcHandleSlot again before
        /// further use.
        /// </summary>
        internal static unsafe void FreeGcHandleSlot(CrtImplementation.LanguageSupport* a) { FreeGcHandle((GcHandleSlot*)a); }

        /// <summary>
        /// GCHandle.Alloc(null) makes a normal handle whose target is null. The handle value is
        /// stored as a 32-bit int in the first slot.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe GcHandleSlot* AllocateGcHandle(GcHandleSlot* a) { IntPtr handle = (IntPtr)GCHandle.Alloc(null); *(int*)a = (int)handle.ToPointer(); return a; }

        /// <summary>
        /// After this the slot is 0, so a later get or set on it throws in the GCHandle conversion
        /// instead of reaching a freed handle.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe void FreeGcHandle(GcHandleSlot* a) { IntPtr ptr = new IntPtr(*(int*)a); GCHandle handle = (GCHandle)ptr; handle.Free(); *(int*)a = 0; }

        /// <summary>
        /// Replaces the target, so only the most recent message string stays reachable through the
        /// handle.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe GcHandleSlot* SetGcHandleTarget(GcHandleSlot* a, string t) { IntPtr ptr = new IntPtr(*(int*)a); GCHandle handle = (GCHandle)ptr; handle.Target = t; return a; }

        /// <summary>
        /// Casts the target to string. SetGcHandleTarget only stores strings, and a handle that has
        /// never been set returns null.
        /// </summary>
        internal static unsafe string GetGcHandleTarget(GcHandleSlot* a) { IntPtr ptr = new IntPtr(*(int*)a); GCHandle handle = (GCHandle)ptr; return (string)handle.Target; }

        /// <summary>
        /// SetCookieValue and EnsureCookieValue both set cookieHandle to null, so after either of
        /// them this returns null.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe ValueType GetCookieValue()
        {
            ValueType result;
            if (cookieHandle != null)
            {
                IntPtr ptr = new IntPtr(cookieHandle);
                // Returns the GCHandle itself, boxed, not the object it refers to.
                result = (ValueType)GCHandle.FromIntPtr(ptr);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Replaces the lock object without touching lockDepth.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe void SetCookieValue(object value)
        {
            cookieHandle = null;
            StoreCookieObject(value);
        }

        /// <summary>
        /// True while a lock object is stored in s_cookie.
        /// </summary>
        [DebuggerStepThrough]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool HasCookieValue()
        {
            return GetCookieObject() != null;
        }

        /// <summary>
        /// Example: two calls in a row. The first creates the object and sets the depth to 0 and
        /// then 1; the second finds the object and raises the depth to 2.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe void EnsureCookieValue()
        {
            if (!HasCookieValue())
            {
                // A new lock object is created only on first use, and the depth restarts at 0 for
                // it.
                object value = new object();
                cookieHandle = null;
                StoreCookieObject(value);
                lockDepth = 0;
            }
            // Each ensure adds one level. ReleaseLockDepth or DecrementLockDepth must be called
            // once for each, and the object is released when the depth returns to 0.
            lockDepth++;
        }

        /// <summary>
        /// Example: depth 2 becomes 1 and the object stays; depth 1 becomes 0 and the object is
        /// released. Called at depth 0, the depth becomes -1 and the object stays.
        /// </summary>
        [DebuggerStepThrough]
        internal static void ReleaseLockDepth()
        {
            lockDepth--;
            if (lockDepth == 0)
            {
                ReleaseCookieObject();
            }
        }

        [DebuggerStepThrough]
        internal static void EnterCookieLock()
        {
            // Callers must have called EnsureCookieValue first. This method does not create the
            // lock object.
            Monitor.Enter(GetCookieObject());
        }

        /// <summary>
        /// Must follow an EnterCookieLock on the same thread and the same object. Monitor.Exit
        /// throws SynchronizationLockException when the current thread does not own the monitor.
        /// </summary>
        [DebuggerStepThrough]
        internal static void ExitCookieLock()
        {
            Monitor.Exit(GetCookieObject());
        }

        [DebuggerStepThrough]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool TryEnterCookieLock()
        {
            bool result = false;
            // Enters the lock only if the object exists, and reports whether it did so the caller
            // knows whether to exit.
            if (HasCookieValue())
            {
                Monitor.Enter(GetCookieObject());
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns true only when it called Monitor.Exit. A false result means no lock object was
        /// stored.
        /// </summary>
        [DebuggerStepThrough]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool TryExitCookieLock()
        {
            bool result = false;
            if (HasCookieValue())
            {
                Monitor.Exit(GetCookieObject());
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Adds one depth level, like EnsureCookieValue, and then reports whether a lock object is
        /// stored.
        /// </summary>
        [DebuggerStepThrough]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool EnsureCookieAndCheck()
        {
            EnsureCookieValue();
            return HasCookieValue();
        }

        /// <summary>
        /// Same steps as ReleaseLockDepth: lower the depth and release the object on reaching 0.
        /// </summary>
        [DebuggerStepThrough]
        internal static void DecrementLockDepth()
        {
            lockDepth--;
            if (lockDepth == 0)
            {
                ReleaseCookieObject();
            }
        }

        /// <summary>
        /// Each call allocates a new 128-byte block and replaces both pointers. Through
        /// EnsureCookieAndCheck it also adds one lock-depth level.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe int _initatexit_m()
        {
            int result = 0;
            if (EnsureCookieAndCheck())
            {
                // 128 bytes give room for 32 four-byte function pointers, which matches the list
                // size of 32. The start pointer is stored encoded, and the end equals the start
                // while the list is empty.
                IntPtr exitList = Marshal.AllocHGlobal(128);
                onExitBegin = (delegate*<void>*)_encode_pointer(exitList.ToPointer());
                onExitEnd = onExitBegin;
                onExitListSize = 32u;
                // Returns 0 when the lock object could not be set up, leaving the exit list
                // unallocated.
                result = 1;
            }
            return result;
        }

        /// <summary>
        /// Same layout as _initatexit_m, but it fills the per-domain begin, end and size fields.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe int _initatexit_app_domain()
        {
            if (EnsureCookieAndCheck())
            {
                IntPtr exitList = Marshal.AllocHGlobal(128);
                __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(exitList.ToPointer());
                __onexitend_app_domain = __onexitbegin_app_domain;
                __exit_list_size_app_domain = 32u;
            }
            // Always returns 1, even when the lock object could not be set up and no list was
            // allocated.
            return 1;
        }

        internal static unsafe void _AtModuleExit_m(delegate*<void> pf)
        {
            // A failure to register an exit function ends the process, because the cleanup could
            // otherwise be skipped without notice.
            if (_atexit_m_appdomain(pf) != 0)
            {
                abort();
            }
        }

        /// <summary>
        /// Writes the next pointer at offset 0 and the facet pointer at offset 4, the same layout
        /// RegisterFacet fills inline. Returns a.
        /// </summary>
        internal static unsafe std._Fac_node* SetFacetNode(std._Fac_node* a, std._Fac_node* _Nextarg, std.locale.facet* _Facptrarg) { *(int*)a = (int)_Nextarg; *(int*)((byte*)a + 4) = (int)_Facptrarg; return a; }

        /// <summary>
        /// RegisterFacet registers this as a module exit function. Under lock 0 it pops each node
        /// from the head and destroys it with flag 1, which also frees the node, so facetListHead
        /// ends as null.
        /// </summary>
        internal static unsafe void _Fac_tidy_m()
        {
            std._Fac_node* node;
            int lockId;
            bool locked = false;
            lockId = 0;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    // The lock is taken inside a finally block so a thread abort cannot leave it
                    // held without locked being set. The outer finally releases it only if it was
                    // taken.
                    EnterLockit(lockId);
                    locked = true;
                }
                while (facetListHead != null)
                {
                    node = facetListHead;
                    // The head is advanced before the node is destroyed, so the list never points
                    // at freed memory.
                    facetListHead = (std._Fac_node*)*(int*)facetListHead;
                    DestroyFacetNode(node, 1U);
                }
            }
            finally
            {
                if (locked)
                {
                    LeaveLockit(lockId);
                }
            }
        }

        /// <summary>
        /// Example: b = 1 or 3 frees the node, while b = 0 or 2 keeps it. a is returned either way,
        /// and after a delete it no longer points to live memory.
        /// </summary>
        internal static unsafe void* DestroyFacetNode(std._Fac_node* a, uint b)
        {
            DestroyFacetNodeContents(a);
            // Bit 1 of b means the node's memory is freed after its contents are destroyed.
            // Without it only the contents are destroyed.
            if ((b & 1U) != 0U)
            {
                delete((void*)a);
            }
            return (void*)a;
        }

        /// <summary>
        /// Pushes a onto the head of the list. Example: registering f1 and then f2 gives f2, f1,
        /// null.
        /// </summary>
        internal static unsafe void RegisterFacet(std.locale.facet* a)
        {
            // The tidy routine is registered only when the list is empty, so it is registered once
            // per fill of the list rather than once per facet.
            if (facetListHead == null)
            {
                _AtModuleExit_m((delegate*<void>)(&_Fac_tidy_m));
            }
            // An 8-byte node holds the next pointer at offset 0 and the facet pointer at offset 4,
            // as 32-bit pointers.
            std._Fac_node* node = (std._Fac_node*)@new(8u);
            bool constructed = false;
            std._Fac_node* newHead;
            try
            {
                if (node != null)
                {
                    *(int*)node = (int)facetListHead;
                    *(int*)((byte*)node + 4) = (int)a;
                    newHead = node;
                }
                else
                {
                    newHead = null;
                }
                // If filling the node throws, constructed stays false and the node is freed in the
                // finally block. A null allocation yields a null head.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)node);
                }
            }
            // The new node becomes the head, so facets are tidied in reverse order of
            // registration.
            facetListHead = newHead;
        }

        /// <summary>
        /// Returns a as it is.
        /// </summary>
        [SpecialName]
        internal static unsafe std.CppAssignHelper* AssignMlValue(std.CppAssignHelper* a, std.CppAssignHelper* b) { return a; }

        /// <summary>
        /// The handle is taken from the module that holds CrtImplementation.ThisModule.
        /// </summary>
        [DebuggerStepThrough]
        internal static ModuleHandle GetThisModuleHandle()
        {
            return typeof(CrtImplementation.ThisModule).Module.ModuleHandle;
        }

        /// <summary>
        /// The delegate pointer carries a metadata token, not an address. Its value is cast to int
        /// for ResolveMethodHandle, so only method tokens from this module resolve.
        /// </summary>
        [DebuggerStepThrough]
        internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
        {
            ModuleHandle moduleHandle = GetThisModuleHandle();
            // The method token is turned into a method handle of this module, and that gives the
            // callable entry point.
            RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
            IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
            return (delegate*<void*>)functionPointer.ToPointer();
        }

}
#pragma warning restore 109
