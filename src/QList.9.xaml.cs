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
using XamarinFormsGesture.Forms.Gesturs;
using System.IO.IsolatedStorage;
using LibVLCSharp.Shared;
using LibVLCSharp.Forms.Shared;

namespace ValroDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QList : ContentPage
    {
        public QList()
        { 
            InitializeComponent();

            chk_1.CheckedChanged += New_Checked;
            chk_2.CheckedChanged += History_Checked;

        }

        private async void History_Checked(object sender, CheckedChangedEventArgs e)
        {
            if (chk_2.IsChecked)
            {
                chk_1.IsChecked = false;
                if (await DisplayAlert("Alert", "Monthly Orders data will take sometime to load, do you want to proceed ?", "Yes", "No") == true)
                {
                    myGrid_4.RowDefinitions.Clear(); foreach (RowDefinition rd in myGrid_4.RowDefinitions) { myGrid_4.RowDefinitions.Remove(rd); };
                    myGrid_4.Children.Clear();
                    lblData.Text = "Loading....";
                    try
                    {
                        // read all users data
                        string[] ALL_USERS = new string[4];
                        MyWebClient myclient = new MyWebClient();
                        var url = "http://parking-server.example/carpark/Users_History.php";
                        byte[] bpath = myclient.DownloadData(url);

                        UTF8Encoding utf8_encoding = new UTF8Encoding();
                        string[] data1 = myclient.DownloadString(url).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        string decodedString = utf8_encoding.GetString(bpath);

                        DataTable ALL_USERS_Data = new DataTable(); ALL_USERS_Data.Columns.Clear(); ALL_USERS_Data.Rows.Clear();
                        ALL_USERS_Data.Columns.Add("Sn"); ALL_USERS_Data.Columns.Add("Name"); ALL_USERS_Data.Columns.Add("Mobile"); ALL_USERS_Data.Columns.Add("Order");

                        if (formschangelang.Lang_Label.Text == "Lang.:En") { ALL_USERS[0] = "تسلسل"; ALL_USERS[1] = "الاسم"; ALL_USERS[2] = "الرقم"; ALL_USERS[3] = "الطلب"; } else { ALL_USERS[0] = "Sn"; ALL_USERS[1] = "Name"; ALL_USERS[2] = "Mobile"; ALL_USERS[3] = "Order"; }
                        ALL_USERS_Data.Rows.Add(ALL_USERS);

                        if (decodedString.IndexOf(" ** ") > -1)
                        {
                            string all_rows = decodedString.Substring(decodedString.IndexOf(" ** "));
                            all_rows = all_rows.Replace("[Users_History] -", "");
                            string[] sep = new string[] { "<br>" };
                            string[] orderTypes = all_rows.Split(sep, StringSplitOptions.RemoveEmptyEntries);

                            for (int i = ALL_USERS.Length - 1; i >= 0; i--) { ALL_USERS[i] = "*"; }
                            foreach (string orderType in orderTypes)
                            {
                                if ((orderType.Contains("Sn")) || (orderType.Contains("Name")) || (orderType.Contains("MobileNo")) || (orderType.Contains("Order_Type")))
                                {
                                    ALL_USERS[0] = Data_Find(orderType, "Sn=", "- Name="); ALL_USERS[0] = ALL_USERS[0].Replace("=", "");
                                    ALL_USERS[1] = Data_Find(orderType, "Name=", "- MobileNo="); ALL_USERS[1] = ALL_USERS[1].Replace("=", "");
                                    ALL_USERS[2] = Data_Find(orderType, "- MobileNo=", "- Order_Type="); ALL_USERS[2] = ALL_USERS[2].Replace("=", "");
                                    ALL_USERS[3] = Data_Find(orderType, " - Order_Type", "-&"); ALL_USERS[3] = ALL_USERS[3].Replace("-", ""); ALL_USERS[3] = ALL_USERS[3].Replace("=", "");
                                    ALL_USERS_Data.Rows.Add(ALL_USERS);

                                    if (DateTime.TryParseExact(ALL_USERS[3].Substring(ALL_USERS[3].IndexOf(" at ") + 4), "dd/MM/yyyy HH:mm", new CultureInfo("en-US"), DateTimeStyles.None, out outdate))
                                    {
                                        if (outdate.Date == DateTime.Now.Date)
                                        {
                                            if ((ALL_USERS[3].Contains("Park_P1")) || (ALL_USERS[3].Contains("Park_P2"))) { num_park_order = num_park_order + 1; }
                                            if ((ALL_USERS[3].Contains("Exit"))) { num_exit_order = num_exit_order + 1; }
                                        }
                                    }

                                    if ((ALL_USERS[3].Contains("Park_P1")) || (ALL_USERS[3].Contains("Park_P2"))) { Total_Parks = Total_Parks + 1; }
                                    if ((ALL_USERS[3].Contains("Exit"))) { Total_Exits = Total_Exits + 1; }

                                }
                            }
                            lblData.Text = "[Daily Park Orders=" + num_park_order.ToString() + ", Total Park Orders=" + Total_Parks.ToString() + "], [Daily Exit Orders=" + num_exit_order.ToString() + ", Total Exit Orders=" + Total_Exits.ToString() + "]";

                            // show users
                            DataTable myTable = ALL_USERS_Data;
                            var my2DString = new string[myTable.Rows.Count, myTable.Columns.Count];
                            var x = 0;
                            var y = 0;
                            for (int i = 0; i < myTable.Rows.Count; ++i)
                            {
                                DataRow row = myTable.Rows[i];
                                for (int j = 0; j < myTable.Columns.Count; ++j)
                                {
                                    string res = Convert.ToString(row[j]);
                                    my2DString[i, j] = res;
                                    x = i + 1;
                                    y = j + 1;
                                }
                            }

                            myGrid_4.RowDefinitions.Clear(); foreach (RowDefinition rd in myGrid_4.RowDefinitions) { myGrid_4.RowDefinitions.Remove(rd); };
                            myGrid_4.Children.Clear();

                            myGrid_4.RowDefinitions.Add(new RowDefinition { Height = 25 });
                            for (int j = 0; j < y; j++)
                            {
                                myGrid_4.Children.Add(new Label
                                {
                                    BackgroundColor = Color.LightGreen,
                                    TextColor = Color.Black,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                    Text = my2DString[0, j]
                                }, j, 0);
                            }

                            myGrid_4.RowSpacing = 2;
                            myGrid_4.ColumnSpacing = 2;

                            activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
                            All_Users_Scroll.Content = activity;

                            await Task.Delay(100); // pause for 100 milliseconds
                            for (int i = 1; i < x; ++i)
                            {
                                myGrid_4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                for (int j = 0; j < y; j++)
                                {
                                    if (i % 2 == 0)
                                    {
                                        myGrid_4.Children.Add(new Label
                                        {
                                            BackgroundColor = Color.LightGray,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                            Text = my2DString[i, j]
                                        }, j, i);
                                    }
                                    else
                                    {
                                        myGrid_4.Children.Add(new Label
                                        {
                                            BackgroundColor = Color.LightBlue,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                            Text = my2DString[i, j]
                                        }, j, i);
                                    }
                                }
                            }

                            myGrid_4.IsVisible = true;
                            activity.IsEnabled = false; activity.IsRunning = false; activity.IsVisible = false;
                            All_Users_Scroll.Content = myGrid_4;
                            All_Users_Scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Default;
                            my2DString = null;


                        }



                    }
                    catch (WebException)
                    {

                    }
                }
            }
        }

        private void New_Checked(object sender, CheckedChangedEventArgs e)
        {
            if (chk_1.IsChecked)
            {
                chk_2.IsChecked = false;


                rb_Desk_List.IsChecked = true;
                rb_New_List.IsChecked = false;

                rb_List_Showr();
               
            }
          
        }

        private sealed partial class CameraViewer
        {
            public ActivityIndicator activity;
            public VideoView VideoView0;
            public VideoView VideoView1;
            public Entry address_Entry_1;
            public LibVLC _libvlc;
            public bool Playing_1;
            public Entry address_Entry_2;
            public bool Playing_2;
            public INavigation navigation;
            public TaskCompletionSource<string> tcs;
            public string Updated_IP;

            internal async void Camera1_Clicked(object s, EventArgs e)
            {
                Device.BeginInvokeOnMainThread(Camera1_Show);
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

            internal bool Camera1_Check()
            {
                if (VideoView0.MediaPlayer != null)
                {
                    Playing_1 = false;
                    if (VideoView0.MediaPlayer.IsPlaying)
                    {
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
                if (VideoView0.MediaPlayer != null) { VideoView0.MediaPlayer.Stop(); }
                if (VideoView1.MediaPlayer != null) { VideoView1.MediaPlayer.Stop(); }
                await navigation.PopModalAsync();
                tcs.SetResult(null);
            }

            internal void Loading_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
            }

            internal bool Read_Configuration()
            {
                try
                {
                    string[] CONFIG = new string[2];
                    MyWebClient myclient = new MyWebClient();
                    var url = "http://parking-server.example/carpark/Read_Configuration.php";
                    byte[] bpath = myclient.DownloadData(url);

                    UTF8Encoding utf8_encoding = new UTF8Encoding();
                    string[] data1 = myclient.DownloadString(url).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    string decodedString = utf8_encoding.GetString(bpath);

                    if (decodedString.IndexOf(" ** ") > -1)
                    {
                        string all_rows = decodedString.Substring(decodedString.IndexOf(" ** "));
                        all_rows = all_rows.Replace("[Configuration] -", "");
                        string[] sep = new string[] { "<br>" };
                        string[] configRows = all_rows.Split(sep, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = CONFIG.Length - 1; i >= 0; i--) { CONFIG[i] = "*"; }
                        foreach (string configRow in configRows)
                        {
                            if ((configRow.Contains("Sr")) || (configRow.Contains("IP_Address")))
                            {
                                CONFIG[0] = Data_Between(configRow, "Sr=", "- IP_Address="); CONFIG[0] = CONFIG[0].Replace("=", "");
                                CONFIG[1] = Data_Between(configRow, "- IP_Address=", "-&"); CONFIG[1] = CONFIG[1].Replace("=", ""); CONFIG[1] = CONFIG[1].Replace("-", "");
                                if (CONFIG[0].Trim() == "1")
                                {
                                    Updated_IP = CONFIG[1].Trim();
                                    address_Entry_1.Text = Updated_IP + ":2081";
                                    address_Entry_2.Text = Updated_IP + ":2082";
                                }
                            }
                        }
                    }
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
                Device.StartTimer(new TimeSpan(0, 0, 2), Camera1_Start_Check);
            }

            internal void Camera1_Start_Show()
            {
                activity.IsEnabled = true; activity.IsRunning = true; activity.IsVisible = true;
                VideoView1.IsEnabled = true;
                VideoView0.IsEnabled = false;
                VideoView1.IsVisible = true;
                VideoView0.IsVisible = false;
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
                VideoView0.IsEnabled = true;
                VideoView1.IsEnabled = false;
                VideoView1.IsVisible = false;
                VideoView0.IsVisible = true;
            }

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

            internal async void Camera2_Swipe()
            {
                Device.BeginInvokeOnMainThread(Camera2_Swipe_Show);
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
        }

       
    }
}
