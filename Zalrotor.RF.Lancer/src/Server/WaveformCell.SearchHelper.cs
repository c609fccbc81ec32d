using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.RSA.Server
{
    public partial class WaveformCell
    {
        /// <summary>The marker peak search used on this trace.</summary>
        public IFeatureSearch SearchHelper { get; set; }
    }
}
