/*
 * Main Xamarin.Forms page, whose constructor builds its layout from the paired XAML markup.
 */
using Rg.Plugins.Popup.Extensions;
using PCLStorage;
using LibVLCSharp.Shared;
using Plugin.Vibrate;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Plugin.LocalNotifications;
using Plugin.LocalNotifications.Abstractions;

namespace ValroDor
{
    public partial class MainPage : Xamarin.Forms.ContentPage
    {
        private Xamarin.Forms.Grid myGrid = new Xamarin.Forms.Grid();

        public MainPage()
        {
            // Loads the XAML-declared controls, so code touching those controls must run after
            // this call.
            InitializeComponent();
        }
    }
}
