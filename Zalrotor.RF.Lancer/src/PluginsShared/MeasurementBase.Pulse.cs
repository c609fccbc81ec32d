using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract partial class MeasurementBase
    {
        AvailableMarkerCapabilities m_markerSearchSupport = AvailableMarkerCapabilities.All;

        /// <summary>What the markers may do on this measurement's traces from now on.</summary>
        protected void SetMarkerSearchSupport(AvailableMarkerCapabilities capabilities)
        {
            m_markerSearchSupport = capabilities;
        }

        /// <summary>
        /// As GetIQDataFromRecordset; first and last tell whether the record starts and ends an
        /// analysis (a record set is one whole analysis).
        /// </summary>
        protected IIQData GetIQDataFromRecordset(IRecordSetCollection recordSets, IRecordInformation recordInfo, bool recordSet, double span, out bool first, out bool last)
        {
            int recordSetId, recordId;
            bool multiAcq, cantGet;
            first = last = true;
            if (!recordSet && recordInfo != null)
            {
                recordInfo.GetRecordInformation(out recordSetId, out recordId, out multiAcq, out cantGet, out first, out last);
            }
            return GetIQDataFromRecordset(recordSets, recordInfo, recordSet, span);
        }
    }
}
