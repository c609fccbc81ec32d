// Stands in for the native half of PiNativeWrapper: the grammar registry, the SCPI program-message
// parser, the data transfer objects (DTOs) that carry parameters in and responses out, response
// formatting, the IEEE-488.2 error/event queue with the event status register and the *OPC state.
// Module1's entry points forward here by name. The managed handlers are registered per header with
// AddCommand; Execute runs one program message and returns the response message.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

public unsafe delegate void PiSetHandler(CPSrun* cp, DTOListSrun* inlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status);

public unsafe delegate void PiVerifyHandler(HeaderSrun* header, ParseStatusSrun* status);

public unsafe delegate void PiQueryHandler(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status);

public static unsafe partial class PiNative
{
    public const int DtoSize = 64, DtoListSize = 8200, HeaderSize = 16 + MaxKeywords * 36, ParseStatusSize = 2064, ErrorInfoSize = 3076, EnumListSize = 8;
    const int MaxKeywords = 12, MaxQueue = 32, TextSize = 1024;
    enum Kind { Nrf = 1, Numeric, NrfArray, Bool, Enum, StringBuf, Block, ArbAscii, Suffix }

    #region memory and C strings

    /// <summary>
    /// The block is zero-filled and at least one byte long, unlike C++ operator new, which leaves
    /// the contents indeterminate.
    /// </summary>
    public static void* @new(uint size)
    {
        void* p = (void*)Marshal.AllocHGlobal((int)Math.Max(size, 1));
        memset(p, 0, Math.Max(size, 1));
        return p;
    }

