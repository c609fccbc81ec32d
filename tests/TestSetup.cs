using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;

// The program keeps its system in statics (RSASystem.System, ApplicationInformation): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    /// <summary>Declared for the compiler: .NET Framework 4.8 lacks it, Mono runs module initializers.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Lancer.Tests
{
    internal static class ProgramIdentity
    {
        /// <summary>
        /// ApplicationInformation.Info takes the program's own information (StingerAppInformation) from
        /// the entry assembly, Lancer.exe; a test host, or a domain made by CreateDomain, has none. Each
        /// domain the tests run in takes it from the program, so the tests use the program's folders.
        /// </summary>
        [ModuleInitializer]
        internal static void Use()
        {
            Assembly program = File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lancer.exe"))
                ? Assembly.Load("Lancer")
                : Assembly.Load(File.ReadAllBytes(Path.Combine(ProgramRunner.ProgramFolder, "Lancer.exe")));
            typeof(ApplicationInformation).GetField("s_info", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(program.GetType("Zalrotor.RF.RSA.Lancer.StingerAppInformation")));
        }
    }
}
