// Stands in for the native types of PiNativeWrapper's native half (the SCPI parser package and the C++
// runtime it was built with). Native objects are raw memory from Marshal.AllocHGlobal; only the fields
// the managed code reads at fixed offsets are laid out, pointers are pointer-size at those offsets.
using System;

public struct CPSrun { }            // command processor: StatusHandlerSrun* at +1044
public struct DTOListSrun { }       // DTO* slots from +0, count (int) at +8196
public struct DriverSrun { }
public struct HeaderSrun { }        // keyword count (int) at +0, keywords from +16, 36 bytes each
public struct KeywordSrun { }       // numeric suffix (int) at +24
public struct ParseStatusSrun { }   // code (int) +0, message +4, detail +1028, error flag (int) at +2060
public struct ParseTreeSrun { }
public struct PTErrorSrun { }       // error flag (int) at +0
public struct CRRSrun { public int Value; }
public struct EEInfoSrun { }        // code (int) +0, message +4, detail +1028, command +2052 (1024 bytes each)
public struct StatusHandlerSrun { }
public struct EnumListSrun { }      // GCHandle of the keyword list at +0
public struct DTO { }               // kind (int) +0, dirty flag (int) +4
public struct NrfDTO { }            // value (double) +8, output type +44
public struct NumericDTO { }        // as NrfDTO
public struct NrfArrayDTO { }       // output type +44, float* +48, count +56
public struct StringBufDTO { }      // size +24, quoted +28, char* +36
public struct BlockDTO { }          // buffer size +24, data size +28, data* +32, format +40
public struct BoolDTO { }           // value +24
public struct EnumDTO { }           // EnumListSrun* +8, char* +16
public struct ArbAsciiDTO { }       // as StringBufDTO
public struct SuffixDTO { }         // as EnumDTO

public enum BoolSrun { False = 0, True = 1 }

public enum NumericOutputTypesSrun { NR1 = 1, NR2 = 2, NR3 = 3 }

public enum BlockFormatSrun { Definite = 0, Indefinite = 1 }

/// <summary>IEEE-488.2/SCPI error numbers.</summary>
public enum ErrorCodeSrun
{
    NoError = 0,
    CommandError = -100,
    SyntaxError = -102,
    DataTypeError = -104,
    ParameterNotAllowed = -108,
    MissingParameter = -109,
    UndefinedHeader = -113,
    HeaderSuffixOutOfRange = -114,
    ExecutionError = -200,
    SettingsConflict = -221,
    DataOutOfRange = -222,
    IllegalParameterValue = -224,
    FileNameNotFound = -256,
    DeviceSpecificError = -300,
    QueueOverflow = -350,
    QueryError = -400
}

// C++ runtime, ATL/MFC and Win32 types that the mixed-mode module names; plain declarations.
public struct AnsiString { }
public struct GcHandleSlot { }
public struct tagVARIANT { }
public struct HKEY__ { }
public struct _RTL_CRITICAL_SECTION { }
public struct CArchive { }
public struct CDumpContext { }
public struct InterfacePtrHolder { }
public struct ConnectionPointHolder { }
public struct IUnknown { }
public struct _EXCEPTION_POINTERS { }

namespace ATL
{
    public struct StringHolder { }
    public struct ComPtrHolder { }
    public struct ComQIPtrHolder { }
    public struct ComPtrBaseHolder { }
    public struct ComPtrCore { }
    public struct ComPtrBaseCore { }
    public struct CComVariant { }
    public struct CComCriticalSection { }
    public struct CHandle { }
    public struct CRegKey { }
    public struct CFileTimeSpan { }
    public struct ComBstrWrapper { }
    public struct CAtlReleaseManagedClassFactories { }
}

namespace std
{
    public struct NarrowString { }
    public struct exception { }
    public struct logic_error { }
    public struct runtime_error { }
    public struct _Fac_node { }
    public struct _Container_base_aux { }
    public struct CppSwapHelper { }
    public struct CppAssignHelper { }
    public static class locale
    {
        public struct facet { }
    }
}

namespace CrtImplementation
{
    public struct LanguageSupport { }
    public struct ThisModule { }
    public static class Progress
    {
        public enum State { NotStarted, Started, Finished }
    }
}
