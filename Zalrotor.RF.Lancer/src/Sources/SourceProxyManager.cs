using System;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Shares one RF input source among several measurements and keeps one instance per analysis in
    /// s_instances. Each measurement's view of a record is cut down from the raw acquisition
    /// through the digital down-converter (digitalSource), which is reconfigured before each use.
    /// </summary>
    public partial class SourceProxyManager : IDisposable
    {
        #region Basic ProxyManager Implementation

        public SourceProxyManager ( IRSASystem system , IRFInputSourceSettings source , IAnalysis analysis )
        {
            this.system = system;
            this.source = source;
            this.sourceInternal = source as ISourceSettingsInternal;
            this.fastFrame = source as IFastFrame;

            this.digitalSource = new DigitalSourceMCpp ( );
            this.digitalSource.Initialize ( );
            this.acqIQ = new IQArray ( 0 );

            // The counter is static and is not locked, so ids are unique per process only when
            // instances are created under the s_instances lock, as Create does.
            m_aUniqueId = s_nextUniqueId++;

            // Keep track of status conditions from Proxy
            statusManager = analysis.SystemParameters.StatusManager;
        }

        public SourceProxy AllocateProxy ( IRSASystem system , ISourceSettings settings )
        {
            SourceProxy p;

            using ( ITransaction t = system.ISDB.BeginTransaction ( ) )
            {
                p = SourceProxyFactory.CreateProxy ( this , system , settings );

                proxies.Add ( p );
            }

            return p;
        }

        public void RemoveProxy ( SourceProxy proxy )
        {
            if ( proxy != null )
            {
                using ( system.ISDB.BeginTransaction ( ) )
                {
                    if ( proxies.Contains ( proxy ) )
                    {
                        proxies.Remove ( proxy );
                        // now set the active measurement to null, if you removed it
                        if ( active == proxy.Measurement.Type.MeasurementIdentifier )
                        {
                            active = null;
                            activeMeasurement = null;
                        }
                    }
                    // The proxy is disposed even when it is not in this manager's list, so a proxy
                    // that another manager owns still gets released here.
                    proxy.Dispose ( );
                }
            }
        }

        public void RemoveProxy ( IMeasurement measurement )
        {
            RemoveProxy ( FindProxyForMeasurement ( measurement.Type.MeasurementIdentifier ) );
        }

        public RFRecordSetCollectionProxy AllocateRecordSetProxy ( IRSASystem system )
        {
            RFRecordSetCollectionProxy p;

            using ( ITransaction t = system.ISDB.BeginTransaction ( ) )
            {
                p = new RFRecordSetCollectionProxy ( this );

                recordSetProxies.Add ( p );
            }

            return p;
        }

        public void RemoveProxy ( RFRecordSetCollectionProxy proxy )
        {
            if ( proxy != null )
            {
                using ( system.ISDB.BeginTransaction ( ) )
                {
                    if ( recordSetProxies.Contains ( proxy ) )
                    {
                        recordSetProxies.Remove ( proxy );
                    }
                    proxy.Dispose ( );
                }
            }
        }

        #endregion // basic ProxyManager Implementation

        #region Basic ProxyManager properties

        public IMeasurement ActiveMeasurement
        {
            get
            {
                if ( active == null )
                {
                    return null;
                }
                return activeMeasurement;
            }

            set
            {
                // A null value is ignored rather than treated as a deactivate request, and setting
                // the current measurement again is a no-op, so neither case calls
                // ActivateMeasurement twice.
                if ( value == null || ( active != null && active == value.Type.MeasurementIdentifier ) )
                {
                    return;
                }

                // explicitly deactivate old measurement
                // no need to explicitly activate the new one.
                SourceProxy newProxy = FindProxyForMeasurement ( value.Type.MeasurementIdentifier );

                // The old measurement is always deactivated and cleared first, so even if no proxy
                // exists for the new value the manager ends up with no active measurement.
                if ( active != null )
                {
                    SourceProxy oldProxy = FindProxyForMeasurement ( active );
                    if ( oldProxy != null )
                    {
                        oldProxy.DeactivateMeasurement ( );
                    }
                    activeMeasurement = null;
                    active = null;
                }

                // When the new value has no proxy in this manager, the active fields stay null and
                // RequestChange then accepts changes from every proxy.
                if ( newProxy != null )
                {
                    activeMeasurement = newProxy.Measurement;
                    active = activeMeasurement.Type.MeasurementIdentifier;
                    newProxy.ActivateMeasurement ( );
                }
            }
        }

        public IRFInputSourceSettings Source
        {
            get
            {
                return source;
            }
        }

        public IFastFrame FastFrame
        {
            get
            {
                return fastFrame;
            }
        }

        public SpanAccomodation SpanAccomodator
        {
            get
            {
                return m_spanAccomodator;
            }

            set
            {
                m_spanAccomodator = value;
                // Each assignment adds another handler, so assigning the same accomodator twice
                // makes CommitSpanChanges run twice per commit.
                m_spanAccomodator.CommitOccurred += new SpanAccomodation.DoubleDelegate ( CommitSpanChanges );
            }
        }

        public Identifier SourceId
        {
            get
            {
                return sourceId;
            }

            set
            {
                sourceId = value;
            }
        }

        #endregion  // basic ProxyManager Properties

        public SourceProxy FindProxyForMeasurement ( string measurementId )
        {
            SourceProxy foundProxy = null;

            if ( measurementId != null )
            {
                // The list is walked inside an ISDB transaction, the same scope AllocateProxy and
                // RemoveProxy use when they change it.
                using ( ITransaction t = system.ISDB.BeginTransaction ( ) )
                {
                    foreach ( SourceProxy p in proxies )
                    {
                        if ( p.Measurement.Type.MeasurementIdentifier == measurementId )
                        {
                            foundProxy = p;
                            break;
                        }
                    }
                }
            }

            return foundProxy;
        }

        public void SetReanalysisRecordInformation ( int recordSetId, int recordId )
        {
            m_reanalysisRecordsetId = recordSetId;
            m_reanalysisRecordId = recordId;
        }

        #region Static Members

        public static SourceProxyManager Create ( IRSASystem sys , IRFInputSourceSettings settings , IAnalysisInternal analysis )
        {
            SourceProxyManager pm = null;

            // Lookup and insert happen under one lock, so two callers with the same analysis ID
            // cannot both create a manager.
            lock ( s_instances.SyncRoot )
            {
                pm = GetInstance ( analysis.ID );
                if ( pm == null )
                {
                    pm = new SourceProxyManager ( sys , settings , analysis );

                    s_instances.Add ( analysis.ID , pm );

                    // Only a newly added instance is wired to the analysis's span accomodator
                    // here.
                    pm.SpanAccomodator = SpanAccomodation.GetAccomodator ( analysis.ID );
                }
                else
                {
                    pm = s_instances [ analysis.ID ] as SourceProxyManager;
                    // A different settings object for the same analysis replaces the manager; the
                    // old one is disposed first, which removes and disposes all of its proxies.
                    if ( pm.source != settings )
                    {
                        pm.Dispose ( );
                        pm = new SourceProxyManager ( sys , settings , analysis );
                        s_instances [ analysis.ID ] = pm;
                        pm.SpanAccomodator = SpanAccomodation.GetAccomodator ( analysis.ID );
                    }
                }
            }
            return pm;
        }

        public static void SetActiveMeasurement ( Identifier analysisId , IMeasurementInternal measurement )
        {
            SourceProxyManager pm = GetInstance ( analysisId );
            if ( pm != null )
            {
                pm.ActiveMeasurement = measurement;
            }
        }

        public static void Dispose ( Identifier analysisId )
        {
            SourceProxyManager pm = GetInstance ( analysisId );
            if ( pm != null )
            {
                pm.Dispose ( );
                lock ( s_instances.SyncRoot )
                {
                    s_instances.Remove ( analysisId );
                }
            }
        }

        #endregion

        public void GetBoardSamplingInfo ( SourceProxy p, double span, out double maxBoardSampleFreq, out double maxBoardSpan )
        {
            source.GetBoardSamplingInfo ( span, out maxBoardSampleFreq, out maxBoardSpan );
        }

        public void GetSampleFreqAndSpanLimit ( SourceProxy p , double desiredSpan , double desiredCenterFreq ,
                                                out double sampleFreq , out double maxSpan, out double maxBoardSpan )
        {
            sampleFreq = 0.0;
            maxSpan = 0.0;
            maxBoardSpan = 0.0;

            // To conserve memory, we compute an actual span as the max of the desired span and
            // the "accomodated" span computed by the spanAccomodator among all the measurements that use
            // this source - and we use this value to get the the board sample frequency
            double actualSpan;
            // During reanalysis with new measurements the span comes from the stored record,
            // because the hardware is not acquiring and the accomodated span would not match the
            // data on disk.
            if ( source.Reanalysis.Value == ReanalysisState.Active )
            {
                actualSpan = GetAcquisitionSpanForReanalysis ( p, 0 );
            }
            else
            {
                actualSpan = m_spanAccomodator.AccomodatedSpan;
            }

            // A zero span (no accomodated span yet, or no reanalysis record) skips the board query
            // and leaves desiredSpan unclamped.
            if ( actualSpan > 0.0 )
            {
                double dummySampleFreq;
                double dummyMaxSpan;
                double dummyMaxBoardSpan;
                source.GetSampleFreqAndSpanLimit ( actualSpan, desiredCenterFreq, out dummySampleFreq,
                                                    out dummyMaxSpan, out dummyMaxBoardSpan );
                // The catch here is that we could have a case where requested span is larger than the accomodated span.
                // In this case, the max board span computed by the call above is considered.
                desiredSpan = Math.Min ( dummyMaxBoardSpan , desiredSpan );
            }

            // The acquisition span is the larger of the shared span and this request, capped by
            // the board. Example: accomodated 40 MHz, request 60 MHz, board max 110 MHz gives an
            // actual span of 60 MHz.
            if ( desiredSpan > actualSpan )
            {
                actualSpan = desiredSpan;
            }

            double boardSampleFreq = 0.0;
            double boardSampleClock = 0.0;
            double boardMaxSpan = 0.0;

            int outputLen = 0;
            double ddcSampleFreq = 0.0;

            try
            {
                // The second output of this call is used as the board sample clock for the DDC. In
                // the earlier call the same position was only a throwaway.
                source.GetSampleFreqAndSpanLimit ( actualSpan, desiredCenterFreq, out boardSampleFreq, out boardSampleClock, out boardMaxSpan );

                // Send the attained board settings to the explicit source for extraction.
                digitalSource.SetSource ( desiredCenterFreq, boardSampleClock, boardSampleFreq );

                // Set the analysis parameters to see what you get.

                digitalSource.SetParameters ( desiredCenterFreq, desiredSpan );

                // A zero-length request is enough to read the DDC output sample rate for this
                // center and span.
                digitalSource.GetOutputParameters ( 0, out ddcSampleFreq, out outputLen );
                sampleFreq = ddcSampleFreq;
                maxSpan = digitalSource.GetMaxspan ( sampleFreq );
                // maxSpan is the span the DDC rate can carry, while maxBoardSpan is the hardware
                // limit, so callers can tell a DDC limit from a board limit.
                maxBoardSpan = boardMaxSpan;            // Use max span set by the DDC for the maxSpan
            }
            catch
            {
                // If the setexplicitsource or any other method we call thows an exception
                // return with sampleFreq = 0 and maxSpan = 0
                return;
            }
        }

        public IRecordSet GetRecordSet ( RFRecordSetCollectionProxy proxy , int recordSetNumber )
        {
            IRecordSet rset = proxy.SourceRecordSets.GetRecordSet ( recordSetNumber );
            if ( rset != null )
            {
                return new RecordSetProxy ( proxy , this , rset );
            }

            return null;
        }

        public IIQData GetRecord ( RFRecordSetCollectionProxy proxy , IRecordSet recordSet , int recordNumber )
        {
            IIQData rec = recordSet.GetRecord ( recordNumber ) as IIQData;
            if ( rec != null )
            {
                return new IQData ( proxy , this , rec );
            }
            return null;
        }

        public bool GetDataSettingsObject ( IQData proxyData )
        {
            // Settings are computed only when the IQData has already allocated its
            // ProxyDataSettings object, since SetupDataSettings writes into it.
            if ( proxyData.ProxyDataSettings != null )
            {
                SetupDataSettings ( proxyData );
            }
            return proxyData.ValidSettings;
        }

        public bool GetDataDouble ( SourceProxy proxy , int recordNumber , ref int startIndex , ref int count ,
                                    IQDoubleArray array , RFInputDataSettings dataSettings )
        {
            // Always reports no data; double-precision reads are not served through this manager.
            return false;
        }

        public bool GetDataSingle ( IQData proxyData , int startIndex , int count , IQArray array )
        {
            if ( proxyData == null )    // If data is null ?
            {
                return false;
            }

            return GetProxyDataSingle ( proxyData , startIndex , count , array );
        }

        public enum RequestedChange
        {
            CenterFrequency ,
            NextCenterFrequencyHint ,
            Span ,
            ReferenceLevel ,
            MultipleAcquisitions ,
            DitherControl ,
            SignalPathObject ,
            TriggerFreeRun ,
            FastFrameEnable ,
            FastFrameRequestedFrames ,
            FastFrameInterval
        }

        public void RequestChange ( RequestedChange what , SourceProxy p )
        {
            // Span and multiple-acquisition changes from any proxy, active or not, trigger
            // re-evaluation, because the accomodated span covers all measurements on this source.
            if ( what == RequestedChange.Span || what == RequestedChange.MultipleAcquisitions )
            {
                // this is automatically handled by the accomodator. All we need to do is request a reevaluation
                SpanAccomodator.Reevaluate ( );
            }

            // Other hardware settings are taken only from the active measurement's proxy, or from
            // any proxy while none is active. A change from an inactive proxy is otherwise
            // dropped, so measurements cannot fight over the hardware.
            if ( p == FindProxyForMeasurement ( active ) || active == null )
            {
                switch ( what )
                {
                    case RequestedChange.CenterFrequency:
                        RequestCenterFrequency ( p );
                        break;
                    case RequestedChange.NextCenterFrequencyHint:
                        RequestNextCenterFrequencyHint ( p );
                        break;
                    case RequestedChange.ReferenceLevel:
                        RequestReferenceLevel ( p );
                        break;
                    case RequestedChange.MultipleAcquisitions:
                        RequestMultipleAcquisitions ( p );
                        break;
                    case RequestedChange.SignalPathObject:
                        RequestSignalPathObject ( p );
                        break;
                    case RequestedChange.DitherControl:
                        RequestDitherControl ( p );
                        break;
                    case RequestedChange.TriggerFreeRun:
                        RequestTriggerFreeRun ( p );
                        break;
                    case RequestedChange.FastFrameEnable:
                        RequestFastFrameEnable ( p );
                        break;
                    case RequestedChange.FastFrameInterval:
                        RequestFastFrameInterval ( p );
                        break;
                    case RequestedChange.FastFrameRequestedFrames:
                        RequestFastFrameRequestedFrames ( p );
                        break;
                }
            }
        }

        public IDisposable RequestBeginUpdate ( SourceProxy proxy )
        {
            return source.BeginUpdate ( );
        }

        public IDisposable RequestBeginChangingSettings ( SourceProxy proxy )
        {
            // Returns null when the source does not implement ISourceSettingsInternal, so callers
            // must allow for a null IDisposable in their using blocks.
            if ( sourceInternal != null )
            {
                return sourceInternal.BeginChangingSettings ( );
            }

            return null;
        }

        public int RequestSettingsVersion ( SourceProxy proxy )
        {
            if ( sourceInternal != null )
            {
                return sourceInternal.SettingsVersion;
            }

            // -1 means the version is unknown because the source has no internal settings
            // interface.
            return -1;
        }

        #region Methods that convert the data acquired into the measurement's span settings

        private RFRecordSetCollectionProxy FindRecordSetProxyForMeasurement ( IMeasurementInternal measurement , int instance )
        {
            RFRecordSetCollectionProxy p = null;
            foreach ( RFRecordSetCollectionProxy rp in recordSetProxies )
            {
                // A record-set proxy is identified by measurement and data-source instance
                // together. The first match wins if more than one exists.
                if ( rp.RFProxy.Measurement == measurement && rp.RFDataSourceInstance == instance )
                {
                    p = rp;
                    break;
                }
            }

            return p;
        }

        private static SourceProxyManager GetInstance ( Identifier analysisId )
        {
            SourceProxyManager spm = null;
            lock ( s_instances.SyncRoot )
            {
                if ( s_instances.Contains ( analysisId ) )
                {
                    spm = s_instances [ analysisId ] as SourceProxyManager;
                }
            }
            return spm;
        }

        private void SetupDataSettings ( IQData proxyData )
        {
            if ( proxyData == null )
            {
                return;
            }

            // Get the source data settings first
            var acqDataSettings = proxyData.SourceData.GetDataSettingsObject ( ) as IRFInputDataSettings;

            var measurement = proxyData.Proxy.RFProxy.Measurement;

            // Check for possible conditions under which we will use the hardware settings as is
            //  -No specified start freq
            //  -No specified stop freq
            //  -Req indecies are out of bounds
            //  -Requested range is same as acquisition range
            //  -Requested range lies within acquisition range, but acquisition range is within acceptable expansion
            var isOverview = measurement != null && measurement.IsOverview;                   //-No specified start freq

            // It is also the case where the measurement is one that accepts lower spans if the acquired span is lower. This was created for SEM
            var isAcceptLowerSpanMeasurement = measurement as IAcceptLowerSpan;
            var isAcceptLowerSpan = isAcceptLowerSpanMeasurement != null && isAcceptLowerSpanMeasurement.Enabled;

            // This is the case when the measurement wants to acquire the entire span of the hardware for overview purposes
            //  User enables  Use Acquisition Span in the measurement.
            //  It goes to range of source - sample frequency hardware
            //  Considered as a special case where the datasettings are used as is
            // We need to handle this case similar to overview, where we use the settings as it
            var useAcquisitionMeasurement = measurement as IUseAcquisitionSpan;
            var isUseAcquisitionSpan = useAcquisitionMeasurement != null && useAcquisitionMeasurement.Enabled;

            //  Since we cannot determine whether the acquisition actually clipped at board sample frequency, we cannot know whether to accept a lower span.
            var requestedCF = proxyData.Proxy.RFProxy.CenterFrequency.Value;
            var requestedSpan = proxyData.Proxy.RFProxy.Span.Value;

            // Check to see if we return the raw acquisition
            // We are in a simple mode where we can use the stuff as is with no ddc transformation
            if ( isOverview || isUseAcquisitionSpan ||
                    ( isAcceptLowerSpan && AcqSpanLower ( requestedCF, requestedSpan, acqDataSettings ) ||
                      RequestedSameAsAcquisition ( requestedCF, requestedSpan, acqDataSettings ) ) )
            {
                // The proxy view of the raw data hides pre and post samples, so index 0 is the
                // first analysis sample.
                SetDataSettings ( acqDataSettings, proxyData.ProxyDataSettings, true );
                proxyData.UseAcqSettings = true;
            }
            else
            {
                // We are not in one of the simple cases, so compute the real dataSettings of this
                // proxy and lets just hope these times result in valid indecies for ComputeFFTInputData
                bool success = false;

                try
                {
                    // 1. Setup the input parameters of the u1651 ddc lib based on the requested settings of the hardware
                    digitalSource.SetSource ( acqDataSettings.CenterFrequency , acqDataSettings.Span ,
                        acqDataSettings.SamplingFrequency );

                    // Calculate the center/span accommodating the for DDC
                    // CF/span values sent to FPGA need to be multiples of sample clock/32
                    // else DDC will not pass data created on SEM preprocessor
                    if ( ConstrainRequestedFrequencyRange ( acqDataSettings , requestedCF , requestedSpan , proxyData ) )
                    {
                        // 2. See how long the data would have to be for the start and end time given
                        digitalSource.SetParameters ( requestedCF , requestedSpan );

                        int acqPreSamples, acqPostSamples;

                        // Calculate pre, request, and post samples
                        int reqAnalSamples = ( int ) acqDataSettings.AcquisitionSamples;
                        // Pre and post acquisition samples are the filter warm-up and tail margins
                        // recorded with the acquisition.
                        int preSamples = ( int ) acqDataSettings.PreAcquisitionSamples;
                        int postSamples = ( int ) acqDataSettings.PostAcquisitionSamples;

                        double outSampleFreq;
                        int outAnalLen;
                        digitalSource.GetOutputParameters ( reqAnalSamples , out outSampleFreq , out outAnalLen );
                        // A negative length from the DDC is treated as no output samples.
                        outAnalLen = Math.Max ( 0 , outAnalLen );

                        // Get the FFTInputData that refers to the acquired data's array
                        int addPreSamples = 0;
                        int addPostSamples;

                        int ignoredStart;
                        int ignoredEnd;

                        // Calculate the amount of pre and post sample needed
                        ComputeInputIndices ( reqAnalSamples , preSamples , postSamples ,
                                                                            ref addPreSamples , ref outAnalLen , out ignoredStart , out ignoredEnd );

                        int dddacPresamples = 0;
                        int dddacPostsamples = 0;

                        // Pre and post margins in the output are made equal to the start shift.
                        // Example: a shift of 3 with outAnalLen 1000 gives a window of 1006 with 3
                        // pre and 3 post samples.
                        if ( addPreSamples > 0 )
                        {
                            dddacPresamples = addPreSamples;
                            dddacPostsamples = addPreSamples;
                        }
                        var newtotalWindow = outAnalLen + dddacPresamples + dddacPostsamples;

                        // Set the data settings of the proxy
                        SetDataSettings ( acqDataSettings , requestedCF , requestedSpan , ( uint ) newtotalWindow ,
                                                           ( uint ) dddacPresamples , ( uint ) dddacPostsamples ,
                                                           outSampleFreq , acqDataSettings.MaxBoardSamplingFrequency ,
                                                           acqDataSettings.MaxBoardSpan , true , proxyData.ProxyDataSettings );

                        // Even after a DDC setup, an exact match of center and span lets reads
                        // bypass the DDC in GetProxyDataSingle.
                        proxyData.UseAcqSettings = RequestedSameAsAcquisition ( requestedCF , requestedSpan , acqDataSettings );

                        success = true;
                    }
                }
                catch ( Exception e )
                {
                    // Out of memory is rethrown so it is not hidden behind an invalid-settings
                    // result. Any other failure leaves success false.
                    if ( e is OutOfMemoryException )
                    {
                        throw;
                    }

                    string msg = e.Message;
                }

                if ( !success )
                {
                    // We could not achieve the requested settings. This may/may not happen depending on the existance of one (or more) of the following conditions
                    // requested/acquisition center freq mismatch
                    // requested span > acquisition span
                    // Continue using the acquisition settings
                    proxyData.ValidSettings = false;
                }
            }

            // Invalid settings still get filled in from the raw acquisition, with zero pre and
            // post samples and valid set to false, so readers see consistent values but know they
            // are not the requested band.
            if ( !proxyData.ValidSettings )
            {
                SetDataSettings ( acqDataSettings , acqDataSettings.CenterFrequency , acqDataSettings.Span ,
                                    acqDataSettings.AcquisitionSamples , 0 , 0 , acqDataSettings.SamplingFrequency ,
                                    acqDataSettings.MaxBoardSamplingFrequency , acqDataSettings.MaxBoardSpan , false , proxyData.ProxyDataSettings );
            }

            // AcqDataSettings always mirrors the raw acquisition including pre and post samples.
            // GetProxyDataSingle relies on this to offset indices.
            SetDataSettings ( acqDataSettings , proxyData.AcqDataSettings , false );
        }

        private void SetDataSettings ( IRFInputDataSettings s , double centerFreq , double span , uint numSamples , uint preSamples ,
                                        uint postSamples , double samplingFreq , double sampleClock , double maxSpan ,
                                        bool valid , RFInputDataSettings settingsOut )
        {
            // Set the Basic RF InputDataSettings
            settingsOut.SetValues ( centerFreq ,
                                    s.AcquisitionCenterFrequency ,
                                    s.ReferenceLevel ,
                                    span ,
                                    s.AcquisitionBandwidth ,
                                    numSamples ,
                                    preSamples ,
                                    postSamples ,
                                    samplingFreq ,
                                    sampleClock ,
                                    maxSpan );

            // The valid flag travels with the settings object, so consumers of the settings alone
            // can tell a fallback from a requested view.
            settingsOut.SetValid ( valid );
        }

        private void SetDataSettings ( IRFInputDataSettings s , RFInputDataSettings settingsOut, bool proxySettings)
        {
            uint sampleLength = s.AcquisitionSamples;
            uint preSamples = s.PreAcquisitionSamples;
            uint postSamples = s.PostAcquisitionSamples;
            // For a proxy view the margins are folded out. Example: 1100 samples with 100 pre and
            // 100 post report as 900 samples with no margins.
            if ( proxySettings )
            {
               sampleLength -= preSamples + postSamples;
                Math.Max(0, sampleLength );
               preSamples = 0;
               postSamples = 0;
            }

            // Set the Basic RF InputDataSettings
            SetDataSettings ( s , s.CenterFrequency , s.Span , sampleLength , preSamples , postSamples , s.SamplingFrequency, s.MaxBoardSamplingFrequency , s.MaxBoardSpan , true , settingsOut );
        }

        #endregion

        private bool GetProxyDataSingle ( IQData proxyData , int reqStartIndex , int reqCount , IQArray reqArray )
        {
            var boolResult = false;  // true or false

            // The output array is emptied first, so a failed read never leaves data from an
            // earlier call in it.
            reqArray.Count = 0;  // RSA Array.Clear responsible for clearing out extra data left over from previous acquisition
            try
            {
                // A negative start or a zero or negative count is out of bounds before any data is
                // touched.
                var outOfBounds = reqStartIndex < 0 || !( reqCount > 0 );

                if ( !outOfBounds && proxyData != null && proxyData.ValidSettings )
                {
                    var validSettings = proxyData.ValidSettings;

                    var acqDataSettings = proxyData.AcqDataSettings;

                    // We are in the same settings, or are overview - both of which mean we can use the
                    // data as acquired

                    bool useAcqSettings = proxyData.UseAcqSettings || proxyData.Proxy.RFProxy.Measurement.IsOverview;

                    if ( useAcqSettings )
                    {
                        // No multiplier is needed for this case because of test above, and no need to call anything
                        // and get the stuff from the
                        var actualStartIndex = reqStartIndex + ( int ) acqDataSettings.PreAcquisitionSamples;
                        var maxSampleLength = ( int ) ( acqDataSettings.AcquisitionSamples - acqDataSettings.PostAcquisitionSamples );

                        if ( actualStartIndex + reqCount > maxSampleLength )
                        {
                            var itsCount = maxSampleLength - actualStartIndex;
                            outOfBounds = itsCount < reqCount;
                            reqCount = itsCount;
                        }

                        if ( reqCount > 0 )
                        {
                            // Copy Data Directly from the hardware here, since we are using an acq setting we don't need to do anything
                            boolResult = proxyData.SourceData.GetData ( actualStartIndex , reqCount , reqArray );
                        }
                    }
                    else
                    {
                        // Get the Accomodated span parameters returned from measurement - adjusting the sampling frequency
                        double outSampleRate;
                        double maxBoardSamplingFrequency;
                        double maxBoardSpan;
                        // The board clock is taken again from the source at the acquired span and
                        // center, so the DDC is rebuilt from the record rather than from whatever
                        // state an earlier call left in digitalSource.
                        Source.GetSampleFreqAndSpanLimit ( acqDataSettings.Span , acqDataSettings.CenterFrequency , out outSampleRate , out maxBoardSamplingFrequency , out maxBoardSpan );

                        digitalSource.SetSource ( acqDataSettings.CenterFrequency , maxBoardSamplingFrequency , acqDataSettings.SamplingFrequency );

                        // The DDC target is this record's computed proxy settings, which
                        // SetupDataSettings already checked to lie inside the acquired band.
                        digitalSource.SetParameters ( proxyData.ProxyDataSettings.CenterFrequency , proxyData.ProxyDataSettings.Span );

                        var hwDataSettings = ( ( IRecord ) proxyData.SourceData ).GetDataSettingsObject ( ) as IRFInputDataSettings;

                        var reqSampleLength = ( int ) hwDataSettings.AcquisitionSamples;
                        var preSampleLength = ( int ) acqDataSettings.PreAcquisitionSamples;
                        var postSampleLength = ( int ) acqDataSettings.PostAcquisitionSamples;

                        // local variables so that we can preserve the original reqStartIndex ana reqCount
                        // compute the starting index and requested count of the data - in terms of the original acquisition data
                        var adjStartIndex = reqStartIndex;
                        var adjReqCount = reqCount;

                        int acqStartingOffset, acqEndingOffset;

                        // These actually allow the index to be equal to the fft length - minus 1 since it is updated
                        ComputeInputIndices ( reqSampleLength , preSampleLength , postSampleLength , ref reqStartIndex , ref reqCount , out acqStartingOffset , out acqEndingOffset );

                        boolResult = false;
                        // Finally process the requested data to obtain the requested window
                        var windowLength = acqEndingOffset - acqStartingOffset;
                        // ComputeInputIndices collapses the window to zero width when too little
                        // input remains, and that shows up here as out of bounds.
                        outOfBounds = windowLength <= 0 || acqStartingOffset < 0;
                        if ( reqCount > 0 && !outOfBounds )
                        {
                            // Move the data that we can use from the acquisition fft data to our input array.
                            boolResult = proxyData.SourceData.GetData ( acqStartingOffset , windowLength , acqIQ );

                            if ( boolResult )
                            {
                                // The raw window, including filter warm-up, is pushed through the
                                // DDC into the caller's array. The array's Count then reflects how
                                // many output samples were produced.
                                digitalSource.Apply ( acqIQ , reqArray , 0 , windowLength );

                                // Fail if we did not get as much data back as requested => never should happen but this way it will fail normally
                                if ( reqArray.Count == 0 )
                                {
                                    boolResult = false;
                                }
                            }
                        }
                    }
                }

                // Set the status conditions approprately
                if ( !outOfBounds )
                {
                    // If we did not end up getting as much data as we requested, fail => will not happen probably since we perform range checks
                    outOfBounds = reqArray.Count < reqCount;
                }
                // The status condition is written on every read, so a later in-range read clears
                // the flag an earlier one set.
                proxyData.Proxy.RFProxy.StatusCondition ( (int)LancerPIErrors.CantGetAcquisitionData , outOfBounds , String.Empty ); // copying in ddc data failed

                return boolResult;
            }
            catch ( Exception e )
            {
                // Out of memory is rethrown, while every other failure reads as "no data" without
                // touching the status condition.
                if ( e is OutOfMemoryException )
                {
                    throw;
                }
                else
                {
                    return false;
                }
            }
        }

        #region UpdateLogic

        // Parameters for the indecies are used since they may get changed to accomodate irregular calculations
        // that we find along the way

        private bool ComputeInputIndices ( int acqSamples , int preAcqSamples , int postAcqSamples ,
                                            ref int reqAnalysisStart , ref int reqAnalysisLength ,
                                            out int acqStartIndex , out int acqEndIndex )
        {
            // True if fft sizes have been changed in order to obtain the requested data
            var boolResult = false;

            // Total number of samples in input data for analysis filter for call to C++
            var NewReqStartIndex = digitalSource.GetRequiredOrigDataLen ( 0 );

            // Total number of samples to return when asking for a specified length (total request)
            var newReqEndIndex = digitalSource.GetRequiredOrigDataLen ( reqAnalysisLength );

            // Number of samples input prior to first analysis point
            var preSInAnalysis = digitalSource.GetPreChargeSamples ( );

            // Number of samples in input used for producing analysis of data
            var origSInAnalysis = NewReqStartIndex - preSInAnalysis;

            // Number of input samples before index 0 in analysis result - INPUT requirement to get fft from 0 point
            var excPreSInInput = preAcqSamples - preSInAnalysis;

            // Number of extra input samples required to make the output of length reqAnalysisLength
            var excSInInput = digitalSource.GetRequiredOrigDataLen ( reqAnalysisStart ) - NewReqStartIndex;

            // The starting acquisition index is just the extra points make the analysis request and the number of input samples is the extra number of input points
            acqStartIndex = excPreSInInput + excSInInput;

            // The acquisition has fewer pre samples than the filter needs before the requested
            // start. Example: 100 pre samples, 150 warm-up and a start of 0 give -50. Input starts
            // at 0 instead, and the output start is pushed forward by the number of outputs those
            // missing inputs would have made, plus one.
            if ( acqStartIndex < 0 )
            {
                double outSamp;
                int outAnal;

                digitalSource.GetOutputParameters ( -acqStartIndex + NewReqStartIndex , out outSamp , out outAnal );

                acqStartIndex = 0;

                // Moving reqAnalysisStart tells the caller that the first output no longer lines
                // up with the requested start.
                reqAnalysisStart = reqAnalysisStart + ( outAnal + 1 );

                // Indicate that we used specified requested samples to max out the acquisition size
                boolResult = true;
            }

            // How far in the input stream to extract from
            acqEndIndex = acqStartIndex + newReqEndIndex;

            // the highest the stop index of the fft can be
            // Can get in trouble if zoomFFT input FFT size is odd...
            var maxAcqEndIndex = acqSamples - postAcqSamples + origSInAnalysis;
            // The end may use post samples only up to the filter's own need, and never past the
            // end of the record.
            maxAcqEndIndex = Math.Min ( maxAcqEndIndex , acqSamples );

            // Check to make sure the total span does not exceed the amount of input data
            if ( acqEndIndex > maxAcqEndIndex )
            {
                // Adjust the end index
                acqEndIndex = maxAcqEndIndex;

                double outSamp;
                // When clipped at the end, the output length is recomputed from the input that
                // actually remains. A negative DDC result counts as zero outputs.
                var inputAmt = acqEndIndex - acqStartIndex;
                digitalSource.GetOutputParameters ( inputAmt , out outSamp , out reqAnalysisLength );
                reqAnalysisLength = Math.Max ( 0 , reqAnalysisLength );

                // If the amount of time that we've mucked with is over, invalidate the region
                if ( acqEndIndex - acqStartIndex < NewReqStartIndex )
                {
                    // If less input remains than the filter needs for even zero outputs, the
                    // window is made empty so the caller reports out of bounds instead of reading
                    // partial filter state.
                    acqEndIndex = acqStartIndex;
                }

                // Indicate that we've used ALL of the acquisition space for analysis
                boolResult = true;
            }

            // Return that the FFT sizes have been changed in order to obtain the Requested data
            return boolResult;
        }

        private bool ConstrainRequestedFrequencyRange ( IRFInputDataSettings acqDataSettings , double reqCF , double reqSpan , IQData proxyData )
        {
            // Edges are rounded to two decimals, so tiny floating-point differences at the band
            // edges still count as inside. Example: acquired 100 MHz center with 40 MHz span
            // covers 80 to 120 MHz, so a 110 MHz center with 20 MHz span passes.
            var acqStart = Zalrotor.RF.RSA.Shared.RSAMath.Round ( acqDataSettings.CenterFrequency - acqDataSettings.Span / 2 , 2 );
            var acqStop = Zalrotor.RF.RSA.Shared.RSAMath.Round ( acqStart + acqDataSettings.Span , 2 );

            var reqStart = Zalrotor.RF.RSA.Shared.RSAMath.Round ( reqCF - reqSpan / 2 , 2 );

            var reqStop = Zalrotor.RF.RSA.Shared.RSAMath.Round ( reqCF + reqSpan / 2 , 2 );

            return reqStart >= acqStart && reqStop <= acqStop;
        }

        private bool RequestedSameAsAcquisition ( double reqCF , double reqSpan , IRFInputDataSettings acqDataSettings )
        {
            // The center must match exactly, while spans are compared after rounding.
            return reqCF == acqDataSettings.CenterFrequency               && Zalrotor.RF.RSA.Shared.RSAMath.Round ( reqSpan ) == Zalrotor.RF.RSA.Shared.RSAMath.Round ( acqDataSettings.Span );
        }

        private bool AcqSpanLower ( double requestedCF , double requestedSpan , IRFInputDataSettings acqDataSettings )
        {
            // True only when centers round equal and the acquired span is strictly narrower than
            // requested. A wider acquisition goes through the DDC instead.
            return Zalrotor.RF.RSA.Shared.RSAMath.Round ( requestedCF ) == Zalrotor.RF.RSA.Shared.RSAMath.Round ( acqDataSettings.CenterFrequency ) &&
                Zalrotor.RF.RSA.Shared.RSAMath.Round ( acqDataSettings.Span ) <  Zalrotor.RF.RSA.Shared.RSAMath.Round ( requestedSpan );
        }

        private void RequestCenterFrequency ( SourceProxy p )
        {
            source.CenterFrequency.Value = p.CenterFrequency.Value;
            // A center frequency change also moves the next-center hint, so a stale hint cannot
            // send the hardware back to an old frequency.
            source.NextCenterFrequencyHint.Value = p.CenterFrequency.Value;
        }

        private void RequestNextCenterFrequencyHint ( SourceProxy p )
        {
            source.NextCenterFrequencyHint.Value = p.NextCenterFrequencyHint.Value;
        }

        private void RequestDitherControl ( SourceProxy p )
        {
            source.DitherControl.Value = p.DitherControl.Value;
        }

        private void RequestTriggerFreeRun ( SourceProxy p )
        {
            // This does nothing if the source has no trigger settings. The proxy's own trigger
            // settings are assumed to be present.
            if ( source.TriggerSettings != null && source.TriggerSettings.FreeRunModeSetting != null )
            {
                source.TriggerSettings.FreeRunModeSetting.Value = p.TriggerSettings.FreeRunModeSetting.Value;
            }
        }

        private void RequestReferenceLevel ( SourceProxy p )
        {
            source.ReferenceLevel.Value = p.ReferenceLevel.Value;
        }

        private void RequestMultipleAcquisitions ( SourceProxy p )
        {
            source.MultipleAcquisitions.Value = p.MultipleAcquisitions.Value;
        }

        private void RequestSignalPathObject ( SourceProxy p )
        {
            source.SetSignalPathObject ( p.SignalPathInternalObject );

            // Done specially here to prevent infinite reevaluation because it may result in
            // enabling multiple acquisitions - and the accomodator will not get recognized until client's PV
            // gets applied
            SpanAccomodator.Reevaluate ( );
        }

        private void RequestFastFrameEnable ( SourceProxy p )
        {
            // Sources without fast frame support ignore all fast frame requests.
            if ( fastFrame != null )
            {
                fastFrame.Enable.Value = p.Enable.Value;
            }
        }

        private void RequestFastFrameRequestedFrames ( SourceProxy p )
        {
            if ( fastFrame != null )
            {
                fastFrame.RequestedFastFrames.Value = p.RequestedFastFrames.Value;
            }
        }

        private void RequestFastFrameInterval ( SourceProxy p )
        {
            if ( fastFrame != null )
            {
                fastFrame.FastFrameInterval.Value = p.FastFrameInterval.Value;
            }
        }

        private double GetAcquisitionSpanForReanalysis ( SourceProxy p , int rfDataSourceInstance )
        {
            var span = 0.0;

            // Only data source instance 0 is ever asked for by the callers in this class. A
            // missing proxy, record or settings object gives 0, which makes the caller fall back
            // to the requested span.
            var rfp = FindRecordSetProxyForMeasurement ( p.Measurement , rfDataSourceInstance );
            if ( rfp != null )
            {
                var record = rfp.GetReanalysisRecord ( );
                if ( record != null )
                {
                    var dataSettings = record.GetDataSettingsObject ( ) as IRFInputDataSettings;
                    if ( dataSettings != null )
                    {
                        span = dataSettings.Span;
                    }
                }
            }
            return span;
        }

        #endregion




        // Updates the prefilter lengths for the current configuration based on what is
        // available at the board - and the requests that are made by the measurement
        private void ComputePrefilter ( double accomodatedSpan , out double preAcq , out double postAcq )
        {
            // We should use the larger of these two
            int basePreSamples = 0;
            int basePostSamples = 0;

            int startSamples;
            int stopSamples;

            preAcq = 0.0;
            postAcq = 0.0;

            double boardSampleClock;
            double boardMaxSpan;

            var originalCf = source.CenterFrequency.Value;

            double outSampleRate;

            // Prefilter lengths are computed at the hardware's current center and the shared span,
            // because pre and post lengths apply to the single acquisition that all measurements
            // share.
            source.GetSampleFreqAndSpanLimit ( accomodatedSpan , originalCf , out outSampleRate ,
                                                out boardSampleClock , out boardMaxSpan );

            try
            {
                digitalSource.SetSource ( originalCf , boardSampleClock , outSampleRate );
            }
            catch
            {
                // If the DDC cannot be set up for the board, pre and post lengths are both 0.
                return;
            }

            foreach ( SourceProxy pp in proxies )
            {
                IMeasurementInternal measurement = pp.Measurement;

                // Indicates that it is unsupported to call GetPrefilter in this application
                if ( measurement.NumberAcquisitionsNeeded > 1 )
                {
                    if ( !measurement.Primary || measurement.IsOverview )
                    {
                        continue;
                    }
                    // Force a full acquisition that we will throw away
                    basePreSamples = 0;
                    basePostSamples = 0;
                    break;
                }

                // Overview measurements use raw data and add no filter margins.
                if ( !pp.Measurement.IsOverview )
                {
                    try
                    {
                        // Set the center frequency and span of the measurement
                        digitalSource.SetParameters ( pp.CenterFrequency.Value , pp.Span.Value );

                        // Total number of samples resulting in correct start time
                        startSamples = digitalSource.GetRequiredOrigDataLen ( 0 );

                        // Number of warm up samples - calculated from board sample frequency??
                        stopSamples = digitalSource.GetPreChargeSamples ( );

                        // Pre length is the largest warm-up any measurement needs, and post length
                        // the largest remaining filter length, so one acquisition serves every
                        // proxy.
                        basePreSamples = Math.Max ( basePreSamples , stopSamples );
                        basePostSamples = Math.Max ( basePostSamples , ( startSamples - stopSamples ) );
                    }
                    catch
                    {
                        // A DDC failure for any measurement gives up and leaves both lengths at 0.
                        return;
                    }
                }
            }

            // Samples are turned into seconds at the board output rate. Example: 500 samples at
            // 1e6 samples per second give 0.0005 s.
            preAcq = basePreSamples / outSampleRate;
            postAcq = basePostSamples / outSampleRate;
        }

        public void CommitSpanChanges ( double accomodatedSpan )
        {
            // Pre and post lengths are written in one transaction, so observers never see one
            // updated without the other.
            using ( system.ISDB.BeginTransaction ( ) )
            {
                double preLength;
                double postLength;
                ComputePrefilter ( accomodatedSpan , out preLength , out postLength );

                source.PreAcquisitionLength = preLength;
                source.PostAcquisitionLength = postLength;
            }
        }

        #region Logical Record IQ Data Class

        public partial class IQData : IIQData , IUnsynchronizedTrigger
        {
            public IQData ( RFRecordSetCollectionProxy proxy , SourceProxyManager manager , IIQData data )
            {
                m_proxy = proxy;
                m_proxyManager = manager;
                m_iqData = data;
                m_validSettings = true;

                // Yet to compute the trigger positions
                m_triggerPositionValid = false;

                // Initialize the RecordSetProxy's DataSettings
                m_acqSettings = new RFInputDataSettings ( );
            }

            #region IIQData Members

            // Return FFT Data for the given index
            public bool GetData ( int StartIndex , int Count , IQArray array )
            {
                // If no data settings, then we need to generate them and because the measurement
                // may not have been called on to provide settings, it is not our responsibility to check
                // if the measurement was satisfied by the records that are provided.
                if ( m_dataSettings == null || !m_validSettings )
                {
                    // Settings are rebuilt whenever they were marked invalid, so each read retries
                    // the DDC setup after a failure.
                    GetDataSettings ( );
                }

                return m_proxyManager.GetDataSingle ( this , StartIndex , Count , array );
            }

            // Workaround needed to call this method from Python. Python is unaware of the passed parameter's
            // updated value. The work around converts the out parameter to the return value.
            public bool GetData2 ( int StartIndex , int Count , out IQArray array )
            {
                // A new array is always created, so any array the caller held is not reused.
                array = new IQArray ( );
                return GetData ( StartIndex , Count , array );
            }

            #endregion

            public void Dispose ( )
            {
            }

            #region IRecord Members

            public bool RealTime
            {
                get
                {
                    return m_iqData.RealTime;
                }
            }

            public int RecordGroup
            {
                get
                {
                    return m_iqData.RecordGroup;
                }
            }
            public object GetDataSettingsObject ( )
            {
                // If no data settings, then we need to generate them and because the measurement
                // may not have been called on to provide settings, it is not our responsibility to check
                // if the measurement was satisfied by the records that are provided.
                if ( m_dataSettings == null || !m_validSettings )
                {
                    GetDataSettings ( );
                }

                return m_dataSettings;
            }

            public int ID
            {
                get
                {
                    return m_iqData.ID;
                }
                set { }
            }

            public int RecordSetID
            {
                get
                {
                    return m_iqData.RecordSetID;
                }
                set { }
            }

            public IStatusCondition [ ] StatusConditions
            {
                get
                {
                    return m_iqData.StatusConditions;
                }
            }

            public double Length
            {
                get
                {
                    // Make sure we've got the acquisition information
                    GetDataSettingsObject ( );
                    if ( m_dataSettings != null )
                    {
                        if ( m_dataSettings.SamplingFrequency != 0 )
                        {
                            // Length is in seconds at the proxy's sampling frequency, and 0 when
                            // the frequency is 0.
                            return m_dataSettings.AcquisitionSamples / m_dataSettings.SamplingFrequency;
                        }
                    }
                    return 0.0;
                }
            }

            public double PreAcquisitionLength
            {
                get
                {
                    // Make sure we've got the acquisition information
                    GetDataSettingsObject ( );
                    // Unlike Length, the pre and post lengths read as 0 while settings are
                    // invalid.
                    if ( m_validSettings && m_dataSettings != null )
                    {
                        if ( m_dataSettings.SamplingFrequency != 0 )
                        {
                            return m_dataSettings.PreAcquisitionSamples / m_dataSettings.SamplingFrequency;
                        }
                    }
                    return 0.0;
                }
            }

            public double PostAcquisitionLength
            {
                get
                {
                    // Make sure we've got the acquisition information
                    GetDataSettingsObject ( );
                    if ( m_validSettings && m_dataSettings != null )
                    {
                        if ( m_dataSettings.SamplingFrequency != 0 )
                        {
                            return m_dataSettings.PostAcquisitionSamples / m_dataSettings.SamplingFrequency;
                        }
                    }
                    return 0.0;
                }
            }

            public decimal TriggerPosition
            {
                get
                {
                    ComputeTriggerPositions ( );

                    // Trigger position is moved onto the sample grid and measured from the end of
                    // the raw pre-acquisition segment.
                    return m_triggerPositionNearestSample - RSAMath.SafeConvert(m_iqData.PreAcquisitionLength);
                }
            }

            public TimeStamp Timestamp
            {
                get
                {
                    return m_iqData.Timestamp;
                }
            }

            public int FastFrameID
            {
                get { return m_iqData.FastFrameID; }
            }
            
            public int NumberRecordsInFastFrame
            {
                get { return m_iqData.NumberRecordsInFastFrame; }
            }

            public int FastFrameRecordID
            {
                get { return m_iqData.FastFrameRecordID; }
            }

            #endregion

            #region IUnsynchronizedTrigger Members
            public decimal TriggerPositionSubsampleRemainder
            {
                get
                {
                    ComputeTriggerPositions ( );
                    return m_triggerPositionSubsampleRemainder;
                }
            }
            #endregion

            #region Proxy and Record Internal State

            // Returns record set proxy that this record is associated with
            internal RFRecordSetCollectionProxy Proxy
            {
                get
                {
                    return m_proxy;
                }
            }

            // Returns the acquisition data settings
            internal RFInputDataSettings AcqDataSettings
            {
                get
                {
                    return m_acqSettings;
                }
            }

            // Returns the Object that is associated with this data record
            internal RFInputDataSettings ProxyDataSettings
            {
                get
                {
                    return m_dataSettings;
                }
            }

            // Returns this records number, this number can be used to identify this record in the source's
            // record collection
            internal int RecordNumber
            {
                get
                {
                    return m_iqData.ID;
                }
            }

            // Return the source data settings
            internal IIQData SourceData
            {
                get
                {
                    return m_iqData;
                }
            }

            internal bool UseAcqSettings
            {
                get
                {
                    return m_useAcqSettings;
                }
                set
                {
                    // Choosing raw or DDC mode always counts as having valid settings.
                    m_useAcqSettings = value;
                    m_validSettings = true;
                }
            }

            internal bool ValidSettings
            {
                get
                {
                    return m_validSettings;
                }
                set
                {
                    // Invalid settings also clear raw mode, so reads cannot bypass the checks on
                    // stale flags.
                    m_validSettings = value;
                    if ( !m_validSettings )
                    {
                        m_useAcqSettings = false;
                    }
                }
            }

            #endregion

            #region Internal Class Methods

            // For Trigger Position Calcs
            // Computing the actual amount of time is really tricky
            // we need to compute the nearest sample, and then the amount of time from the zero index of the trace.
            // Nearest sample may require same amount of adjustments made on SetupDataSettings
            // Then this trigger position is fudged slightly by some amount of subsample OR additional sample(s) for our measurements,
            // this will cause the trace to shift by this amount.
            private void ComputeTriggerPositions ( )
            {
                if ( !m_triggerPositionValid )
                {
                    var dataSettings = m_iqData.GetDataSettingsObject ( ) as IRFInputDataSettings;
                    var sampleFrequency = RSAMath.SafeConvert ( dataSettings.SamplingFrequency );
                    try
                    {
                        // the number of samples is the number you get with division
                        var samples = RSAMath.RoundInt ( m_iqData.TriggerPosition * sampleFrequency );

                        // pull it out as exact nearest sample time
                        m_triggerPositionNearestSample = ( decimal ) samples / sampleFrequency;

                        // This is the amount of time that we should move the trace over
                        m_triggerPositionSubsampleRemainder = m_iqData.TriggerPosition - m_triggerPositionNearestSample;
                    }
                    catch
                    {
                        // If the conversion fails, for example at a zero sampling frequency, the
                        // raw trigger time is used with no subsample shift.
                        m_triggerPositionNearestSample = m_iqData.TriggerPosition;
                        m_triggerPositionSubsampleRemainder = 0.0m;
                    }
                    // Computed once per record and cached. Later changes to the source record's
                    // trigger are not picked up.
                    m_triggerPositionValid = true;
                }
            }

            // If measurements ask for GetData() or PreAcquisition, we create a DataSettings object to hold the corrected settings.
            private bool GetDataSettings ( )
            {
                // Create a new one to hold.
                m_dataSettings = new RFInputDataSettings ( );

                // Compute the data settings from the acquisition settings for the Proxy.
                return m_proxyManager.GetDataSettingsObject ( this );
            }

            #endregion

            private RFRecordSetCollectionProxy m_proxy;
            private SourceProxyManager m_proxyManager;
            private RFInputDataSettings m_dataSettings;
            private IIQData m_iqData;

            // contains this records data settings - contains the record as it is stored in the instrument without any
            // postprocessing
            private RFInputDataSettings m_acqSettings;
            private bool m_useAcqSettings;
            private bool m_validSettings;

            // Trigger position members
            private bool m_triggerPositionValid;
            private decimal m_triggerPositionNearestSample = -1;
            private decimal m_triggerPositionSubsampleRemainder;
        }
        #endregion

        #region Logical RecordSet Class

        private class RecordSetProxy : IRecordSet
        {
            public RecordSetProxy ( RFRecordSetCollectionProxy proxy , SourceProxyManager manager , IRecordSet sourceRecordSet )
            {
                m_proxy = proxy;
                m_manager = manager;
                m_recordSet = sourceRecordSet;
            }

            public int Size
            {
                get
                {
                    return m_recordSet.Size;
                }
            }

            public int NumRecords
            {
                get
                {
                    return m_recordSet.NumRecords;
                }
            }

            public IRecord GetRecord ( int recordNumber )
            {
                return m_manager.GetRecord ( m_proxy , m_recordSet , recordNumber );
            }

            public IRecord GetLatestRecord ( )
            {
                // An empty record set passes -1 as the record number to the underlying set.
                return m_manager.GetRecord ( m_proxy , m_recordSet , ( m_recordSet.NumRecords - 1 ) );
            }

            public int ID
            {
                get
                {
                    return m_recordSet.ID;
                }
            }

            public string MeasurementId
            {
                get
                {
                    return m_recordSet.MeasurementId;
                }
            }

            #region Private members

            private RFRecordSetCollectionProxy m_proxy;
            private SourceProxyManager m_manager;
            private IRecordSet m_recordSet;
            #endregion

            public void Dispose ( )
            {
            }
        }
        #endregion // Logical RecordSet Class

        #region Private Variables

        // A way to find the right SourceProxyManager
        private static ListDictionary s_instances = new ListDictionary ( );

        // list of source proxies
        private ArrayList proxies = new ArrayList ( );
        /// <summary>
        /// Record-set proxies are kept apart from measurement proxies and are not removed by
        /// Dispose.
        /// </summary>
        private ArrayList recordSetProxies = new ArrayList ( );

        // The RSASystem
        private IRSASystem system;

        // The source settings used to create this Proxy Manager
        private IRFInputSourceSettings source;
        private ISourceSettingsInternal sourceInternal;
        private IFastFrame fastFrame;

        // Holds the identifier of the active measurement 
        private String active = null;

        // Points to the active measurement object
        private IMeasurement activeMeasurement = null;

        // The span accomodator for this source and this analysis instance
        private SpanAccomodation m_spanAccomodator;

        // Digital Filter for carving out hardware acquisition to received values and pushing data through measurement's filter
        private DigitalSourceMCpp digitalSource;

        // buffer for transferring data from the hardware without copying data to C# world
        private IQArray acqIQ;

        // Source Id to Find in this source the correct Fast Frame and Record
        private Identifier sourceId = Identifier.Empty;

        #region Reanalysis Variables

        private int m_reanalysisRecordsetId = -1;   // Reanalysis recordsetid for this source
        private int m_reanalysisRecordId = -1;      // Reanalysis recordid for this source

        #endregion
        #endregion

        #region Status Reporting Variables

        // The RSA System's global status condition Manager
        private IStatusConditionsManager statusManager;

        #endregion

        #region Destructor
        static private int s_nextUniqueId = 0;

        public void Dispose ( )
        {
            if ( m_spanAccomodator != null )
            {
                m_spanAccomodator.CommitOccurred -= new SpanAccomodation.DoubleDelegate ( CommitSpanChanges );
            }
            // Each RemoveProxy call takes the first entry out of the list, so the loop ends once
            // every measurement proxy has been removed and disposed.
            while ( proxies.Count > 0 )
            {
                RemoveProxy ( proxies [ 0 ] as SourceProxy );
            }
        }
        #endregion

        int m_aUniqueId;
    }
}
