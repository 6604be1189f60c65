/*
 * Shows Parkingcamera and MainPage by setting each one as MainPage directly, after the app has
 * started on its sign-up page. The tests then read the pages' controls through reflection on the
 * main thread. The camera test follows one shared media player from the lobby clip through each
 * button's clip, and then to its stop when another page replaces it. The grid test checks the
 * count, colour and positions of MainPage's cells.
 */
using System.IO;
using System.Linq;
using LibVLCSharp.Forms.Shared;
using LibVLCSharp.Shared;
using ValroDor.Phone;
using Xamarin.Forms;
using Xunit;

namespace ValroDor.Tests
{
    public class PageTests : AppTest
    {
        public PageTests(CarPark carPark) : base(carPark) { }

        /// <summary>
        /// Assigning MainPage has to run on the main thread, so it goes through OnMain.
        /// </summary>
        static void Show(Page page) => OnMain(() => Platform.App.MainPage = page);

        // The app is started and left on its sign-up page; nothing in it opens these pages.
        static void StartOnSignUp()
        {
            StartApp();
            WaitFor(() => Platform.App.MainPage is EnterUserMoNo);
        }

        [Fact]
        public void Parkingcamera_plays_the_lobby_then_each_buttons_clip_and_stops_on_leaving()
        {
            StartOnSignUp();
            // The page is built inside Query so that its constructor runs on the main thread.
            var page = Query(() => new Parkingcamera());
            Show(page);
            // The page's single VideoView must use this same player, so each clip change can be
            // checked on it.
            MediaPlayer player = RarkTower.GetMediaPlayer();
            Assert.Same(player, Query(() => Get<StackLayout>(page, "MainStack").Children.OfType<VideoView>().Single().MediaPlayer));
            Assert.Equal(new[] { "Tower - Parking Cameras", "  Entering - Exit" },
                Query(() => Get<Label>(page, "Error_Label").FormattedText.Spans.Where(s => s.TextColor == Color.Blue).Select(s => s.Text).ToArray()));
            Assert.EndsWith("Camera/Lobby1.mp4", player.Media.Mrl);
            // Ended also counts, because a short clip may finish before the poll sees Playing.
            WaitFor(() => player.State == VLCState.Playing || player.State == VLCState.Ended, what: "the lobby clip playing");

            Click(Get<Button>(page, "P_B2"));
            Assert.Equal("Lobby - Lift 2", Query(() => Get<Label>(page, "Result_Title").Text));
            Assert.EndsWith("Camera/lift2.mp4", player.Media.Mrl);
            Assert.Equal("PTCl2.jpg", Query(() => ((FileImageSource)Get<Image>(page, "Result_Img").Source).File));
            Click(Get<Button>(page, "P_C"));
            Assert.Equal("Door-Ticket Machine", Query(() => Get<Label>(page, "Result_Title").Text));
            Assert.EndsWith("Camera/DoorEnter.mp4", player.Media.Mrl);
            Click(Get<Button>(page, "P_B1"));
            Assert.Equal("Lobby - Lift 1", Query(() => Get<Label>(page, "Result_Title").Text));
            Assert.EndsWith("Camera/lift1.mp4", player.Media.Mrl);
            // The last clip's media location is a file URI, and the file it names must exist on
            // disk.
            Assert.True(File.Exists(new System.Uri(player.Media.Mrl).LocalPath));

            // Replacing the page with a new MainPage is what should stop the player.
            Show(new MainPage());
            WaitFor(() => player.State == VLCState.Stopped || player.State == VLCState.NothingSpecial, what: "the player stopped");
        }

        [Fact]
        public void MainPage_shows_its_grid_of_red_cells()
        {
            StartOnSignUp();
            var page = Query(() => new MainPage());
            Show(page);
            var grid = Query(() => (Grid)((StackLayout)page.Content).Children.Single());
            var cells = Query(() => grid.Children.Select(c => (Grid.GetRow(c), Grid.GetColumn(c), c.BackgroundColor)).ToArray());
            Assert.Equal(16, cells.Length);
            Assert.All(cells, c => Assert.Equal(Color.Red, c.BackgroundColor));
            // The cells are expected in row-major order: (0,0), (0,1) up to (0,3), then (1,0),
            // ending at (3,3), sixteen in all.
            Assert.Equal(Enumerable.Range(0, 4).SelectMany(r => Enumerable.Range(0, 4).Select(c => (r, c))), cells.Select(c => (c.Item1, c.Item2)));
        }
    }
}
