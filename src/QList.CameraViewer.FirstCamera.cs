/*
 * Switches a two-view camera display to the first camera. It shows a busy indicator, pauses the
 * second view's player if it is playing, then resumes or creates a LibVLC player on the first view
 * that streams an RTSP address built from address_Entry_1's text. A two-second repeating timer
 * then polls that player until it reports playing; at that point it hides the indicator on the
 * main thread and stops. The "Again" methods repeat the same sequence step for step, and both
 * pollers write the shared Playing_2 flag.
 */
using LibVLCSharp.Shared;
using Xamarin.Forms;
using System.Threading.Tasks;
using System;
using System.Net;

namespace ValroDor
{
	public partial class QList : ContentPage
	{
        private sealed partial class CameraViewer
        {
            /// <summary>
            /// Turns off the busy indicator's enabled, running and visible states together.
            /// </summary>
            internal void HideActivity()
            {
                activity.IsEnabled = false;
                activity.IsRunning = false;
                activity.IsVisible = false;
            }

            /// <summary>
            /// Queues the view switch, waits, makes sure only the first view's player runs, then
            /// starts polling until playback begins.
            /// </summary>
            internal async void ShowFirstCamera()
            {
                Device.BeginInvokeOnMainThread(PrepareFirstCamera);
                // The UI switch is only queued, so this pause gives it a chance to run before
                // playback is touched.
                await Task.Delay(200);
                // Pausing rather than disposing keeps the second player so it can resume later
                // without reconnecting.
                if (VideoView1.MediaPlayer != null && VideoView1.MediaPlayer.IsPlaying)
                {
                    VideoView1.MediaPlayer.Pause();
                }
                // An existing player is reused and only restarted when stopped. A player is built
                // only on the first call.
                if (VideoView0.MediaPlayer != null)
                {
                    if (!VideoView0.MediaPlayer.IsPlaying)
                    {
                        VideoView0.MediaPlayer.Play();
                    }
                }
                else
                {
                    // The host part comes straight from the entry text; an empty entry yields an
                    // address with no host.
                    string s = "rtsp://admin:PASSWORD_PLACEHOLDER@" + address_Entry_1.Text + "/cam/realmonitor?channel=1&subtype=1";
                    VideoView0.MediaPlayer = new MediaPlayer(_libvlc);
                    VideoView0.MediaPlayer.Play(new Media(_libvlc, s, FromType.FromLocation));
                }
                // The timer repeats every two seconds while the callback returns true.
                Device.StartTimer(new TimeSpan(0, 0, 2), CheckFirstCameraPlaying);
            }

            /// <summary>
            /// Shows the busy indicator and makes the first view the only enabled, visible one.
            /// </summary>
            internal void PrepareFirstCamera()
            {
                activity.IsEnabled = true;
                activity.IsRunning = true;
                activity.IsVisible = true;
                VideoView0.IsEnabled = true;
                VideoView1.IsEnabled = false;
                VideoView1.IsVisible = false;
                VideoView0.IsVisible = true;
            }

            /// <summary>
            /// Timer callback: returning false stops the timer once playing, and true keeps
            /// polling. With no player yet, it keeps polling.
            /// </summary>
            internal bool CheckFirstCameraPlaying()
            {
                if (VideoView0.MediaPlayer != null)
                {
                    // Reset on each tick, so the flag reflects only this check.
                    Playing_2 = false;
                    if (VideoView0.MediaPlayer.IsPlaying)
                    {
                        // Hiding is queued on the main thread because these controls are UI
                        // elements.
                        Device.BeginInvokeOnMainThread(HidePlayingActivity);
                        Playing_2 = true;
                    }
                    if (Playing_2)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }

            internal void HidePlayingActivity()
            {
                activity.IsEnabled = false;
                activity.IsRunning = false;
                activity.IsVisible = false;
            }

            /// <summary>
            /// Same sequence as ShowFirstCamera, but polled by CheckFirstCameraPlayingAgain.
            /// </summary>
            internal async void ShowFirstCameraAgain()
            {
                Device.BeginInvokeOnMainThread(PrepareFirstCameraAgain);
                await Task.Delay(200);
                if (VideoView1.MediaPlayer != null && VideoView1.MediaPlayer.IsPlaying)
                {
                    VideoView1.MediaPlayer.Pause();
                }
                if (VideoView0.MediaPlayer != null)
                {
                    if (!VideoView0.MediaPlayer.IsPlaying)
                    {
                        VideoView0.MediaPlayer.Play();
                    }
                }
                else
                {
                    string s = "rtsp://admin:PASSWORD_PLACEHOLDER@" + address_Entry_1.Text + "/cam/realmonitor?channel=1&subtype=1";
                    VideoView0.MediaPlayer = new MediaPlayer(_libvlc);
                    VideoView0.MediaPlayer.Play(new Media(_libvlc, s, FromType.FromLocation));
                }
                // Polls with the "Again" callback every two seconds until playback starts.
                Device.StartTimer(new TimeSpan(0, 0, 2), CheckFirstCameraPlayingAgain);
            }

            internal void PrepareFirstCameraAgain()
            {
                activity.IsEnabled = true;
                activity.IsRunning = true;
                activity.IsVisible = true;
                VideoView0.IsEnabled = true;
                VideoView1.IsEnabled = false;
                VideoView1.IsVisible = false;
                VideoView0.IsVisible = true;
            }

            /// <summary>
            /// Same stop/continue rule as CheckFirstCameraPlaying, and it writes the same Playing_2
            /// flag.
            /// </summary>
            internal bool CheckFirstCameraPlayingAgain()
            {
                if (VideoView0.MediaPlayer != null)
                {
                    Playing_2 = false;
                    if (VideoView0.MediaPlayer.IsPlaying)
                    {
                        Device.BeginInvokeOnMainThread(HidePlayingActivityAgain);
                        Playing_2 = true;
                    }
                    if (Playing_2)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }

            /// <summary>
            /// Queued from CheckFirstCameraPlayingAgain once the first player reports playing.
            /// </summary>
            internal void HidePlayingActivityAgain()
            {
                activity.IsEnabled = false;
                activity.IsRunning = false;
                activity.IsVisible = false;
            }
        }
    }
}
