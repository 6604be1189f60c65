/*
 * Creates one shared LibVLC and MediaPlayer on the first GetMediaPlayer call and returns that same
 * player on later calls; _libVLC stays null until that first call.
 */
using System;
using LibVLCSharp.Shared;

namespace ValroDor
{
    // The tour player's shared LibVLC player and where its clips are.
    public static class RarkTower
    {
        public static LibVLC _libVLC;
        static MediaPlayer mediaPlayer;
        public static string BasePathVideos = AppDomain.CurrentDomain.BaseDirectory;
        public static string BaseCamera = "Camera/";
        public static int tripAutoCloseCamera;

        public static MediaPlayer GetMediaPlayer()
        {
            if (mediaPlayer == null)
            {
                // LibVLCSharp needs Core.Initialize to load the native library before any LibVLC
                // is constructed.
                Core.Initialize();
                _libVLC = new LibVLC();
                mediaPlayer = new MediaPlayer(_libVLC);
            }
            return mediaPlayer;
        }
    }
}
