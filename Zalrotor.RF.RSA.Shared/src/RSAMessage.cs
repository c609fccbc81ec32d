namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Window message values (Win32) that the views look at.
    /// </summary>
    public static class RSAMessage
    {
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_NCLBUTTONUP = 0x00A2;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_PARENTNOTIFY = 0x0210;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int HTCAPTION = 2;
        public const int SC_CLOSE = 0xF060;
    }
}
