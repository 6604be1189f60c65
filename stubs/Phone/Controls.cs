// Stand-ins for the controls of packages NuGet does not serve here: InputKit's CheckBox
// (Xamarin.Forms.InputKit), the attached gesture commands of Vapolia.XamarinFormsGesture, which
// the platform stand-in fires, and LibVLCSharp.Forms' VideoView, a Forms view holding a real
// LibVLC MediaPlayer.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false,
            propertyChanged: (bindable, oldValue, newValue) => ((CheckBox)bindable).CheckChanged?.Invoke(bindable, EventArgs.Empty));

        readonly Label label = new Label();
        /// <summary>
        /// Unlike InputKit's CheckBox, this box is a plain filled square whose look never changes
        /// with IsChecked, so no check mark is drawn.
        /// </summary>
        readonly BoxView box = new BoxView { WidthRequest = 20, HeightRequest = 20 };

        public CheckBox()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(box);
            Children.Add(label);
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { if (IsEnabled) IsChecked = !IsChecked; }) });
        }

        public event EventHandler CheckChanged;

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => label.Text;
            set => label.Text = value;
        }

        public Color Color
        {
            get => box.Color;
            set => box.Color = value;
        }
    }
}

namespace Vapolia.Lib.Ui
{
    public static class Gesture
    {
        public static readonly BindableProperty TapCommandProperty = BindableProperty.CreateAttached("TapCommand", typeof(ICommand), typeof(Gesture), null);
        public static readonly BindableProperty SwipeLeftCommandProperty = BindableProperty.CreateAttached("SwipeLeftCommand", typeof(ICommand), typeof(Gesture), null);
        public static readonly BindableProperty SwipeRightCommandProperty = BindableProperty.CreateAttached("SwipeRightCommand", typeof(ICommand), typeof(Gesture), null);

        public static void SetTapCommand(BindableObject view, ICommand value) => view.SetValue(TapCommandProperty, value);
        public static ICommand GetTapCommand(BindableObject view) => (ICommand)view.GetValue(TapCommandProperty);
        public static void SetSwipeLeftCommand(BindableObject view, ICommand value) => view.SetValue(SwipeLeftCommandProperty, value);
        public static ICommand GetSwipeLeftCommand(BindableObject view) => (ICommand)view.GetValue(SwipeLeftCommandProperty);
        public static void SetSwipeRightCommand(BindableObject view, ICommand value) => view.SetValue(SwipeRightCommandProperty, value);
        public static ICommand GetSwipeRightCommand(BindableObject view) => (ICommand)view.GetValue(SwipeRightCommandProperty);
    }
}

namespace LibVLCSharp.Forms.Shared
{
    /// <summary>
    /// Unlike LibVLCSharp.Forms' VideoView, which hands its MediaPlayer to a native renderer that
    /// draws the video, this view only stores the player and draws no video.
    /// </summary>
    public class VideoView : View
    {
        public static readonly BindableProperty MediaPlayerProperty = BindableProperty.Create(nameof(MediaPlayer), typeof(LibVLCSharp.Shared.MediaPlayer), typeof(VideoView));

        public LibVLCSharp.Shared.MediaPlayer MediaPlayer
        {
            get => (LibVLCSharp.Shared.MediaPlayer)GetValue(MediaPlayerProperty);
            set => SetValue(MediaPlayerProperty, value);
        }
    }
}
