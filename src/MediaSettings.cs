namespace ValroDor
{
    // The LibVLC options a camera stream is played with.
    public class MediaSettings
    {
        public int Network_Caching;
        public bool Rtsp_Tcp;

        public void Load_RTSP_Settings()
        {
            Network_Caching = 300;
            Rtsp_Tcp = true;
        }

        public string[] RTSP_Settings()
        {
            return new[] { ":network-caching=" + Network_Caching, Rtsp_Tcp ? ":rtsp-tcp" : ":no-rtsp-tcp" };
        }
    }
}
