/*
 * Builds the layout of one analysis type from its description, the measurement views that exist
 * and the acquisition sources available. A source is accepted when the analysis lists no
 * compatible source types, or when it lists the source's type. Each accepted source contributes
 * its type, and each distinct data source type across the accepted sources gets one data stream.
 * Every stream carries all of the given views. Only instance 0 of a data source maps to a stream,
 * and all lookups are index searches over the stream array built once in the constructor.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// How an analysis type is put together: the acquisition sources it takes, and one data stream
    /// (instance 0) per data source type of those sources, each feeding every measurement view.
    /// </summary>
    public class AnalysisConfiguration : IAnalysisConfiguration
    {
        private IAnalysisInformation m_info;
        private IMeasurementViewInformation[] m_views;
        private string[] m_acqSourceTypes;
        private DataStream[] m_streams;

        public AnalysisConfiguration(IAnalysisInformation info, IMeasurementViewInformation[] views, IAcquisitionSourceInformation[] sources)
        {
            m_info = info;
            m_views = views;
            List<string> acq = new List<string>();
            List<DataStream> streams = new List<DataStream>();
            foreach (IAcquisitionSourceInformation src in sources)
            {
                // A null or empty CompatibleSourceTypes list accepts every source.
                if (info.CompatibleSourceTypes != null && info.CompatibleSourceTypes.Length > 0 && Array.IndexOf(info.CompatibleSourceTypes, src.SourceType) < 0)
                {
                    continue;
                }
                // The type is added once per accepted source, so two sources of one type list it
                // twice.
                acq.Add(src.SourceType);
                foreach (IDataSourceInformation ds in src.SupportedDataSources)
                {
                    // Streams are matched on their single data source type, so each type gets one
                    // stream, in order of first appearance across sources.
                    if (!streams.Exists(s => s.DataSourceTypes[0] == ds.SourceType))
                    {
                        DataStream stream = new DataStream();
                        stream.DataSourceTypes = new string[] { ds.SourceType };
                        // Every stream holds the same views array reference that was passed in.
                        stream.MeasurementViews = views;
                        streams.Add(stream);
                    }
                }
            }
            m_acqSourceTypes = acq.ToArray();
            m_streams = streams.ToArray();
        }

        public IMeasurementViewInformation[] AssignedMeasurementViews { get { return m_views; } }
        public bool DefaultAnalysis { get { return m_info.Default; } }
        public string[] AcqSourceTypes { get { return m_acqSourceTypes; } }
        public string[] DataSourceTypes { get { return Array.ConvertAll(m_streams, s => s.DataSourceTypes[0]); } }
        public DataStream[] DataStreams { get { return m_streams; } }
        /// <summary>
        /// Because each stream is instance 0 of a distinct type, this is simply the stream count.
        /// </summary>
        public int MaxDataSourceInstances { get { return m_streams.Length; } }

        public string[] DefaultSourceTypes
        {
            // Falls back to every accepted acquisition source type when the analysis names no
            // default source types.
            get { return (m_info.DefaultSourceTypes != null && m_info.DefaultSourceTypes.Length > 0) ? m_info.DefaultSourceTypes : m_acqSourceTypes; }
        }

        public int GetDataStreamIndexForDataSource(string dataSourceType, int instance)
        {
            // Any instance other than 0, and any unknown type, gives -1.
            return instance == 0 ? Array.FindIndex(m_streams, s => Array.IndexOf(s.DataSourceTypes, dataSourceType) >= 0) : -1;
        }

        /// <summary>
        /// Since every stream carries all the views, this returns either every stream index or
        /// none. For example, with 3 streams and a known measurement it returns [0, 1, 2].
        /// </summary>
        public int[] GetDataStreamIndicesForMeasurement(string measurementId)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < m_streams.Length; i++)
            {
                if (Array.Exists(m_streams[i].MeasurementViews, v => v.MeasurementIdentifier == measurementId))
                {
                    indices.Add(i);
                }
            }
            return indices.ToArray();
        }

        /// <summary>
        /// An out-of-range index returns false with a null type. The instance is always 0.
        /// </summary>
        public bool GetDataStreamInformation(int dataStreamIndex, out string dataSourceType, out int instance)
        {
            bool known = dataStreamIndex >= 0 && dataStreamIndex < m_streams.Length;
            dataSourceType = known ? m_streams[dataStreamIndex].DataSourceTypes[0] : null;
            instance = 0;
            return known;
        }

        public void GetDataStreamForAnalysisTiming(out string dataSourceType)
        {
            // The first stream's data source type drives analysis timing; it is null when there
            // are no streams.
            dataSourceType = m_streams.Length > 0 ? m_streams[0].DataSourceTypes[0] : null;
        }
    }
}
