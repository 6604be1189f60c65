/*
 * Builds and shows a popup that lists users' orders. One check box loads the daily history and the
 * other loads the monthly history from a web server. Opening the popup pauses the page's periodic
 * polling, and the Exit button handler restarts it, so the two methods work as a pair. Each check
 * box handler clears the shared grid, shows a spinner, and runs one synchronous download through a
 * single-shot timer. The reply is cut into rows at "<br>", and each row's fields are pulled out
 * with midReturn into a DataTable. The table is then copied into a string array and laid out as a
 * striped Grid of labels under a heading row, with park and exit counts shown above it.
 */
using System;
using System.Threading;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using PCLStorage;
using System.Data;
using System.Net;
using System.Globalization;
using Plugin.InputKit.Shared.Controls;
using System.Collections.Generic;

namespace ValroDor
{
    public partial class QList : ContentPage
    {
        /// <summary>
        /// Every control, counter and handler here is local, so each call builds a fresh popup. The
        /// two check box handlers share the same grid, spinner, scroll view and info label, which
        /// is how a load started by either one replaces what the other showed.
        /// </summary>
        async void Open_All_Users_Win()
        {
            // Pauses the page's own polling while the popup is open. The flag is set, and the
            // System.Threading timer's due time and period are both set to Infinite, so no further
            // callbacks are scheduled. Exit_Btn_Clicked reverses both steps.
            Stop_Program_Reading = true;
            TTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // The title is made of four spans so each word can carry its own style; only " TOWER:"
            // is red.
            FormattedString F1 = new FormattedString();
            F1.Spans.Add(new Span { Text = 
            "ROBOT", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Italic });
            F1.Spans.Add(new Span { Text = 
            "Park", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });
            F1.Spans.Add(new Span { Text = 
            " TOWER:", FontSize = 16, ForegroundColor = Color.Red, FontAttributes = FontAttributes.Bold });
            F1.Spans.Add(new Span { Text = 
            " CAR PARK", FontSize = 16, ForegroundColor = Color.Black, FontAttributes = FontAttributes.Bold });

            var myFormattedlab_1 = new Label
            { FormattedText = F1, BackgroundColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Margin = 2 };

            // The prompt text depends on the language label. When the label reads "Lang.:En" the
            // Arabic prompt is used, otherwise the English one. The same test picks the table
            // headings in both load handlers.
            string str = "";
            if (Lang_Label.Text == "Lang.:En")
            {
                str = "طلبات المستخدمين ليوم او شهر";
            }
            else
            {
                str = "Users orders for a day or a month";
            }
            // The two check boxes act as a radio pair: each handler unchecks the other box when
            // its own box becomes checked. Unchecking fires the other box's CheckChanged, but that
            // handler does nothing unless its own box is checked, so no second load starts.
            var chk_1 = new Plugin.InputKit.Shared.Controls.CheckBox
            {
                Color = Color.Crimson,
                IsEnabled = true,
                Text = "Today"
            };

            var chk_2 = new Plugin.InputKit.Shared.Controls.CheckBox
            {
                Color = Color.Crimson,
                IsEnabled = true,
                Text = "This Month"
            };
            var txt_5 = new Label { Text = str, TextColor = Color.RoyalBlue, HorizontalOptions = LayoutOptions.Center, FontSize = 14, FontAttributes = FontAttributes.Bold };
            // Receives the park and exit counts after a load. A daily load empties it at the
            // start, and a monthly load sets it to "*".
            var lblData = new Label { Text = "", TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center, FontSize = 12, FontAttributes = FontAttributes.Bold };
            var txt_6 = new Label { Text = "Please Select:", TextColor = Color.RoyalBlue, HorizontalOptions = LayoutOptions.Start, FontSize = 12, FontAttributes = FontAttributes.Bold };
            var chk_lable_txt_Frame = new Frame { Content = txt_5 };
            var chk_lable_info_Frame = new Frame { Content = lblData };
            var Exit_Btn = new Button
            {
                Text = "Exit / خروج",
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Crimson
            };
            // Exit restarts the polling paused above and then closes the popup; see
            // Exit_Btn_Clicked.
            Exit_Btn.Clicked += Exit_Btn_Clicked;

            // The "Please Select:" text and both check boxes sit in one horizontal row inside a
            // frame.
            var chk_Frame = new Frame { Content = new StackLayout { 
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand, 
                Padding = 1,
                Children = { txt_6, chk_1, chk_2 } } };

            var Exit = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { Exit_Btn }
            };

