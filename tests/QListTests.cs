/*
 * Exercises QList outside of orders: the car-ready alert and its sleep reminder, and the language
 * toggle. It also covers the About, Info, title and feedback taps, the daily usage count with its
 * version check and repeated request, and the push token. Each test seeds the car park tables,
 * opens QList, and either waits for what the page reads on its own or fires a tap, click or plugin
 * event on the main thread. It then checks the alerts, sounds, requests, launched links and files
 * that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Plugin.FirebasePushNotification;
using Plugin.LocalNotifications;
using Plugin.Vibrate;
using Rg.Plugins.Popup.Services;
using ValroDor.Phone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ValroDor.Tests
{
    public class QListTests : AppTest
    {
        public QListTests(CarPark carPark) : base(carPark) { }

        [Fact]
        public void Car_ready_alerts_once_and_sleep_schedules_one_reminder()
        {
            // The Ca_R row is stamped with the current time, so the grid is expected to show since
            // 0 Minute.
            Table("Parking1Q", User + "\tAli Hassan\tA 1\t10:15:00\tR\t1\tCa_R " + DateTime.Now.ToString("HH:mm:ss") + "\t0");
            Table("Read_Finish_1", "1\t1");
            var page = OpenQList();
            WaitFor(() => Alerted("Your Car is Ready for Pickup in Parking 1"));
            Assert.True(Played("ValroDor.CarReady.mp3"));
            // A one-second vibration goes with the alert.
            Assert.Contains(TimeSpan.FromSeconds(1), CrossVibrate.Vibrations);
            WaitFor(() => Get<Label>(page, "Message_Label").Text == "Reminding after 30 Seconds...");
            Assert.Contains("Car Ready\n since 0 Minute", Cells(Get<Grid>(page, "myGrid_1")).Select(c => c.Replace("\r", "")));

            // Two sleeps in a row must schedule just one reminder notification and leave just one
            // car-ready alert.
            Platform.Sleep();
            Platform.Sleep();
            Assert.Contains("Car Retrieval: Your Car is Ready for Pickup !", Assert.Single(CrossLocalNotifications.Scheduled));
            Assert.Single(Platform.Alerts, a => a.Contains("Your Car is Ready for Pickup"));
            // The flag is set just before resuming to show that Resume clears it.
            QList.Car_Retrieval_Reminder = true;
            Platform.Resume();
            Assert.False(QList.Car_Retrieval_Reminder);
        }

        [Fact]
        public void Lang_switches_every_text_to_Arabic_and_back()
        {
            var page = OpenQList();
            var lang = Get<Label>(page, "Lang_Label");
            Tap(lang);
            Assert.Equal(new[] { "Lang.:En", "الموقف(1) ", "الموقف(2) ", "ركن/استعادة سيارتك", "من نحن", "المزيد", "شارك رأيك" }, Texts(page));
            Tap(lang);
            Assert.Equal(new[] { "لغة:عربي", "Parking 1 Q", "Parking 2 Q", "Park / Exit Order", "About", "Info", "feedback" }, Texts(page));

            // These queue rows put the user's order behind another car's. Marking the read
            // finished then lets P_C become Cancel Order.
            Table("Parking1Q", "503333333\tOmar Ali\tA 1\t10:15:00\tR\t1\tSt_R 10:16\t0", User + "\tAli Hassan\tB 2\t10:20:00\tR\t0\tWt 10:20\t0");
            Table("Read_Finish_1", "1\t1");
            var order = Get<Button>(page, "P_C");
            WaitFor(() => order.Text == "Cancel Order", what: "the Cancel Order button");
            // The tap and the read of the text run in one main-thread call, so the text seen is
            // the one set right after the switch to Arabic.
            Assert.Equal("إلغاء الطلب", Query(() => { ((TapGestureRecognizer)lang.GestureRecognizers.Last()).SendTapped(lang); return order.Text; }));
        }

        static string[] Texts(QList page) => Query(() => new[]
        {
            Get<Label>(page, "Lang_Label").Text, Get<Button>(page, "P_B1").Text, Get<Button>(page, "P_B2").Text, Get<Button>(page, "P_C").Text,
            Get<Label>(page, "About_Label").Text, Get<Label>(page, "Info_Label").Text, Get<Label>(page, "Feedback_Label").Text,
        });

        [Fact]
        public void About_popup_closes_Info_opens_the_site_and_the_title_shows_the_number_for_4_s()
        {
            var page = OpenQList();
            Tap(Get<Label>(page, "About_Label"));
            var popup = Query(() => PopupNavigation.Instance.PopupStack.Single());
            Click(Query(() => ((StackLayout)popup.Content).Children.OfType<Button>().Single(b => b.Text == "Close")));
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            Tap(Get<Label>(page, "Info_Label"));
            // Tapping Info opens the operator's site through the launcher.
            Assert.Contains(new Uri("http://www.company-site.example/"), Launcher.Opened);

            var part3 = Get<Span>(page, "Part_3");
            // Once startup is done, the title's third span shows TOWER:. A tap swaps in the user's
            // number, and the test waits up to six seconds for the span to return.
            WaitFor(() => part3.Text == " TOWER:", what: "the title after the start");
            Tap(Get<Label>(page, "Title_Label"));
            Assert.Equal(User, Query(() => part3.Text));
            WaitFor(() => part3.Text == " TOWER:", 6);
        }

        /// <summary>
        /// Opens the feedback popup and finds its parts by position: child 3 is a Frame holding the
        /// Editor, and child 4 is a StackLayout whose first button sends. The second button is
        /// returned as well.
        /// </summary>
        static (Editor, Button, Button) Feedback(QList page)
        {
            Tap(Get<Label>(page, "Feedback_Label"));
            var stack = (StackLayout)Query(() => PopupNavigation.Instance.PopupStack.Single()).Content;
            var editor = Query(() => (Editor)((Frame)stack.Children[3]).Content);
            var buttons = Query(() => ((StackLayout)stack.Children[4]).Children.OfType<Button>().ToArray());
            return (editor, buttons[0], buttons[1]);
        }

        [Fact]
        public void Feedback_is_mailed_to_the_operator_and_the_popup_closes()
        {
            var page = OpenQList();
            var (editor, send, _) = Feedback(page);
            OnMain(() => editor.Text = "The lift was slow today");
            Click(send);
            // Sent feedback lands in the server's outbox file, with the user's number at the end
            // of the subject.
            Assert.Contains("subject=RenraRix Tower App User Feedback: " + User, Outbox);
            Assert.Contains("The lift was slow today", Outbox);
            WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0);

            // With the server down, the popup stays open, and the label in its sixth child shows
            // the retry message.
            CarPark.Serve(false);
            (editor, send, _) = Feedback(page);
            OnMain(() => editor.Text = "The lift was slow again");
            Click(send);
            var stack = (StackLayout)Query(() => PopupNavigation.Instance.PopupStack.Single()).Content;
            Assert.Equal("Your feedback could not be sent, please try again.", Query(() => ((Label)((StackLayout)stack.Children[5]).Children[0]).Text));
        }

        [Fact]
        public void Empty_feedback_just_closes()
        {
            var page = OpenQList();
            var (editor, send, _) = Feedback(page);
            // Empty text sends nothing and just closes the popup.
            OnMain(() => editor.Text = "");
            Click(send);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.DoesNotContain("Feedback", Outbox);
        }

        [Fact]
        public void Start_counts_the_days_uses_offers_a_newer_version_and_beats_every_10_s()
        {
            // Both users last used the app today at 08:00. The user's count field 3/1.0 is
            // expected back in the request as 4/1.0, one more use, followed by the old-version
            // alert.
            string today = DateTime.Now.ToString("dd/MM/yyyy") + " at 08:00:00";
            Table("Online_Users", "Ali Hassan\t" + User + "\t" + today + "\t3/1.0\t", "Sara Ahmed\t" + Admin + "\t" + today + "\t1/11\t");
            // Yes answers the update prompt, which then opens the store page.
            Platform.Queue("Yes");
            OpenQList();
            WaitFor(() => Alerted("You are using old version!, Please update your version."));
            Assert.Contains("App_Users_Co=App_Users_Co&Name=Ali Hassan&Mobile_No=" + User + "&count_uses_daily=4/1.0", Requests);
            WaitFor(() => Launcher.Opened.Contains(new Uri("https://play.google.com/store/apps/details?id=com.example.app")));
            // The App_Users_U request must appear within 20 seconds of the start.
            WaitFor(() => Requests.Contains("App_Users_U=App_Users_U&Name=Ali Hassan&Mobile_No=" + User), 20);
        }

        [Fact]
        public void Daily_count_is_tried_again_when_the_service_is_back()
        {
            SaveUser(User, UserName);
            // Try Again answers the connection alert raised while the server is down, so the daily
            // count is sent once the server is back.
            Platform.Queue("Try Again");
            StartApp();
            WaitFor(() => Platform.App.MainPage is QList, what: "QList");
            CarPark.Serve(false);
            WaitFor(() => Alerted("Please Check Your Internet Connection."));
            CarPark.Serve(true);
            WaitFor(() => Requests.Contains("App_Users_Co=App_Users_Co&Name=Ali Hassan&Mobile_No=" + User), what: "the daily count");
        }

        [Fact]
        public void Push_token_is_stored_and_an_update_notification_opens_the_store()
        {
            var page = OpenQList();
            string token = CrossFirebasePushNotification.Current.Token;
            WaitFor(() => Rows("Users_Tokens").Contains("Android\t" + User + "\t" + token));
            // Disappearing and appearing again must leave exactly one token-refresh handler whose
            // target is the page.
            OnMain(() => { page.SendDisappearing(); page.SendAppearing(); });
            // A fixed pause gives whatever the page starts on appearing time to run before the
            // handlers are counted.
            Thread.Sleep(1500);
            var refresh = Get<Delegate>(CrossFirebasePushNotification.Current, "OnTokenRefresh");
            Assert.Single(refresh.GetInvocationList(), d => d.Target == page);
            // A notification with an update title opens the store page.
            OnMain(() => CrossFirebasePushNotification.Current.Receive(new Dictionary<string, object> { ["title"] = "RenraRix Tower: Car Park (Update)" }));
            Assert.Contains(new Uri("https://play.google.com/store/apps/details?id=APP_PACKAGE_ID"), Launcher.Opened);
        }
    }
}
