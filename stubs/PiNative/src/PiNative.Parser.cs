// Stands in for the native SCPI parser of PiNativeWrapper: the grammar registry (headers with
// short/long keyword forms and numeric suffixes, set and query forms, parameter types), the
// program-message parser (';' separated units, ':' paths relative to the previous header, '?',
// NRf with units, booleans, character data checked against keyword lists, strings, blocks), the
// dispatch to the registered handlers, the response formatting (NR1/NR2/NR3, strings, keywords,
// blocks) and the IEEE-488.2 common commands (*CLS, *ESE, *ESR?, *OPC, *OPC?, *WAI, *STB?).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

public static unsafe partial class PiNative
{
    class Command
    {
        public string[] Keys;
        public bool[] Suffix;
        public bool Query;
        public Delegate Handler;
        public string[] Params;
        public IntPtr[] Lists;
        public List<PiVerifyHandler> Verifiers = new List<PiVerifyHandler>();
    }

    static readonly List<Command> s_commands = new List<Command>();
    static readonly object s_exec = new object();
    static CPSrun* s_cp;
    static DriverSrun* s_driver;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>The response of the last program message run through ParseCommandTree.</summary>
    public static string LastResponse;

    /// <summary>
    /// Registers a header, e.g. "SENSe:CORRection:EXTernal:EDIT#:STATe?" ('#': numeric suffix allowed,
    /// '?': query form), with its handler (PiSetHandler or PiQueryHandler) and its parameter types
    /// (bool, nrf, int, enum, string, block; a trailing '?' makes one optional, a trailing '*' takes any
    /// number; enum takes its keyword list).
    /// </summary>
    public static void AddCommand(string header, Delegate handler, string[] parameters, EnumListSrun*[] lists)
    {
        Command c = Parse(header);
        c.Handler = handler;
        c.Params = parameters ?? new string[0];
        c.Lists = new IntPtr[c.Params.Length];
        for (int i = 0; lists != null && i < lists.Length && i < c.Lists.Length; i++)
        {
            c.Lists[i] = (IntPtr)lists[i];
        }
        lock (s_exec)
        {
            s_commands.RemoveAll(x => Same(x, c));
            s_commands.Add(c);
        }
    }

    /// <summary>Adds a header check that runs before the set and query handlers of the header.</summary>
    public static void AddVerifier(string header, PiVerifyHandler verify)
    {
        Command v = Parse(header);
        lock (s_exec)
        {
            foreach (Command c in s_commands)
            {
                if (string.Join(":", c.Keys) == string.Join(":", v.Keys))
                {
                    c.Verifiers.Add(verify);
                }
            }
        }
    }

    static Command Parse(string header)
    {
        Command c = new Command();
        c.Query = header.EndsWith("?");
        string[] keys = header.TrimEnd('?').TrimStart(':').Split(':');
        c.Keys = new string[keys.Length];
        c.Suffix = new bool[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            c.Suffix[i] = keys[i].EndsWith("#");
            c.Keys[i] = keys[i].TrimEnd('#');
        }
        return c;
    }

    static bool Same(Command a, Command b) { return a.Query == b.Query && string.Join(":", a.Keys) == string.Join(":", b.Keys); }

    public static void ParseCommandTree(ParseTreeSrun* tree, sbyte* text, int* pos, CRRSrun crr, int n, PTErrorSrun* error)
    {
        int before = GetStatusErrorCount(null);
        LastResponse = Execute(Str(text));
        if (pos != null)
        {
            *pos = (int)strlen(text);
        }
        if (error != null)
        {
            SetI(error, 0, GetStatusErrorCount(null) > before ? 1 : 0);
        }
    }

    /// <summary>Runs one program message; returns the response message, or null when it held no query.</summary>
    public static string Execute(string message)
    {
        lock (s_exec)
        {
            if (s_cp == null)
            {
                s_cp = (CPSrun*)@new(1052);
                SetP(s_cp, 1044, @new(8));
                s_driver = (DriverSrun*)@new(8);
            }
            List<string> responses = new List<string>();
            List<string> path = new List<string>();
            foreach (string u in Split(message.TrimEnd('\r', '\n'), ';'))
            {
                string unit = u.Trim();
                if (unit.Length == 0)
                {
                    continue;
                }
                int sp = 0;
                while (sp < unit.Length && !char.IsWhiteSpace(unit[sp]))
                {
                    sp++;
                }
                string header = unit.Substring(0, sp), args = unit.Substring(sp).Trim();
                string r = header.StartsWith("*") && Find(new[] { header.TrimEnd('?') }, header.EndsWith("?"), out int[] s0) == null
                    ? Common(header.ToUpperInvariant(), args)
                    : Run(header, args, path);
                if (r != null)
                {
                    responses.Add(r);
                }
            }
            return responses.Count > 0 ? string.Join(";", responses) : null;
        }
    }

