// Stand-in for the oscilloscope host's GPIB API (beltara.api.gpib): the scope answers its own
// identification and refuses every option query (no option is ever reported as enabled).
namespace beltara.api.gpib
{
    public class InstGpibBus
    {
        public InstGpibBus(int board)
        {
        }

        public void gpibClose()
        {
        }
    }

    public class GpibDevice
    {
        public GpibDevice(InstGpibBus bus, int primaryAddress)
        {
        }

        public void send(string command)
        {
        }

        public string getReplyForQuery(string query)
        {
            if (query.Trim().ToUpperInvariant() == "*IDN?")
                return "BELTARA,STANDIN,SN000000,1.0";
            return "0";
        }
    }
}
