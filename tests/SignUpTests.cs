/*
 * Drives the app's sign-up page through the CarPark fixture. Each test starts the app and waits
 * for EnterUserMoNo to become the main page. It then sets Entry text on the main thread and clicks
 * or taps controls. Finally it checks the Outbox, the recorded Requests, alerts, played sounds and
 * page changes. OpenSignUp has to run before any Control lookup, because Page casts whatever the
 * current main page is.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ValroDor.Phone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ValroDor.Tests
{
    public class SignUpTests : AppTest
    {
        public SignUpTests(CarPark carPark) : base(carPark) { }

        /// <summary>
        /// The cast throws InvalidCastException once the main page has moved on, so Control only
        /// works while the sign-up page is showing.
        /// </summary>
        EnterUserMoNo Page => (EnterUserMoNo)Platform.App.MainPage;

        T Control<T>(string name) => Get<T>(Page, name);

        void OpenSignUp()
        {
            StartApp();
            WaitFor(() => Platform.App.MainPage is EnterUserMoNo);
        }

        void SignUp(string number)
        {
            // The text is set inside OnMain because Xamarin.Forms controls belong to the UI
            // thread.
            OnMain(() => Control<Entry>("Entry_Value").Text = number);
            Click(Control<Button>("P_SU"));
        }

        /// <summary>
        /// The lazy .*? stops at the first six-digit run after each header, and Last picks the
        /// newest message. For example, "SMS to 1: PIN 123456" gives 123456. Last throws if no SMS
        /// matches yet, so call this only after waiting for the message.
        /// </summary>
        static string LastPin() => Regex.Matches(Outbox, @"SMS to \d+: .*?(\d{6})").Last().Groups[1].Value;

        [Fact]
        public void Listed_user_signs_up_with_the_PIN_from_the_SMS_and_lands_on_QList()
        {
            OpenSignUp();
            SignUp("0" + User);
            // The number is typed with a leading 0, but the SMS is expected at 971 followed by the
            // number without that 0.
            WaitFor(() => Control<Entry>("Entry_PIN").IsVisible && Outbox.Contains("SMS to 971" + User), what: "the PIN");

            OnMain(() => Control<Entry>("Entry_PIN").Text = "000000");
            Click(Control<Button>("V_SU"));
            WaitFor(() => Control<Label>("Status_Label").Text == "The PIN is Incorrect or Expired !, Please try again...");

            // Changing the number while keeping a real PIN checks that the PIN only works for the
            // number it was sent to. No registration request for Admin may follow.
            OnMain(() => { Control<Entry>("Entry_Value").Text = "0" + Admin; Control<Entry>("Entry_PIN").Text = LastPin(); });
            Click(Control<Button>("V_SU"));
            // V_SU coming back enabled marks the end of the refused attempt.
            WaitFor(() => Control<Button>("V_SU").IsEnabled, what: "the PIN refused for another number");
            Assert.DoesNotContain("MobileNo_R=" + Admin, Requests);

            OnMain(() => { Control<Entry>("Entry_Value").Text = "0" + User; Control<Entry>("Entry_PIN").Text = LastPin(); });
            Click(Control<Button>("V_SU"));
            WaitFor(() => Platform.App.MainPage is QList, 30);

            // The saved file holds the number directly followed by the name, with no separator.
            Assert.Equal(User + UserName, File.ReadAllText(Path.Combine(LocalFolder, "UserDataFolder", "UserData.txt")));
            Assert.True(Alerted("Congrats " + UserName + ", You are registered."));
            Assert.True(Alerted("WELCOME TO RENRARIX TOWER: CAR PARK"));
            Assert.True(Played("ValroDor.WelcomeMessage.mp3"));
            Assert.Contains("subject=RenraRix Tower App New User Registered: " + User, Outbox);
            Assert.Contains("App_Users=App_Users&Name=" + UserName + "&Mobile_No=" + User, Requests);
        }

        [Fact]
        public void Unlisted_number_is_told_it_is_not_registered_and_cleared()
        {
            OpenSignUp();
            SignUp("0509999999");
            WaitFor(() => Control<Entry>("Entry_PIN").IsVisible && Outbox.Contains("SMS to 971509999999"));
            OnMain(() => Control<Entry>("Entry_PIN").Text = LastPin());
            Click(Control<Button>("V_SU"));
            WaitFor(() => Alerted("Sorry!, You are not registered user!"));
            // After the alert the number entry is emptied, and the sign-up page stays.
            WaitFor(() => Control<Entry>("Entry_Value").Text == "");
            Assert.IsType<EnterUserMoNo>(Platform.App.MainPage);
        }

        [Fact]
        public void Service_lost_while_verifying_offers_Sign_Up_again()
        {
            OpenSignUp();
            SignUp("0" + User);
            WaitFor(() => Control<Entry>("Entry_PIN").IsVisible && Outbox.Contains("SMS to 971" + User));
            OnMain(() => Control<Entry>("Entry_PIN").Text = LastPin());
            Click(Control<Button>("V_SU"));
            WaitFor(() => Requests.Contains("Check_Registered=Check_Registered&MobileNo_R=" + User), what: "the registration check");
            // The service is cut only once the registration check is seen, so the failure hits the
            // verify step rather than the PIN sending.
            CarPark.Serve(false);
            WaitFor(() => Alerted("Please Check You Internet Connection."));
            Assert.True(Query(() => Control<Button>("P_SU").IsVisible && Control<Button>("P_SU").IsEnabled));
        }

        [Fact]
        public void Wrong_numbers_are_refused_before_any_PIN_is_sent()
        {
            OpenSignUp();
            Click(Control<Button>("P_SU"));
            WaitFor(() => Alerted("Please enter your mobile number"));

            // The letter O in place of a zero trips the digits-only check, which also clears the
            // entry.
            SignUp("05O1234567");
            WaitFor(() => Alerted("Please enter numbers only"));
            Assert.Equal("", Query(() => Control<Entry>("Entry_Value").Text));

            // A short number is refused without a PIN: P_SU is enabled again, no PIN entry appears
            // and no SMS is sent.
            SignUp("050123");
            WaitFor(() => Control<Button>("P_SU").IsEnabled);
            Assert.False(Query(() => Control<Entry>("Entry_PIN").IsVisible));
            Assert.DoesNotContain("SMS", Outbox);
        }

        [Fact]
        public void Resend_PIN_sends_a_new_PIN_once_the_countdown_ends()
        {
            OpenSignUp();
            SignUp("0" + User);
            WaitFor(() => Outbox.Contains("SMS to 971" + User));
            string first = LastPin();
            // Re_V only gets this caption and becomes enabled after the countdown, hence the
            // larger wait limit.
            WaitFor(() => Control<Button>("Re_V").IsEnabled && Control<Button>("Re_V").Text == "Resend PIN Code", 40);
            Click(Control<Button>("Re_V"));
            WaitFor(() => Regex.Matches(Outbox, "SMS to 971" + User).Count == 2);
            Assert.NotEqual(first, LastPin());
        }

        [Fact]
        public void About_shows_the_info_for_ten_seconds_and_Info_opens_the_site()
        {
            OpenSignUp();
            // The Grid is fetched before the tap, so the same instance is watched appearing and
            // then hiding.
            var info = Control<Grid>("About_Info");
            Tap(Control<Label>("About_Label"));
            Assert.True(Query(() => info.IsVisible));
            WaitFor(() => !info.IsVisible, 12);
            Tap(Control<Label>("Info_Label"));
            Assert.Contains(new System.Uri("http://www.parking-operator.example/"), Launcher.Opened);
        }
    }
}
