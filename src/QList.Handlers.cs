/*
 * Runs the queue page's buttons, its polling timer and its push-notification setup for a car-park
 * queue app. A System.Threading.Timer calls ScheduleWebRequest, which halts that timer, rebuilds
 * the queue grid on the main thread for the parking chosen by Showing_P1, and then schedules the
 * next poll. The P_B1 and P_B2 handlers only switch that flag and show a spinner, and the next
 * tick does the loading. Stop_Program_Reading is a shared pause flag: P_C_Clicked raises it while
 * it posts a cancel, park or exit order, so ticks skip their work until the request ends. Network
 * failures in both places share NoTry, which allows a few quiet retries before the user is offered
 * to exit or try again.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using Plugin.SimpleAudioPlayer;
using Plugin.Vibrate;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ValroDor
{
	public partial class QList : ContentPage
	{
		/// <summary>
		/// Switches the view to parking 1. Setting Showing_P1 true makes the next timer tick call
		/// CreatGrid for parking 1, and the spinner placed as the scroll view's content fills the
		/// gap until then. The button is relabelled and disabled so it can't be pressed again while
		/// the list loads.
		/// </summary>
		private void P_B1_Clicked(object sender, EventArgs e)
		{
			{
				this.P_B1.Text = "Please Wait..";
				this.Main_Label.Text = "Loading P1 Q List...";
				this.Main_Label.BackgroundColor = Color.RoyalBlue;
				this.Showing_P1 = true;
				this.P_B1.IsEnabled = false;
				myGrid_1.IsVisible = true;
				myGrid_2.IsVisible = true;
				activity.IsEnabled = true;
				activity.IsRunning = true;
				activity.IsVisible = true;
				myScrollView.Content = activity;
			}
		}
		/// <summary>
		/// Mirror of P_B1_Clicked for parking 2: Showing_P1 false makes the next CreatGrid call
		/// build the parking 2 list, and the heading turns crimson instead of royal blue.
		/// </summary>
		private void P_B2_Clicked(object sender, EventArgs e)
		{
			{
				this.P_B2.Text = "Please Wait..";
				this.Main_Label.Text = "Loading P2 Q List...";
				this.Main_Label.BackgroundColor = Color.Crimson;
				this.Showing_P1 = false;
				this.P_B2.IsEnabled = false;
				myGrid_1.IsVisible = true;
				myGrid_2.IsVisible = true;
				activity.IsEnabled = true;
				activity.IsRunning = true;
				activity.IsVisible = true;
				myScrollView.Content = activity;
			}
		}
		/// <summary>
		/// Sends the order offered by P_C, and the button's current text, in English or Arabic,
		/// picks the branch: a cancel confirmation or a park/exit action sheet. A tap while
		/// Stop_Program_Reading is already true, for example during an earlier request, is ignored.
		/// </summary>
		private void P_C_Clicked(object sender, EventArgs e)
		{
			if (this.Stop_Program_Reading != true)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Pauses timer ticks so ScheduleWebRequest doesn't rebuild the grid while
                        // a dialog or order request is in progress; the dialog branches below set
                        // it back to false when they finish.
                        Stop_Program_Reading = true;
						// These are two separate ifs, but both can't run. A confirmed cancel
						// relabels P_C to "Please Wait..", and a declined one keeps the cancel
						// label, so neither matches the second test.
						if (P_C.Text == "Cancel Order" || P_C.Text == "إلغاء الطلب")
						{
							bool answer = await DisplayAlert("Confirm", "Are You Sure You Want To Cancel The Order ?", "Yes", "No");
							if (answer)
							{
								this.P_C.Text = "Please Wait..";
								MyWebClient Client = new MyWebClient();
								Client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
								// Form-encoded body: a fixed action key, the client's mobile
								// number and the current local time as two-digit day, month,
								// four-digit year and 24-hour hours, minutes and seconds.
								string postData = string.Format("Cancel_Order={0}&MobileNo_C={1}&Cancel_Date={2}", WebUtility.UrlEncode("Cancel_Order"), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} {0:HH:mm:ss}", DateTime.Now)));
								byte[] HtmlResult = Client.UploadData("http://carpark-service.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(postData));
								// Success is judged only by the reply containing the mobile number
								// immediately followed by "Submitted". Any other reply, including
								// an error page, is treated as a failure.
								if (System.Text.Encoding.ASCII.GetString(HtmlResult).Contains(ClienMobileNumber + "Submitted"))
								{
									this.Message_Label.Text = "Your Cancel Request has been Submitted!";
									Cancel_Requested = true;
									// The cancel time-out counter is zeroed on both success and
									// failure.
									this.can_request_time_out = 0;
									DisplayAlert("Alert", "Your Cancel Request has been Submitted!", "Okay");
								}
								else
								{
									this.Message_Label.Text = "Cancel Request Faild, please try again";
									this.can_request_time_out = 0;
									DisplayAlert("Alert", "Cancel Request Faild, please try again", "Okay");
								}
								Stop_Program_Reading = false;
							}
							else
							{
								Stop_Program_Reading = false;
							}
						}
						if (P_C.Text == "Park / Exit Order" || P_C.Text == "ركن/استعادة سيارتك")
						{
							// Only the three exact option labels are matched. Any other result,
							// such as the cancel button, falls to the final else, which just
							// resumes polling.
							string action = await DisplayActionSheet("Please Select Order:", "Cancel", null, "Park in Parking 1", "Park in Parking 2", "Exit My Car");
							if (action == "Park in Parking 1")
							{
								this.P_C.Text = "Please Wait..";
								MyWebClient Client = new MyWebClient();
								Client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
								// Order_Type tells the three orders apart: Or_Pa_1, Or_Pa_2 and
								// Or_Ex for parking 1, parking 2 and exit, each sent with the
								// client's name.
								string postData = string.Format("Park_Exit_Order={0}&MobileNo_C={1}&Order_Type={2}&Order_Date={3}&Name={4}", WebUtility.UrlEncode("Park_Exit_Order"), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode("Or_Pa_1"), WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} {0:HH:mm:ss}", DateTime.Now)), WebUtility.UrlEncode(ClienName));
								byte[] HtmlResult = Client.UploadData("http://carpark-service.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(postData));
								// Each order type expects its own marker right after the mobile
								// number, here Park_Order_P1_Submitted.
								if (System.Text.Encoding.ASCII.GetString(HtmlResult).Contains(ClienMobileNumber + "Park_Order_P1_Submitted"))
								{
									// On success the view also switches to parking 1 the same way
									// P_B1_Clicked does, so the next tick shows the queue the car
									// was sent to. P_C is then disabled, and exactly one of the
									// three requested flags is set true.
									this.P_B1.Text = "Please Wait..";
									this.Main_Label.Text = "Loading P1 Q List...";
									this.Main_Label.BackgroundColor = Color.RoyalBlue;
									this.Showing_P1 = true;
									this.Message_Label.Text = "Your Park Order Request has been Submitted!";
									this.Park_Exit_Order_time_out = 0;
									this.P_C.IsEnabled = false;
									Park_Exit_Order_Requested_P1 = true;
									Park_Exit_Order_Requested_P2 = false;
									Exit_Order_Requested = false;
									DisplayAlert("Alert", "Your Park Order Request has been Submitted, please wait for order confirmation", "Okay");
								}
								else
								{
									this.Message_Label.Text = "Park Order Request Faild, please try again.";
									this.Park_Exit_Order_time_out = 0;
									DisplayAlert("Alert", "Park Order Request Faild, please try again.", "Okay");
								}
								Stop_Program_Reading = false;
							}
							else if (action == "Park in Parking 2")
							{
								this.P_C.Text = "Please Wait..";
								MyWebClient Client = new MyWebClient();
								Client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
								string postData = string.Format("Park_Exit_Order={0}&MobileNo_C={1}&Order_Type={2}&Order_Date={3}&Name={4}", WebUtility.UrlEncode("Park_Exit_Order"), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode("Or_Pa_2"), WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} {0:HH:mm:ss}", DateTime.Now)), WebUtility.UrlEncode(ClienName));
								byte[] HtmlResult = Client.UploadData("http://carpark-service.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(postData));
								// Parking 2 success needs the Park_Order_P2_Submitted marker and
								// switches the view to parking 2 as P_B2_Clicked does.
								if (System.Text.Encoding.ASCII.GetString(HtmlResult).Contains(ClienMobileNumber + "Park_Order_P2_Submitted"))
								{
									this.Message_Label.Text = "Your Park Order Request has been Submitted!";
									this.P_B2.Text = "Please Wait..";
									this.Main_Label.Text = "Loading P2 Q List...";
									this.Main_Label.BackgroundColor = Color.Crimson;
									this.Showing_P1 = false;
									this.Park_Exit_Order_time_out = 0;
									this.P_C.IsEnabled = false;
									Park_Exit_Order_Requested_P1 = false;
									Park_Exit_Order_Requested_P2 = true;
									Exit_Order_Requested = false;
									DisplayAlert("Alert", "Your Park Order Request has been Submitted, please wait for order confirmation", "Okay");
								}
								else
								{
									this.Message_Label.Text = "Park Order Request Faild, Trying again..";
									this.Park_Exit_Order_time_out = 0;
									DisplayAlert("Alert", "Park Order Request Faild, please try again.", "Okay");
								}
								Stop_Program_Reading = false;
							}
							else if (action == "Exit My Car")
							{
								this.P_C.Text = "Please Wait..";
								MyWebClient Client = new MyWebClient();
								Client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
								string postData = string.Format("Park_Exit_Order={0}&MobileNo_C={1}&Order_Type={2}&Order_Date={3}&Name={4}", WebUtility.UrlEncode("Park_Exit_Order"), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode("Or_Ex"), WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} {0:HH:mm:ss}", DateTime.Now)), WebUtility.UrlEncode(ClienName));
								byte[] HtmlResult = Client.UploadData("http://carpark-service.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(postData));
								// An exit order leaves the shown parking unchanged and sets only
								// Exit_Order_Requested among the three flags.
								if (System.Text.Encoding.ASCII.GetString(HtmlResult).Contains(ClienMobileNumber + "Exit_Order_Submitted"))
								{
									this.Message_Label.Text = "Your Exit Order Request has been Submitted!";
									this.Park_Exit_Order_time_out = 0;
									this.P_C.IsEnabled = false;
									Park_Exit_Order_Requested_P1 = false;
									Park_Exit_Order_Requested_P2 = false;
									Exit_Order_Requested = true;
									DisplayAlert("Alert", "Your Exit Order Request has been Submitted, please wait for order confirmation", "Okay");
								}
								else
								{
									this.Message_Label.Text = "Exit Order Request Faild, please try again.";
									this.Park_Exit_Order_time_out = 0;
									DisplayAlert("Alert", "Exit Order Request Faild, please try again.", "Okay");
								}
								Stop_Program_Reading = false;
							}
							else
							{
								Stop_Program_Reading = false;
							}
						}
                    }
                    catch (WebException ex)
						{
							// On a network failure during an order, the polling timer is replaced
							// with one due in 100 ms. Stop_Program_Reading is held true until
							// NoTry decides whether to retry silently.
							TTimer.Dispose();
							TTimer = new Timer(ScheduleWebRequest, null, 100, 4000);
							Stop_Program_Reading = true;
							// NoTry is shared with ScheduleWebRequest. Values 0 to 3 are
							// incremented and polling resumes at once; a failure that finds it at
							// 4 resets it to 0 and asks the user instead.
							if (NoTry < 4)
							{
								NoTry++;
								Stop_Program_Reading = false;
							}
							else
							{
								NoTry = 0;

			                    // The prompt is queued on the main thread. Polling stays paused
			                    // until the user picks the retry button.
			                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
			                    {
			                        if (En_Ar == true)
			                        {
			                            // DisplayAlert returns true for its first button, here
			                            // "Exit", which closes the process's main window; "Try
			                            // Again" only resumes polling.
			                            bool answer = await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try Again");
			                            if (answer == true)
			                            {
			                                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
			                            }
			                            else
			                            {
			                                Stop_Program_Reading = false;
			                            }
			                        }
			                        else
			                        {
			                            // Arabic version of the same prompt, chosen when En_Ar is
			                            // false.
			                            bool answer = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
			                            if (answer == true)
			                            {
			                                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
			                            }
			                            else
			                            {
			                                Stop_Program_Reading = false;
			                            }
			                        }
			                    });

							}
						}
                });
            }
		}
		/// <summary>
		/// Starts polling each time the page appears. An existing timer is disposed before a new
		/// one is made, so this method never leaves two of its timers running. The first tick comes
		/// after 100 ms, then every 4 s until a tick halts it.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
            read_result = true;
            if (TTimer == null)
            {
                TTimer = new Timer(ScheduleWebRequest, null, 100, 4000);
            }
            else
            {
                TTimer.Dispose(); //end any running timer
                TTimer = new Timer(ScheduleWebRequest, null, 100, 4000);
            }
			// One-shot: the callback returns false, so it runs once, a second after the page
			// appears, on the main thread.
			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				// Push_Events_Added guards the subscriptions, so repeated appearances don't add
				// duplicate handlers that would each upload tokens or open the store. It turns
				// true only at the end of the second guarded block.
				if (Push_Events_Added == false)
				{
					// Posts each refreshed token with the platform name and mobile number. An
					// empty token is skipped, and network errors are swallowed.
					CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
					{
						if (p.Token != "")
						{
							try
							{
								MyWebClient Client = new MyWebClient();
								Client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
								string postData = string.Format("Users_Tokens={0}&Platform={1}&MobileNo={2}&Token={3}", WebUtility.UrlEncode("Users_Tokens"), WebUtility.UrlEncode(Device.RuntimePlatform), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode(p.Token ?? ""));
								byte[] HtmlResult = Client.UploadData("http://carpark-service.example/carpark/Store_Notifications.php", "POST", System.Text.Encoding.ASCII.GetBytes(postData));
							}
							catch (WebException ex)
							{

							}
						}
					};
				}
				// Unlike the handler subscriptions, this upload of the current token is not
				// guarded, so it is repeated on every appearance.
				if (CrossFirebasePushNotification.Current.Token != "")
				{
					try
					{
						MyWebClient Client = new MyWebClient();
						Client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
						string postData = string.Format("Users_Tokens={0}&Platform={1}&MobileNo={2}&Token={3}", WebUtility.UrlEncode("Users_Tokens"), WebUtility.UrlEncode(Device.RuntimePlatform), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode(CrossFirebasePushNotification.Current.Token ?? ""));
						byte[] HtmlResult = Client.UploadData("http://carpark-service.example/carpark/Store_Notifications.php", "POST", System.Text.Encoding.ASCII.GetBytes(postData));
					}
					catch (WebException ex)
					{

					}
				}
				if (Push_Events_Added == false)
				{
					// A received notification is acted on if one data entry's key contains "title"
					// and its value contains the app-update title. In that case the store page for
					// the running platform is opened. onetime limits this to the first such
					// notification, while the opened handler below has no such limit.
					CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
					{
	                    if (onetime == false)
	                    {
	                        foreach (var data in p.Data)
	                        {
	                            if ((data.Key ?? "").Contains("title") && string.Format("{0}", data.Value).Contains("RenraRix Tower: Car Park (Update)"))
	                            {
	                                // Stop_Program_Reading is raised and lowered around the
	                                // launch, and since OpenAsync isn't awaited, both changes
	                                // happen straight away.
	                                Stop_Program_Reading = true;
	                                if (Device.RuntimePlatform == "iOS")
	                                {
	                                    Launcher.OpenAsync(new Uri("https://apps.apple.com/us/app/renrarix-tower-car-park/idAPP_STORE_ID"));
										onetime = true;
	                                }
	                                if (Device.RuntimePlatform == "Android")
	                                {
	                                    Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=APP_PACKAGE_ID"));
										onetime = true;
	                                }
	                                Stop_Program_Reading = false;
	                            }
	                        }
	                    }
					};
					// Same update check for a notification the user tapped, applied every time.
					CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
					{
						foreach (var data in p.Data)
						{
							if ((data.Key ?? "").Contains("title") && string.Format("{0}",data.Value).Contains("RenraRix Tower: Car Park (Update)"))
							{
								Stop_Program_Reading = true;
								if (Device.RuntimePlatform == "iOS")
								{
									Launcher.OpenAsync(new Uri("https://apps.apple.com/us/app/renrarix-tower-car-park/idAPP_STORE_ID"));
								}
								if (Device.RuntimePlatform == "Android")
								{
									Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=APP_PACKAGE_ID"));
								}
								Stop_Program_Reading = false;
							}
						}
					};
					// Action notifications with a non-empty identifier have their data iterated,
					// but nothing is done with it.
					CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
					{
						if (!string.IsNullOrEmpty(p.Identifier))
						{
							foreach (var data in p.Data)
							{
							}
						}
					};
					Push_Events_Added = true;
				}
				// Returning false stops Device.StartTimer from repeating this callback.
				return false;
			});
		}
		/// <summary>
		/// Returns true only when the downloaded administrators list has a record whose mobile
		/// number equals MobNo and whose type contains "admin". A reply without the list, an
		/// unmatched number or a non-admin type gives false.
		/// </summary>
		private bool Check_User_Type(string MobNo)
		{
			try
			{
				string[] Admin_Info = new string[3];
				MyWebClient Client = new MyWebClient();
				string URL = "http://carpark-service.example/carpark/administrators.php";
				byte[] HtmlResult = Client.DownloadData(URL);
				System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
				string[] Administrators_html = Client.DownloadString(URL).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				string RESULT = encoding.GetString(HtmlResult);
				bool Admin_Sign = false;
				// Only a reply mentioning "Administrators" is parsed. The heading text is
				// stripped, and the rest is split into one record per "<br>".
				if (RESULT.Contains("Administrators"))
				{
					string test = RESULT;
					test = test.Replace("[Administrators] -", "");
					test = test.Replace("None Administrators", "");
					string[] separator = { "<br>" };

					string[] filtered2 = test.Split(separator, StringSplitOptions.RemoveEmptyEntries);
					for (int Admin_Info_Counter = Admin_Info.Length - 1; Admin_Info_Counter >= 0; Admin_Info_Counter--)
					{
						Admin_Info[Admin_Info_Counter] = "*";
					}
					foreach (var word in filtered2)
					{
						// A record is parsed only if it names all three fields. midReturn cuts the
						// text between the markers, then stray "=" characters, and for the type
						// also "-", are removed. The number must match exactly, while the type
						// only has to contain "admin" case-sensitively, so "superadmin" passes and
						// "Admin" does not.
						if (word.Contains("MobileNo") && word.Contains("Name") && word.Contains("Type"))
						{
							Admin_Info[0] = midReturn(word, "Name=", "- MobileNo=");
							Admin_Info[0] = Admin_Info[0].Replace("=", "");
							Admin_Info[1] = midReturn(word, "- MobileNo=", "- Type=");
							Admin_Info[1] = Admin_Info[1].Replace("=", "");
							Admin_Info[2] = midReturn(word, "- Type=", "-/");
							Admin_Info[2] = Admin_Info[2].Replace("=", "");
							Admin_Info[2] = Admin_Info[2].Replace("-", "");
							if (Admin_Info[1] == MobNo && Admin_Info[2].Contains("admin"))
							{
								Admin_Sign = true;
								// The first matching record ends the search.
								break;
							}
						}
					}
				}
				if (Admin_Sign == true)
				{
					return true;
				}
				else
				{
					return false;
				}

			}
			catch (WebException ex)
			{
				// DisplayAlert is not awaited, so false is returned while the alert may still be
				// showing.
				DisplayAlert("Alert", "Please Check You Internet Connection.", "Okay");
				return false;
			}
		}
		/// <summary>
		/// Timer callback, run on a thread-pool thread. An active tick halts the current timer,
		/// fires the car-ready reminder if asked, and hands grid building to the main thread, which
		/// also creates the next timer. While Stop_Program_Reading is true, a tick does nothing and
		/// the timer keeps firing every 4 s.
		/// </summary>
		private void ScheduleWebRequest(object state)
		{
			try
			{
				if (Stop_Program_Reading != true)
				{
					// Halts the timer before the slower work, so no further tick starts until the
					// replacement timer is created below.
					TTimer.Change(Timeout.Infinite, Timeout.Infinite);
					// Display_Sound_Message asks for the car-ready alert. Message_appeared limits
					// it to one showing, because it is set before any await can let another queued
					// call in.
					if (Display_Sound_Message == true)
					{
                        Device.BeginInvokeOnMainThread(async () =>
                        {
							if (Message_appeared == false)
							{
								Car_Retrieval_Reminder = true;
								Message_appeared = true;
								// If both Number_Found_P1 and Number_Found_P2 are true, the
								// parking 2 text wins on the label because it is written second,
								// and both alerts are shown in turn.
								if (Number_Found_P1 == true)
								{
									if (En_Ar == true)
									{
										this.Message_Label.Text = "Your Car is Ready for Pickup in Parking 1";

									}
									else
									{
										this.Message_Label.Text = "سيارتك جاهزة للإستلام في الموقف رقم 1";
									}
								}
								if (Number_Found_P2 == true)
								{
									if (En_Ar == true)
									{
										this.Message_Label.Text = "Your Car is Ready for Pickup in Parking 2";
									}
									else
									{
										this.Message_Label.Text = "سيارتك جاهزة للإستلام في الموقف رقم 2";
									}
								}


                                // Plays the CarReady.mp3 resource embedded in the app assembly and
                                // vibrates for one second.
                                Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("ValroDor.CarReady.mp3");
                                ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;
                                player.Load(stream);
                                player.Play();
                                CrossVibrate.Current.Vibration(TimeSpan.FromSeconds(1));

                                if (Number_Found_P1 == true)
                                {
                                    if (En_Ar == true)
                                    {
                                        await DisplayAlert("Alert", "Your Car is Ready for Pickup in Parking 1", "Okay");
                                    }
                                    else
                                    {
                                        await DisplayAlert("تنويه", "سيارتك جاهزة للإستلام في الموقف رقم 1", "حسنا");
                                    }
                                }
                                if (Number_Found_P2 == true)
                                {
                                    if (En_Ar == true)
                                    {
                                        await DisplayAlert("Alert", "Your Car is Ready for Pickup in Parking 2", "Okay");
                                    }
                                    else
                                    {
                                        await DisplayAlert("تنويه", "سيارتك جاهزة للإستلام في الموقف رقم 2", "حسنا");
                                    }
                                }

                                if (En_Ar == true)
								{
									this.Message_Label.Text = "Reminding after 30 Seconds...";
								}
								else
								{
									this.Message_Label.Text = "سوف يتم تذكيرك بعد نصف دقيقة";
								}
								// After 30 s, a one-shot timer replaces the reminder notice with a
								// prompt to collect the car; returning false keeps it from
								// repeating.
								Device.StartTimer(new TimeSpan(0, 0, 30), () =>
								{
									if (En_Ar == true)
									{
										this.Message_Label.Text = "You Should Pickup Your Car Now!";
									}
									else
									{
										this.Message_Label.Text = "!يرجى المسارعة باستلام السيارة الآن";
									}
									return false;
								});
							}
						});
					}
					// Rebuilds the grid for the parking chosen by Showing_P1, then starts the next
					// poll with a 3 s delay and a 4 s period. Because that tick halts the timer
					// again, polls come about 3 s after each CreatGrid call returns.
					Device.BeginInvokeOnMainThread(() =>
					{
						CreatGrid(Showing_P1);
						this.Title_Label.BackgroundColor = Color.White;
						TTimer = new Timer(ScheduleWebRequest, null, 3000, 4000);
					});
				}
			}
			catch (WebException ex)
			{
				// Same recovery as in P_C_Clicked: a fresh timer due in 100 ms, a silent retry
				// while NoTry is below 4, otherwise a prompt to exit or try again. read_result is
				// set true on each path.
				TTimer.Dispose();
				TTimer = new Timer(ScheduleWebRequest, null, 100, 4000);
				Stop_Program_Reading = true;
				if (NoTry < 4)
				{
					NoTry++;
					Stop_Program_Reading = false;
					this.read_result = true;
				}
				else
				{
					NoTry = 0;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (En_Ar == true)
                        {
                            bool answer = await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try Again");
                            if (answer == true)
                            {
                                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                            }
                            else
                            {
                                Stop_Program_Reading = false;
                                this.read_result = true;
                            }
                        }
                        else
                        {
                            bool answer = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
                            if (answer == true)
                            {
                                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                            }
                            else
                            {
                                Stop_Program_Reading = false;
                                this.read_result = true;
                            }
                        }

                    });
                
					this.read_result = true;
				}
			}

		}
	}
}