            // The spinner is scaled per platform: 2 on iOS and 0.6 on Android. On any other
            // platform Indicator_size stays 0, which shrinks the spinner to nothing. This first
            // ActivityIndicator is replaced just below before it is used.
            var activity = new ActivityIndicator();
            double Indicator_size = 0;
            if (Device.RuntimePlatform == Device.iOS)
            {
                Indicator_size = 2;
            }
            if (Device.RuntimePlatform == Device.Android)
            {
                Indicator_size = 0.6;
            }
            activity = new ActivityIndicator
            {
                BackgroundColor = Color.Transparent,
                Color = Color.Green,
                Scale = Indicator_size
            };

            // Starts hidden and idle. A load turns it on, and a load that reaches the
            // grid-building step turns it off again.
            activity.IsEnabled = false;
            activity.IsRunning = false;
            activity.IsVisible = false;

            // The scroll view's content is swapped between the spinner while a load runs and the
            // grid once its rows are built.
            var All_Users_Scroll = new ScrollView { HorizontalOptions = LayoutOptions.FillAndExpand };
            var myGrid_4 = new Grid();

            All_Users_Scroll.Content = activity;

            // The daily counters live outside the handler so the timer callback can update them.
            // They are reset to zero at the start of every daily load.
            int num_park_order = 0;
            int num_exit_order = 0;

            // The monthly counters are reset at the start of every monthly load and shown in
            // lblData when the load ends.
            int Total_Parks = 0;
            int Total_Exits = 0;

