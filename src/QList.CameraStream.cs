/*
 * Builds and pushes a modal page with two live RTSP camera views side by side, an editable
 * host:port entry under each view, and Parking and Exit buttons, then returns a task the caller
 * awaits. A TaskCompletionSource is shared by the CameraViewer, a one-second timer and the tap
 * commands. The timer starts each feed once, and a tap on either view completes the task with
 * "Start_QR_4" after recording which view was chosen in server_number. Swipes on a view send HTTP
 * requests to the host in that view's entry. The viewer's fields are filled before the page is
 * pushed and the timers start.
 */
using LibVLCSharp.Shared;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCLStorage;
using System.Threading.Tasks;
using Vapolia.Lib.Ui;

namespace ValroDor
{
    public partial class QList : ContentPage
    {
        /// <summary>
        /// Returns at once with a pending task. The tap commands below complete it with
        /// "Start_QR_4", and the viewer also holds the same source, so it can complete it too.
        /// </summary>
        public static Task<string> Camera_Stream(INavigation navigation)
        {
            // The timer, the taps and the viewer all read this source, and its completion is the
            // signal that stops the feed timer.
            var tcs = new TaskCompletionSource<string>();
            CameraViewer viewer = new CameraViewer { navigation = navigation, tcs = tcs };
            // These locals are captured by the timer closure and outlive this call. Each starts
            // false, so a feed is started on the first tick where its guards pass.
            bool Playing_1 = false, Playing_2 = false;

            ActivityIndicator activity = new ActivityIndicator();
            // iOS gets scale 2 and Android gets 0.6. On any other platform the scale stays 0.
            double Indicator_size = 0;
            if (Device.RuntimePlatform == Device.iOS) Indicator_size = 2;
            if (Device.RuntimePlatform == Device.Android) Indicator_size = 0.6;

            activity = new ActivityIndicator { BackgroundColor = Color.Transparent, Color = Color.Green, Scale = Indicator_size };
            // The indicator starts hidden and idle. Only the viewer gets a reference to it, at the
            // assignments below.
            activity.IsEnabled = false;
            activity.IsRunning = false;
            activity.IsVisible = false;

            // This is the prefix for each entry's initial text and placeholder. It is also the
            // host a swipe falls back to when an entry's text is null.
            string Updated_IP = "";

            // LibVLCSharp requires Core.Initialize before a LibVLC instance is created.
            Core.Initialize();

            // One LibVLC instance backs both players and both media objects, and is handed to the
            // viewer as well.
            LibVLC _libvlc = new LibVLC();
            FormattedString headString = new FormattedString();

            headString.Spans.Add(new Span { Text = "ROBOT", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Italic });
            headString.Spans.Add(new Span { Text = "Park", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });
            headString.Spans.Add(new Span { Text = " TOWER:", FontSize = 18, ForegroundColor = Color.Red, FontAttributes = FontAttributes.Bold });
            headString.Spans.Add(new Span { Text = " CAR PARK", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });

            Label Lab = new Label
            {
                FormattedText = headString,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = 2
            };

            // The entry's text is pasted unchanged into both the RTSP address and the swipe HTTP
            // addresses, so it must hold host:port with no scheme or path.
            Entry address_Entry_1 = new Entry
            {
                Text = Updated_IP + ":2081",
                Placeholder = Updated_IP + ":2081",
                Keyboard = Keyboard.Chat,
                MaxLength = 30,
                TextColor = Color.RoyalBlue,
                FontSize = 14
            };
            Entry address_Entry_2 = new Entry
            {
                Text = Updated_IP + ":2082",
                Placeholder = Updated_IP + ":2082",
                Keyboard = Keyboard.Chat,
                MaxLength = 30,
                TextColor = Color.RoyalBlue,
                FontSize = 14
            };

            Frame frame0 = new Frame { Content = address_Entry_1, Padding = 1 };
            Frame frame1 = new Frame { Content = address_Entry_2, Padding = 1 };

            // Each view asks for the full screen width and half the height. The two views sit side
            // by side in one horizontal stack.
            LibVLCSharp.Forms.Shared.VideoView VideoView0 = new LibVLCSharp.Forms.Shared.VideoView
            {
                WidthRequest = App.screenWidth,
                HeightRequest = App.screenHeight / 2,
                Margin = 1,
                BackgroundColor = Color.RoyalBlue
            };

            VideoView0.BackgroundColor = Color.RoyalBlue;

            Button ParkButton = new Button { Text = "Parking 1", TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.RoyalBlue };
            // The button handlers live on the viewer, which reaches the views and entries through
            // the fields set below.
            ParkButton.Clicked += viewer.Camera1_Clicked;

            LibVLCSharp.Forms.Shared.VideoView VideoView1 = new LibVLCSharp.Forms.Shared.VideoView
            {
                WidthRequest = App.screenWidth,
                HeightRequest = App.screenHeight / 2,
                Margin = 1,
                BackgroundColor = Color.Crimson
            };

            VideoView1.BackgroundColor = Color.Crimson;

            Button ParkButton1 = new Button { Text = "Parking 2", TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Crimson };
            ParkButton1.Clicked += viewer.Camera2_Clicked;

            StackLayout all = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { VideoView0, VideoView1 } };
            Frame framePark = new Frame { Content = all, Padding = 1 };

