/*
 * Tests the admin-only features of the QList page end to end. Each test seeds server tables, opens
 * the page as the admin or a plain user, and reaches the shown modal or popup by child position to
 * read or press its views. Checks compare the texts the page shows with the seeded rows, and look
 * in Requests and Outbox for what the app sent to the server, to phones and to the camera
 * controllers. Between CarPark.Serve(false) and Serve(true), the tests expect the app's server
 * calls to fail and check how the page reports it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LibVLCSharp.Forms.Shared;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using Rg.Plugins.Popup.Services;
using ValroDor.Phone;
using Vapolia.Lib.Ui;
using Xamarin.Forms;
using Xunit;

namespace ValroDor.Tests
{
    public class AdminTests : AppTest
    {
        public AdminTests(CarPark carPark) : base(carPark) { }

        /// <summary>
        /// The admin's number and name, so the four admin labels are shown.
        /// </summary>
        QList OpenAsAdmin() => OpenQList(Admin, "Sara Ahmed");

        /// <summary>
        /// The view must be a Layout&lt;View&gt;, or the cast throws, and index must be below its
        /// child count. The indices used below follow the page's layout, so reordering its children
        /// breaks these tests.
        /// </summary>
        static T In<T>(View view, int index) where T : View => (T)((Layout<View>)view).Children[index];

        /// <summary>
        /// Most fields on these pages sit inside a Frame, so its content is the view being tested.
        /// </summary>
        static View Frame(View frame) => ((Frame)frame).Content;

        [Fact]
        public void Admin_sees_four_more_labels_and_Online_Users_lists_who_was_seen_in_25_s()
        {
            // This uses the same date format as the table rows. Five minutes is well outside the
            // 25-second online window, so both seeded users count as offline.
            string fiveMinutesAgo = DateTime.Now.AddMinutes(-5).ToString("dd/MM/yyyy 'at' HH:mm:ss");
            Table("Online_Users", "Ali Hassan\t" + User + "\t" + fiveMinutesAgo + "\t2/1.0\t", "Omar Ali\t503333333\t" + fiveMinutesAgo + "\t/1.0\t");
            var page = OpenAsAdmin();
            Assert.Equal(new[] { "Online Users", "Broadcast Notification", "App Users", "Watch Robots" },
                Query(() => new[] { "Online_Label", "Broad_Label", "All_Users_Label", "Camera_Label" }.Select(n => Get<Label>(page, n)).Where(l => l.IsVisible).Select(l => l.Text).ToArray()));

            Tap(Get<Label>(page, "Online_Label"));
            var modal = Query(() => page.Navigation.ModalStack.Single());
            var stack = (StackLayout)((ContentPage)modal).Content;
            var totals = (Label)Frame(stack.Children[2]);
            // The totals expect (1) online, the admin who just opened the page, and 3 app users:
            // the two seeded rows plus the admin, all dated today.
            WaitFor(() => totals.Text == "Online Users = (1), Total App Users = (3), Daily Users = (3), Total Accesses =(3)");
            var grid = (Grid)Query(() => ((ScrollView)stack.Children[3]).Content);
            Assert.Equal(new[] { "Name", "Mobile", "Status", "Info", "Sara Ahmed", Admin, "Online" }, Cells(grid).Take(7));

            // Rewriting today's dates as yesterday's takes the admin out of the window, so only
            // the grid's header row is left.
            Edit("Online_Users", DateTime.Now.ToString("dd/MM/yyyy"), DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy"));
            WaitFor(() => totals.Text.StartsWith("Online Users = (0)"), what: "Sara gone offline");
            Assert.Equal(new[] { "Name", "Mobile", "Status", "Info" }, Cells(grid));

            // Split gives the number of occurrences plus one. With reads = n + 1, the later check
            // Length > reads + 1 needs at least two new reads after Exit.
            int reads = Requests.Split("ReadData.php").Length;
            var exit = In<Button>(stack.Children[4], 0);
            Click(exit);
            // The second click comes after the modal is already gone, so it must do nothing that
            // fails.
            Click(exit);
            Assert.Empty(page.Navigation.ModalStack);
            WaitFor(() => Requests.Split("ReadData.php").Length > reads + 1, what: "reading after Exit");
            int polls = Requests.Split("parking-host.example /carpark/Online_Users.php").Length;
            // The Online_Users.php count must not grow over 4.5 s, which shows that the page's
            // polling stopped when it closed.
            Thread.Sleep(4500);
            Assert.Equal(polls, Requests.Split("parking-host.example /carpark/Online_Users.php").Length);
        }

        [Fact]
        public void A_user_sees_no_admin_labels()
        {
            // The plain user's number with an 8 appended is not User, so User is not among the
            // administrators.
            Table("Administrators", "Sara Ahmed\t" + Admin + "\tadmin", "Omar Ali\t" + User + "8\tadmin");
            var page = OpenQList();
            Assert.All(new[] { "Online_Label", "Broad_Label", "All_Users_Label", "Camera_Label" }, n => Assert.False(Query(() => Get<Label>(page, n).IsVisible)));
        }

        class Broadcast
        {
            /// <summary>
            /// These are the broadcast popup's fields, filled by OpenBroadcast from the popup's
            /// layout.
            /// </summary>
            public Entry Number; public CheckBox Android, Ios, Uwp, Update, Sms; public Editor Message; public Button Send; public Label Result;
        }

        /// <summary>
        /// The popup's StackLayout children 2 to 7 are the number entry, two rows of check boxes,
        /// the message editor, the row holding Send, and the result label.
        /// </summary>
        static Broadcast OpenBroadcast(QList page)
        {
            Tap(Get<Label>(page, "Broad_Label"));
            var stack = (StackLayout)Query(() => PopupNavigation.Instance.PopupStack.Single()).Content;
            var row1 = Frame(stack.Children[3]);
            var row2 = Frame(stack.Children[4]);
            return new Broadcast
            {
                Number = (Entry)Frame(stack.Children[2]), Android = In<CheckBox>(row1, 0), Ios = In<CheckBox>(row1, 1), Uwp = In<CheckBox>(row1, 2),
                Update = In<CheckBox>(row2, 0), Sms = In<CheckBox>(row2, 1), Message = (Editor)Frame(stack.Children[5]),
                Send = In<Button>(stack.Children[6], 0), Result = (Label)Frame(stack.Children[7]),
            };
        }

        [Fact]
        public void Broadcast_to_one_number_is_pushed_and_reported_sent()
        {
            var page = OpenAsAdmin();
            var form = OpenBroadcast(page);
            // A leading 0 is typed before the number, yet the push is expected to reach User
            // without it. Checking Update fills the message with the update text.
            OnMain(() => { form.Number.Text = "0" + User; form.Update.IsChecked = true; });
            Assert.StartsWith("New version is available! Please tap here.", Query(() => form.Message.Text));
            Click(form.Send);
            Assert.Equal("Broadcast Notification has been sent.", Query(() => form.Result.Text));
            Assert.Contains("PUSH to " + User, Outbox);
            Assert.Contains("[App_Update]: New version is available!", Outbox);
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0);
        }

        [Fact]
        public void Broadcast_to_ALL_needs_a_device_box_and_SMS_goes_to_every_user()
        {
            var page = OpenAsAdmin();
            var form = OpenBroadcast(page);
            // With nothing filled in, the form refuses to send.
            Click(form.Send);
            Assert.Equal("Wrong Entry...", Query(() => form.Result.Text));

            // ALL with no device box checked is refused as well.
            OnMain(() => { form.Number.Text = "ALL"; form.Message.Text = "Lift 2 is closed today"; });
            Click(form.Send);
            WaitFor(() => form.Result.Text == "Please Select device type");

            // Checking SMS disables the Android box and replaces the typed message with the
            // announcement text.
            OnMain(() => form.Sms.IsChecked = true);
            Assert.False(Query(() => form.Android.IsEnabled));
            Assert.Equal("New App is available for RenraRix Tower: Car Park! on App Store and Play Store.", Query(() => form.Message.Text));
            CarPark.Serve(false);
            Click(form.Send);
            WaitFor(() => form.Result.Text == "Faild sending...Please try again.", what: "the failed broadcast");
            CarPark.Serve(true);
            Click(form.Send);
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Contains("SMS to " + User + ": New App is available", Outbox);
            Assert.Contains("SMS to " + Admin + ": New App is available", Outbox);
        }

        [Fact]
        public void App_Users_lists_today_and_asks_before_this_month_which_it_counts()
        {
            // The rows hold two orders from today, one from the first of this month and one from
            // 2001, which no period counts.
            string today = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
            Table("Users_History", "1\tAli Hassan\t" + User + "\tPark_P1 at " + today, "2\tAli Hassan\t" + User + "\tExit at " + today,
                "3\tSara Ahmed\t" + Admin + "\tPark_P2 at " + new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("dd/MM/yyyy") + " 07:00",
                "4\tSara Ahmed\t" + Admin + "\tPark_P1 at 01/01/2001 07:00");
            var page = OpenAsAdmin();
            Tap(Get<Label>(page, "All_Users_Label"));
            var stack = (StackLayout)Query(() => PopupNavigation.Instance.PopupStack.Single()).Content;
            var boxes = Frame(stack.Children[2]);
            var info = (Label)Frame(stack.Children[3]);
            var scroll = (ScrollView)stack.Children[4];

            // Box 1 gives today's orders: one park and one exit.
            OnMain(() => In<CheckBox>(boxes, 1).IsChecked = true);
            WaitFor(() => info.Text == "[Daily Park Orders=1], [Daily Exit Orders=1]");
            Assert.Contains("Exit at " + today, Cells((Grid)Query(() => scroll.Content)));

            // The answer is queued before the box is checked, so the confirmation alert gets Yes
            // rather than the cancel choice.
            Platform.Queue("Yes");
            OnMain(() => In<CheckBox>(boxes, 2).IsChecked = true);
            // This month holds 2 parks (today's and the 1st's) and 1 exit.
            WaitFor(() => info.Text == "Total Parks Orders: =2, Total Exits Orders: =1");
            Assert.True(Alerted("Monthly Orders data will take sometime to load, do you want to proceed ?"));
            // 16 cells: the header row and this month's three rows, four columns each.
            Assert.Equal(4 * 4, Cells((Grid)Query(() => scroll.Content)).Length);

            Click(In<Button>(stack.Children[5], 0));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }
    
        class Cameras
        {
            /// <summary>
            /// These are the camera modal's views, filled by ShownCameras from the modal's layout.
            /// </summary>
            public ContentPage Page; public Entry Address1, Address2; public VideoView Feed1, Feed2; public Button Parking1, Parking2, Exit;
        }

        static Cameras ShownCameras(QList page)
        {
            var modal = (ContentPage)Query(() => page.Navigation.ModalStack.Single());
            var stack = (StackLayout)modal.Content;
            var feeds = (StackLayout)Frame(stack.Children[1]);
            return new Cameras
            {
                Page = modal, Address1 = (Entry)Frame(stack.Children[3]), Address2 = (Entry)Frame(stack.Children[4]),
                Feed1 = In<VideoView>(feeds, 0), Feed2 = In<VideoView>(feeds, 1),
                Parking1 = In<Button>(stack.Children[5], 0), Parking2 = In<Button>(stack.Children[5], 1), Exit = In<Button>(stack.Children[6], 0),
            };
        }

        [Fact]
        public void Watch_Robots_plays_each_bays_camera_and_swipes_command_its_controller()
        {
            var page = OpenAsAdmin();
            Tap(Get<Label>(page, "Camera_Label"));
            var cams = ShownCameras(page);
            // The camera host's address is expected in both entries before any feed is played.
            WaitFor(() => cams.Address1.Text == "127.0.0.1:2081" && cams.Address2.Text == "127.0.0.1:2082", what: "the camera host");

            Click(cams.Parking1);
            // The second feed stays hidden until its own Parking button is pressed.
            WaitFor(() => cams.Feed1.MediaPlayer?.Media?.Mrl.Contains("@127.0.0.1:2081/cam/realmonitor") == true, what: "the first feed");
            Assert.False(Query(() => cams.Feed2.IsVisible));
            Click(cams.Parking2);
            WaitFor(() => cams.Feed2.MediaPlayer?.Media?.Mrl.Contains("@127.0.0.1:2082/cam/realmonitor") == true && cams.Feed2.IsVisible, what: "the second feed");

            OnMain(() => Gesture.GetSwipeRightCommand(cams.Feed1).Execute(null));
            OnMain(() => Gesture.GetSwipeLeftCommand(cams.Feed2).Execute(null));
            // The three controller requests must appear one after another in this order. Carriage
            // returns are removed so that line endings match.
            Assert.Contains("CONTROLLER 127.0.0.1:2081 /1\nCONTROLLER 127.0.0.1:2081 /2\nCONTROLLER 127.0.0.1:2082 /4", Requests.Replace("\r", ""));

            Click(cams.Exit);
            Click(cams.Exit);
            Assert.Empty(page.Navigation.ModalStack);
            // Closing the modal must leave neither player playing.
            Assert.False(Query(() => cams.Feed1.MediaPlayer.IsPlaying || cams.Feed2.MediaPlayer.IsPlaying));
        }

        [Fact]
        public void A_tap_on_a_feed_picks_its_bay_and_bad_addresses_raise_nothing()
        {
            var page = OpenAsAdmin();
            // With the server failing, the host lookup gives nothing, so the start timer builds a
            // feed address with an empty host.
            CarPark.Serve(false);
            Task<string> task = Query(() => QList.Camera_Stream(page.Navigation));
            var cams = ShownCameras(page);
            WaitFor(() => cams.Feed1.MediaPlayer?.Media?.Mrl.Contains("@:2081/") == true, what: "the start timer's feed with no host");
            OnMain(() => Gesture.GetSwipeRightCommand(cams.Feed1).Execute(null));
            // An exception in main-thread work would reach Platform.Crash and end the test
            // process, so these swipes and clicks with bad or null addresses must throw nothing.
            OnMain(() => { cams.Address1.Text = "no host here"; cams.Address2.Text = null; });
            OnMain(() => Gesture.GetSwipeRightCommand(cams.Feed1).Execute(null));
            OnMain(() => Gesture.GetSwipeLeftCommand(cams.Feed2).Execute(null));
            Click(cams.Parking1);
            Click(cams.Parking2);
            // The wait gives any timers started by the clicks time to fire before the taps.
            Thread.Sleep(2500);

            OnMain(() => Gesture.GetTapCommand(cams.Feed2).Execute(null));
            OnMain(() => Gesture.GetTapCommand(cams.Feed1).Execute(null));
            // The task from Camera_Stream completes only after the taps, with this result, and the
            // page's server_number is left at 2.
            Assert.Equal("Start_QR_4", task.Result);
            Assert.Equal(2, Get<int>(page, "server_number"));
            WaitFor(() => page.Navigation.ModalStack.Count == 0);
        }
    }
}
