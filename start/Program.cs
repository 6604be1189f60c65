// The start: what the Android project's MainActivity does for this app, on the platform
// stand-in (stubs/Phone): it starts the platform, sets the screen size, creates the App and
// keeps the main loop running. The platform prints each page shown and each alert.
using System.Threading;
using ValroDor;
using ValroDor.Phone;

App.screenWidth = 411;
App.screenHeight = 731;
Platform.Init();
Platform.Start(() => new App());
Thread.Sleep(Timeout.Infinite);