    static string Common(string header, string args)
    {
        lock (s_lock)
        {
            switch (header)
            {
                case "*CLS": s_errors.Clear(); s_esr = 0; s_opcArmed = false; return null;
                // In this stub *ESE accepts only plain integer text: a value such as 32.0 or #H20
                // fails int.TryParse, which sets the enable mask to 0 without queuing an error,
                // and no 0 to 255 range check is made. IEEE 488.2 instead takes any NRf value,
                // rounds it, and treats values outside 0 to 255 as an error.
                case "*ESE": int.TryParse(args, out s_ese); return null;
                case "*ESE?": return s_ese.ToString(Inv);
                case "*ESR?": int esr = s_esr; s_esr = 0; return esr.ToString(Inv);
                // The status byte here sets only bit 2 (value 4, error queue not empty) and bit 5
                // (value 32, ESR AND ESE nonzero). IEEE 488.2 also places MAV in bit 4 and MSS in
                // bit 6 of the *STB? response, and this stub never sets either bit.
                case "*STB?": return ((s_errors.Count > 0 ? 4 : 0) | ((s_esr & s_ese) != 0 ? 32 : 0)).ToString(Inv);
                case "*OPC":
                    if (s_pending == 0)
                    {
                        s_esr |= 1;
                    }
                    else
                    {
                        s_opcArmed = true;
                    }
                    return null;
            }
        }
        if (header == "*OPC?" || header == "*WAI")
        {
            WaitForOperations();
            return header == "*WAI" ? null : "1";
        }
        // A header beginning with '*' that is neither handled above nor registered through
        // AddCommand reports -113 (undefined header). Mandatory IEEE 488.2 commands such as *IDN?,
        // *RST, *SRE and *TST? therefore answer only when some caller has registered them.
        ReportError(-113, null);
        return null;
    }

    static string Run(string headerText, string args, List<string> path)
    {
        bool query = headerText.EndsWith("?");
        bool absolute = headerText.StartsWith(":");
        List<string> tokens = new List<string>(headerText.TrimEnd('?').TrimStart(':').Split(':'));
        List<string> relative = new List<string>(path);
        relative.AddRange(tokens);
        int[] suffixes = null;
        Command c = null;
        if (!absolute && path.Count > 0 && (c = Find(relative.ToArray(), query, out suffixes)) != null)
        {
            tokens = relative;
        }
        if (c == null && (c = Find(tokens.ToArray(), query, out suffixes)) == null)
        {
            ReportError((int)ErrorCodeSrun.UndefinedHeader, null);
            return null;
        }
        path.Clear();
        path.AddRange(tokens.GetRange(0, tokens.Count - 1));

        HeaderSrun* header = (HeaderSrun*)@new(HeaderSize);
        DTOListSrun* inlist = (DTOListSrun*)@new(DtoListSize), outlist = query ? (DTOListSrun*)@new(DtoListSize) : null;
        ParseStatusSrun* status = (ParseStatusSrun*)@new(ParseStatusSize);
        string response = null;
        try
        {
            SetI(header, 0, tokens.Count);
            SetI(header, 4, query ? 1 : 0);
            for (int i = 0; i < suffixes.Length; i++)
            {
                SetI(header, 16 + i * 36, i);
                SetI(header, 16 + i * 36 + 24, suffixes[i]);
            }
            if (!Parameters(c, args, inlist, status))
            {
                foreach (PiVerifyHandler v in c.Verifiers)
                {
                    v(header, status);
                }
                if (I(status, 2060) == 0)
                {
                    if (query)
                    {
                        ((PiQueryHandler)c.Handler)(s_cp, inlist, outlist, s_driver, header, status);
                    }
                    else
                    {
                        ((PiSetHandler)c.Handler)(s_cp, inlist, s_driver, header, status);
                    }
                }
            }
            if (I(status, 2060) != 0)
            {
                string detail = Str((sbyte*)status + 1028);
                ReportError(I(status, 0), Str((sbyte*)status + 4) + (string.IsNullOrEmpty(detail) ? string.Empty : "; " + detail));
            }
            else if (query)
            {
                response = Format(outlist);
            }
        }
        finally
        {
            DestroyList(inlist);
            DestroyList(outlist);
            delete(header);
            delete(status);
        }
        return response;
    }

