/*
 * Drives QList's park, exit and cancel orders from start to finish. Each test opens QList as the
 * saved user and picks an order through a queued answer. It then edits the car park's table files
 * by hand to stand for the control system's reply. Finally it waits for the alert, sound and
 * history row the app produces. Order and RequestCancel hold the shared first half of these steps,
 * and RequestCancel expects the queue rows that WaitingBehindAnother writes.
 */
using System;
using Xamarin.Forms;
using Xunit;
using ValroDor.Phone;

namespace ValroDor.Tests
{
    public class OrderTests : AppTest
    {
        public OrderTests(CarPark carPark) : base(carPark) { }

        /// <summary>
        /// Queues the answer for the order sheet and presses P_C. It then waits until the car
        /// park's order table holds the user's row with status pending, so the caller can edit that
        /// status next.
        /// </summary>
        static void Order(QList page, string choice)
        {
            Platform.Queue(choice);
            Click(Get<Button>(page, "P_C"));
            WaitFor(() => Rows("Park_Exit_Order").Contains(User + "\tpending"), what: "the pending order");
        }

        [Fact]
        public void Park_order_is_posted_and_confirmed_by_the_control_system()
        {
            var page = OpenQList();
            Order(page, "Park in Parking 1");
            Assert.True(Alerted("Your Park Order Request has been Submitted, please wait for order confirmation"));
            // While the order waits for confirmation, the order button stays disabled.
            Assert.False(Query(() => Get<Button>(page, "P_C").IsEnabled));

            // Replacing pending with the confirmation code in the shared table file plays the part
            // of the control system's answer.
            Edit("Park_Exit_Order", "pending", "Par_Ok_P1");
            WaitFor(() => Alerted("Your Park Order has been submitted successfully."));
            Assert.True(Played("ValroDor.OrderPark1.mp3"));
            // The history row carries today's date formatted as day/month/year, so this check
            // depends on the run's clock.
            WaitFor(() => Rows("Users_History").Contains("Park_P1 at " + DateTime.Now.ToString("dd/MM/yyyy")));
            Assert.DoesNotContain(User, Rows("Park_Exit_Order"));
            Assert.True(Query(() => Get<Button>(page, "P_C").IsEnabled));

            // With the service stopped, a new order leaves P_C on its waiting text. Starting the
            // service again lets the read finish and the button return to its normal label.
            CarPark.Serve(false);
            Platform.Queue("Park in Parking 1");
            Click(Get<Button>(page, "P_C"));
            WaitFor(() => Get<Button>(page, "P_C").Text == "Please Wait..", what: "the order with no service");
            CarPark.Serve(true);
            WaitFor(() => Get<Button>(page, "P_C").Text == "Park / Exit Order", what: "reading again");
        }

        [Fact]
        public void Exit_order_is_confirmed_by_Exi_Ok()
        {
            // A name with an ampersand and Arabic letters tests how the name reaches the request
            // log: the next assertion expects it as is after &Name=.
            var page = OpenQList(User, "Ali & حسن");
            Order(page, "Exit My Car");
            Assert.Contains("&Name=Ali & حسن", Requests);
            Edit("Park_Exit_Order", "pending", "Exi_Ok");
            WaitFor(() => Alerted("Your Exit Order has been submitted successfully."));
            Assert.True(Played("ValroDor.OrderExit.mp3"));
            WaitFor(() => Rows("Users_History").Contains("Exit at "));
        }

        [Fact]
        public void Park_order_with_no_answer_times_out_after_fifteen_reads()
        {
            var page = OpenQList();
            Order(page, "Park in Parking 2");
            // The wait is raised from the 20-second default to 90 seconds to cover all the reads
            // before the timeout alert.
            WaitFor(() => Alerted("Your Park Order request timed out..."), 90);
            WaitFor(() => !Rows("Park_Exit_Order").Contains(User));
            Assert.Equal("Park / Exit Order", Query(() => Get<Button>(page, "P_C").Text));
        }

        // The user's exit waits behind another car's exit that is in process.
        static void WaitingBehindAnother() =>
            Table("Parking1Q", "503333333\tOmar Ali\tA 1\t10:15:00\tR\t1\tSt_R 10:16\t0", User + "\tAli Hassan\tB 2\t10:20:00\tR\t0\tWt 10:20\t0");

        /// <summary>
        /// Marks Parking 1's read finished so that QList turns P_C into Cancel Order. It then
        /// answers Yes to the confirmation, presses the button, and checks that a pending row for
        /// the user was added to Cancelled_Orders.
        /// </summary>
        static void RequestCancel(QList page)
        {
            Table("Read_Finish_1", "1\t1");
            WaitFor(() => Get<Button>(page, "P_C").Text == "Cancel Order", what: "the Cancel Order button");
            Platform.Queue("Yes");
            Click(Get<Button>(page, "P_C"));
            WaitFor(() => Alerted("Your Cancel Request has been Submitted!"));
            Assert.Contains(User + "\tpending", Rows("Cancelled_Orders"));
        }

        [Fact]
        public void Cancel_order_shows_for_a_waiting_order_and_Or_Can_confirms_it()
        {
            WaitingBehindAnother();
            var page = OpenQList();
            RequestCancel(page);
            Edit("Cancelled_Orders", "pending", "Or_Can");
            WaitFor(() => Alerted("Your Order has been cancelled successfully."));
            Assert.True(Played("ValroDor.OrderCancel.mp3"));
            WaitFor(() => Rows("Users_History").Contains("Cancel Order "));
            Assert.DoesNotContain(User, Rows("Cancelled_Orders"));
        }

        [Fact]
        public void Cancel_of_an_order_that_started_fails()
        {
            WaitingBehindAnother();
            var page = OpenQList();
            RequestCancel(page);
            // Changing the user's waiting code to St_R marks the order as started, and the app
            // answers with a failed cancel.
            Edit("Parking1Q", "Wt 10:20", "St_R 10:21");
            WaitFor(() => Alerted("Your Cancel Request Faild."));
            Assert.True(Played("ValroDor.NoCancel.mp3"));
            WaitFor(() => !Rows("Cancelled_Orders").Contains(User));
        }

        [Fact]
        public void Cancel_with_no_answer_times_out()
        {
            WaitingBehindAnother();
            var page = OpenQList();
            RequestCancel(page);
            // No reply is written, so the cancel request runs out of time.
            WaitFor(() => Alerted("Your cancel request timed out..."), 90);
            WaitFor(() => !Rows("Cancelled_Orders").Contains(User));
        }
    }
}
