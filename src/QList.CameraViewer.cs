/*
 * Drives a two-camera video viewer. Each start path (Camera1/Camera2 _Clicked, _Start,
 * Camera2_Swipe and Camera2_Switch) first shows one VideoView and the activity spinner on the main
 * thread and waits 200 ms. It then resumes that view's MediaPlayer or creates one streaming RTSP
 * from the matching address Entry, and starts a two-second Device.StartTimer poll that hides the
 * spinner and stops once IsPlaying is true. Read_Configuration downloads a text configuration over
 * HTTP and rewrites both address Entries from the row whose Sr is 1. Close_Clicked stops both
 * players, pops the modal page and completes tcs so an awaiting caller can resume. VideoView0
 * pairs with address_Entry_1, and VideoView1 pairs with address_Entry_2.
 */
using System;
using System.Net;
using System.Text;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO.IsolatedStorage;
using LibVLCSharp.Shared;
using LibVLCSharp.Forms.Shared;

namespace ValroDor
{
    public partial class QList : ContentPage
    {
        private sealed partial class CameraViewer
        {
            /// <summary>
            /// Shared spinner: every _Show method and Loading_Show turn it on, and every _Loaded
            /// method and Loading_Hide turn it off.
            /// </summary>
            public ActivityIndicator activity;
            public VideoView VideoView0;
            public VideoView VideoView1;
            public Entry address_Entry_1;
            /// <summary>
            /// The single LibVLC instance that every MediaPlayer and Media in this class is created
            /// from.
            /// </summary>
            public LibVLC _libvlc;
            /// <summary>
            /// Set by Camera1_Check, Camera1_Start_Check, Camera2_Swipe_Check and
            /// Camera2_Switch_Check. It is reset to false on each tick and is true only when that
            /// tick saw the player running.
            /// </summary>
            public bool Playing_1;
            public Entry address_Entry_2;
            public bool Playing_2;
            public INavigation navigation;
            /// <summary>
            /// Completed with null by Close_Clicked; its IsCompleted state also blocks a second
            /// close.
            /// </summary>
            public TaskCompletionSource<string> tcs;
            /// <summary>
            /// Host part of the camera address taken from the Sr=1 configuration row; the ports are
            /// appended separately for each camera.
            /// </summary>
            public string Updated_IP;

            internal async void Camera1_Clicked(object s, EventArgs e)
            {
                // Queues the view switch and spinner onto the UI thread; the 200 ms delay below
                // gives that queued work a chance to run before playback starts.
                Device.BeginInvokeOnMainThread(Camera1_Show);
                await Task.Delay(200);
                // An existing player is reused and only resumed, so the URL is built from
                // address_Entry_1 only the first time; later edits to the Entry have no effect
                // while this player exists.
                if (VideoView0.MediaPlayer != null)
                {
                    if (!VideoView0.MediaPlayer.IsPlaying) { VideoView0.MediaPlayer.Play(); }
                }
                else
                {
                    string url = "rtsp://admin:CAMERA_PASSWORD@" + address_Entry_1.Text + "/cam/realmonitor?channel=1&subtype=1";
                    VideoView0.MediaPlayer = new MediaPlayer(_libvlc);
                    VideoView0.MediaPlayer.Play(new Media(_libvlc, url, FromType.FromLocation));
                }
                // Each call starts a new poll. Returning true from Camera1_Check keeps it firing
                // every two seconds, and returning false ends it, so a stream that never plays
                // keeps it alive.
                Device.StartTimer(new TimeSpan(0, 0, 2), Camera1_Check);
            }

            internal async void Camera1_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
                VideoView0.IsEnabled = true;
                VideoView1.IsEnabled = false;
                VideoView1.IsVisible = false;
                VideoView0.IsVisible = true;
            }

            /// <summary>
            /// Timer callback: returns false to stop the poll once playback is seen, and true while
            /// the player is missing or not yet playing.
            /// </summary>
            internal bool Camera1_Check()
            {
                if (VideoView0.MediaPlayer != null)
                {
                    Playing_1 = false;
                    if (VideoView0.MediaPlayer.IsPlaying)
                    {
                        // The spinner is hidden through the main thread because this callback
                        // changes UI controls.
                        Device.BeginInvokeOnMainThread(Camera1_Loaded);
                        Playing_1 = true;
                    }
                    if (Playing_1) { return false; }
                    return true;
                }
                return true;
            }

            internal async void Camera1_Loaded()
            {
                activity.IsEnabled = false; activity.IsRunning = false; activity.IsVisible = false;
            }