    static Command Find(string[] tokens, bool query, out int[] suffixes)
    {
        suffixes = new int[tokens.Length];
        foreach (Command c in s_commands)
        {
            if (c.Query != query || c.Keys.Length != tokens.Length)
            {
                continue;
            }
            bool ok = true;
            for (int i = 0; ok && i < tokens.Length; i++)
            {
                string t = tokens[i];
                int d = t.Length;
                while (d > 0 && char.IsDigit(t[d - 1]) && !t.StartsWith("*"))
                {
                    d--;
                }
                suffixes[i] = d < t.Length ? int.Parse(t.Substring(d), Inv) : 1;
                ok = KeywordMatches(c.Keys[i], t.Substring(0, d)) && (c.Suffix[i] || d == t.Length);
            }
            if (ok)
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>Parses the parameters into the input list; true (and the error set) when they do not fit.</summary>
    static bool Parameters(Command c, string args, DTOListSrun* list, ParseStatusSrun* status)
    {
        List<string> items = args.Length == 0 ? new List<string>() : Split(args, ',');
        int required = Array.FindAll(c.Params, p => !p.EndsWith("?") && !p.EndsWith("*")).Length;
        bool more = c.Params.Length > 0 && c.Params[c.Params.Length - 1].EndsWith("*");
        if (items.Count > c.Params.Length && !more)
        {
            SetError(status, ErrorCodeSrun.ParameterNotAllowed, null, null);
            return true;
        }
        if (items.Count < required)
        {
            SetError(status, ErrorCodeSrun.MissingParameter, null, null);
            return true;
        }
        for (int i = 0; i < items.Count; i++)
        {
            string a = items[i].Trim(), kind = c.Params[Math.Min(i, c.Params.Length - 1)].TrimEnd('?', '*');
            void* dto = @new(DtoSize);
            AppendDto(list, (DTO*)dto, status);
            double v;
            if (kind == "bool")
            {
                bool on = a.Equals("ON", StringComparison.OrdinalIgnoreCase) || (Number(a, out v) && Math.Round(v) != 0);
                if (!on && !a.Equals("OFF", StringComparison.OrdinalIgnoreCase) && !Number(a, out v))
                {
                    SetError(status, ErrorCodeSrun.DataTypeError, null, a);
                }
                ConstructBoolDto((BoolDTO*)dto, on ? BoolSrun.True : BoolSrun.False);
            }
            else if (kind == "nrf" || kind == "int")
            {
                if (!Number(a, out v))
                {
                    SetError(status, ErrorCodeSrun.DataTypeError, null, a);
                }
                ConstructNrfDto((NrfDTO*)dto, kind == "int" ? Math.Round(v) : v, kind == "int" ? NumericOutputTypesSrun.NR1 : NumericOutputTypesSrun.NR3);
            }
            else if (kind == "enum")
            {
                ConstructEnumDto((EnumDTO*)dto, (EnumListSrun*)c.Lists[Math.Min(i, c.Lists.Length - 1)], null);
                if (!Regex.IsMatch(a, "^[A-Za-z][A-Za-z0-9_]*$"))
                {
                    SetError(status, ErrorCodeSrun.DataTypeError, null, a);
                }
                else
                {
                    sbyte* t = NewString(a);
                    SetEnumValue((EnumDTO*)dto, t, status);
                    delete(t);
                }
            }
            else if (kind == "string")
            {
                if (a.Length < 2 || (a[0] != '"' && a[0] != '\'') || a[a.Length - 1] != a[0])
                {
                    SetError(status, ErrorCodeSrun.DataTypeError, null, a);
                    a = "''";
                }
                string s = a.Substring(1, a.Length - 2).Replace(new string(a[0], 2), new string(a[0], 1));
                sbyte* t = NewString(s);
                ConstructStringBufDto((StringBufDTO*)dto, t, (int)strlen(t), BoolSrun.True, BoolSrun.True);
                delete(t);
            }
            else
            {
                byte[] data = Block(a);
                if (data == null)
                {
                    SetError(status, ErrorCodeSrun.DataTypeError, null, a);
                    data = new byte[0];
                }
                fixed (byte* d = data)
                {
                    ConstructBlockDto((BlockDTO*)dto, (sbyte*)d, data.Length, BoolSrun.True, BoolSrun.True);
                }
            }
            if (I(status, 2060) != 0)
            {
                return true;
            }
        }
        return false;
    }

    static readonly string[] Units = { "DBUV", "DBMV", "DBM", "DB", "HZ", "DEG", "RAD", "OHM", "PCT", "SEC", "S", "V", "W", "A" };

    /// <summary>NRf (NR1/NR2/NR3) with an optional unit and multiplier, e.g. 10MHz, -20 dBm, 1.5ms, 2e3.</summary>
    static bool Number(string a, out double v)
    {
        Match m = Regex.Match(a, @"^([+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?)\s*([A-Za-z%]*)$");
        v = 0;
        if (!m.Success || !double.TryParse(m.Groups[1].Value, NumberStyles.Float, Inv, out v))
        {
            return false;
        }
        string unit = m.Groups[4].Value.ToUpperInvariant();
        if (unit == "MHZ" || unit == "MOHM")
        {
            v *= 1e6;
            return true;
        }
        foreach (string u in Units)
        {
            if (unit.EndsWith(u) && (unit.Length == u.Length || !u.StartsWith("DB")))
            {
                unit = unit.Substring(0, unit.Length - u.Length);
                break;
            }
        }
        int k = Array.IndexOf(new[] { "", "EX", "PE", "T", "G", "MA", "K", "M", "U", "N", "P", "F", "A" }, unit);
        v *= k < 0 ? 1 : new[] { 1, 1e18, 1e15, 1e12, 1e9, 1e6, 1e3, 1e-3, 1e-6, 1e-9, 1e-12, 1e-15, 1e-18 }[k];
        return k >= 0;
    }

    /// <summary>Definite (#&lt;n&gt;&lt;length&gt;&lt;data&gt;) or indefinite (#0&lt;data&gt;) block data.</summary>
    static byte[] Block(string a)
    {
        if (a.Length < 2 || a[0] != '#' || !char.IsDigit(a[1]))
        {
            return null;
        }
        int n = a[1] - '0';
        if (n == 0)
        {
            return Encoding.GetEncoding(28591).GetBytes(a.Substring(2));
        }
        int len;
        if (a.Length < 2 + n || !int.TryParse(a.Substring(2, n), out len) || a.Length < 2 + n + len)
        {
            return null;
        }
        return Encoding.GetEncoding(28591).GetBytes(a.Substring(2 + n, len));
    }

    /// <summary>Splits at the separator outside quoted strings and block data.</summary>
    static List<string> Split(string s, char separator)
    {
        List<string> parts = new List<string>();
        int start = 0;
        char quote = '\0';
        for (int i = 0; i < s.Length; i++)
        {
            char ch = s[i];
            if (quote != '\0')
            {
                quote = ch == quote ? '\0' : quote;
            }
            else if (ch == '"' || ch == '\'')
            {
                quote = ch;
            }
            else if (ch == '#' && i + 1 < s.Length && char.IsDigit(s[i + 1]))
            {
                int n = s[i + 1] - '0', len;
                if (n == 0)
                {
                    i = s.Length - 1;
                }
                else if (i + 2 + n <= s.Length && int.TryParse(s.Substring(i + 2, n), out len))
                {
                    i = Math.Min(s.Length, i + 2 + n + len) - 1;
                }
            }
            else if (ch == separator)
            {
                parts.Add(s.Substring(start, i - start));
                start = i + 1;
            }
        }
        parts.Add(s.Substring(start));
        return parts;
    }

    static string Format(DTOListSrun* list)
    {
        List<string> items = new List<string>();
        for (int i = 0; i < I(list, 8196); i++)
        {
            DTO* d = GetDtoAt(list, i);
            switch ((Kind)I(d, 0))
            {
                case Kind.Nrf:
                case Kind.Numeric: items.Add(Nr(*(double*)((byte*)d + 8), I(d, 44))); break;
                case Kind.NrfArray:
                    List<string> values = new List<string>();
                    for (int k = 0; k < I(d, 56); k++)
                    {
                        values.Add(Nr(((float*)P(d, 48))[k], I(d, 44)));
                    }
                    items.Add(string.Join(",", values));
                    break;
                case Kind.Bool: items.Add(I(d, 24) != 0 ? "1" : "0"); break;
                case Kind.Enum:
                case Kind.Suffix: items.Add(Str((sbyte*)P(d, 16))); break;
                case Kind.StringBuf:
                case Kind.ArbAscii:
                    string s = new string((sbyte*)P(d, 36), 0, I(d, 24));
                    items.Add(I(d, 28) != 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s);
                    break;
                case Kind.Block:
                    string data = Encoding.GetEncoding(28591).GetString((byte*)P(d, 32), I(d, 28));
                    string len = I(d, 28).ToString(Inv);
                    items.Add(I(d, 40) == (int)BlockFormatSrun.Indefinite ? "#0" + data : "#" + len.Length + len + data);
                    break;
            }
        }
        return string.Join(",", items);
    }

    static string Nr(double v, int type)
    {
        if (double.IsNaN(v) || double.IsInfinity(v))
        {
            // In this stub NaN and positive infinity both format as 9.91E+37, and negative
            // infinity formats as -9.91E+37. SCPI keeps 9.91E37 for NaN alone and represents
            // positive and negative infinity as 9.9E37 and -9.9E37.
            return double.IsNegativeInfinity(v) ? "-9.91E+37" : "9.91E+37";
        }
        switch ((NumericOutputTypesSrun)type)
        {
            case NumericOutputTypesSrun.NR1: return Math.Round(v).ToString("0", Inv);
            case NumericOutputTypesSrun.NR2: return v.ToString("0.0##########", Inv);
            default: return v.ToString("0.000000000E+00", Inv);
        }
    }
}
