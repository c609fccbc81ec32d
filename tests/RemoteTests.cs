using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using CA = Zalrotor.RF.RSA.PiNativeWrapperdll.CABase.CA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    /// <summary>
    /// Program messages through the PI parser and the basic command handlers, in process: the system the
    /// handlers see holds the program's own cells (analysis free run and run, the global HI settings).
    /// </summary>
    public class RemoteTests
    {
        /// <summary>An interface whose getters answer the given members.</summary>
        class Members : RealProxy
        {
            readonly Dictionary<string, object> m_values;

            Members(Type type, Dictionary<string, object> values) : base(type) { m_values = values; }

            public static T Of<T>(Dictionary<string, object> values) { return (T)new Members(typeof(T), values).GetTransparentProxy(); }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object value;
                m_values.TryGetValue(call.MethodName.Replace("get_", string.Empty), out value);
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        readonly InstrumentStateDatabase m_db = new InstrumentStateDatabase(null);
        readonly BooleanCell m_freeRun, m_run;
        readonly GlobalHICells m_global;

        public RemoteTests()
        {
            m_freeRun = new BooleanCell(m_db, "freeRun", true, true);
            m_run = new BooleanCell(m_db, "run", false, false);
            m_global = new GlobalHICells(m_db, "globalHI");
            IAnalysisParameters parameters = Members.Of<ILancerAnalysisParameters>(new Dictionary<string, object> { { "FreeRun", m_freeRun }, { "Run", m_run } });
            IAnalysis analysis = Members.Of<IAnalysis>(new Dictionary<string, object> { { "SystemParameters", parameters } });
            CA.SetSystem(Members.Of<ILancerSystem>(new Dictionary<string, object>
            {
                { "ISDB", m_db },
                { "GlobalHIParameters", m_global },
                { "AnalysisChains", Members.Of<IAnalysisChainsParameter>(new Dictionary<string, object>()) },
                { "Analyses", Members.Of<IAnalysisPlugins>(new Dictionary<string, object> { { "GetAnalysisInstance", analysis } }) }
            }));
            PiGrammar.Load(typeof(PiNativeWrapper).Assembly);
            PiNative.Execute("*CLS");
        }

        [Fact]
        public void ContinuousRunIsSetAndQueried()
        {
            Assert.Equal("1", PiNative.Execute("INITiate:CONTinuous?"));
            Assert.Null(PiNative.Execute("INIT:CONT OFF"));
            Assert.False(m_freeRun.Value);
            Assert.Equal("0", PiNative.Execute(":INIT:CONT?"));
            // ';' keeps the path: CONT after INIT:CONT is INIT:CONT again.
            Assert.Equal("1", PiNative.Execute("INIT:CONT ON;CONT?"));
            Assert.True(m_freeRun.Value && m_run.Value);
            Assert.Equal("0,\"No error\"", PiNative.Execute("SYST:ERR?"));
        }

        [Fact]
        public void ColourSchemeGoesThroughItsKeywordMap()
        {
            Assert.Null(PiNative.Execute("COLor:SCHemes BLIZzard"));
            Assert.Equal(ColorSchemeSelection.Light, m_global.ColorScheme.Value);
            Assert.Equal("BLIZ", PiNative.Execute("COL:SCH?"));
            PiNative.Execute("col:sch thun");
            Assert.Equal("THUN", PiNative.Execute("COL:SCH?"));
            PiNative.Execute("COL:SCH PURPle");
            Assert.Equal("-224,\"Illegal parameter value; PURPle\"", PiNative.Execute("SYST:ERR?"));
            Assert.Equal(ColorSchemeSelection.Dark, m_global.ColorScheme.Value);
        }

        [Fact]
        public void ErrorQueueHoldsTheErrorOfABadCommand()
        {
            PiNative.Execute("MMEMory:LOAD:IQ 'missing.tiq';:INITiate:SPIN ON");
            Assert.Equal("2", PiNative.Execute("SYST:ERR:COUN?"));
            PIErrorAttribute restore = AttributedPIError.ErrorInformation(LancerPIErrors.RestoreError);
            string first = PiNative.Execute("SYSTem:ERRor?");
            Assert.StartsWith(restore.EventQueueErrorNumber + ",\"" + restore.Description, first);
            Assert.Equal("-113,\"Undefined header\"", PiNative.Execute("SYST:ERR?"));
            Assert.Equal("0,\"No error\"", PiNative.Execute("SYST:ERR?"));
            Assert.Equal("40", PiNative.Execute("*ESR?"));
        }
    }
}
