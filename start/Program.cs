// The start: what the Android project's MainActivity does for this app, on the platform
// stand-in (stubs/Phone): it starts the platform, sets the screen size, creates the App and
// keeps the main loop running. The platform prints each page shown and each alert; the user's
// taps and typing come from standard input (stubs/Phone/Screen.cs).
using System;
using System.Collections.Generic;
using ValroDor;
using ValroDor.Phone;
using Xamarin.Forms;

App.screenWidth = 411;
App.screenHeight = 731;
Platform.Init();
Platform.Start(() => new App());
Screen.Run(Console.In, new Dictionary<string, Func<Page>> { ["Parkingcamera"] = () => new Parkingcamera(), ["MainPage"] = () => new MainPage() });
