/*
 * Shows parking camera clips in a page built from XAML, using a VideoView whose player comes from
 * RarkTower.GetMediaPlayer() and media built on RarkTower._libVLC. The constructor builds the view
 * and the status header. OnAppearing starts the lobby clip. Each of the three button handlers
 * shows a picture and a caption and switches the player to another clip. Leaving the page or
 * pressing back stops the player. Errors go to debug output and, outside the constructor, are also
 * added as orange spans to Error_Label.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Vapolia.Lib.Ui;
using Xamarin.Forms;
using System.Timers;
using LibVLCSharp.Forms.Shared;
using LibVLCSharp.Shared;
using LibVLCSharp.Forms;


namespace ValroDor
{
    public partial class Parkingcamera : ContentPage
    {

        public Parkingcamera()
        {
            // The constructor's own handler only writes to debug output, so a failure here shows
            // nothing on the page and skips every setup step after the one that failed.
            try
            {
                // InitializeComponent runs first, so MainStack and Error_Label exist when the
                // VLC view and the status spans are added to them.
                InitializeComponent();
                InitializeVLC();
                // The shared RarkTower.tripAutoCloseCamera is reset to 0 here and again each time
                // the page appears.
                RarkTower.tripAutoCloseCamera = 0;
                Result_Title.Text = "Status";
                Result_Label.Text = "";
                // A fresh FormattedString drops any spans the label had. Three spans then follow:
                // a blank line, the bold blue title and its subtitle.
                Error_Label.FormattedText = new FormattedString();
                Error_Label.FormattedText.Spans.Clear();
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = Environment.NewLine,
                    TextColor = Color.Black,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 16.0f,
                });


                Error_Label.FormattedText.Spans.Add(new Span
                {

                    Text = "Tower - Parking Cameras",
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Blue,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });
                Error_Label.FormattedText.Spans.Add(new Span
                {

                    Text = "  Entering - Exit",
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Blue,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });

                Error_Img.Source = "PT.jpg";
                Result_Label.Text = "Click on player for tour";
            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
            }


        }
        /// <summary>
        /// Creates a VideoView that fills its layout, attaches the player from
        /// RarkTower.GetMediaPlayer() and appends the view to MainStack. If this fails, the view is
        /// not added and an orange error span is shown instead.
        /// </summary>
        void InitializeVLC()
        {
            try
            {
                
                VideoView videoView = new VideoView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,


                };

                videoView.MediaPlayer = RarkTower.GetMediaPlayer();
                // Volume 0 keeps the camera playback silent.
                videoView.MediaPlayer.Volume = 0;

                MainStack.Children.Add(videoView);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = "Error " + ex.Message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Orange,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });

            }



        }
        /// <summary>
        /// Builds the file path by plain string joining with no separator added, so any separators
        /// must already be part of BasePathVideos and BaseCamera. For example, clip "lift1" gives
        /// BasePathVideos + BaseCamera + "lift1.mp4", opened as a local path.
        /// </summary>
        void StartPlayingClip(String clip)
        {
            try
            {
                Media media = new Media(RarkTower._libVLC, RarkTower.BasePathVideos + RarkTower.BaseCamera + clip + ".mp4", FromType.FromPath);

                // Play with a new Media replaces whatever the player was showing, so pressing
                // another button switches clips rather than queueing them.
                RarkTower.GetMediaPlayer().Play(media);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = "Error " + ex.Message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Orange,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });

            }
        }
        /// <summary>
        /// Each time the page comes into view, it restarts from the "Lobby1" clip and resets the
        /// caption, so a clip chosen earlier is not resumed.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                StartPlayingClip("Lobby1");
                RarkTower.tripAutoCloseCamera = 0;
                Result_Title.Text = "Info";
                Result_Label.Text = "Click on player for tour";
                
            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = "Error " + ex.Message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Orange,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });

            }
        }
        /// <summary>
        /// Stops the shared player before the page leaves, so the clip does not keep playing once
        /// the page is gone.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                RarkTower.GetMediaPlayer().Stop();
                base.OnDisappearing();

            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = "Error " + ex.Message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Orange,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });

            }

        }
        /// <summary>
        /// Returning false lets the default back navigation go ahead. The player is stopped on the
        /// way out, after the base handler has run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                base.OnBackButtonPressed();
                RarkTower.GetMediaPlayer().Stop();
                return false;

            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = "Error " + ex.Message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Orange,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });
                return false;
            }


        }
        /// <summary>
        /// StartPlayingClip catches its own errors, so this handler's catch only covers the image
        /// and text updates. The picture, title and caption change first, then the "lift1" clip
        /// starts.
        /// </summary>
        private void P_B1_Clicked(object sender, EventArgs e)
        {
            try
            {
                Result_Img.Source = "PTCl1.jpg";
                Result_Title.Text = "Lobby - Lift 1";
                Result_Label.Text = "يمكن للموظفين دخول المصعد1 فقط";//Staff only enter Lift-1
                StartPlayingClip("lift1");
            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = "Error " + ex.Message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Orange,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });
            }
        }
        /// <summary>
        /// Same steps as P_B1_Clicked for the second lift, with its own picture and the "lift2"
        /// clip.
        /// </summary>
        private void P_B2_Clicked(object sender, EventArgs e)
        {
            try
            {

                Result_Title.Text = "Lobby - Lift 2";
                Result_Label.Text = "يمكن للموظفين دخول المصعد2";//Staff only enter Lift-2
                Result_Img.Source = "PTCl2.jpg";
                StartPlayingClip("lift2");
               
            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = "Error " + ex.Message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Orange,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });
            }
        }
        /// <summary>
        /// Shows the door and ticket machine view and plays the "DoorEnter" clip. Its caption holds
        /// Arabic and English text in one string.
        /// </summary>
        private void P_C_Clicked(object sender, EventArgs e)
        {
            try
            {

                Result_Title.Text = "Door-Ticket Machine";
                Result_Label.Text = "المصعد من 63 طابق الى الطابق الارضي-للزوار الطريق الوحيدDown lift from 63-to Ground F-Visitor only way";
                Result_Img.Source = "PTCentr.jpg";
                StartPlayingClip("DoorEnter");
            }
            catch (Exception ex)
            {
                Debug.WriteLine("xx 5000 setErrors= MPV exp= " + ex.ToString());
                Error_Label.FormattedText.Spans.Add(new Span
                {
                    Text = "Error " + ex.Message,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Orange,
                    Style = (Style)Resources["LabelStyle"],
                    FontSize = 15.0f,
                });
            }


        }

    }


}