            Button Exit = new Button { Text = "Exit", TextColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Gray };
            Exit.Clicked += viewer.Close_Clicked;

            Frame frame_0 = new Frame { Content = activity, Padding = 0 };

            StackLayout st3 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { frame_0 } };
            StackLayout st2 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { ParkButton, ParkButton1 } };
            StackLayout st4 = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Exit } };

            // Children stack top to bottom: title, the two videos, the indicator, the two entries,
            // the Parking buttons, then Exit.
            StackLayout st = new StackLayout { Padding = new Thickness(0, 20, 0, 0), VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical, Children = { Lab, framePark, st3, frame0, frame1, st2, st4 } };

            ContentPage page = new ContentPage { Content = st };
            // These must be set before Read_Configuration is scheduled, because that callback runs
            // on the viewer and could otherwise see null fields.
            viewer.activity = activity;
            viewer.VideoView0 = VideoView0;
            viewer.VideoView1 = VideoView1;
            viewer.address_Entry_1 = address_Entry_1;
            viewer.address_Entry_2 = address_Entry_2;
            viewer._libvlc = _libvlc;
            // The push is not awaited, so the timers are scheduled while the page is still being
            // shown.
            navigation.PushModalAsync(page);
            // The camera host is read first, and read again every 100 ms until the service
            // answers, so the feeds below start on the configured host.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), viewer.Read_Configuration);

            // This posted action only writes debug output.
            Device.BeginInvokeOnMainThread(() =>
            {
                Debug.WriteLine("Now Run Video Streaming 1");

                Debug.WriteLine("Now Run Frame Grabber");
            });

            // This runs every second until the page is closed (a feed tapped or Exit). The Playing flags
            // make sure each feed is started at most once, and a feed whose entry text is still
            // null is tried again on the next tick. Editing an entry after its feed has started
            // does not restart that feed.
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                if (address_Entry_1 != null)
                {
                    if (Playing_1 == false)
                    {
                        if (VideoView0 != null)
                        {
                            if (address_Entry_1.Text != null)
                            {
                                // settings_0 is a static member, because this method is static. A
                                // fresh MediaSettings is built and loaded each time the feed
                                // starts, and its RTSP_Settings are passed as media options.
                                settings_0 = new MediaSettings();
                                settings_0.Load_RTSP_Settings();

                                // The feed is the camera's RTSP address on the entry's host, as the
                                // Parking buttons build it, on a player made for this view.
                                var media_0 = new Media(_libvlc, "rtsp://admin:CAMERA_PASSWORD@" + address_Entry_1.Text + "/cam/realmonitor?channel=1&subtype=1", FromType.FromLocation, settings_0.RTSP_Settings());
                                // A new player is made only if the view has none yet; otherwise
                                // the existing player is reused.
                                if (VideoView0.MediaPlayer == null) { VideoView0.MediaPlayer = new MediaPlayer(_libvlc); }
                                VideoView0.MediaPlayer.Play(media_0);
                                // The flag is set as soon as Play is called, not when video
                                // arrives, so this timer does not retry a host that never answers.
                                Playing_1 = true;
                            }
                        }
                    }
                }

                // This repeats the first feed's steps for the second entry, view and settings_1,
                // using the same stream path.
                if (address_Entry_2 != null)
                {
                    if (Playing_2 == false)
                    {
                        if (VideoView1 != null)
                        {
                            if (address_Entry_2.Text != null)
                            {
                                settings_1 = new MediaSettings();
                                settings_1.Load_RTSP_Settings();

                                var media_1 = new Media(_libvlc, "rtsp://admin:CAMERA_PASSWORD@" + address_Entry_2.Text + "/cam/realmonitor?channel=1&subtype=1", FromType.FromLocation, settings_1.RTSP_Settings());
                                if (VideoView1.MediaPlayer == null) { VideoView1.MediaPlayer = new MediaPlayer(_libvlc); }
                                VideoView1.MediaPlayer.Play(media_1);
                                Playing_2 = true;
                            }
                        }
                    }
                }
                // Returning false ends the timer. After a tap completes the task, the next tick
                // starts nothing and stops. Neither player is stopped here.
                return !tcs.Task.IsCompleted;
            });

            // The guard matters because a second SetResult on a completed source throws
            // InvalidOperationException, which a quick double tap would cause.
            Gesture.SetTapCommand(VideoView0, new Command(() =>
            {
                if (tcs.Task.IsCompleted) { return; }
                // server_number is set before SetResult because SetResult can run the awaiting
                // caller's continuation synchronously, and that code must see the chosen view.
                server_number = 1;
                tcs.SetResult("Start_QR_4");
                // The pop is not awaited, so the caller may resume before the page is gone.
                navigation.PopModalAsync();
            }));


            Gesture.SetTapCommand(VideoView1, new Command(() =>
            {
                if (tcs.Task.IsCompleted) { return; }
                server_number = 2;
                tcs.SetResult("Start_QR_4");
                navigation.PopModalAsync();
            }));

            Gesture.SetSwipeRightCommand(VideoView0, new Command(() =>
            {
                string IP_Address = "";
                if (address_Entry_1.Text != null)
                {
                    IP_Address = address_Entry_1.Text;
                }
                else
                {
                    // When the entry's text is null, the request goes to Updated_IP instead.
                    IP_Address = Updated_IP;
                }


                try
                {
                    string port = Remote.Send_WebService($"http://{IP_Address}/1", false);
                    Debug.WriteLine("Add_New_Port" + port);
                }
                catch
                {
                    Debug.WriteLine("URL is Not Good");
                }


                try
                {
                    string port = Remote.Send_WebService($"http://{IP_Address}/2", false);
                    Debug.WriteLine("Add_New_Port" + port);
                }
                catch
                {
                    Debug.WriteLine("URL is Not Good");
                }
            }));


            // A left swipe sends a single request to path /4 on the first entry's host.
            Gesture.SetSwipeLeftCommand(VideoView0, new Command(() =>
            {
                string IP_Address = "";
                if (address_Entry_1.Text != null)
                {
                    IP_Address = address_Entry_1.Text;
                }
                else
                {
                    IP_Address = Updated_IP;
                }

                try
                {
                    string port = Remote.Send_WebService($"http://{IP_Address}/4", false);
                    Debug.WriteLine("Add_New_Port" + port);
                }
                catch
                {
                    Debug.WriteLine("URL is Not Good");
                }
            }));


            // This has the same two-request right swipe as the first view, but uses the second
            // entry's host.
            Gesture.SetSwipeRightCommand(VideoView1, new Command(() =>
            {
                string IP_Address = "";
                if (address_Entry_2.Text != null)
                {
                    IP_Address = address_Entry_2.Text;
                }
                else
                {
                    IP_Address = Updated_IP;
                }


                try
                {
                    string port = Remote.Send_WebService($"http://{IP_Address}/1", false);
                    Debug.WriteLine("Add_New_Port" + port);
                }
                catch
                {
                    Debug.WriteLine("URL is Not Good");
                }


                try
                {
                    string port = Remote.Send_WebService($"http://{IP_Address}/2", false);
                    Debug.WriteLine("Add_New_Port" + port);
                }
                catch
                {
                    Debug.WriteLine("URL is Not Good");
                }
            }));


            // This has the same single /4 request as the first view's left swipe, sent to the
            // second entry's host.
            Gesture.SetSwipeLeftCommand(VideoView1, new Command(() =>
            {
                string IP_Address = "";
                if (address_Entry_2.Text != null)
                {
                    IP_Address = address_Entry_2.Text;
                }
                else
                {
                    IP_Address = Updated_IP;
                }

                try
                {
                    string port = Remote.Send_WebService($"http://{IP_Address}/4", false);
                    Debug.WriteLine("Add_New_Port" + port);
                }
                catch
                {
                    Debug.WriteLine("URL is Not Good");
                }
            }));

            // The page stays up and both timers keep running after this returns; only the returned
            // task tells the caller which view was tapped.
            return tcs.Task;
        }
    }
}