            internal async void Camera2_Clicked(object s, EventArgs e)
            {
                // Mirror of Camera1_Clicked for VideoView1 and address_Entry_2; it leaves
                // VideoView0's player running.
                Device.BeginInvokeOnMainThread(Camera2_Show);
                await Task.Delay(200);
                if (VideoView1.MediaPlayer != null)
                {
                    if (!VideoView1.MediaPlayer.IsPlaying) { VideoView1.MediaPlayer.Play(); }
                }
                else
                {
                    string url = "rtsp://admin:CAMERA_PASSWORD@" + address_Entry_2.Text + "/cam/realmonitor?channel=1&subtype=1";
                    VideoView1.MediaPlayer = new MediaPlayer(_libvlc);
                    VideoView1.MediaPlayer.Play(new Media(_libvlc, url, FromType.FromLocation));
                }
                Device.StartTimer(new TimeSpan(0, 0, 2), Camera2_Check);
            }

            internal async void Camera2_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
                VideoView1.IsEnabled = true;
                VideoView0.IsEnabled = false;
                VideoView0.IsVisible = false;
                VideoView1.IsVisible = true;
            }

            /// <summary>
            /// Same stop/continue rule as Camera1_Check, but it tracks VideoView1 through
            /// Playing_2.
            /// </summary>
            internal bool Camera2_Check()
            {
                if (VideoView1.MediaPlayer != null)
                {
                    Playing_2 = false;
                    if (VideoView1.MediaPlayer.IsPlaying)
                    {
                        Device.BeginInvokeOnMainThread(Camera2_Loaded);
                        Playing_2 = true;
                    }
                    if (Playing_2) { return false; }
                    return true;
                }
                return true;
            }

            internal async void Camera2_Loaded()
            {
                activity.IsEnabled = false; activity.IsRunning = false; activity.IsVisible = false;
            }

            internal async void Close_Clicked(object s, EventArgs e)
            {
                // A completed tcs means the viewer already closed, so a repeated tap does nothing.
                if (tcs.Task.IsCompleted) { return; }
                ((Button)s).IsEnabled = false;
                // Players are stopped before the page is popped, and the null check skips a camera
                // that was never opened.
                if (VideoView0.MediaPlayer != null) { VideoView0.MediaPlayer.Stop(); }
                if (VideoView1.MediaPlayer != null) { VideoView1.MediaPlayer.Stop(); }
                await navigation.PopModalAsync();
                // The result is set only after PopModalAsync finishes, so the awaiting caller
                // resumes with the page already gone.
                tcs.TrySetResult(null);
            }

