using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    public partial class SourceProxyManager
    {
        public partial class IQData
        {
            /// <summary>The same samples as GetData, in double precision.</summary>
            public bool GetDoubleData(int StartIndex, int Count, IQDoubleArray array)
            {
                IQArray single = new IQArray(Count);
                bool ok = GetData(StartIndex, Count, single);
                // The output count follows what GetData delivered rather than Count. The samples
                // are copied even when GetData returns false.
                array.Count = single.Count;
                for (int i = 0; i < single.Count; i++)
                {
                    IQDouble v;
                    v.I = single[i].I;
                    v.Q = single[i].Q;
                    array[i] = v;
                }
                return ok;
            }

            public bool GetDoubleData2(int StartIndex, int Count, out IQDoubleArray array)
            {
                // Gives callers a freshly allocated array to fill instead of having them pass one
                // in.
                array = new IQDoubleArray();
                return GetDoubleData(StartIndex, Count, array);
            }
        }
    }
}