            // Daily load. It runs only when the box becomes checked; unchecking the box leaves the
            // last grid on screen.
            chk_1.CheckChanged += async (s, e) =>
            {
                if (chk_1.IsChecked)
                {
                    chk_2.IsChecked = false;
                    activity.IsEnabled = true;
                    activity.IsRunning = true;
                    activity.IsVisible = true;
                    All_Users_Scroll.Content = activity;

                    // Empties the grid so rows from an earlier daily or monthly load do not mix
                    // with the new ones. The grid is cleared again just before it is rebuilt.
                    myGrid_4.RowDefinitions.Clear();
                    foreach (var row in myGrid_4.RowDefinitions)
                    {
                        myGrid_4.RowDefinitions.Remove(row);
                    }
                    myGrid_4.Children.Clear();
                    lblData.Text = "";

                    // The work is deferred by 0.1 s through Device.StartTimer, so this handler
                    // returns first and the spinner set just above can be laid out before the
                    // synchronous download runs. The callback returns false, so it fires once.
                    TimeSpan _refresh = TimeSpan.FromSeconds(0.1);
                    Device.StartTimer(_refresh, () =>
                    {
                        try
                        {
                            // Reset inside the callback so the counts describe only this reply.
                            num_park_order = 0;
                            num_exit_order = 0;

                            // One four-slot buffer is reused for the heading row and every data
                            // row. DataRowCollection.Add builds a new row from the array's current
                            // values, so later overwrites do not alter rows already added.
                            string[] lines = new string[4];

                            MyWebClient client_1 = new MyWebClient();

                            Uri uri_2 = new Uri("http://carpark-server.example/carpark/Daily_Users_History.php");
                            // The bytes are decoded as UTF-8 into msg below, and msg is the text
                            // that gets parsed.
                            byte[] myDataBuffer = client_1.DownloadData(uri_2);
                            UTF8Encoding enc = new UTF8Encoding();
                            string[] history_parts = client_1.DownloadString(uri_2).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            string msg = enc.GetString(myDataBuffer);

                            // Four text columns. Row 0 always holds the headings, so every data
                            // row sits at index 1 or later, which the grid layout below relies on.
                            DataTable dt_1 = new DataTable();
                            dt_1.Columns.Clear();
                            dt_1.Rows.Clear();
                            dt_1.Columns.Add("Sn");
                            dt_1.Columns.Add("Name");
                            dt_1.Columns.Add("Mobile");
                            dt_1.Columns.Add("Order");

                            if (Lang_Label.Text == "Lang.:En")
                            {
                                lines[0] = "تسلسل";
                                lines[1] = "الاسم";
                                lines[2] = "الرقم";
                                lines[3] = "الطلب";
                            }
                            else
                            {
                                lines[0] = "Sn";
                                lines[1] = "Name";
                                lines[2] = "Mobile";
                                lines[3] = "Order";
                            }
                            // The heading row is added first, so it becomes table row 0 and grid
                            // row 0.
                            dt_1.Rows.Add(lines);

                            // The history starts at the first " ** " marker. When the reply has no
                            // marker, nothing below runs: the spinner stays visible, the grid
                            // stays empty and no counts are shown.
                            if (msg.IndexOf(" ** ") > -1)
                            {
                                // Keeps the text from the marker onward, drops every
                                // "[Users_History] -" prefix, then splits on "<br>" with empty
                                // pieces removed. For example, "A<br><br>B" gives two rows.
                                string history_text = msg.Substring(msg.IndexOf(" ** "));
                                history_text = history_text.Replace("[Users_History] -", "");
                                string[] history_rows = history_text.Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < lines.Length; j++)
                                {
                                    lines[j] = "*";
                                }

                                foreach (var history_row in history_rows)
                                {
                                    // Only rows that mention all four keys are parsed; other
                                    // pieces, such as the leading marker text, are skipped. The
                                    // tests are plain substring checks, so a key appearing
                                    // anywhere in the row passes.
                                    if (history_row.Contains("Sn") && history_row.Contains("Name") && history_row.Contains("MobileNo") && history_row.Contains("Order_Type"))
                                    {
                                        // Each field is what midReturn yields for the row between
                                        // a start marker and an end marker, with any '=' left over
                                        // stripped.
                                        lines[0] = midReturn(history_row, "Sn=", "- Name=");
                                        lines[0] = lines[0].Replace("=","");
                                        lines[1] = midReturn(history_row, "Name=", "- MobileNo=");
                                        lines[1] = lines[1].Replace("=", "");
                                        lines[2] = midReturn(history_row, "- MobileNo=", "- Order_Type=");
                                        lines[2] = lines[2].Replace("=", "");
                                        // The order field starts at " - Order_Type" without its
                                        // '=', so every '-' and '=' is removed afterwards. The
                                        // timestamp uses '/' and ':', so it survives this step.
                                        lines[3] = midReturn(history_row, " - Order_Type", "-&");
                                        lines[3] = lines[3].Replace("-", "");
                                        lines[3] = lines[3].Replace("=", "");
                                        // The row is listed whether or not its timestamp parses;
                                        // only the counting depends on the date.
                                        dt_1.Rows.Add(lines);
                                        DateTime outdate;
                                        // The timestamp is the text after " at ", read as
                                        // dd/MM/yyyy HH:mm with en-US culture. For text shaped
                                        // like "Park_P1 at dd/MM/yyyy HH:mm", " at " is found at
                                        // index 7, so reading starts at index 11. If " at " is
                                        // missing, IndexOf gives -1 and reading starts at index 3.
                                        // The row is then counted only if that remainder matches
                                        // the format exactly.
                                        if (DateTime.TryParseExact(lines[3].Substring(lines[3].IndexOf(" at ") + 4),
                                               "dd/MM/yyyy HH:mm",
                                               new CultureInfo("en-US"),
                                               DateTimeStyles.None,
                                               out outdate))
                                        {
                                            // Only orders dated today by the device's local clock
                                            // are counted; the list itself still shows every
                                            // parsed row in the reply.
                                            if (outdate.Date == DateTime.Now.Date)
                                            {
                                                // Park_P1 and Park_P2 both count as park orders. The
                                                // exit test is separate, so an order text that
                                                // contains both words adds to both counts.
                                                if (lines[3].Contains("Park_P1") || lines[3].Contains("Park_P2"))
                                                {
                                                    num_park_order++;
                                                }
                                                if (lines[3].Contains("Exit"))
                                                {
                                                    num_exit_order++;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The label is set only after every row has been read, so it shows
                                // the final counts.
                                lblData.Text = "[Daily Park Orders=" + num_park_order.ToString() + "], [Daily Exit Orders=" + num_exit_order.ToString()+ "]";

                                // Copies the table into a plain array sized rows by columns; with
                                // the heading and three data rows it is 4 by 4. dt_num_rows and
                                // dt_num_columns end as the row and column counts because the
                                // table always has its four columns.
                                var dtArray = new string[dt_1.Rows.Count, dt_1.Columns.Count];
                                int dt_num_rows = 0;
                                int dt_num_columns = 0;

                                for (int rw = 0; rw < dt_1.Rows.Count; rw++)
                                {
                                    DataRow rr = dt_1.Rows[rw];
                                    for (int cl = 0; cl < dt_1.Columns.Count; cl++)
                                    {
                                        string st = Convert.ToString(rr[cl]);
                                        dtArray[rw, cl] = st;
                                        dt_num_rows = rw + 1;
                                        dt_num_columns = cl + 1;
                                    }
                                }

                                myGrid_4.RowDefinitions.Clear();
                                foreach (var row in myGrid_4.RowDefinitions)
                                {
                                    myGrid_4.RowDefinitions.Remove(row);
                                }
                                myGrid_4.Children.Clear();

                                // Row 0 is a fixed heading row 25 units tall. Each later row uses
                                // a star height, so the data rows share the remaining space
                                // equally.
                                myGrid_4.RowDefinitions.Add(new RowDefinition { Height = 25 });
                                // Add Header
                                for (int r = 0; r < dt_num_columns; r++)
                                {
                                    var row_lab_1 = new Label
                                    {
                                        BackgroundColor = Color.LightGreen,
                                        TextColor = Color.Black,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                                    };
                                    // In this heading loop, r walks columns: label r goes to
                                    // column r of row 0.
                                    row_lab_1.Text = dtArray[0, r];
                                    myGrid_4.Children.Add(row_lab_1, r, 0);
                                }

                                // Each data row keeps its table index as its grid row, so table
                                // row r lands on grid row r.
                                for (int r = 1; r < dt_num_rows; r++)
                                {
                                    myGrid_4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                    for (int c = 0; c < dt_num_columns; c++)
                                    {
                                        // Rows are striped by parity: odd rows, starting with the
                                        // first data row, are light blue, and even rows are light
                                        // gray.
                                        if (r % 2 == 0)
                                        {
                                            var Cell_lab = new Label
                                            {
                                                BackgroundColor = Color.LightGray,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                VerticalTextAlignment = TextAlignment.Center,
                                                HorizontalTextAlignment = TextAlignment.Center,
                                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                            };
                                            Cell_lab.Text = dtArray[r, c];
                                            myGrid_4.Children.Add(Cell_lab, c, r);
                                        }
                                        else
                                        {
                                            var Cell_lab = new Label
                                            {
                                                BackgroundColor = Color.LightBlue,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                VerticalTextAlignment = TextAlignment.Center,
                                                HorizontalTextAlignment = TextAlignment.Center,
                                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                            };
                                            Cell_lab.Text = dtArray[r, c];
                                            myGrid_4.Children.Add(Cell_lab, c, r);
                                        }
                                    }
                                }
                                myGrid_4.RowSpacing = 2;
                                myGrid_4.ColumnSpacing = 2;

                                myGrid_4.IsVisible = true;

                                // The spinner is switched off only on this path. If the reply has
                                // no marker or the download fails, it keeps running.
                                activity.IsEnabled = false;
                                activity.IsRunning = false;
                                activity.IsVisible = false;

                                // Swapping the content replaces the spinner with the finished grid
                                // in the scroll view.
                                All_Users_Scroll.Content = myGrid_4;
                                // The daily list shows the default scroll bar, while the monthly
                                // list hides it.
                                All_Users_Scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Default;
                            }
                        }
                        catch (WebException ex_web)
                        { }
                        // A network failure raised as WebException is swallowed. The callback
                        // still returns false, so the timer stops and the spinner stays on screen.
                        // Other exceptions are not caught here.
                        return false; // false stops the timer
                    });
                }
            };

            // Monthly load. It follows the same steps as the daily load but uses the full history
            // endpoint, applies no date filter to the counts, and uses smaller fonts.
            chk_2.CheckChanged += async (s, e) =>
                {
                    if (chk_2.IsChecked)
                    {
                        chk_1.IsChecked = false;
                        // The daily box is unchecked before asking. Answering No returns with this
                        // box still checked and the previous grid untouched, so loading again
                        // means unchecking and rechecking the box.
                        if (await DisplayAlert("Alert", "Monthly Orders data will take sometime to load, do you want to proceed ?", "Yes", "No") != true) { return; }
                        activity.IsEnabled = true;
                        activity.IsRunning = true;
                        activity.IsVisible = true;
                        All_Users_Scroll.Content = activity;

                        myGrid_4.RowDefinitions.Clear();
                        foreach (var row in myGrid_4.RowDefinitions)
                        {
                            myGrid_4.RowDefinitions.Remove(row);
                        }
                        myGrid_4.Children.Clear();
                        // Set to "*" here, whereas the daily load empties the label.
                        lblData.Text = "*";

                        TimeSpan _refresh = TimeSpan.FromSeconds(0.1);
                        Device.StartTimer(_refresh, () =>
                        {
                            try
                            {
                                // Reset on every monthly load so totals from a previous run do not
                                // carry over.
                                Total_Parks = 0;
                                Total_Exits = 0;
                                string[] lines = new string[4];

                                MyWebClient client_1 = new MyWebClient();

                                // The same request and decoding as the daily load, but against the
                                // full history script.
                                Uri uri_2 = new Uri("http://carpark-server.example/carpark/Users_History.php");
                                byte[] myDataBuffer = client_1.DownloadData(uri_2);
                                UTF8Encoding enc = new UTF8Encoding();
                                string[] history_parts = client_1.DownloadString(uri_2).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                string msg = enc.GetString(myDataBuffer);


                                DataTable dt_2 = new DataTable();
                                dt_2.Columns.Clear();
                                dt_2.Rows.Clear();
                                dt_2.Columns.Add("Sn");
                                dt_2.Columns.Add("Name");
                                dt_2.Columns.Add("Mobile");
                                dt_2.Columns.Add("Order");

                                if (Lang_Label.Text == "Lang.:En")
                                {
                                    lines[0] = "تسلسل";
                                    lines[1] = "الاسم";
                                    lines[2] = "الرقم";
                                    lines[3] = "الطلب";
                                }
                                else
                                {
                                    lines[0] = "Sn";
                                    lines[1] = "Name";
                                    lines[2] = "Mobile";
                                    lines[3] = "Order";
                                }
                                dt_2.Rows.Add(lines);

                                if (msg.IndexOf(" ** ") > -1)
                                {
                                    string history_text = msg.Substring(msg.IndexOf(" ** "));
                                    history_text = history_text.Replace("[Users_History] -", "");
                                    string[] history_rows = history_text.Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
                                    for (int j = 0; j < lines.Length; j++)
                                    {
                                        lines[j] = "*";
                                    }

                                    foreach (var history_row in history_rows)
                                    {
                                        if (history_row.Contains("Sn") && history_row.Contains("Name") && history_row.Contains("MobileNo") && history_row.Contains("Order_Type"))
                                        {
                                            lines[0] = midReturn(history_row, "Sn=", "- Name=");
                                            lines[0] = lines[0].Replace("=", "");
                                            lines[1] = midReturn(history_row, "Name=", "- MobileNo=");
                                            lines[1] = lines[1].Replace("=", "");
                                            lines[2] = midReturn(history_row, "- MobileNo=", "- Order_Type=");
                                            lines[2] = lines[2].Replace("=", "");
                                            lines[3] = midReturn(history_row, " - Order_Type", "-&");
                                            lines[3] = lines[3].Replace("-", "");
                                            lines[3] = lines[3].Replace("=", "");

                                            dt_2.Rows.Add(lines);
                                            // Every parsed row is counted regardless of its date,
                                            // so these are totals over the whole reply. For
                                            // example, two Park_P1 rows and one Exit row give
                                            // totals of 2 and 1.
                                            if ((lines[3].Contains("Park_P1")) || (lines[3].Contains("Park_P2"))) { Total_Parks = Total_Parks + 1; }
                                            if ((lines[3].Contains("Exit"))) { Total_Exits = Total_Exits + 1; }
                                        }
                                    }

                                    lblData.Text = "Total Parks Orders: =" + Total_Parks.ToString() + ", Total Exits Orders: =" + Total_Exits.ToString();

                                    var dtArray = new string[dt_2.Rows.Count, dt_2.Columns.Count];
                                    int dt_num_rows = 0;
                                    int dt_num_columns = 0;

                                    for (int rw = 0; rw < dt_2.Rows.Count; rw++)
                                    {
                                        DataRow rr = dt_2.Rows[rw];
                                        for (int cl = 0; cl < dt_2.Columns.Count; cl++)
                                        {
                                            string st = Convert.ToString(rr[cl]);
                                            dtArray[rw, cl] = st;
                                            dt_num_rows = rw + 1;
                                            dt_num_columns = cl + 1;
                                        }
                                    }

                                    myGrid_4.RowDefinitions.Clear();
                                    foreach (var row in myGrid_4.RowDefinitions)
                                    {
                                        myGrid_4.RowDefinitions.Remove(row);
                                    }
                                    myGrid_4.Children.Clear();

                                    // Same layout as the daily grid, except the heading uses the
                                    // Small font and the cells use Micro.
                                    myGrid_4.RowDefinitions.Add(new RowDefinition { Height = 25 });

                                    for (int r = 0; r < dt_num_columns; r++)
                                    {
                                        var row_lab_1 = new Label
                                        {
                                            BackgroundColor = Color.LightGreen,
                                            TextColor = Color.Black,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                                        };
                                        row_lab_1.Text = dtArray[0, r];
                                        myGrid_4.Children.Add(row_lab_1, r, 0);
                                    }

                                    for (int r = 1; r < dt_num_rows; r++)
                                    {
                                        myGrid_4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                        for (int c = 0; c < dt_num_columns; c++)
                                        {
                                            if (r % 2 == 0)
                                            {
                                                var Cell_lab = new Label
                                                {
                                                    BackgroundColor = Color.LightGray,
                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                    VerticalTextAlignment = TextAlignment.Center,
                                                    HorizontalTextAlignment = TextAlignment.Center,
                                                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                                                };
                                                Cell_lab.Text = dtArray[r, c];
                                                myGrid_4.Children.Add(Cell_lab, c, r);
                                            }
                                            else
                                            {
                                                var Cell_lab = new Label
                                                {
                                                    BackgroundColor = Color.LightBlue,
                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                    VerticalTextAlignment = TextAlignment.Center,
                                                    HorizontalTextAlignment = TextAlignment.Center,
                                                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
                                                };
                                                Cell_lab.Text = dtArray[r, c];
                                                myGrid_4.Children.Add(Cell_lab, c, r);
                                            }
                                        }
                                    }

                                    myGrid_4.RowSpacing = 2;
                                    myGrid_4.ColumnSpacing = 2;

                                    myGrid_4.IsVisible = true;

                                    activity.IsEnabled = false;
                                    activity.IsRunning = false;
                                    activity.IsVisible = false;

                                    All_Users_Scroll.Content = myGrid_4;

                                    // The scroll bar is hidden here, whereas the daily grid keeps
                                    // the default one.
                                    All_Users_Scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                                }
                            }
                            catch (WebException ex_web)
                            { }
                            // As in the daily load, a WebException is ignored and the timer fires
                            // only once.
                            return false; // false stops the timer
                        });
                    }
                };

            // Top-down order: title, prompt, check boxes, counts, results area, then the Exit
            // button, with 30 units of top padding.
            var M_Stack = new StackLayout
            {
                Padding = new Thickness(0, 30, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { myFormattedlab_1, chk_lable_txt_Frame, chk_Frame, chk_lable_info_Frame, All_Users_Scroll, Exit }
            };
            // BackgroundInputTransparent lets touches outside the popup's content reach the page
            // underneath.
            var popupPage = new Rg.Plugins.Popup.Pages.PopupPage
            {
                Content = M_Stack,
                BackgroundInputTransparent = true
            };
            // Returns once the popup is pushed; from then on, the check box handlers and the Exit
            // button drive everything.
            await Navigation.PushPopupAsync(popupPage);
        }

        /// <summary>
        /// Undoes the pause made when the popup opened: it clears Stop_Program_Reading and starts a
        /// new polling timer before closing the popup.
        /// </summary>
        private async void Exit_Btn_Clicked(object s, EventArgs e)
        {
            Stop_Program_Reading = false;
            // A new timer is assigned to TTimer instead of resuming the old one. It first calls
            // ScheduleWebRequest after 100 ms, then every 4000 ms, with a null state.
            TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000);
            // Pops the topmost popup, which is the one Open_All_Users_Win pushed unless another
            // popup was pushed on top of it.
            await Navigation.PopPopupAsync();
        }

    }
}