            internal void Loading_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
            }

            /// <summary>
            /// Returns false once the download and parse finish, and true only when a WebException
            /// is thrown. This matches the Device.StartTimer convention, where true repeats the
            /// callback.
            /// </summary>
            internal bool Read_Configuration()
            {
                try
                {
                    // Slot 0 holds the Sr value and slot 1 holds the IP_Address value of the row
                    // being examined.
                    string[] CONFIG = new string[2];
                    MyWebClient myclient = new MyWebClient();
                    var url = "http://parking-server.example/carpark/Read_Configuration.php";
                    byte[] bpath = myclient.DownloadData(url);

                    UTF8Encoding utf8_encoding = new UTF8Encoding();
                    string[] data1 = myclient.DownloadString(url).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    string decodedString = utf8_encoding.GetString(bpath);

                    // Without the " ** " marker nothing is parsed, but the spinner is still hidden
                    // and false is returned.
                    if (decodedString.IndexOf(" ** ") > -1)
                    {
                        // Keeps everything from the marker onward (the marker included), removes
                        // the "[Configuration] -" prefixes and splits on "<br>" into one entry per
                        // row.
                        string all_rows = decodedString.Substring(decodedString.IndexOf(" ** "));
                        all_rows = all_rows.Replace("[Configuration] -", "");
                        string[] sep = new string[] { "<br>" };
                        string[] configRows = all_rows.Split(sep, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = CONFIG.Length - 1; i >= 0; i--) { CONFIG[i] = "*"; }
                        foreach (string configRow in configRows)
                        {
                            // A row qualifies if it mentions either key, and both fields are then
                            // extracted with midReturn between the literal delimiters shown.
                            if ((configRow.Contains("Sr")) || (configRow.Contains("IP_Address")))
                            {
                                CONFIG[0] = midReturn(configRow, "Sr=", "- IP_Address="); CONFIG[0] = CONFIG[0].Replace("=", "");
                                // The '-' and '=' characters left around the IP value by the
                                // delimiters are stripped.
                                CONFIG[1] = midReturn(configRow, "- IP_Address=", "-&"); CONFIG[1] = CONFIG[1].Replace("=", ""); CONFIG[1] = CONFIG[1].Replace("-", "");
                                // Only a row whose Sr is 1 changes the addresses; when several
                                // such rows exist, the last one wins.
                                if (CONFIG[0].Trim() == "1")
                                {
                                    Updated_IP = CONFIG[1].Trim();
                                    // Camera 1 uses port 2081 and camera 2 uses port 2082 on the
                                    // same host; for example, Updated_IP "H" gives "H:2081" and
                                    // "H:2082".
                                    address_Entry_1.Text = Updated_IP + ":2081";
                                    address_Entry_2.Text = Updated_IP + ":2082";
                                }
                            }
                        }
                    }
                    // Runs only when no WebException occurred; on failure the spinner stays
                    // visible.
                    Device.BeginInvokeOnMainThread(Loading_Hide);
                    return false;
                }
                catch (WebException)
                {
                    return true;
                }
            }

            internal void Loading_Hide()
            {
                activity.IsEnabled = false; activity.IsRunning = false; activity.IsVisible = false;
            }

            /// <summary>
            /// Same flow as Camera1_Clicked without event arguments, polling with
            /// Camera1_Start_Check instead.
            /// </summary>
            internal async void Camera1_Start()
            {
                Device.BeginInvokeOnMainThread(Camera1_Start_Show);
                await Task.Delay(200);
                if (VideoView0.MediaPlayer != null)
                {
                    if (!VideoView0.MediaPlayer.IsPlaying) { VideoView0.MediaPlayer.Play(); }
                }
                else
                {
                    string url = "rtsp://admin:CAMERA_PASSWORD@" + address_Entry_1.Text + "/cam/realmonitor?channel=1&subtype=1";
                    VideoView0.MediaPlayer = new MediaPlayer(_libvlc);
                    VideoView0.MediaPlayer.Play(new Media(_libvlc, url, FromType.FromLocation));
                }
                // Camera1_Start_Check ends the poll only after the player reports IsPlaying.
                Device.StartTimer(new TimeSpan(0, 0, 2), Camera1_Start_Check);
            }

            internal void Camera1_Start_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
                VideoView0.IsEnabled = true;
                VideoView1.IsEnabled = false;
                VideoView0.IsVisible = true;
                VideoView1.IsVisible = false;
            }

            internal bool Camera1_Start_Check()
            {
                if (VideoView0.MediaPlayer != null)
                {
                    Playing_1 = false;
                    if (VideoView0.MediaPlayer.IsPlaying)
                    {
                        Device.BeginInvokeOnMainThread(Camera1_Start_Loaded);
                        Playing_1 = true;
                    }
                    if (Playing_1) { return false; }
                    return true;
                }
                return true;
            }

            internal void Camera1_Start_Loaded()
            {
                activity.IsEnabled = false; activity.IsRunning = false; activity.IsVisible = false;
            }

            /// <summary>
            /// Same flow as Camera2_Clicked without event arguments; VideoView0's player is not
            /// touched.
            /// </summary>
            internal async void Camera2_Start()
            {
                Device.BeginInvokeOnMainThread(Camera2_Start_Show);
                await Task.Delay(200);
                if (VideoView1.MediaPlayer != null)
                {
                    if (!VideoView1.MediaPlayer.IsPlaying) { VideoView1.MediaPlayer.Play(); }
                }
                else
                {
                    string url = "rtsp://admin:CAMERA_PASSWORD@" + address_Entry_2.Text + "/cam/realmonitor?channel=1&subtype=1";
                    VideoView1.MediaPlayer = new MediaPlayer(_libvlc);
                    VideoView1.MediaPlayer.Play(new Media(_libvlc, url, FromType.FromLocation));
                }
                Device.StartTimer(new TimeSpan(0, 0, 2), Camera2_Start_Check);
            }

            internal void Camera2_Start_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
                VideoView1.IsEnabled = true;
                VideoView0.IsEnabled = false;
                VideoView0.IsVisible = false;
                VideoView1.IsVisible = true;
            }

            /// <summary>
            /// Stops the poll once VideoView1 is playing and keeps it running while the player is
            /// absent or still connecting.
            /// </summary>
            internal bool Camera2_Start_Check()
            {
                if (VideoView1.MediaPlayer != null)
                {
                    Playing_2 = false;
                    if (VideoView1.MediaPlayer.IsPlaying)
                    {
                        Device.BeginInvokeOnMainThread(Camera2_Start_Loaded);
                        Playing_2 = true;
                    }
                    if (Playing_2) { return false; }
                    return true;
                }
                return true;
            }

            internal void Camera2_Start_Loaded()
            {
                activity.IsEnabled = false; activity.IsRunning = false; activity.IsVisible = false;
            }

            /// <summary>
            /// Unlike Camera2_Start, this pauses camera 1 before playing camera 2, so only the
            /// visible stream keeps decoding.
            /// </summary>
            internal async void Camera2_Swipe()
            {
                Device.BeginInvokeOnMainThread(Camera2_Swipe_Show);
                await Task.Delay(200);
                // Pause keeps VideoView0's player, so a later Camera1 path resumes it with Play
                // instead of reopening the URL.
                if (VideoView0.MediaPlayer != null && VideoView0.MediaPlayer.IsPlaying) { VideoView0.MediaPlayer.Pause(); }
                if (VideoView1.MediaPlayer != null)
                {
                    if (!VideoView1.MediaPlayer.IsPlaying) { VideoView1.MediaPlayer.Play(); }
                }
                else
                {
                    string url = "rtsp://admin:CAMERA_PASSWORD@" + address_Entry_2.Text + "/cam/realmonitor?channel=1&subtype=1";
                    VideoView1.MediaPlayer = new MediaPlayer(_libvlc);
                    VideoView1.MediaPlayer.Play(new Media(_libvlc, url, FromType.FromLocation));
                }
                // Polls until VideoView1 plays, then hides the spinner.
                Device.StartTimer(new TimeSpan(0, 0, 2), Camera2_Swipe_Check);
            }

            internal void Camera2_Swipe_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
                VideoView1.IsEnabled = true;
                VideoView0.IsEnabled = false;
                VideoView0.IsVisible = false;
                VideoView1.IsVisible = true;
            }

            /// <summary>
            /// Tracks VideoView1 but writes Playing_1, the same field the camera 1 checks use.
            /// </summary>
            internal bool Camera2_Swipe_Check()
            {
                if (VideoView1.MediaPlayer != null)
                {
                    Playing_1 = false;
                    if (VideoView1.MediaPlayer.IsPlaying)
                    {
                        Device.BeginInvokeOnMainThread(Camera2_Swipe_Loaded);
                        Playing_1 = true;
                    }
                    if (Playing_1) { return false; }
                    return true;
                }
                return true;
            }

            internal void Camera2_Swipe_Loaded()
            {
                activity.IsEnabled = false; activity.IsRunning = false; activity.IsVisible = false;
            }

            /// <summary>
            /// Same steps as Camera2_Swipe: it hides and pauses camera 1, then resumes or opens
            /// camera 2 from address_Entry_2.
            /// </summary>
            internal async void Camera2_Switch()
            {
                Device.BeginInvokeOnMainThread(Camera2_Switch_Show);
                await Task.Delay(200);
                if (VideoView0.MediaPlayer != null && VideoView0.MediaPlayer.IsPlaying) { VideoView0.MediaPlayer.Pause(); }
                if (VideoView1.MediaPlayer != null)
                {
                    if (!VideoView1.MediaPlayer.IsPlaying) { VideoView1.MediaPlayer.Play(); }
                }
                else
                {
                    string url = "rtsp://admin:CAMERA_PASSWORD@" + address_Entry_2.Text + "/cam/realmonitor?channel=1&subtype=1";
                    VideoView1.MediaPlayer = new MediaPlayer(_libvlc);
                    VideoView1.MediaPlayer.Play(new Media(_libvlc, url, FromType.FromLocation));
                }
                Device.StartTimer(new TimeSpan(0, 0, 2), Camera2_Switch_Check);
            }

            internal void Camera2_Switch_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
                VideoView1.IsEnabled = true;
                VideoView0.IsEnabled = false;
                VideoView0.IsVisible = false;
                VideoView1.IsVisible = true;
            }

            /// <summary>
            /// Returns false as soon as VideoView1 reports IsPlaying, which ends the two-second
            /// poll and hides the spinner.
            /// </summary>
            internal bool Camera2_Switch_Check()
            {
                if (VideoView1.MediaPlayer != null)
                {
                    Playing_1 = false;
                    if (VideoView1.MediaPlayer.IsPlaying)
                    {
                        Device.BeginInvokeOnMainThread(Camera2_Switch_Loaded);
                        Playing_1 = true;
                    }
                    if (Playing_1) { return false; }
                    return true;
                }
                return true;
            }

            internal void Camera2_Switch_Loaded()
            {
                activity.IsEnabled = false; activity.IsRunning = false; activity.IsVisible = false;
            }
        }

       
    }
}
