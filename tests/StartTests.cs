/*
 * Checks where the app goes on start, using the CarPark fixture and a saved user. With no saved
 * user the pages run WelcomePage then EnterUserMoNo. A listed user reaches QList, and an unlisted
 * one is denied and left on WelcomePage. A lost service is retried through a queued alert answer.
 */
using System.Linq;
using ValroDor.Phone;
using Xamarin.Forms;
using Xunit;

namespace ValroDor.Tests
{
    public class StartTests : AppTest
    {
        public StartTests(CarPark carPark) : base(carPark) { }

        [Fact]
        public void No_saved_user_goes_from_WelcomePage_to_EnterUserMoNo()
        {
            StartApp();
            WaitFor(() => Platform.App.MainPage is EnterUserMoNo);
            // Comparing the whole array means no other page came between the two.
            Assert.Equal(new[] { "WelcomePage", "EnterUserMoNo" }, Platform.Pages.ToArray());
        }

        [Fact]
        public void Saved_allowed_user_lands_on_QList_with_number_and_name()
        {
            SaveUser(User, UserName);
            StartApp();
            WaitFor(() => Platform.App.MainPage is QList);
            var page = (QList)Platform.App.MainPage;
            // The page keeps the number without the leading 0, as it was saved.
            Assert.Equal(User, page.ClienMobileNumber);
            Assert.Equal(UserName, page.ClienName);
        }

        [Fact]
        public void Saved_user_not_in_car_park_users_is_denied()
        {
            SaveUser("509999999", "Somebody");
            StartApp();
            WaitFor(() => Alerted("Access denied!, Please check with RenraRix Tower Management"));
            Assert.IsType<WelcomePage>(Platform.App.MainPage);
        }

        [Fact]
        public void No_service_offers_Try_again_which_tries_again()
        {
            CarPark.Serve(false);
            SaveUser(User, UserName);
            // The answer is queued before StartApp, so it is ready when the connection alert
            // appears.
            Platform.Queue("Try again");
            StartApp();
            WaitFor(() => Alerted("Please Check Your Internet Connection."));
            CarPark.Serve(true);
            WaitFor(() => Platform.App.MainPage is QList);
            // Alerts is locked while it is read. Single shows that the retry reached QList after
            // only one connection alert.
            lock (Platform.Alerts) Assert.Single(Platform.Alerts, a => a.Contains("Please Check Your Internet Connection."));
        }
    }
}
