/*
 * Shows a modal page that polls a web endpoint every two seconds and lists the users whose
 * last-seen time lies within 25 seconds of the device clock. Open_Online_Users_Win builds the
 * page, starts a timer and returns a task at once. That task completes with null only when Exit is
 * tapped, and that completion is also what stops the timer. Each tick downloads the response and
 * splits it into user records. It counts total, daily and online users and accesses, fills a
 * DataTable with a header row plus one row per online user, and rebuilds the grid from that table.
 * Lang picks English text when true and Arabic otherwise.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroDor
{
    public partial class QList : ContentPage


    {
        
        /// <summary>
        /// Returns before any data arrives, because the modal push is not awaited. The
        /// TaskCompletionSource is shared by the Exit handler, which completes it, and the timer,
        /// which reads it to decide when to stop. Awaiting callers get null.
        /// </summary>
        public static Task<string> Open_Online_Users_Win(INavigation navigation, Boolean Lang)
        {

            // Receives the parsed last-seen time. Both TryParseExact calls below overwrite it, so
            // its value only means something right after a successful parse.
            DateTime outdate;

            var tcs = new TaskCompletionSource<string>();

            FormattedString p = new FormattedString();
            // The title is built from four spans so each word can carry its own style. Only the
            // third span is red.
            p.Spans.Add(new Span { Text = "ROBOT", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Italic });
            p.Spans.Add(new Span { Text = "Park", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });
            p.Spans.Add(new Span { Text = " TOWER:", FontSize = 18, ForegroundColor = Color.Red, FontAttributes = FontAttributes.Bold });
            p.Spans.Add(new Span { Text = " CAR PARK", FontSize = 18, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });

            Label Main_lbl = new Label() { FormattedText = p, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center};
            Main_lbl.Margin = 2;
            string m_text = "";
            // Lang true selects the English header and false the Arabic one. The exit button text
            // holds both languages, so it needs no branch.
            if (Lang) { m_text = "Online Users"; } else { m_text = "المستخدمين المتصلين الآن"; }
            Label Lbl_Header_List = new Label() { Text = m_text, TextColor = Color.RoyalBlue, FontSize = 16 };
            Lbl_Header_List.HorizontalOptions = LayoutOptions.Center;
            Lbl_Header_List.FontAttributes = FontAttributes.Bold;
            // Stays empty until the first response that contains the record marker. The statistics
            // written into it later are in English whatever Lang is.
            Label lblData = new Label() { Text = "", TextColor = Color.Black, FontSize = 14 };
            lblData.HorizontalOptions = LayoutOptions.Center;
            lblData.FontAttributes = FontAttributes.Bold;
            Frame Fr1 = new Frame() { Content = Lbl_Header_List };
            Frame Fr2 = new Frame() { Content = lblData };
            var btnExit = new Button { Text = "Exit / خروج", TextColor=Color.White   };
            btnExit.HorizontalOptions = LayoutOptions.FillAndExpand;
            btnExit.BackgroundColor = Color.Crimson;


            btnExit.Clicked += async (s, e) =>
            {
                // The modal is popped before the task completes, so anyone awaiting the result
                // resumes after the page is gone. The button takes one tap.
                btnExit.IsEnabled = false;
                await navigation.PopModalAsync();
                tcs.SetResult(null); // cancelled
            };
            StackLayout exitButtons = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { btnExit } };

            ActivityIndicator activity = new ActivityIndicator();
            // Platforms other than iOS and Android keep scale 0, which shrinks the indicator to
            // nothing.
            double scale = 0;
            if (Device.RuntimePlatform == "iOS")
            {
                scale = 2;
            }
            if (Device.RuntimePlatform == "Android")
            {
                scale = 0.6;
            }
            activity = new ActivityIndicator
            {
                BackgroundColor = Color.Transparent,
                Color = Color.Green,
                Scale = scale,
            };
            activity.IsEnabled = true;
            activity.IsRunning = true;
            activity.IsVisible = true;

            Grid myGrid_3 = new Grid();
            // Star widths are relative and sum to 1.05. The Name column gets 0.4/1.05, about 38%
            // of the width, and the Status column 0.18/1.05, about 17%.
            myGrid_3.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.4, GridUnitType.Star) });
            myGrid_3.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.27, GridUnitType.Star) });
            myGrid_3.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.18, GridUnitType.Star) });
            myGrid_3.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.2, GridUnitType.Star) });
            myGrid_3.IsVisible = true;
            ScrollView Online_Users = new ScrollView() { HorizontalOptions = LayoutOptions.FillAndExpand };

            // The spinner fills the scroll area until the first parsed poll replaces it with the
            // grid.
            Online_Users.Content = activity;
            // These counters are captured by the timer closure and zeroed at the start of every
            // tick. Each poll therefore counts from scratch rather than adding to the last one.
            int Num_Online_Users = 0;
            int total_App_users = 0;
            int Daily_Users = 0;
            int num_access = 0;

            

            // Fires every 2 seconds until the page is closed.
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                // Returning false ends the timer. Only the Exit handler completes the task, so
                // polling continues until that tap, and the check happens at most every 2 s after
                // it.
                if (tcs.Task.IsCompleted) { return false; }
                Num_Online_Users = 0;
                total_App_users = 0;
                Daily_Users = 0;
                num_access = 0;
                try
                {
                    // The spinner is hidden at the start of the first tick, before the download.
                    // It therefore disappears even if the request fails or the response holds no
                    // records.
                    activity.IsEnabled = false;
                    activity.IsRunning = false;
                    activity.IsVisible = false;
                    string[] element1 = new string[4];
                    MyWebClient Webclient_Call;
                    string myHostURL_online = "http://parking-host.example/carpark/Online_Users.php";


                    Webclient_Call = new MyWebClient();
                    // Both calls fetch the same URL synchronously, and the tick waits for them.
                    // The text that gets parsed comes from this byte download, decoded as UTF-8
                    // below.
                    byte[] webResponse_Online = Webclient_Call.DownloadData(myHostURL_online);

                    UTF8Encoding utf8 = new UTF8Encoding();
                    string[] all_result = Webclient_Call.DownloadString(myHostURL_online)
                      .Split(new string[] { "," },
                      StringSplitOptions.RemoveEmptyEntries);

                    string webPage_online = utf8.GetString(webResponse_Online);

                    // Rebuilt on every tick. Row 0 always holds the localized column headers, so
                    // the table never has fewer than one row and the grid always gets its header.
                    DataTable Table_Results = new DataTable();
                    Table_Results.Columns.Clear();
                    Table_Results.Rows.Clear();
                    Table_Results.Columns.Add("Name");
                    Table_Results.Columns.Add("Mobile");
                    Table_Results.Columns.Add("Status");
                    Table_Results.Columns.Add("Info");
                    if (Lang)
                    {
                        element1[0] = "Name";
                        element1[1] = "Mobile";
                        element1[2] = "Status";
                        element1[3] = "Info";
                    }
                    else
                    {
                        element1[0] = "الاسم";
                        element1[1] = "الرقم";
                        element1[2] = "الحالة";
                        element1[3] = "أخرى";
                    }
                    // Rows.Add copies the array's values into a new row. That is why the same
                    // element1 array can be rewritten and added again for each user below.
                    Table_Results.Rows.Add(element1);



                    // Without the marker nothing on screen is updated, and the previous grid and
                    // counts stay visible.
                    if (webPage_online.IndexOf(" ** ") > -1)
                    {


                        // Text before the marker is dropped, and the list prefix is removed. The
                        // remainder is then split on HTML line breaks into candidate user
                        // segments.
                        string final_Str_Query_online = webPage_online.Substring(webPage_online.IndexOf(" ** "));
                        final_Str_Query_online = final_Str_Query_online.Replace("[Online_Users] -", "");

                        string[] All_Users = final_Str_Query_online.Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);



                        for (int j = 0; j <= element1.Length - 1; j++)

                        {
                            // Overwrites the header values still held in element1. Each accepted
                            // record sets all four slots before any row is added, so these only
                            // serve as starting values.
                            element1[j] = "*";


                        }


                        Num_Online_Users = 0;
                        foreach (string result_row in All_Users)
                        {
                            // A segment counts as a user record only if it contains all four
                            // keys.
                            if (result_row.Contains("Name") && result_row.Contains("Mobile_No") && result_row.Contains("Last_Seen") && result_row.Contains("count_uses_daily"))
                            {

                                // Each field is taken with midReturn between its own key and the
                                // key that follows it, then any leftover '=' characters are
                                // stripped. The info field's end key is ' - P_E=', which the
                                // filter above does not check for.
                                element1[0] = midReturn(result_row, "Name=", "- Mobile_No=");
                                element1[0]= element1[0].Replace("=", "");
                                element1[1] = midReturn(result_row, "- Mobile_No=", "- Last_Seen=");
                                element1[1] = element1[1].Replace("=", "");
                                element1[2] = midReturn(result_row, "- Last_Seen=", " - count_uses_daily=");
                                element1[2] = element1[2].Replace("=", "");

                                // Reshapes the last-seen text toward the format parsed below. '
                                // at' is dropped and dashes become slashes, so a dash-separated
                                // date followed by ' at' and the time can match dd/MM/yyyy
                                // HH:mm:ss.
                                element1[2] = element1[2].Replace(" at", "");

                                element1[2] = element1[2].Replace("-", "/");


                                element1[3] = midReturn(result_row, " - count_uses_daily", " - P_E=");
                                // Dashes and '=' are removed, so the info column keeps a value
                                // such as 3/10, whose first number is summed into the access count
                                // below.
                                element1[3] = element1[3].Replace("-", "");
                                element1[3] = element1[3].Replace("=", "");

                                // Counts every record that passed the key filter, whether online
                                // or not.
                                total_App_users = total_App_users + 1;


                                // The exact format and en-US culture make parsing independent of
                                // the device's regional settings. A value that does not match
                                // leaves the user out of the daily and online counts, but the user
                                // is still in the total.
                                if (DateTime.TryParseExact(element1[2],
                               "dd/MM/yyyy HH:mm:ss",
                               new System.Globalization.CultureInfo("en-US"),
                               System.Globalization.DateTimeStyles.None,
                               out outdate   ))
                                {
                                    // Compares only the calendar day against the device's local
                                    // date.
                                    if (outdate.Date == DateTime.Now.Date)
                                    {

                                       Daily_Users = Daily_Users + 1;
                                    }
                                }
                                // Only the number before the first '/' is added. For example,
                                // "3/10" adds 3. Values without '/', or with no number before it,
                                // add nothing.
                                if (element1[3].Contains("/") && int.TryParse(element1[3].Remove(element1[3].IndexOf("/")), out int uses))
                                {
                                    num_access += uses;
                                }

                                // The same text is parsed a second time. When parsing fails, the
                                // record still counts in the totals but gets no row.
                                if (DateTime.TryParseExact(element1[2],
                                    "dd/MM/yyyy HH:mm:ss",
                                    new System.Globalization.CultureInfo("en-US"),
                                    System.Globalization.DateTimeStyles.None,
                                    out outdate))
                                {


                                    // The whole date and time are compared. For example,
                                    // 10:00:05 against a current time of 10:00:20 today gives
                                    // 15 s, which counts as online. The absolute value also
                                    // accepts last-seen times up to 25 s ahead of the device
                                    // clock.
                                    var TimeDifSpan = DateTime.Now.Subtract(outdate);
                                    if (Math.Abs(TimeDifSpan.TotalSeconds) <= 25) // فرق  اقل من 25 ثانيه تعتبر اون لاين
                                    {
                                        // Status is shown as Online instead of the time. Only
                                        // users inside the window get a row, so offline users
                                        // appear in the counts alone.
                                        element1[2] = "Online";
                                        Num_Online_Users = Num_Online_Users + 1;
                                        Table_Results.Rows.Add(element1);
                                    }
                                }
                            }

                        }

                        lblData.Text = "Online Users = (" + Num_Online_Users.ToString() + "), Total App Users = ("+ total_App_users.ToString() + "), Daily Users = (" + Daily_Users.ToString() + "), Total Accesses =(" + num_access.ToString() + ")" ;
                        // Copies the table into a string array. total_row ends as the row count
                        // and total_col as 4, since the header row guarantees the inner loop runs.
                        // For example, two online users give total_row 3.
                        string[,] myStringArray = new string[Table_Results.Rows.Count, Table_Results.Columns.Count];
                        int total_row=0;
                        int total_col=0;
                        for (int i = 0; i < Table_Results.Rows.Count; i++)
                        {
                            DataRow myRow = Table_Results.Rows[i];

                            for (int j = 0; j < Table_Results.Columns.Count; j++)
                            {

                                var stringValue = Convert.ToString(myRow[j]);
                                myStringArray[i, j] = stringValue;
                                total_row = i+1;
                                total_col = j+1;

                            }
                        }
                        // The grid is rebuilt on every parsed response, so a user who went
                        // offline leaves it; with no one online it holds the header alone.
                        // Rows and children are cleared so that each tick rebuilds the grid
                        // from scratch instead of stacking onto the last one.
                        myGrid_3.RowDefinitions.Clear();
                        foreach (var item in myGrid_3.RowDefinitions)
                        {
                            myGrid_3.RowDefinitions.Remove(item);
                        }

                        myGrid_3.Children.Clear();
                        // The header row is fixed at 25 units high. The data rows below share the
                        // remaining height equally through star sizing.
                        myGrid_3.RowDefinitions.Add(new RowDefinition() { Height = 25 });
                        for (int j = 0; j < total_col; j++)
                        {
                            Label lbl_t = new Label()
                            {
                                BackgroundColor = Color.Khaki,
                                TextColor = Color.Black,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                            };
                            lbl_t.Text = myStringArray [0, j];



                            myGrid_3.Children.Add(lbl_t, j, 0);


                        }

                        // Starts at 1 because row 0 was drawn as the header. Even rows are light
                        // gray and odd rows light blue, so the first user row (i = 1) is blue and
                        // the second gray.
                        for (int i = 1; i < total_row; i++)
                        {
                            myGrid_3.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                            for (int j = 0; j < total_col; j++)
                            {
                                if (i % 2 == 0)
                                {
                                    Label lbl_t = new Label()
                                    {
                                        BackgroundColor = Color.LightGray,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                    };

                                    lbl_t.Text = myStringArray[i, j];
                                    myGrid_3.Children.Add(lbl_t, j, i);
                                }
                                else
                                {
                                    Label lbl_t = new Label()
                                    {
                                        BackgroundColor = Color.LightBlue,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                    };

                                    lbl_t.Text = myStringArray[i, j];
                                    myGrid_3.Children.Add(lbl_t, j, i);
                                }

                            }

                        }



                        myGrid_3.RowSpacing = 2;
                        myGrid_3.ColumnSpacing = 2;
                        myGrid_3.IsVisible = true;
                        // Replaces the spinner on the first successful parse. Later ticks set the
                        // same grid instance again after it has been refilled above.
                        Online_Users.Content = myGrid_3;
                    }
                }
                catch (System.Net.WebException ex)
                {
                }
                // Reached after a completed tick or a WebException from either download. The
                // exception is swallowed, so the last grid and counts stay on screen, and true
                // keeps the timer polling. Other exception types are not caught here.
                return true;
            });

            
            
            // The 40-unit top padding leaves space above the title. The children stack from the
            // title down to the exit row.
            StackLayout stackLayout_3 = new StackLayout
            {
                Padding = new Thickness(0, 40, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,

                Children =
                           {
                                Main_lbl
                                ,Fr1
                                ,Fr2
                                ,Online_Users
                                ,exitButtons
                          }

            };


            var page = new ContentPage();
            page.Content = stackLayout_3;
            // Not awaited, so the task is returned while the page is still being pushed. The first
            // poll was already scheduled two seconds after StartTimer.
            navigation.PushModalAsync(page);

            return tcs.Task;
        }

    }
}
