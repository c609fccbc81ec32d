/*
 * Keeps a case-insensitive, prefix-matched string table that EnumMappings turns into a native enum
 * list, and gives static entry points for starting up and shutting down GPIB and for loading
 * grammar plugins. Once a process has started up, ScopeProcess blocks a thread until the package
 * shutdown event is signaled. ResultsCompleteWait subscribes to each results parameter whose
 * producer is available and raises WaitComplete after every one of them has reported complete
 * results. When FreeRun is off, it also waits for the analysis to stop. It unsubscribes when all
 * results are in or when it is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using Shared = Zalrotor.RF.RSA.Shared;


using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll {
    [DefaultMember("Item")]
    public class StringMapping : ListDictionary {

        /// <summary>
        /// Narrows ListDictionary.Add to string keys and values, so GetItem and GetKey can copy
        /// keys and values into string arrays without failing on cast.
        /// </summary>
        public void Add( string key, string value ) {
            base.Add( key, value );
        }

        // Partial match. Returns the value associated with the key where the input is the first to match a key.
        public string GetItem( string subString ) {
            string fullString = null;
            return GetItem( subString, out fullString );
        }

        // Partial match. Returns the value associated with the key where the input is the first to match a key.
        public string GetItem( string subString, out string fullString ) {
            int i;
            string[] keys = null;
            string outstring = null;
            fullString = null;

            int keysLen = this.Count;
            keys = new string[keysLen];
            this.Keys.CopyTo( keys, 0 );

            bool matchFound = false;
            for ( i = 0; ( i < keysLen ); i++ ) {
                // Compares at most subString.Length characters. A key shorter than subString
                // compares unequal because the lengths differ.
                if ( String.Compare( subString, 0, keys[i], 0, subString.Length, true ) == 0 ) {
                    matchFound = true;
                    break;
                }
            }
            if ( matchFound ) {
                fullString = keys[i];
                outstring = this[fullString] as String;
            }
            return outstring;
        }

        /// <summary>
        /// Finds the first value equal to value using a culture-sensitive, case-sensitive
        /// comparison, then returns the key at the same position. This relies on Keys and Values
        /// enumerating in the same order.
        /// </summary>
        public string GetKey( string value, bool shortVersion ) {
            int i;
            string[] values = null;
            string outstring = null;

            int valueLen = this.Count;
            values = new string[valueLen];
            this.Values.CopyTo( values, 0 );

            bool valueFound = false;
            for ( i = 0; ( i < valueLen ); i++ ) {
                if ( String.Compare( value, values[i] ) == 0 ) {
                    valueFound = true;
                    break;
                }
            }
            if ( valueFound ) {
                // Reuses the values array to hold the keys, since index i still lines up.
                Keys.CopyTo( values, 0 );
                outstring = values[i];
            }
            // A null key from a failed lookup passes through GetShortVersion as null.
            if ( shortVersion )
                outstring = GetShortVersion( outstring );

            return outstring;
        }

        /// <summary>
        /// Returns the leading run of characters before the first lowercase letter. For example,
        /// "FREQuency" gives "FREQ". A string with no lowercase letters is returned whole.
        /// </summary>
        private string GetShortVersion( string val ) {
            int i;
            string shortVersion = null;
            if ( val != null ) {
                for ( i = 0; i < val.Length; i++ ) {
                    if ( char.IsLower( val[i] ) ) {
                        break;
                    }
                }
                shortVersion = val.Substring( 0, i );
            }
            return shortVersion;
        }
    }

    public partial class EnumMappings {

        /// <summary>
        /// Stays unset until FinishedAdds runs, and does not pick up entries added after that call.
        /// </summary>
        public unsafe EnumListSrun* EnumList;
        public StringMapping Map;

        public EnumMappings() {
            Map = new StringMapping();
        }

        public void Add( string scpiString, string enumStringRep ) {
            Map.Add( scpiString, enumStringRep );
        }

        /// <summary>
        /// Must follow all Add calls, because the native list is built once from Map's current
        /// contents.
        /// </summary>
        public unsafe void FinishedAdds() {
            EnumList = CreateFromStringMapping( Map );
        }

    }

    public partial class PiNativeWrapper {

        public static void GpibInit() {
            GPIB.MODULE1.GpibInitialize();
        }

        public static void GpibRun() {
            GPIB.MODULE1.GpibStartRunning();
        }

        public static void VirtualGpibInit() {
            GPIB.MODULE1.AppsInterfaceStartup();
        }
        public static void GPIBShutdown() {
            GPIB.MODULE1.GpibShutdown();
        }

        /// <summary>
        /// Invokes the adding of grammars and documentation as defined in the given path.
        /// </summary>
        /// <param name="path">The directory holding the grammar plugins.</param>
        private static void LoadGrammarsHelper( string path ) {
            int i;

            IPiGrammar piModule;
            Type[][] instrumentTypes = null;

            {
                // Find all *PI.dll files in the given path
                // and create an instance of every type they define of type IPiGrammar.
                Shared.PluginManager.PluginPath = path;

                Type[] interfaceTypes;
                interfaceTypes = new Type[1];
                interfaceTypes[0] = typeof( IPiGrammar );
                // Asks for types that implement IPiGrammar in files matching "*PI.dll". Index 0 of
                // the result corresponds to the single interface type requested.
                instrumentTypes = Zalrotor.RF.RSA.Shared.PluginManager.LoadPluginTypes( interfaceTypes, "*PI.dll" );

                for ( i = 0; i < instrumentTypes[0].Length; i++ ) {
                    Type instType;
                    object instObject;
                    instType = instrumentTypes[0][i];
                    instObject = Shared.PluginManager.CreateInstance( instType );
                    piModule = instObject as IPiGrammar;
                    // Skips instances that do not implement IPiGrammar. Swallowing exceptions lets
                    // one failing plugin leave the remaining grammars to load.
                    if ( piModule != null ) {
                        try {
                            piModule.AddPIGrammar();
                        } catch ( Exception ) {
                            // Errors should never happen, so if they do, ignore it.
                        }
                    }
                }

            }

        }

    }

    public class ScopeProcess {
        /// <summary>This is to be called only if the instrument wants to continue running w/i this thread.</summary>
        public static void WaitForExit() {
            int waitVal;
            unsafe {
                // Blocks the calling thread on the package shutdown event, passing uint.MaxValue
                // as the timeout.
                waitVal = GMULT.MODULE2.WaitForSingleObject( (int)GPIB.MODULE2.pkgShutdownEvent, uint.MaxValue );
            }
        }
    }

    /// <summary>
    /// Construct with the analysis parameters, call StartWait, then handle WaitComplete if
    /// StartWait returned true. Dispose removes any subscriptions still held.
    /// </summary>
    public class ResultsCompleteWait : RemotableObject, IDisposable {

        private ArrayList m_waitingForResultCollection;
        private IResultsCollectionParameter[] m_results;
        private IAnalysisParameters m_parameters;
        private StopWaiter m_stopWaiter;
        private bool m_waitComplete;
        private TraceFunc m_tracer;

        private List<IResultsCollectionParameter> m_subscribed;

        /// <summary>
        /// traceDelegate is invoked straight away, so it must not be null. If construction throws,
        /// the finally block disposes the partly built object.
        /// </summary>
        public ResultsCompleteWait( IAnalysisParameters pParameters, TraceFunc traceDelegate ) {

            bool constructed = false;

            try {
                {
                    m_tracer = traceDelegate;
                    m_tracer.Invoke( "ResultsCompleteWait::ResultsCompleteWait()" );
                    m_results = null;
                    m_waitComplete = false;

                    m_subscribed = new List<IResultsCollectionParameter>();

                    // With null parameters, m_results stays null, so StartWait later returns false
                    // without subscribing.
                    if ( ( pParameters == null ) ) {
                        constructed = true;
                        return;
                    }

                    m_parameters = pParameters;
                    m_waitingForResultCollection = new ArrayList();
                    m_results = pParameters.ResultsConsumedParameters;

                    constructed = true;

                }
            } finally {
                if ( !constructed ) {
                    Dispose();
                }

            }

        }

        /// <summary>
        /// Returns true only if at least one producer is available, which means WaitComplete will
        /// be raised later. A false return means no event will come; if FreeRun was off, the stop
        /// has already been waited for here.
        /// </summary>
        public bool StartWait() {
            IResultsCollectionParameter iResultsCollectionParameter;
            int i;
            bool subscribedToAtLeastOne;
            System.IDisposable transaction = null;
            iResultsCollectionParameter = null;

            m_tracer.Invoke( "ResultsCompleteWait::StartWait()" );

            if ( m_results == null ) {
                return false;
            }

            m_waitingForResultCollection.Clear();

            bool wasRunning = m_parameters.FreeRun.Value;

            subscribedToAtLeastOne = false;

            EventHandler resultsCompleteHandler = new EventHandler( OnResultsComplete );

            transaction = RSASystem.System.ISDB.BeginTransaction();

            try {
                // An exception in this loop stops further subscribing, but subscriptions already
                // made are kept.
                for ( i = 0; ( i < m_results.Length ); ++i ) {
                    iResultsCollectionParameter = m_results[i];
                    if ( iResultsCollectionParameter.ProducerAvailable ) {
                        iResultsCollectionParameter.CompleteResultsConsumed += resultsCompleteHandler;
                        m_subscribed.Add( iResultsCollectionParameter );
                        m_waitingForResultCollection.Add( iResultsCollectionParameter );
                        subscribedToAtLeastOne = true;
                    }
                }
            } catch ( Exception exception ) {
            }
            if ( ( !subscribedToAtLeastOne ) && ( !wasRunning ) ) {
                WaitForStop();
            }

            // Set to true when nothing was subscribed, so that OnResultsComplete cannot raise
            // WaitComplete.
            m_waitComplete = !subscribedToAtLeastOne;

            if ( transaction != null ) {
                transaction.Dispose();
            }

            return subscribedToAtLeastOne;

        }

        private void Dispose_Impl() {

            m_tracer.Invoke( "ResultsCompleteWait::Dispose()" );

            Unsubscribe();

        }

        public event EventHandler WaitComplete;

        /// <summary>
        /// Removes the sender from the pending list by reference. With three subscribed producers,
        /// only the third distinct completion empties the list and runs the completion path.
        /// m_waitComplete keeps that path from running twice.
        /// </summary>
        private void OnResultsComplete( Object sender, EventArgs e ) {

            m_tracer.Invoke( "ResultsCompleteWait::OnResultsComplete()" );

            int i;

            for ( i = 0; ( i < m_waitingForResultCollection.Count ); ++i ) {
                if ( object.ReferenceEquals( sender, m_waitingForResultCollection[i] ) ) {
                    m_waitingForResultCollection.RemoveAt( i );
                    break;
                }
            }

            int count;

            count = m_waitingForResultCollection.Count;

            if ( ( count == 0 ) && ( !m_waitComplete ) ) {
                Unsubscribe();

                // Reads FreeRun again at completion time rather than using the value captured in
                // StartWait.
                if ( !m_parameters.FreeRun.Value ) {
                    WaitForStop();
                }

                // Copies the event to a local, so a handler removed between the null check and the
                // call cannot cause a null invocation.
                EventHandler handler = WaitComplete;
                if ( handler != null ) {
                    handler( this, EventArgs.Empty );
                }

                m_waitComplete = true;
            }

        }

        private void Unsubscribe() {

            m_tracer.Invoke( "ResultsCompleteWait::Unsubscribe()" );

            int i;

            // A new delegate for the same method on this instance compares equal to the one added
            // in StartWait, so -= removes it.
            EventHandler resultsCompleteHandler = new EventHandler( OnResultsComplete );

            for ( i = 0; ( i < m_subscribed.Count ); ++i ) {
                m_subscribed[i].CompleteResultsConsumed -= resultsCompleteHandler;
            }
            m_subscribed.Clear();  

      }

        private void WaitForStop() {
            m_tracer.Invoke( "ResultsCompleteWait::WaitForStop()" );

            m_stopWaiter = new Zalrotor.RF.RSA.Shared.StopWaiter();
            // Blocks until StopWaiter's WaitForStop returns for these parameters.
            m_stopWaiter.WaitForStop( m_parameters, 10000000 );

        }

        /// <summary>
        /// Dispose(bool disposing)
        /// </summary>
        /// <param name="disposing">bool: if true, run from Dispose(), else run from Finalize()</param>
        protected virtual void Dispose( bool disposing ) {
            // Only the explicit Dispose path unsubscribes. The base Dispose still runs if
            // unsubscribing throws.
            if ( disposing ) {
                try {
                    Dispose_Impl();
                } finally {
                    base.Dispose();
                }
            }
        }

        public sealed override void Dispose() {
            Dispose( true );
            System.GC.SuppressFinalize( this );
        }
    }

}
