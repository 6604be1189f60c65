/*
 * Checks what QList's reads show for the Parking 1 and 2 queues. Table rows become Name, Time,
 * Order and Status cells, and the status message table becomes the label text. P_B2 and swipes
 * move the scroll view between the two grids. Reads with no rows fall back to a downloaded
 * picture, and the user's own row picks the parking shown.
 */
using System.IO;
using System.Linq;
using Vapolia.Lib.Ui;
using Xamarin.Forms;
using Xunit;

namespace ValroDor.Tests
{
    public class QueueTests : AppTest
    {
        public QueueTests(CarPark carPark) : base(carPark) { }

        [Fact]
        public void Reads_fill_the_Parking_1_and_2_grids_and_the_status_line()
        {
            Table("Parking1Q", "503333333\tOmar Ali\tA 1\t10:15:00\tR\t1\tSt_R 10:16\t0", "504444444\tMona Saleh\tB 2\t10:20:00\tP\t0\tCa_B 10:25\t0");
            Table("Parking2Q", "505555555\tHuda Said\tC 3\t11:05:00\tR\t1\tCa_C 11:30\t0");
            Table("Read_Finish_1", "1\t1");
            Table("Read_Finish_2", "1\t1");
            Table("Status_Message_P1", "Robot\tStoring\tCar");
            var page = OpenQList();
            var scroll = Get<ScrollView>(page, "myScrollView");
            var grid1 = Get<Grid>(page, "myGrid_1");
            WaitFor(() => scroll.Content == grid1);
            // For each row the grid shows the name, the time cut to hours and minutes, R as EXIT
            // and P as PARK, and the status as text with its time. For example, St_R 10:16 becomes
            // In Process on one line and 10:16 on the next.
            Assert.Equal(new[] { "Name", "Time", "Order", "Status", "Omar Ali", "10:15", "EXIT", "In Process\n10:16", "Mona Saleh", "10:20", "PARK", "Car Return\n10:25" },
                Cells(grid1).Select(c => c.Replace("\r", "")));
            // The first two status fields are shown in brackets; the third field does not appear.
            Assert.Equal("(Robot Storing)", Query(() => Get<Label>(page, "Message_Label").Text));

            Click(Get<Button>(page, "P_B2"));
            var grid2 = Get<Grid>(page, "myGrid_2");
            WaitFor(() => scroll.Content == grid2);
            // Carriage returns are stripped before comparing, since cell text may contain them.
            Assert.Contains("Car exited\n11:30", Cells(grid2).Select(c => c.Replace("\r", "")));
            Assert.Equal("SHOWING PARKING (2) Q LIST", Query(() => Get<Label>(page, "Main_Label").Text));

            // From Parking 2, swiping left goes to Parking 1, and swiping right then returns to
            // Parking 2.
            OnMain(() => Gesture.GetSwipeLeftCommand(scroll).Execute(null));
            WaitFor(() => scroll.Content == grid1);
            OnMain(() => Gesture.GetSwipeRightCommand(scroll).Execute(null));
            WaitFor(() => scroll.Content == grid2);
        }
    
        [Fact]
        public void Two_reads_with_no_data_show_the_downloaded_picture()
        {
            var page = OpenQList();
            var scroll = Get<ScrollView>(page, "myScrollView");
            // The wait allows up to 30 seconds because the picture appears only after two reads
            // with no data.
            WaitFor(() => scroll.Content is Image image && image.Source is FileImageSource, 30);
            string file = Query(() => ((FileImageSource)((Image)scroll.Content).Source).File);
            // The saved file must begin with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
            Assert.Contains("GET server.example /carpark/img/AppImage_1.png", Requests);
        }

        [Fact]
        public void The_users_own_exit_row_is_found_and_its_parking_shown()
        {
            // The row's number equals User, so the page should find it and report Parking 2.
            Table("Parking2Q", "501234567\tAli Hassan\tA 1\t10:15:00\tR\t1\tSt_R 10:16\t0");
            Table("Read_Finish_2", "1\t1");
            var page = OpenQList();
            WaitFor(() => Get<Label>(page, "Message_Label").Text == "Your Car in Parking 2");
            WaitFor(() => Get<ScrollView>(page, "myScrollView").Content == Get<Grid>(page, "myGrid_2"));
            Assert.Contains("Ali Hassan", Cells(Get<Grid>(page, "myGrid_2")));
        }
    }
}
