using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// ListView that paints through a back buffer, so frequently refreshed lists do not flicker.
    /// </summary>
    public class DoubleBufferedListView : ListView
    {
        public DoubleBufferedListView()
        {
            DoubleBuffered = true;
        }
    }
}