    public static void delete(void* p)
    {
        if (p != null)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }
    }

    public static void* AllocateNativeArray(uint size) { return @new(size); }

    public static void FreeNativeMemory(void* p) { delete(p); }

    public static void* memcpy(void* d, void* s, uint n) { Buffer.MemoryCopy(s, d, n, n); return d; }

    public static void* memset(void* d, int v, uint n)
    {
        for (uint i = 0; i < n; i++)
        {
            ((byte*)d)[i] = (byte)v;
        }
        return d;
    }

    public static uint strlen(sbyte* s) { uint n = 0; while (s[n] != 0) n++; return n; }

    public static sbyte* strcpy(sbyte* d, sbyte* s) { memcpy(d, s, strlen(s) + 1); return d; }

    public static sbyte* strcat(sbyte* d, sbyte* s) { strcpy(d + strlen(d), s); return d; }

    /// <summary>
    /// A text that does not fit is cut to size - 1 characters and 0 is still returned, unlike the
    /// CRT's strncpy_s, which empties the destination and returns ERANGE when count is not
    /// _TRUNCATE.
    /// </summary>
    public static int strncpy_s(sbyte* d, uint size, sbyte* s, uint count)
    {
        uint n = Math.Min(Math.Min(strlen(s), count), size - 1);
        memcpy(d, s, n);
        d[n] = 0;
        return 0;
    }

    static string Str(sbyte* s) { return s == null ? null : new string(s); }

    /// <summary>A native copy of the text (owned by the caller, freed with delete).</summary>
    public static sbyte* NewString(string s)
    {
        byte[] b = Encoding.ASCII.GetBytes(s ?? string.Empty);
        sbyte* p = (sbyte*)@new((uint)b.Length + 1);
        Marshal.Copy(b, 0, (IntPtr)p, b.Length);
        return p;
    }

    static void PutText(byte* field, string s)
    {
        byte[] b = Encoding.ASCII.GetBytes(s ?? string.Empty);
        int n = Math.Min(b.Length, TextSize - 1);
        Marshal.Copy(b, 0, (IntPtr)field, n);
        field[n] = 0;
    }

    static int I(void* p, int offset) { return *(int*)((byte*)p + offset); }

    static void SetI(void* p, int offset, int v) { *(int*)((byte*)p + offset) = v; }

    static void* P(void* p, int offset) { return *(void**)((byte*)p + offset); }

    static void SetP(void* p, int offset, void* v) { *(void**)((byte*)p + offset) = v; }

    #endregion

    #region enum lists (character data keywords, upper-case part = short form)

    public static EnumListSrun* ConstructEnumList(EnumListSrun* list, params sbyte*[] items)
    {
        List<string> l = new List<string>();
        SetP(list, 0, (void*)GCHandle.ToIntPtr(GCHandle.Alloc(l)));
        foreach (sbyte* s in items)
        {
            if (s == null)
            {
                break;
            }
            l.Add(Str(s));
        }
        return list;
    }

    public static EnumListSrun* ConstructEnumList(EnumListSrun* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6, sbyte* p7, sbyte* p8, sbyte* p9, sbyte* p10, sbyte* p11, sbyte* p12, sbyte* p13, sbyte* p14, sbyte* p15, sbyte* p16, sbyte* p17, sbyte* p18, sbyte* p19, sbyte* p20, sbyte* p21, sbyte* p22, sbyte* p23, sbyte* p24, sbyte* p25, sbyte* p26, sbyte* p27, sbyte* p28, sbyte* p29, sbyte* p30, sbyte* p31, sbyte* p32, sbyte* p33, sbyte* p34, sbyte* p35, sbyte* p36, sbyte* p37, sbyte* p38, sbyte* p39, sbyte* p40, sbyte* p41, sbyte* p42, sbyte* p43, sbyte* p44, sbyte* p45, sbyte* p46, sbyte* p47, sbyte* p48)
    {
        return ConstructEnumList(p0, new sbyte*[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13, p14, p15, p16, p17, p18, p19, p20, p21, p22, p23, p24, p25, p26, p27, p28, p29, p30, p31, p32, p33, p34, p35, p36, p37, p38, p39, p40, p41, p42, p43, p44, p45, p46, p47, p48 });
    }

    public static void EnumListAddItem(EnumListSrun* list, sbyte* item) { Items(list).Add(Str(item)); }

    static List<string> Items(EnumListSrun* list)
    {
        return list == null || P(list, 0) == null ? new List<string>() : (List<string>)GCHandle.FromIntPtr((IntPtr)P(list, 0)).Target;
    }

    /// <summary>The keyword of the list that the text names in its short or long form, or null.</summary>
    static string MatchKeyword(List<string> items, string text)
    {
        foreach (string k in items)
        {
            if (KeywordMatches(k, text))
            {
                return k;
            }
        }
        return null;
    }

    static bool KeywordMatches(string keyword, string text)
    {
        int n = 0;
        while (n < keyword.Length && !char.IsLower(keyword[n]))
        {
            n++;
        }
        return string.Equals(text, keyword, StringComparison.OrdinalIgnoreCase) || string.Equals(text, keyword.Substring(0, n), StringComparison.OrdinalIgnoreCase);
    }

    #endregion

    #region DTOs

    static void* Dto(void* p, Kind kind) { SetI(p, 0, (int)kind); SetI(p, 4, 0); return p; }

    public static NrfDTO* ConstructNrfDto(NrfDTO* p) { return ConstructNrfDto(p, 0, NumericOutputTypesSrun.NR3); }

    public static NrfDTO* ConstructNrfDto(NrfDTO* p, double v, NumericOutputTypesSrun t)
    {
        Dto(p, Kind.Nrf);
        *(double*)((byte*)p + 8) = v;
        SetI(p, 44, (int)t);
        return p;
    }

    public static NumericDTO* ConstructNumericDto(NumericDTO* p, double v, NumericOutputTypesSrun t)
    {
        ConstructNrfDto((NrfDTO*)p, v, t);
        SetI(p, 0, (int)Kind.Numeric);
        return p;
    }

    public static NrfArrayDTO* ConstructNrfArrayDto(NrfArrayDTO* p, int count, NumericOutputTypesSrun t)
    {
        Dto(p, Kind.NrfArray);
        SetI(p, 44, (int)t);
        SetP(p, 48, @new((uint)(Math.Max(count, 0) * sizeof(float))));
        SetI(p, 56, count);
        return p;
    }

    public static BoolDTO* ConstructBoolDto(BoolDTO* p, BoolSrun v) { Dto(p, Kind.Bool); SetI(p, 24, (int)v); return p; }

    public static EnumDTO* ConstructEnumDto(EnumDTO* p, EnumListSrun* list, sbyte* text)
    {
        Dto(p, Kind.Enum);
        SetP(p, 8, list);
        SetP(p, 16, text == null ? null : NewString(Str(text)));
        return p;
    }

    public static EnumDTO* ConstructEnumDto(EnumDTO* p, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6, sbyte* p7, sbyte* p8)
    {
        EnumListSrun* list = (EnumListSrun*)@new(EnumListSize);
        ConstructEnumList(list, new sbyte*[] { p1, p2, p3, p4, p5, p6, p7, p8 });
        return ConstructEnumDto(p, list, null);
    }

    public static void SetEnumValue(EnumDTO* p, sbyte* text, ParseStatusSrun* status)
    {
        string k = MatchKeyword(Items((EnumListSrun*)P(p, 8)), Str(text));
        if (k == null)
        {
            SetError(status, ErrorCodeSrun.IllegalParameterValue, null, Str(text));
            return;
        }
        delete(P(p, 16));
        SetP(p, 16, NewString(k));
    }

    public static sbyte* GetEnumText(EnumDTO* p, sbyte* buffer, int size)
    {
        sbyte* t = (sbyte*)P(p, 16);
        if (t == null)
        {
            buffer[0] = 0;
            return buffer;
        }
        strncpy_s(buffer, (uint)size, t, (uint)size);
        return buffer;
    }

    public static double GetNrfValue(NrfDTO* p) { return *(double*)((byte*)p + 8); }

    /// <summary>The keyword of an enum DTO; it belongs to the DTO.</summary>
    public static sbyte* GetEnumValue(EnumDTO* p) { return (sbyte*)P(p, 16); }

    public static SuffixDTO* ConstructSuffixDto(SuffixDTO* p, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, sbyte* p5, sbyte* p6)
    {
        ConstructEnumDto((EnumDTO*)p, p1, p2, p3, p4, p5, p6, null, null);
        SetI(p, 0, (int)Kind.Suffix);
        return p;
    }

    public static StringBufDTO* ConstructStringBufDto(StringBufDTO* p, int size, BoolSrun quoted)
    {
        Dto(p, Kind.StringBuf);
        SetI(p, 24, size);
        SetI(p, 28, (int)quoted);
        SetP(p, 36, @new((uint)size + 1));
        return p;
    }

    public static StringBufDTO* ConstructStringBufDto(StringBufDTO* p, sbyte* text, int size, BoolSrun quoted, BoolSrun copy)
    {
        ConstructStringBufDto(p, size, quoted);
        SetStringBufValue(p, text, size, quoted, copy);
        return p;
    }

    public static void SetStringBufValue(StringBufDTO* p, sbyte* text, int size, BoolSrun quoted, BoolSrun copy)
    {
        delete(P(p, 36));
        SetI(p, 24, size);
        SetI(p, 28, (int)quoted);
        SetP(p, 36, @new((uint)size + 1));
        memcpy(P(p, 36), text, (uint)size);
    }

    public static ArbAsciiDTO* ConstructArbAsciiDto(ArbAsciiDTO* p, sbyte* text, int size, BoolSrun p3, BoolSrun p4)
    {
        ConstructStringBufDto((StringBufDTO*)p, text, size, BoolSrun.False, p4);
        SetI(p, 0, (int)Kind.ArbAscii);
        return p;
    }

    public static BlockDTO* ConstructBlockDto(BlockDTO* p, sbyte* data, int size, BoolSrun p3, BoolSrun p4)
    {
        Dto(p, Kind.Block);
        SetI(p, 24, size);
        SetI(p, 28, size);
        SetP(p, 32, @new((uint)size));
        if (data != null)
        {
            memcpy(P(p, 32), data, (uint)size);
        }
        SetI(p, 40, (int)BlockFormatSrun.Definite);
        return p;
    }

    static void DestroyDto(DTO* p)
    {
        switch ((Kind)I(p, 0))
        {
            case Kind.NrfArray: delete(P(p, 48)); break;
            case Kind.StringBuf:
            case Kind.ArbAscii: delete(P(p, 36)); break;
            case Kind.Block: delete(P(p, 32)); break;
            case Kind.Enum:
            case Kind.Suffix: delete(P(p, 16)); break;
        }
        delete(p);
    }

    public static void AppendDto(DTOListSrun* list, DTO* dto, ParseStatusSrun* status)
    {
        int n = I(list, 8196);
        if (n >= 1024)
        {
            SetError(status, ErrorCodeSrun.ExecutionError, "Too many data", null);
            return;
        }
        ((void**)list)[n] = dto;
        SetI(list, 8196, n + 1);
    }

    public static DTO* GetDtoAt(DTOListSrun* list, int i) { return i < I(list, 8196) ? (DTO*)((void**)list)[i] : null; }

    static void DestroyList(DTOListSrun* list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < I(list, 8196); i++)
        {
            DestroyDto(GetDtoAt(list, i));
        }
        delete(list);
    }

    #endregion

    #region parse status, error information and the error/event queue

    static readonly object s_lock = new object();
    static readonly Queue<KeyValuePair<int, string>> s_errors = new Queue<KeyValuePair<int, string>>();
    static int s_esr, s_ese, s_pending;
    static bool s_opcArmed;

    public static ParseStatusSrun* ConstructParseStatus(ParseStatusSrun* p) { ClearParseStatus(p); return p; }

    public static void DestroyParseStatus(ParseStatusSrun* p) { }

    public static void ClearParseStatus(ParseStatusSrun* p) { memset(p, 0, ParseStatusSize); }

    public static void SetParseError(ParseStatusSrun* p, ErrorCodeSrun code, sbyte* message, sbyte* detail) { SetError(p, code, Str(message), Str(detail)); }

    static void SetError(ParseStatusSrun* p, ErrorCodeSrun code, string message, string detail)
    {
        SetI(p, 0, (int)code);
        PutText((byte*)p + 4, message ?? Text((int)code));
        PutText((byte*)p + 1028, detail);
        SetI(p, 2060, 1);
    }

    static string Text(int code)
    {
        switch (code)
        {
            case 0: return "No error";
            case -100: return "Command error";
            case -102: return "Syntax error";
            case -104: return "Data type error";
            case -108: return "Parameter not allowed";
            case -109: return "Missing parameter";
            case -113: return "Undefined header";
            case -114: return "Header suffix out of range";
            case -200: return "Execution error";
            case -221: return "Settings conflict";
            case -222: return "Data out of range";
            case -224: return "Illegal parameter value";
            case -256: return "File name not found";
            case -350: return "Queue overflow";
            case -400: return "Query error";
            default: return "Device-specific error";
        }
    }

    /// <summary>Puts an error on the queue and sets its bit in the event status register.</summary>
    public static void AILReportError(int code, sbyte* text) { ReportError(code, Str(text)); }

    public static void ReportError(int code, string text)
    {
        lock (s_lock)
        {
            s_esr |= code <= -100 && code > -200 ? 32 : code <= -200 && code > -300 ? 16 : code <= -400 && code > -500 ? 4 : 8;
            if (s_errors.Count < MaxQueue - 1)
            {
                s_errors.Enqueue(new KeyValuePair<int, string>(code, text ?? Text(code)));
            }
            else if (s_errors.Count == MaxQueue - 1)
            {
                s_errors.Enqueue(new KeyValuePair<int, string>(-350, Text(-350)));
            }
        }
    }

    public static EEInfoSrun* ConstructErrorInfo(EEInfoSrun* p) { memset(p, 0, ErrorInfoSize); return p; }

    public static void DestroyErrorInfo(EEInfoSrun* p) { }

    public static ErrorCodeSrun GetErrorCode(EEInfoSrun* p) { return (ErrorCodeSrun)I(p, 0); }

    public static sbyte* GetErrorMessage(EEInfoSrun* p) { return (sbyte*)p + 4; }

    public static sbyte* GetErrorDetail(EEInfoSrun* p) { return (sbyte*)p + 1028; }

    public static sbyte* GetErrorCommand(EEInfoSrun* p) { return (sbyte*)p + 2052; }

    /// <summary>Takes the oldest error off the queue into the error information (0, "No error" when empty).</summary>
    public static void ReportErrorInfo(StatusHandlerSrun* handler, EEInfoSrun* info, DriverSrun* driver)
    {
        KeyValuePair<int, string> e = new KeyValuePair<int, string>(0, Text(0));
        lock (s_lock)
        {
            if (s_errors.Count > 0)
            {
                e = s_errors.Dequeue();
            }
        }
        SetI(info, 0, e.Key);
        PutText((byte*)info + 4, e.Value);
    }

    public static int GetStatusErrorCount(StatusHandlerSrun* handler) { lock (s_lock) { return s_errors.Count; } }

    public static BoolSrun HasParseTreeError(PTErrorSrun* p) { return (BoolSrun)(I(p, 0) != 0 ? 1 : 0); }

    /// <summary>An overlapped command started: *OPC and *OPC? wait for its completion.</summary>
    public static void AILsetOperationPending(int command) { lock (s_lock) { s_pending++; } }

    public static void AILsetOperationComplete(int command)
    {
        lock (s_lock)
        {
            // -1 completes every pending operation.
            s_pending = command == -1 ? 0 : Math.Max(0, s_pending - 1);
            if (s_pending == 0)
            {
                if (s_opcArmed)
                {
                    s_esr |= 1;
                    s_opcArmed = false;
                }
                Monitor.PulseAll(s_lock);
            }
        }
    }

    static void WaitForOperations()
    {
        lock (s_lock)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (s_pending > 0 && DateTime.Now < end)
            {
                Monitor.Wait(s_lock, 100);
            }
        }
    }

    public static void TraceCommandHeaders(int level, sbyte* a, sbyte* b, sbyte* c)
    {
        System.Diagnostics.Trace.WriteLine(string.Join(" ", Str(a), Str(b), Str(c)));
    }

    #endregion
}
