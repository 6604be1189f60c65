/*
 * Starts the app on the welcome page and, when the app goes to sleep with the shared car-retrieval
 * flag set, schedules one local notification for 30 seconds later.
 */
using System;
using ValroDor;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LibVLCSharp.Forms.Shared;
using Plugin.LocalNotifications;
using System.Net.Http;

namespace ValroDor
{
    public partial class App : Application
    {
        public static int screenHeight, screenWidth;

        public App()
        {
            InitializeComponent();
            MainPage = new WelcomePage();
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {
            if (QList.Car_Retrieval_Reminder == true)
            {
                // The flag is cleared before scheduling, so a second sleep without a new request
                // adds no duplicate with id 101.
                QList.Car_Retrieval_Reminder = false;
                CrossLocalNotifications.Current.Show("Car Retrieval", "Your Car is Ready for Pickup !", 101, DateTime.Now.AddSeconds(30));
            }

        }

        protected override void OnResume()
        {
            // Resuming clears the flag, so a later sleep schedules nothing.
            QList.Car_Retrieval_Reminder = false;
        }

    }
}
