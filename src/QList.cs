/*
 * Runs the main queue page of a car-park app. The constructor takes the client's mobile number and
 * name, records the app version and wires tap, swipe and scroll handlers onto labels defined in
 * XAML. The about, feedback and broadcast screens are popups built in code and shown with
 * Rg.Plugins.Popup. The feedback and broadcast popups, the online-users window and the camera view
 * set Stop_Program_Reading and pause TTimer, the periodic timer that calls ScheduleWebRequest;
 * most close paths then dispose it and start a new one that fires every 4 seconds. Two one-shot
 * startup timers run as well. One reads the online-users list, posts this client's daily use count
 * and version, and may prompt for an update. The other downloads three images, saves them and
 * loads them into image fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using Vapolia.Lib.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.Timers;
using Plugin.InputKit.Shared.Controls;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using ValroDor;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using LibVLCSharp.Forms.Shared;
using LibVLCSharp.Shared;
using LibVLCSharp.Forms;
using System.Windows.Input;
using Xamarin.Essentials;

namespace ValroDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QList : ContentPage
    {
        /// <summary>
        /// The three image views are filled by the startup image task from files it saves to disk.
        /// The fields are readonly, so only each view's Source changes, never the view itself.
        /// </summary>
        private readonly Xamarin.Forms.Image _downloadedImage_1 = new Xamarin.Forms.Image();
        private readonly Xamarin.Forms.Image _downloadedImage_2 = new Xamarin.Forms.Image();
        private readonly Xamarin.Forms.Image _downloadedImage_3 = new Xamarin.Forms.Image();
        /// <summary>
        /// Each URL/file-name pair feeds one image view. The constructor sets all six values before
        /// the image timer fires. Each name is used both as the file written by SaveToDisk and as
        /// the file read back by GetFromDisk, so the two calls must use the same name.
        /// </summary>
        string imageUrl_1 = "";
        string imageName_1 = "";
        string imageUrl_2 = "";
        string imageName_2 = "";
        string imageUrl_3 = "";
        string imageName_3 = "";
        /// <summary>
        /// Two grids, each later given the same four star-weighted columns. The constructor
        /// replaces these initial instances with new ones before configuring them.
        /// </summary>
        Grid myGrid_1 = new Grid();
        Grid myGrid_2 = new Grid();
        /// <summary>
        /// The constructor replaces this with an indicator scaled for the platform.
        /// </summary>
        ActivityIndicator activity = new ActivityIndicator();
        /// <summary>
        /// Both values are set from the constructor arguments. The number is matched against the
        /// online-users list, added to feedback mail and store posts, and shown when the title is
        /// tapped. The name goes into feedback mail and store posts.
        /// </summary>
        public string ClienMobileNumber = "";
        public string ClienName = "";
        public bool Showing_P1 = true;
        /// <summary>
        /// True while the page shows English texts. The language tap toggles it, and the failure
        /// alert and Open_Online_Users_Win read it.
        /// </summary>
        public bool En_Ar = true;
        public bool Finish_rotate = true;
        private DateTime Online_Refresh = DateTime.Now;
        public bool Stop_Reading_Online = true;

        /// <summary>
        /// Set from VersionTracking. With its dots removed, VersionNumber is parsed as an integer
        /// and compared with the highest version found in the online list. For example, "1.0.3"
        /// becomes 103.
        /// </summary>
        public string VersionNumber = "";
        public string BuildNumber = "";
        public string P1_Data_Found = "";
        public string P2_Data_Found = "";

        /// <summary>
        /// value_1 becomes the client's mobile number and value_2 the client's name.
        /// </summary>
        public QList(string value_1, string value_2)
        {
            // InitializeComponent must run before anything below, because it creates the named
            // XAML elements (labels, scroll views, P_B1, P_B2, P_C) that the handlers use.
            InitializeComponent();

            // Xamarin.Essentials expects VersionTracking.Track to be called before the current
            // version and build are read.
            VersionTracking.Track();
            VersionNumber = VersionTracking.CurrentVersion;
            BuildNumber = VersionTracking.CurrentBuild;

            ClienMobileNumber = value_1;
            ClienName = value_2;

            // The four extra labels start hidden. They get text and become visible only when
            // Check_User_Type returns true for this client.
            Online_Label.IsVisible = false;
            Broad_Label.IsVisible = false;
            All_Users_Label.IsVisible = false;
            Camera_Label.IsVisible = false;

            // The indicator scale is 4 on iOS and 0.3 on Android. Any other platform keeps 0.
            double Indicator_size = 0;
            if (Device.RuntimePlatform == "iOS") { Indicator_size = 4; }
            if (Device.RuntimePlatform == "Android") { Indicator_size = 0.3; }
            activity = new ActivityIndicator
            {
                BackgroundColor = Color.Transparent,
                Color = Color.Green,
                Scale = Indicator_size
            };

            // Only when this check passes do the online-users, broadcast, app-users and camera
            // labels get their English text and appear. Their tap handlers are attached either
            // way.
            if (Check_User_Type(ClienMobileNumber))
            {
                Online_Label.Text = "Online Users";
                Online_Label.IsVisible = true;
                Broad_Label.Text = "Broadcast Notification";
                Broad_Label.IsVisible = true;
                All_Users_Label.Text = "App Users";
                All_Users_Label.IsVisible = true;
                Camera_Label.Text = "Watch Robots";
                Camera_Label.IsVisible = true;
            }

            

            // Every scroll event of Info_Scrol sets Stop_Program_Reading. The Scrolled guard lets
            // only one 5-second release timer be pending at a time.
            Info_Scrol.Scrolled += (Object sender, ScrolledEventArgs e) =>
            {
                Stop_Program_Reading = true;

                if (Scrolled == false)
                {
                    Scrolled = true;
                    // The timer counts from the first scroll of a burst, not the last. Reading
                    // therefore resumes 5 seconds after scrolling starts, even if it is still
                    // going on. Returning false makes the timer fire once.
                    Device.StartTimer(new TimeSpan(0, 0, 5), () =>
                    {
                        Stop_Program_Reading = false;
                        Scrolled = false;
                        return false;
                    });
                }
            };
            //.***************************************************

            Vapolia.Lib.Ui.Gesture.SetSwipeLeftCommand(myScrollView, new Command(async () =>
            {
                // Left and right swipes on myScrollView both call onSwipe. The direction is not
                // passed on.
                onSwipe();
            }));

            Vapolia.Lib.Ui.Gesture.SetSwipeRightCommand(myScrollView, new Command(async () =>
            {
                onSwipe();
            }));

            //.***************************************************
            Online_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Change(Infinite, Infinite) stops further ScheduleWebRequest callbacks
                    // without disposing the timer. The flag is also raised so other code can see
                    // that reading is paused while the window is open.
                    Stop_Program_Reading = true;
                    TTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                    // The call is awaited, so reading resumes and the timer is rebuilt only after
                    // Open_Online_Users_Win completes.
                    await Open_Online_Users_Win(Navigation, En_Ar);

                    Stop_Program_Reading = false;
                    // The paused timer is disposed and replaced. The new timer first fires after
                    // 100 ms, then every 4000 ms.
                    TTimer.Dispose();
                    TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000);
                })
            });



            ////*************
            All_Users_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(Open_All_Users_Win)
            });

            ////*************
            Info_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Launcher.OpenAsync opens the site outside the app. Its task is not awaited.
                    Launcher.OpenAsync(new Uri("http://www.company-site.example/"));
                })
            });

            ////*************
            About_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // Builds the about popup: a header made of four styled spans, a two-column,
                    // four-row grid of caption and value labels, and a Close button.
                    FormattedString fs = new FormattedString();

                    fs.Spans.Add(new Span { Text = "ROBOT", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Italic });
                    fs.Spans.Add(new Span { Text = "Park", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });
                    fs.Spans.Add(new Span { Text = " TOWER:", FontSize = 18, ForegroundColor = Color.Red, FontAttributes = FontAttributes.Bold });
                    fs.Spans.Add(new Span { Text = " CAR PARK", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });

                    var label_1 = new Label
                    {
                        FormattedText = fs,
                        BackgroundColor = Color.White,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = 2.0
                    };

                    var myGrid = new Grid();
                    // Two equal star columns split the grid width in half, captions on the left
                    // and values on the right.
                    myGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                    myGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

                    myGrid.RowSpacing = 2;
                    myGrid.ColumnSpacing = 2;
                    // Four equal star rows, one per caption/value pair.
                    myGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    myGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    myGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    myGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    Label p1_Label = new Label
                    {
                        Text = " Copyright © " + "RenraRix Tower" + " 2019",
                        FontSize = 12,
                        BackgroundColor = Color.LightBlue,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };
                    Label p2_Label = new Label
                    {
                        Text = "Example District, Example City",
                        FontSize = 12,
                        BackgroundColor = Color.LightGray,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };

                    Label p1_Developer_Label = new Label
                    {
                        Text = " Developed by:",
                        FontSize = 12,
                        BackgroundColor = Color.LightBlue,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };
                    Label p2_Developer_Label = new Label
                    {
                        Text = "Jane Doe, +000-00-0000000",
                        FontSize = 12,
                        BackgroundColor = Color.LightGray,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };

                    Label p1_Company_Label = new Label
                    {
                        Text = " Company:",
                        FontSize = 12,
                        BackgroundColor = Color.LightBlue,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };
                    Label p2_Company_Label = new Label
                    {
                        Text = "Example Automation LLC",
                        FontSize = 12,
                        BackgroundColor = Color.LightGray,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };

                    Label p1_Support_Label = new Label
                    {
                        Text = " For Support:",
                        FontSize = 12,
                        BackgroundColor = Color.LightGray,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };
                    Label p2_Support_Label = new Label
                    {
                        Text = "Contact: +000-0-0000000",
                        FontSize = 12,
                        BackgroundColor = Color.LightGray,
                        HorizontalTextAlignment = TextAlignment.Start,
                    };

                    // Grid.Children.Add takes the column before the row, so each pair sits in
                    // columns 0 and 1 of rows 0 to 3.
                    myGrid.Children.Add(p1_Label, 0, 0);
                    myGrid.Children.Add(p2_Label, 1, 0);
                    myGrid.Children.Add(p1_Developer_Label, 0, 1);
                    myGrid.Children.Add(p2_Developer_Label, 1, 1);
                    myGrid.Children.Add(p1_Company_Label, 0, 2);
                    myGrid.Children.Add(p2_Company_Label, 1, 2);
                    myGrid.Children.Add(p1_Support_Label, 0, 3);
                    myGrid.Children.Add(p2_Support_Label, 1, 3);

                    var frame_5 = new Frame
                    {
                        Content = myGrid,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Padding = 1.0,
                    };

                    var Close_Button = new Button
                    {
                        Text = "Close",
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.Crimson,
                    };
                    // Close only pops the popup. This popup never pauses TTimer, so there is
                    // nothing to restart.
                    Close_Button.Clicked += async (s, e) =>
                    {
                        await Navigation.PopPopupAsync(true);
                    };

                    StackLayout stackLayout = new StackLayout
                    {
                        Padding = new Thickness(0, 40, 0, 0),
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { label_1, frame_5, Close_Button },
                    };

                    // With BackgroundInputTransparent set, taps outside the popup content are not
                    // caught by the popup background.
                    var popupPage = new PopupPage
                    {
                        Content = stackLayout,
                        BackgroundInputTransparent = true,
                    };

                    await Navigation.PushPopupAsync(popupPage, true);
                })
            });

            //.***************************************************
            Lang_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // The label shows the language a tap switches to. When it reads "Lang.:En" the
                    // page is in Arabic, so this branch sets English texts and changes the label
                    // to offer Arabic. The else branch does the reverse.
                    if (Lang_Label.Text == "Lang.:En")
                    {
                        Lang_Label.Text = "لغة:عربي";
                        P_B1.Text = "Parking 1 Q";
                        P_B2.Text = "Parking 2 Q";
                        // P_C is translated only when it holds one of the two known order texts.
                        // Any other text is left as it is.
                        if (P_C.Text == "ركن/استعادة سيارتك") { P_C.Text = "Park / Exit Order"; }
                        if (P_C.Text == "إلغاء الطلب") { P_C.Text = "Cancel Order"; }
                        About_Label.Text = "About";
                        Info_Label.Text = "Info";
                        Feedback_Label.Text = "feedback";

                        // En_Ar is set after the texts change. Later alerts and the online-users
                        // window choose their language from it.
                        En_Ar = true;
                    }
                    else
                    {
                        Lang_Label.Text = "Lang.:En";
                        P_B1.Text = "الموقف(1) ";
                        P_B2.Text = "الموقف(2) ";
                        if (P_C.Text == "Park / Exit Order") { P_C.Text = "ركن/استعادة سيارتك"; }
                        if (P_C.Text == "Cancel Order") { P_C.Text = "إلغاء الطلب"; }
                        About_Label.Text = "من نحن";
                        Info_Label.Text = "المزيد";
                        Feedback_Label.Text = "شارك رأيك";
                        // False marks the Arabic texts as active.
                        En_Ar = false;
                    }
                })
            });

            //******************
            Feedback_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // The feedback popup pauses reading the same way as the online-users window.
                    // Every close path below clears the flag and rebuilds TTimer.
                    Stop_Program_Reading = true;
                    TTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                    FormattedString fs = new FormattedString();

                    fs.Spans.Add(new Span { Text = "ROBOT", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Italic });
                    fs.Spans.Add(new Span { Text = "Park", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });
                    fs.Spans.Add(new Span { Text = " TOWER:", FontSize = 16, ForegroundColor = Color.Red, FontAttributes = FontAttributes.Bold });
                    fs.Spans.Add(new Span { Text = " CAR PARK", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });

                    var label_1 = new Label
                    {
                        FormattedText = fs,
                        BackgroundColor = Color.White,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = 2.0
                    };

                    // The language is taken from Lang_Label, not En_Ar. "Lang.:En" means the page
                    // is in Arabic, so the Arabic title and prompt are used.
                    string Title_Text = "";
                    string Comment_Text = "";
                    if (Lang_Label.Text == "Lang.:En")
                    {
                        Title_Text = "رأيك يهمنا";
                        Comment_Text = "يرجى كتابة رسالتك في الأسفل";
                    }
                    else
                    {
                        Title_Text = "Your Feedback is valued!";
                        Comment_Text = "Please write your message:";
                    }

                    var FeeBack_Title_Label = new Label
                    {
                        Text = Title_Text,
                        TextColor = Color.RoyalBlue,
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    };
                    var FeeBack_Title_Frame = new Frame
                    {
                        Content = FeeBack_Title_Label,
                    };

                    var comment_Label = new Label
                    {
                        Text = Comment_Text,
                        FontSize = 12
                    };

                    var comment_Frame = new Frame
                    {
                        Content = comment_Label
                    };

                    // MaxLength caps the feedback text at 300 characters. Keyboard.Chat gives a
                    // free-text keyboard.
                    var EditorEntry = new Editor()
                    {
                        BackgroundColor = Color.Transparent,
                        WidthRequest = 200,
                        HeightRequest = 150,
                        Placeholder = "",
                        Keyboard = Keyboard.Chat,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        MaxLength = 300
                    };

                    var comment_frame = new Frame
                    {
                        Content = EditorEntry
                    };

                    // Starts empty and shows the send outcome while the popup waits 2 seconds
                    // before closing.
                    Label Message = new Label
                    {
                        Text = "",
                        FontSize = 12,
                        TextColor = Color.Crimson,
                        FontAttributes = FontAttributes.Bold
                    };

                    var submit_Button = new Button
                    {
                        Text = "Send / أرسل",
                        TextColor = Color.White,
                        BackgroundColor = Color.LightSkyBlue,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };
                    // A non-empty text is mailed, the result is shown, and the popup closes after
                    // 2 seconds. An empty text closes the popup at once without mailing.
                    submit_Button.Clicked += async (s, e) =>
                    {
                        string result = EditorEntry.Text;
                        if (result != "")
                        {
                            try
                            {
                                // From and To are the same mailbox, with a copy to support.
                                // Subject and body both carry the client's number and name, and
                                // the body adds two newlines before the user's text.
                                MailMessage email = new MailMessage();
                                SmtpClient client = new SmtpClient("smtp-mail.outlook.com");

                                email.From = new MailAddress("feedback@mail.example");
                                email.To.Add("feedback@mail.example");
                                email.CC.Add("support@mail.example");

                                email.Subject = "RenraRix Tower App User Feedback: " + ClienMobileNumber + ", Name= " + ClienName;
                                email.Body = "Hello, a user sent a feedback in RenraRix Tower App with mobile number= " + ClienMobileNumber + ", Name= " + ClienName + Environment.NewLine + Environment.NewLine + result;
                                // Port 587 with EnableSsl uses an encrypted SMTP submission.
                                // UseDefaultCredentials is set to false before Credentials,
                                // because on SmtpClient setting it resets Credentials.
                                client.Port = 587;
                                client.Host = "smtp-mail.outlook.com";
                                client.EnableSsl = true;
                                client.UseDefaultCredentials = false;
                                client.Credentials = new System.Net.NetworkCredential("feedback@mail.example", "SMTP_PASSWORD");
                                // Send is synchronous, so the UI thread waits until the server
                                // accepts or an exception is thrown. Any exception type leads to
                                // the failure text.
                                client.Send(email);
                                Message.Text = "Your feedback has been submitted. Thank You.";
                            }
                            catch (Exception ex) { Message.Text = "Your feedback could not be sent, please try again."; }

                            // Whether the mail succeeded or failed, the popup closes 2 seconds
                            // later so the message can be read. BeginInvokeOnMainThread runs the
                            // navigation and timer rebuild on the main thread, and returning false
                            // fires the timer once.
                            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigation.PopPopupAsync(true);

                                    Stop_Program_Reading = false;
                                    TTimer.Dispose();
                                    TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000);
                                });
                                return false;
                            });
                        }
                        else
                        {
                            // With no text, the popup closes at once and reading restarts with the
                            // 100 ms first delay.
                            await Navigation.PopPopupAsync(true);

                            Stop_Program_Reading = false;
                            TTimer.Dispose();
                            TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000);
                        }
                    };

                    var cancel_Button = new Button
                    {
                        Text = "Cancel / إلغاء",
                        TextColor = Color.White,
                        BackgroundColor = Color.Crimson,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };
                    // Cancel handles a null TTimer by creating a new one. Either way the new timer
                    // fires immediately (due time 0), then every 4000 ms.
                    cancel_Button.Clicked += async (s, e) =>
                    {
                        await Navigation.PopPopupAsync(true);

                        Stop_Program_Reading = false;
                        if (TTimer == null)
                        {
                            TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                        }
                        else
                        {
                            TTimer.Dispose();
                            TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                        }
                    };
                    // The Send and Cancel buttons sit side by side, and the outcome label gets its
                    // own row beneath them.
                    var stackLayout_1 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { submit_Button, cancel_Button }
                    };

                    var stackLayout_2 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { Message }
                    };

                    //.********************************************.     
                    StackLayout stackLayout = new StackLayout
                    {
                        Padding = new Thickness(0, 30, 0, 0),
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { label_1, FeeBack_Title_Frame, comment_Frame, comment_frame, stackLayout_1, stackLayout_2 },
                    };

                    var popupPage = new PopupPage
                    {
                        Content = stackLayout,
                        BackgroundInputTransparent = true
                    };
                    // The popup is pushed before Focus, so the editor is on screen when it takes
                    // focus and the keyboard opens.
                    await Navigation.PushPopupAsync(popupPage, true);

                    EditorEntry.Focus();
                })
            });
            //.***************************************************
            Broad_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // The broadcast popup pauses reading like the feedback popup. Its close paths
                    // clear the flag and rebuild TTimer.
                    Stop_Program_Reading = true;
                    TTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                    FormattedString fs = new FormattedString();

                    fs.Spans.Add(new Span { Text = "ROBOT", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Italic });
                    fs.Spans.Add(new Span { Text = "Park", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });
                    fs.Spans.Add(new Span { Text = " TOWER:", FontSize = 16, ForegroundColor = Color.Red, FontAttributes = FontAttributes.Bold });
                    fs.Spans.Add(new Span { Text = " CAR PARK", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });

                    var label_1 = new Label
                    {
                        FormattedText = fs,
                        BackgroundColor = Color.White,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = 2.0
                    };

                    // Both branches of each En_Ar choice in this popup give the same English text.
                    var Broad_Title_Label = new Label
                    {
                        Text = (En_Ar) ? "Broadcast Notification" : "Broadcast Notification",
                        TextColor = Color.RoyalBlue,
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                    };
                    var Broad_Title_Frame = new Frame
                    {
                        Content = Broad_Title_Label,
                        Padding = 1.0
                    };

                    // The 10-character limit fits a 10-character number or the word ALL. Submit
                    // accepts "ALL" only in upper case, matched exactly.
                    var Mobile_No_Entry = new Entry()
                    {
                        Placeholder = (En_Ar) ? "'All' Users Or Enter Mobile No." : "'All' Users Or Enter Mobile No.",
                        Keyboard = Keyboard.Chat,
                        MaxLength = 10,
                        TextColor = Color.RoyalBlue,
                        FontSize = 14
                    };
                    var Mobile_No_Frame = new Frame
                    {
                        Content = Mobile_No_Entry,
                        Padding = 1.0
                    };

                    var EditorEntry = new Editor()
                    {
                        BackgroundColor = Color.Transparent,
                        HeightRequest = 150,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Placeholder = (En_Ar) ? "Write Your Message Here..." : "Write Your Message Here...",
                        Keyboard = Keyboard.Chat,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        MaxLength = 200
                    };
                    var comment_frame = new Frame
                    {
                        Content = EditorEntry,
                        Padding = 1.0
                    };

                    // chk_1 to chk_3 choose target platforms for an ALL broadcast. chk_4 fills an
                    // app-update template, and chk_5 switches to SMS mode.
                    var chk_1 = new CheckBox
                    {
                        Color = Color.Crimson,
                        IsEnabled = true,
                        Text = "Android",
                    };
                    var chk_2 = new CheckBox
                    {
                        Color = Color.Crimson,
                        IsEnabled = true,
                        Text = "IOS",
                    };
                    var chk_3 = new CheckBox
                    {
                        Color = Color.Crimson,
                        IsEnabled = true,
                        Text = "UWP",
                    };
                    var chk_4 = new CheckBox
                    {
                        Color = Color.Crimson,
                        IsEnabled = true,
                        Text = "App Update",
                    };
                    var chk_5 = new CheckBox
                    {
                        Color = Color.Crimson,
                        IsEnabled = true,
                        Text = "SMS",
                    };

                    StackLayout M_Stack = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Padding = 1.0,
                        Children = { chk_1, chk_2, chk_3 },
                    };
                    StackLayout M_Stack_2 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Padding = 1.0,
                        Children = { chk_4, chk_5 },
                    };
                    var M_Stack_frame_1 = new Frame
                    {
                        Content = M_Stack,
                        Padding = 1.0
                    };
                    var M_Stack_frame_2 = new Frame
                    {
                        Content = M_Stack_2,
                        Padding = 1.0
                    };

                    var submit_Button = new Button
                    {
                        Text = "Send / أرسل",
                        TextColor = Color.White,
                        BackgroundColor = Color.LightSkyBlue,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 40
                    };

                    Label Message = new Label
                    {
                        Text = "",
                        HeightRequest = 20,
                        FontSize = 8,
                        TextColor = Color.Crimson,
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.End,
                    };
                    var Message_Frame = new Frame
                    {
                        Content = Message,
                        Padding = 1.0
                    };

                    var cancel_Button = new Button
                    {
                        Text = "Cancel / إلغاء",
                        TextColor = Color.White,
                        BackgroundColor = Color.Crimson,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 40
                    };
                    cancel_Button.Clicked += async (s, e) =>
                    {
                        await Navigation.PopPopupAsync(true);

                        Stop_Program_Reading = false;
                        TTimer.Dispose();
                        TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000);
                    };
                    var Buttons_Stack = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Padding = 1.0,
                        Children = { submit_Button, cancel_Button }
                    };


                    //.********************************************.     
                    StackLayout stackLayout = new StackLayout
                    {
                        Padding = new Thickness(0, 30, 0, 0),
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children = { label_1, Broad_Title_Frame, Mobile_No_Frame, M_Stack_frame_1, M_Stack_frame_2, comment_frame, Buttons_Stack, Message_Frame },
                    };

                    //.********************************************.     
                    var Noti_type = "";
                    // Noti_type is a local shared by the chk_4 and chk_5 handlers and the submit
                    // handler. It holds "App_Update", "SMS" or "" and is posted as the Type field.
                    // Checking chk_4 fills a fixed bilingual update text. Unchecking it clears the
                    // editor, including any edits the user made.
                    chk_4.CheckChanged += async (s, e) =>
                    {
                        if (chk_4.IsChecked == true)
                        {
                            EditorEntry.Text = "New version is available! Please tap here." + Environment.NewLine + "متوفر إصدار جديد, يرجى النقر هنا للتحديث.";
                            Noti_type = "App_Update";
                        }
                        else { EditorEntry.Text = ""; Noti_type = ""; }
                    };
                    chk_5.CheckChanged += async (s, e) =>
                    {
                        // SMS mode unchecks and disables the four other boxes, then fills the SMS
                        // text. The unchecks come first, so if chk_4's handler clears the editor
                        // and Noti_type when it is unchecked, the SMS values set afterwards still
                        // stand. Unchecking chk_5 re-enables the boxes and clears the text and
                        // type.
                        if (chk_5.IsChecked == true)
                        {
                            chk_1.IsChecked = false;
                            chk_2.IsChecked = false;
                            chk_3.IsChecked = false;
                            chk_4.IsChecked = false;

                            chk_1.IsEnabled = false;
                            chk_2.IsEnabled = false;
                            chk_3.IsEnabled = false;
                            chk_4.IsEnabled = false;

                            EditorEntry.Text = "New App is available for RenraRix Tower: Car Park! on App Store and Play Store.";
                            Noti_type = "SMS";
                        }
                        else
                        {
                            chk_1.IsEnabled = true;
                            chk_2.IsEnabled = true;
                            chk_3.IsEnabled = true;
                            chk_4.IsEnabled = true;

                            EditorEntry.Text = "";
                            Noti_type = "";
                        }
                    };
                    // More than 4 characters is treated as a single number, so platform choice is
                    // cleared and disabled. For example, "01" keeps chk_1 to chk_3 enabled while
                    // "01234" disables them. "ALL" is 3 characters, so it keeps them enabled.
                    Mobile_No_Entry.TextChanged += async (s, e) =>
                    {
                        if (Mobile_No_Entry.Text.Length > 4)
                        {
                            chk_1.IsChecked = false;
                            chk_2.IsChecked = false;
                            chk_3.IsChecked = false;

                            chk_1.IsEnabled = false;
                            chk_2.IsEnabled = false;
                            chk_3.IsEnabled = false;
                        }
                        else
                        {
                            chk_1.IsEnabled = true;
                            chk_2.IsEnabled = true;
                            chk_3.IsEnabled = true;
                        };
                    };

                    // Sent_Command stays "None" unless the ALL branch runs. It is posted as
                    // MobileNo only for an ALL broadcast.
                    submit_Button.Clicked += async (s, e) =>
                            {
                                string Sent_Command = "None";

                                // Text is null when nothing has been typed. Returning here keeps
                                // the popup open and reading paused.
                                if (Mobile_No_Entry.Text == null)
                                {
                                    Message.Text = "Wrong Entry...";
                                    return;
                                }

                                string result = EditorEntry.Text;
                                // Only exactly 10 characters or "ALL" go on. For example, 9 digits
                                // or "all" show Wrong Entry and leave the popup open.
                                if (Mobile_No_Entry.Text.Length == 10 || Mobile_No_Entry.Text == "ALL")
                                {
                                    if (Mobile_No_Entry.Text.Length == 10)
                                    {
                                        string Sent_Name = "";
                                        // A leading 0 is dropped: "0123456789" becomes
                                        // "123456789". A 10-character entry without a leading 0
                                        // leaves Sent_Name empty, and that empty value is what
                                        // gets posted.
                                        if (Mobile_No_Entry.Text.StartsWith("0")) { Sent_Name = Mobile_No_Entry.Text.Remove(0, 1); }
                                        // An empty message closes the popup without posting and
                                        // restarts reading at once.
                                        if (result != "")
                                        {
                                            try
                                            {
                                                // A single-number broadcast always posts
                                                // Device=None. The platform boxes are disabled for
                                                // numbers of this length anyway.
                                                var Sent_Device = "None";
                                                MyWebClient myWebClient_3_Device = new MyWebClient();
                                                myWebClient_3_Device.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                                // The fields are sent as a URL-encoded form body.
                                                // Each value is encoded on its own, so '&' or '=' in
                                                // the message cannot split the fields.
                                                byte[] data = myWebClient_3_Device.UploadData("http://server.example/carpark/Broadcast_Notification.php", "POST", Encoding.UTF8.GetBytes(string.Format("Broadcast={0}&MobileNo={1}&Message={2}&Device={3}&Type={4}", WebUtility.UrlEncode("Broadcast"), WebUtility.UrlEncode(Sent_Name), WebUtility.UrlEncode(result), WebUtility.UrlEncode(Sent_Device), WebUtility.UrlEncode(Noti_type))));
                                                string str = Encoding.ASCII.GetString(data);
                                                // Success is judged only by "Data Sent" appearing in
                                                // the reply. Either way the popup closes 2 seconds
                                                // later.
                                                if (str.Contains("Data Sent"))
                                                {
                                                    Message.Text = "Broadcast Notification has been sent.";
                                                }

                                                // The popup closes 2 seconds later on the main
                                                // thread, and TTimer is recreated with no first
                                                // delay. Returning false keeps this timer one-shot.
                                                Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                                                {
                                                    Device.BeginInvokeOnMainThread(async () =>
                                                    {
                                                        await Navigation.PopPopupAsync(true);

                                                        Stop_Program_Reading = false;
                                                        if (TTimer == null)
                                                        {
                                                            TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                                                        }
                                                        else
                                                        {
                                                            TTimer.Dispose();
                                                            TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                                                        }
                                                    });
                                                    return false;
                                                });
                                            }
                                            catch (WebException ex)
                                            {
                                                // A WebException shows the failure text, and the
                                                // popup stays open with reading still paused.
                                                Message.Text = "Faild sending...Please try again.";
                                            }
                                        }
                                        else
                                        {
                                            await Navigation.PopPopupAsync(true);

                                            Stop_Program_Reading = false;
                                            if (TTimer == null)
                                            {
                                                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                                            }
                                            else
                                            {
                                                TTimer.Dispose();
                                                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                                            }
                                        }
                                    }
                                    // This is a separate if, but a 10-character entry can never
                                    // equal "ALL", so at most one branch runs per tap.
                                    if (Mobile_No_Entry.Text == "ALL")
                                    {
                                        try
                                        {
                                            // For ALL, the literal "ALL" is posted in the MobileNo
                                            // field instead of a number.
                                            Sent_Command = "ALL";
                                            if (result != "")
                                            {
                                                // The request text appears at once, but the send
                                                // happens 2 seconds later. The checkboxes are read
                                                // when the timer fires, so changes made in those 2
                                                // seconds count.
                                                Message.Text = "Broadcast Notification request has been sent.";

                                                Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                                                {
                                                    Device.BeginInvokeOnMainThread(async () =>
                                                    {
                                                        var Sent_Device = "None";
                                                        // Sent_Device is built by prefixing. Android alone
                                                        // gives "Android", IOS alone gives "IOS+None",
                                                        // Android and IOS give "IOS+Android", and all three
                                                        // give "UWP+IOS+Android". SMS mode overrides
                                                        // everything with "None".
                                                        if (chk_1.IsChecked == true) { Sent_Device = "Android"; }
                                                        if (chk_2.IsChecked == true) { Sent_Device = "IOS" + "+" + Sent_Device; }
                                                        if (chk_3.IsChecked == true) { Sent_Device = "UWP" + "+" + Sent_Device; }
                                                        if (chk_5.IsChecked == true) { Sent_Device = "None"; }

                                                        // At least one platform or SMS must be chosen.
                                                        // Otherwise the prompt is shown, and the popup stays
                                                        // open with reading paused.
                                                        if (chk_1.IsChecked == true || chk_2.IsChecked == true || chk_3.IsChecked == true || chk_5.IsChecked == true)
                                                        {
                                                            try
                                                            {
                                                                SmsWebClient myWebClient_3_Device = new SmsWebClient();
                                                                myWebClient_3_Device.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                                                // The post has the same form fields as the
                                                                // single-number send, with MobileNo=ALL and the
                                                                // combined device list.
                                                                byte[] data = myWebClient_3_Device.UploadData("http://server.example/carpark/Broadcast_Notification.php", "POST", Encoding.UTF8.GetBytes(string.Format("Broadcast={0}&MobileNo={1}&Message={2}&Device={3}&Type={4}", WebUtility.UrlEncode("Broadcast"), WebUtility.UrlEncode(Sent_Command), WebUtility.UrlEncode(result), WebUtility.UrlEncode(Sent_Device), WebUtility.UrlEncode(Noti_type))));
                                                                string str = Encoding.ASCII.GetString(data);
                                                                if (str.Contains("Data Sent"))
                                                                {
                                                                    Message.Text = "Broadcast Notification has been sent.";
                                                                }
                                                            }
                                                            catch (WebException ex)
                                                            {
                                                                Message.Text = "Faild sending...Please try again.";
                                                                // Returning after a WebException skips the close and
                                                                // the rebuild, so the popup stays open for another
                                                                // try.
                                                                return;
                                                            }
                                                            // The popup closes even when the reply lacks "Data
                                                            // Sent". Only a WebException keeps it open.
                                                            await Navigation.PopPopupAsync(true);

                                                            Stop_Program_Reading = false;
                                                            if (TTimer == null)
                                                            {
                                                                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                                                            }
                                                            else
                                                            {
                                                                TTimer.Dispose();
                                                                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Message.Text = "Please Select device type";
                                                        }
                                                    });
                                                    return false;
                                                });
                                            }
                                            else
                                            {
                                                // An empty ALL message closes the popup without
                                                // posting and restarts reading at once.
                                                await Navigation.PopPopupAsync(true);

                                                Stop_Program_Reading = false;
                                                if (TTimer == null)
                                                {
                                                    TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                                                }
                                                else
                                                {
                                                    TTimer.Dispose();
                                                    TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 0, 4000);
                                                }
                                            }
                                        }
                                        catch (WebException ex)
                                        {
                                            Message.Text = "Faild sending...Please try again.";
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached for any entry that is neither 10 characters nor
                                    // "ALL".
                                    Message.Text = "Wrong Entry...";
                                }
                            };

                    // The popup is pushed after all handlers are attached, and the editor is
                    // focused once it is shown.
                    var popupPage = new PopupPage
                    {
                        Content = stackLayout,
                        BackgroundInputTransparent = true
                    };
                    await Navigation.PushPopupAsync(popupPage, true);

                    EditorEntry.Focus();
                })
            });

            ////*************
            Camera_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(async () =>
                {
                    // The camera view pauses TTimer the same way. After Camera_Stream returns,
                    // only Stop_Program_Reading is cleared here.
                    Stop_Program_Reading = true;
                    TTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                    await Camera_Stream(Navigation);

                    Stop_Program_Reading = false;

                })
            });

            //*************
            Title_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Tapping the title shows "Your Number: " with the client's number for 4
                    // seconds, then restores the four title parts.
                    Part_1.Text = "Your";
                    Part_2.Text = " Number: ";
                    Part_3.Text = ClienMobileNumber;
                    Part_4.Text = "";

                    Device.StartTimer(new TimeSpan(0, 0, 4), () =>
                    {
                        Part_1.Text = "ROBOT";
                        Part_2.Text = "PARK";
                        Part_3.Text = " TOWER:";
                        Part_4.Text = " CAR PARK";
                        return false;
                    });
                })
            });

            // Daily_Check is declared as null first so the lambda can refer to itself, which lets
            // the Try Again path schedule the same check again.
            Func<bool> Daily_Check = null;
            // First runs 1 second after construction. Every path returns false, so each scheduling
            // runs it exactly once.
            Device.StartTimer(new TimeSpan(0, 0, 1), Daily_Check = () =>
            {
                try
                {
                    // The four slots hold name, mobile number, last-seen time and daily count for
                    // the line being parsed.
                    string[] str_array = new string[4];
                    MyWebClient myWebClient = new MyWebClient();
                    string uri = "http://server.example/carpark/Online_Users.php";
                    // The raw bytes are decoded as UTF-8 into Return_html.
                    byte[] data = myWebClient.DownloadData(uri);
                    UTF8Encoding enc = new UTF8Encoding();
                    myWebClient.DownloadString(uri).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    string Return_html = enc.GetString(data);
                    int Count = 0;
                    int Max = 0;
                    // Without the " ** " marker, Count and Max stay 0. The post then sends "0/"
                    // plus the version, and no update prompt can appear, because a parsed version
                    // is never below 0.
                    if (Return_html.IndexOf(" ** ") > -1)
                    {
                        // Count defaults to 1, so this start counts as the first use today unless
                        // a matching entry from today is found.
                        Count = 1;
                        // Everything from the first marker on is kept, the list header is removed,
                        // and the rest is split on <br> into one entry per line.
                        string str = Return_html.Substring(Return_html.IndexOf(" ** "));
                        str = str.Replace("[Online_Users] -", "");
                        string[] lines = str.Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);

                        // The slots are reset to "*" once before the loop, not per line. Each
                        // qualifying line then overwrites all four.
                        for (int j = str_array.Length - 1; j >= 0; j--)
                            str_array[j] = "*";

                        foreach (string line in lines)
                        {
                            // Lines missing any of the four keys are skipped, and their values
                            // stay out of Count and Max.
                            if (line.Contains("Name") && line.Contains("Mobile_No") && line.Contains("Last_Seen") && line.Contains("count_uses_daily"))
                            {
                                //Name
                                str_array[0] = midReturn(line, "Name=", "- Mobile_No=");
                                // Each field comes from midReturn with the key before and after
                                // it. Leftover '=' signs are then removed.
                                str_array[0] = str_array[0].Replace("=", "");

                                ////////////Mobile_No
                                str_array[1] = midReturn(line, "- Mobile_No=", "- Last_Seen=");
                                str_array[1] = str_array[1].Replace("=", "");
                                // Spaces are also removed from the number, so it can equal
                                // ClienMobileNumber exactly.
                                str_array[1] = str_array[1].Replace(" ", "");

                                str_array[2] = midReturn(line, "- Last_Seen=", " - count_uses_daily=");
                                str_array[2] = str_array[2].Replace("=", "");
                                // Removing " at" leaves a timestamp that must match dd/MM/yyyy
                                // HH:mm:ss for the parse below.
                                str_array[2] = str_array[2].Replace(" at", "");

                                // The count field holds "count/version". The version part feeds
                                // Max before the field is cut down to the count.
                                str_array[3] = midReturn(line, "- count_uses_daily", "- P_E=");
                                str_array[3] = str_array[3].Replace("=", "");

                                if (Device.RuntimePlatform == "iOS")
                                {
                                    // On iOS only entries whose version part has dots take part.
                                    // The dots are removed and the text after '/' is parsed. For
                                    // example, "2/1.0.4" becomes "2/104" and gives 104, which
                                    // replaces Max when larger. Without a '/', IndexOf gives -1,
                                    // Remove(0, 0) keeps the whole text, and the whole text is
                                    // parsed.
                                    if (str_array[3].Contains(".")) { str_array[3] = str_array[3].Replace(".", ""); if ((Max) < Int32.Parse(str_array[3].Remove(0, str_array[3].IndexOf("/") + 1))) { Max = Int32.Parse(str_array[3].Remove(0, str_array[3].IndexOf("/") + 1)); } }
                                }
                                if (Device.RuntimePlatform == "Android")
                                {
                                    // On Android only entries with no dot take part. For example,
                                    // "2/105" gives 105. Other platforms never raise Max.
                                    if (!str_array[3].Contains(".")) { if ((Max) < Int32.Parse(str_array[3].Remove(0, str_array[3].IndexOf("/") + 1))) { Max = Int32.Parse(str_array[3].Remove(0, str_array[3].IndexOf("/") + 1)); } }
                                }
                                // The field is cut to the count part, so "2/104" becomes "2".
                                if (str_array[3].Contains("/")) { str_array[3] = str_array[3].Remove(str_array[3].IndexOf("/")); }

                                // Only this client's own entry changes Count. If it was last seen
                                // today, Count becomes the stored count plus 1, so "2" gives 3. An
                                // entry from an earlier day leaves Count at 1.
                                if (str_array[1] == ClienMobileNumber)
                                {
                                    // ParseExact with a null provider uses the current culture,
                                    // and text that does not match the format exactly throws a
                                    // FormatException.
                                    if (DateTime.ParseExact(str_array[2], "dd/MM/yyyy HH:mm:ss", null).Date == DateTime.Now.Date)
                                    {
                                        Count = Int32.Parse(str_array[3]) + 1;
                                    }
                                }
                            }
                        }
                    }

                    // The store post runs on the main thread after this callback has returned. It
                    // sends the name, number and "count/version", for example "3/1.0.3".
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        MyWebClient myWebClient_3 = new MyWebClient();
                        myWebClient_3.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                        // ASCII encoding is enough here, because UrlEncode has already turned
                        // every non-ASCII character into %XX escapes.
                        byte[] buf_save = System.Text.Encoding.ASCII.GetBytes(string.Format("App_Users_Co={0}&Name={1}&Mobile_No={2}&count_uses_daily={3}", WebUtility.UrlEncode("App_Users_Co"), WebUtility.UrlEncode(ClienName), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode(Count.ToString() + "/" + VersionNumber)));
                        byte[] data_Online = myWebClient_3.UploadData("http://server.example/carpark/Store.php", "POST", buf_save);
                        string str_Online = Encoding.ASCII.GetString(data_Online);

                        // The prompt appears only when the store reply contains "frequency" and
                        // this version, with its dots removed, is below Max. For example, 103 <
                        // 104 prompts, while 104 does not.
                        if (str_Online.Contains("frequency"))
                        {
                            if (Int32.Parse(VersionNumber.Replace(".", "")) < Max)
                            {
                                var answer = await DisplayAlert("Alert", "You are using old version!, Please update your version.", "Yes", "Later");
                                if (answer)
                                {
                                    // The store page is chosen by platform, and nothing opens on
                                    // any other platform. OpenAsync is not awaited.
                                    if (Device.RuntimePlatform == "iOS")
                                    {
                                        Launcher.OpenAsync(new Uri("https://apps.apple.com/us/app/id0000000000"));
                                    }
                                    if (Device.RuntimePlatform == "Android")
                                    {
                                        Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.example.app"));
                                    }
                                }
                            }
                        }
                    });

                    // After a successful read, the title shows the client's number for 4 seconds,
                    // the same as a title tap.
                    Part_1.Text = "Your";
                    Part_2.Text = " Number: ";
                    Part_3.Text = ClienMobileNumber;
                    Part_4.Text = "";

                    Device.StartTimer(new TimeSpan(0, 0, 4), () =>
                    {
                        Part_1.Text = "ROBOT";
                        Part_2.Text = "PARK";
                        Part_3.Text = " TOWER:";
                        Part_4.Text = " CAR PARK";
                        return false;
                    });

                    // Returning false stops the 1-second timer, so the check does not repeat by
                    // itself.
                    return false;
                }
                catch (WebException e)
                {
                    {
                        // Only WebException reaches this path. The alert language follows En_Ar.
                        // Choosing exit calls CloseMainWindow on the current process. Choosing
                        // retry schedules Daily_Check again after 1 second, which repeats the
                        // whole read and post.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (En_Ar == true)
                            {
                                var answer = await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try Again");
                                if (answer)
                                {
                                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                                }
                                else { Device.StartTimer(new TimeSpan(0, 0, 1), Daily_Check); }
                            }
                            else
                            {
                                var answer = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
                                if (answer)
                                {
                                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                                }
                                else { Device.StartTimer(new TimeSpan(0, 0, 1), Daily_Check); }
                            }
                        });
                    }

                    // The timer is one-shot here too. Any retry comes only from the alert answer.
                    return false;
                }
            });

            // Fresh grids replace the field values. Both get star widths 0.35, 0.2, 0.15 and 0.3,
            // which add up to 1. On a 400-unit-wide grid, the columns take about 140, 80, 60 and
            // 120, less column spacing.
            myGrid_1 = new Grid();
            myGrid_2 = new Grid();
            myGrid_1.IsVisible = true;
            myGrid_2.IsVisible = true;

            myGrid_1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });
            myGrid_1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            myGrid_1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) });
            myGrid_1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            myGrid_2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.35, GridUnitType.Star) });
            myGrid_2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            myGrid_2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.15, GridUnitType.Star) });
            myGrid_2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            {
                // The URLs and names are set here in the constructor, so they are in place before
                // the 2-second image timer reads them.
                imageUrl_1 = "https://server.example/carpark/img/AppImage_1.png";
                imageName_1 = "AppImage_1.png";

                imageUrl_2 = "https://server.example/carpark/img/AppImage_2.png";
                imageName_2 = "AppImage_2.png";

                imageUrl_3 = "https://server.example/carpark/img/AppImage_3.png";
                imageName_3 = "AppImage_3.png";
            }

            // 2 seconds after construction, the images are handled in stages: all three downloads,
            // then all three saves, then all three sources. Any exception is swallowed. A failed
            // download therefore leaves every image source unchanged, and a failed save can leave
            // earlier files written with no source set.
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        byte[] downloadedImage_1 = await ImageService.DownloadImage(this.imageUrl_1);
                        byte[] downloadedImage_2 = await ImageService.DownloadImage(this.imageUrl_2);
                        byte[] downloadedImage_3 = await ImageService.DownloadImage(this.imageUrl_3);

                        ImageService.SaveToDisk(this.imageName_1, downloadedImage_1);
                        ImageService.SaveToDisk(this.imageName_2, downloadedImage_2);
                        ImageService.SaveToDisk(this.imageName_3, downloadedImage_3);

                        _downloadedImage_1.Source = ImageService.GetFromDisk(this.imageName_1);
                        _downloadedImage_2.Source = ImageService.GetFromDisk(this.imageName_2);
                        _downloadedImage_3.Source = ImageService.GetFromDisk(this.imageName_3);
                    }
                    catch (Exception ex) { }
                });
                // Returning false runs the image load once per page construction.
                return false;
            });
            
        }
    }
}
