/*
 * Registers command grammars by finding embedded resources that end in ".grammar" (in any case),
 * reading them line by line and using reflection to bind each entry to a static method of the
 * assembly's Module1 type. Set, query and verify entries go to PiNative as delegates, each with
 * its parameter kinds and keyword lists. A bad line throws InvalidDataException, which stops
 * loading the rest.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    /// <summary>
    /// Registers the command grammars an assembly carries (embedded "*.grammar" resources) with the
    /// parser: each line names the index of an entry point Module1.Func_&lt;table&gt;_&lt;index&gt;, its
    /// header and its parameter types; keyword lists come from the EnumMappings the line names.
    /// </summary>
    public static class PiGrammar
    {
        public static void Load(Assembly assembly)
        {
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith(".grammar", StringComparison.OrdinalIgnoreCase))
                {
                    using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                    {
                        Load(assembly, reader);
                    }
                }
            }
        }

        private static unsafe void Load(Assembly assembly, TextReader reader)
        {
            const BindingFlags Flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // The true argument makes this throw when the assembly has no top-level Module1 type.
            Type module = assembly.GetType("Module1", true);
            // A "table" line sets the table for the lines after it; lines before any such line
            // look up "Func__" plus their index.
            string table = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Blank lines split to a single empty part and are skipped together with "#"
                // comment lines.
                string[] parts = Regex.Split(line.Trim(), @"\s+");
                if (parts[0].Length == 0 || parts[0].StartsWith("#"))
                {
                    continue;
                }
                if (parts[0] == "table")
                {
                    table = parts[1];
                    continue;
                }
                // Under "table Trig", a line that starts with "3" binds Func_Trig_3.
                MethodInfo method = module.GetMethod("Func_" + table + "_" + parts[0], Flags);
                if (method == null)
                {
                    throw new InvalidDataException("No entry point for " + line);
                }
                // A six-parameter entry point counts as a query, and its header must end in "?";
                // verify lines skip this check.
                bool query = method.GetParameters().Length == 6;
                if (parts.Length > 2 && parts[2] == "verify")
                {
                    PiNative.AddVerifier(parts[1], (PiVerifyHandler)Delegate.CreateDelegate(typeof(PiVerifyHandler), method));
                    continue;
                }
                if (query != parts[1].EndsWith("?"))
                {
                    throw new InvalidDataException("Set/query form differs from the entry point: " + line);
                }
                string[] kinds = new string[parts.Length - 2];
                EnumListSrun*[] lists = new EnumListSrun*[kinds.Length];
                for (int i = 0; i < kinds.Length; i++)
                {
                    string[] kind = parts[i + 2].Split(':');
                    // The part "enum:Class.Field*" gives the kind "enum*" and the keyword list of
                    // Class.Field, with trailing "*" and "?" trimmed.
                    kinds[i] = kind[0] + (parts[i + 2].EndsWith("*") ? "*" : string.Empty);
                    lists[i] = kind.Length > 1 ? Mapping(assembly, kind[1].TrimEnd('*', '?')).EnumList : null;
                }
                PiNative.AddCommand(parts[1], Delegate.CreateDelegate(query ? typeof(PiQueryHandler) : typeof(PiSetHandler), method), kinds, lists);
            }
        }

        /// <summary>The keyword map "Class.Field" of the grammar's assembly or of this one.</summary>
        private static EnumMappings Mapping(Assembly assembly, string name)
        {
            int dot = name.LastIndexOf('.');
            foreach (Assembly a in new[] { assembly, typeof(PiGrammar).Assembly })
            {
                foreach (Type t in a.GetTypes())
                {
                    // Types match by simple name, the grammar's assembly first, and the first
                    // match wins.
                    FieldInfo field = t.Name == name.Substring(0, dot) ? t.GetField(name.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) : null;
                    if (field != null)
                    {
                        return (EnumMappings)field.GetValue(null);
                    }
                }
            }
            throw new InvalidDataException("No keyword map " + name);
        }
    }
}
