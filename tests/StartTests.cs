using System.Linq;
using ValroDor.Phone;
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
            Assert.Equal(new[] { "WelcomePage", "EnterUserMoNo" }, Platform.Pages.ToArray());
        }
    }
}
