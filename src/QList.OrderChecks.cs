/*
 * Polls the server for the current user's cancel, park and exit order confirmations, and switches
 * the page between the two queue lists. Each check downloads a text feed, cuts it into
 * "<br>"-separated records and uses midReturn to pull out the mobile-number and status fields.
 * When a record matches ClienMobileNumber with the expected status, the check does four things: it
 * resets the relevant time-out counter, shows a bilingual alert, plays an embedded sound, asks the
 * server to delete the order and then posts a timestamped log entry. All three checks share
 * Stop_Program_Reading, NoTry and TTimer, so a network failure in any one of them pauses or
 * retries all of them. RotateElement and onSwipe share Read_finished and Showing_P1 to drive the
 * loading animation and the pane colours.
 */
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.SimpleAudioPlayer;
using System.IO;
using System.Threading;
using System.Text;
using Xamarin.Forms.Internals;
using static PCLStorage.FileSystem;
using Plugin.LocalNotifications;
using Plugin.LocalNotifications.Abstractions;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Reflection;

namespace ValroDor
{
    // Display Queue List
    public partial class QList : ContentPage

    {
        /// <summary>
        /// Returns the text between the last occurrence of startText and the first occurrence of
        /// endStr. For w = "MobileNo_C=123- Park_Exit_Status=Par_Ok_P1- Order_Date=…", startText
        /// "MobileNo_C=" is found at 0, so start = 0 + 11 = 11. The end marker "-
        /// Park_Exit_Status=" is at 14, so the length is 3 and the result is "123". Callers test
        /// with Contains first because both markers must be present and endStr must come after
        /// startText.
        /// </summary>
        static string midReturn(string str, string startText, string endStr)
        {
            int start = str.LastIndexOf(startText) + startText.Length;
            // This is a length, not an index. If endStr is missing or sits before start, it goes
            // negative and Substring throws ArgumentOutOfRangeException. That exception is not a
            // WebException, so the callers' catch blocks do not handle it.
            int end = str.IndexOf(endStr) - start;
            str = str.Substring(start, end);
            return str;
        }

        /// <summary>
        /// Looks for a cancel confirmation for this user in the read-data feed. On a match it
        /// alerts the user, plays the cancel sound, deletes the server record and logs the
        /// cancellation.
        /// </summary>
        private void Check_Cancel_Order_Request()
        {
            try
            {
                // While the flag is set after repeated network failures, the check does nothing
                // until the user chooses to try again.
                if (Stop_Program_Reading != true)
                {
                    // Holds two values: index 0 is the mobile number and index 1 is the status
                    // taken from the current record.
                    string[] wd = new string[2];
                    MyWebClient myWebClient = new MyWebClient();
                    string url = "http://carpark.example/carpark/ReadData.php";
                    byte[] readData = myWebClient.DownloadData(url);

                    // The downloaded bytes are decoded as UTF-8 before the markers are searched.
                    string a = new UTF8Encoding().GetString(readData);

                    // The " ^^ " marker must be present, otherwise the feed is ignored for this
                    // poll.
                    if (a.IndexOf(" ^^ ") > -1)
                    {
                        // Takes the text after the first " () " (skipping its 4 characters) up to
                        // the first " ^^ ". This is the cancelled-orders section of the feed.
                        string b = a.Substring(a.IndexOf(" () ") + 4, a.IndexOf(" ^^ ") - a.IndexOf(" () ") - 4); // Find Cancelled_Orders

                        // Strips the section header and the empty-list text. A feed with no
                        // cancelled orders then splits into no usable records.
                        b = b.Replace("[Cancelled_Orders] -", "");

                        b = b.Replace("None Cancelled_Orders", "");

                        string[] separator1 = { "<br>" };

                        // Records are separated by "<br>". RemoveEmptyEntries drops the empty
                        // pieces that come from leading, trailing or doubled separators.
                        string[] singleWordsArray1 = b.Split(separator1, StringSplitOptions.RemoveEmptyEntries);

                        // Sets both slots to "*" before any record is read, so they never hold
                        // null when compared.
                        for (int i = wd.Length - 1; i >= 0; i--)
                        {
                            wd[i] = "*"; //Mean No Cancel Order Request
                        }

                        // Every record is checked. If several records match this user, the alert,
                        // sound and server calls run once per match.
                        foreach (var w in singleWordsArray1)
                        {
                            // Both keys must be present before midReturn runs, otherwise the
                            // substring call in midReturn would throw.
                            if (w.Contains("MobileNo_C") && w.Contains("Ca_Status"))
                            {
                                // The mobile number runs up to "- Ca_Status=". Any stray '=' or
                                // '-' is then removed so only the digits remain to compare.
                                wd[0] = midReturn(w, "MobileNo_C=", "- Ca_Status=");
                                wd[0] = wd[0].Replace("=", "");
                                wd[0] = wd[0].Replace("-", "");
                                // The status runs from "- Ca_Status=" to the first "/" in the
                                // record, with '=' and '-' stripped the same way.
                                wd[1] = midReturn(w, "- Ca_Status=", "/");
                                wd[1] = wd[1].Replace("=", "");
                                wd[1] = wd[1].Replace("-", "");
                                // Both tests use Contains, so the user's number only has to appear
                                // inside the field and the status only has to include "Or_Can".
                                if (wd[0].Contains(ClienMobileNumber) && wd[1].Contains("Or_Can"))
                                {
                                    // Clearing the cancel-request time-out counter marks the
                                    // request as answered.
                                    can_request_time_out = 0;
                                    if (En_Ar)
                                    {
                                        // When En_Ar is true the English text is shown, otherwise
                                        // the Arabic. The alert is not awaited, so the sound and
                                        // server calls run straight away.
                                        DisplayAlert("Alert", "Your Order has been cancelled successfully.", "Okay");
                                        Message_Label.Text = "Your Order has been cancelled successfully.";
                                    }
                                    else
                                    {
                                        DisplayAlert("تنويه", "طلب الإلغاء تم بنجاح", "حسنا");

                                        Message_Label.Text = "طلب الإلغاء تم بنجاح";
                                    }
                                    // Loads the cancel sound from the app assembly's embedded
                                    // resources into the shared audio player, replacing whatever
                                    // it last loaded.
                                    Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("ValroDor.OrderCancel.mp3");
                                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;

                                    player.Load(stream);
                                    player.Play();

                                    // Asks the server to delete this user's cancelled-order record
                                    // so the next poll does not fire the alert again.
                                    MyWebClient wc2 = new MyWebClient();
                                    wc2.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                    string stringData2 = string.Format("delete_Cancelled_Orders={0}&MobileNo_De={1}", WebUtility.UrlEncode("delete_Cancelled_Orders"), WebUtility.UrlEncode(ClienMobileNumber));
                                    var response2 = wc2.UploadData("http://carpark.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(stringData2));

                                    // Only a reply that contains the mobile number followed by
                                    // "Deleted" clears Cancel_Requested and restores the button
                                    // text. Otherwise the request stays pending.
                                    if (Encoding.ASCII.GetString(response2).Contains(ClienMobileNumber + "Deleted"))
                                    {
                                        Cancel_Requested = false;
                                        P_C.Text = "Park / Exit Order";
                                    }

                                    // Posts a log entry with the user's name, number and "Cancel
                                    // Order" plus the current time as dd/MM/yyyy HH:mm. It is sent
                                    // whether or not the delete succeeded.
                                    MyWebClient wc3 = new MyWebClient();
                                    wc3.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                    string stringData3 = string.Format("App_Users_P_E={0}&Name={1}&Mobile_No={2}&P_E={3}", WebUtility.UrlEncode("App_Users_P_E"), WebUtility.UrlEncode(ClienName), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode("Cancel Order " + DateTime.Now.ToString("dd/MM/yyyy HH:mm")));
                                    var response3 = wc3.UploadData("http://carpark.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(stringData3));
                                    // The log reply is decoded but its content is not used.
                                    Encoding.ASCII.GetString(response3);
                                }
                            }
                        }
                    }
                }
            }
            catch (WebException)
            {
                // Replaces the polling timer with a new one that calls ScheduleWebRequest after
                // 100 ms and then every 4000 ms.
                TTimer.Dispose();
                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000); // 4 seconds

                // The flag is raised first, so it stays raised only in the branch that shows the
                // connection dialog.
                Stop_Program_Reading = true;

                // With NoTry starting at 0, the first four consecutive failures (0→1 … 3→4) retry
                // silently. The fifth resets the counter and asks the user.
                if (NoTry < 4)
                {
                    NoTry++;
                    Stop_Program_Reading = false;
                }
                else
                {
                    // Resetting NoTry here means that after the user chooses Try Again, another
                    // four silent retries follow before the dialog appears again.
                    NoTry = 0;

                    // The dialog is awaited on the main thread. Until the user answers,
                    // Stop_Program_Reading stays true and all three checks skip their work.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (En_Ar)
                        {
                            // DisplayAlert returns true for the first button, which is "Exit"
                            // here, and false for "Try Again".
                            var answer = await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try Again");
                            if (answer)
                            {
                                // Exit closes the current process's main window.
                                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                            }
                            else
                            {
                                // Try Again only clears the pause flag. The next timer tick
                                // resumes polling.
                                Stop_Program_Reading = false;
                            }
                        }
                        else
                        {
                            var answer = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
                            if (answer)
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
        }

        /// <summary>
        /// Checks the park/exit order feed for a park confirmation at P1 or P2 for this user. Each
        /// confirmation is acted on only while the matching request flag is set.
        /// </summary>
        private void Check_Park_Order_Request()
        {
            try
            {
                // The same pause flag as in the cancel check applies to this check.
                if (Stop_Program_Reading != true)
                {
                    string[] wd = new string[2];
                    MyWebClient myWebClient = new MyWebClient();
                    string url = "http://carpark.example/carpark/P_E_Order.php";
                    byte[] readData = myWebClient.DownloadData(url);

                    string a = new UTF8Encoding().GetString(readData);

                    // The feed is only processed when it contains the " ** " marker.
                    if (a.IndexOf(" ** ") > -1)
                    {
                        // Here every " ** " is removed from the whole feed rather than a section
                        // being cut out as in the cancel check. The header and empty-list texts
                        // are stripped after that.
                        string b = a.Replace(" ** ", "");

                        b = b.Replace("[Park_Exit_Order] -", "");

                        b = b.Replace("None Park_Exit_Order", "");

                        string[] separator1 = { "<br>" };

                        // Splits the feed into "<br>" records, dropping empty pieces.
                        string[] singleWordsArray1 = b.Split(separator1, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = wd.Length - 1; i >= 0; i--)
                        {
                            wd[i] = "*"; //Mean No Park / Order Request
                        }

                        foreach (var w in singleWordsArray1)
                        {
                            // All three keys must be present because both midReturn calls below
                            // need their end markers.
                            if (w.Contains("MobileNo_C") && w.Contains("Park_Exit_Status") && w.Contains("Order_Date"))
                            {
                                // The mobile number lies between "MobileNo_C=" and "-
                                // Park_Exit_Status=". In the example on midReturn this gives
                                // "123".
                                wd[0] = midReturn(w, "MobileNo_C=", "- Park_Exit_Status=");
                                wd[0] = wd[0].Replace("=", "");
                                wd[0] = wd[0].Replace("-", "");
                                // The status lies between "- Park_Exit_Status=" and "-
                                // Order_Date=". In the midReturn example, start = 14 + 19 = 33, "-
                                // Order_Date=" is at 42, and the status is "Par_Ok_P1".
                                wd[1] = midReturn(w, "- Park_Exit_Status=", "- Order_Date=");
                                wd[1] = wd[1].Replace("=", "");
                                wd[1] = wd[1].Replace("-", "");

                                //Park at P1 Request
                                if (Park_Exit_Order_Requested_P1 && wd[0].Contains(ClienMobileNumber) && wd[1].Contains("Par_Ok_P1"))
                                {
                                    // Reached only when a P1 park request is pending, the number
                                    // matches and the status includes "Par_Ok_P1". Clearing the
                                    // shared park/exit time-out counter marks the request as
                                    // answered.
                                    Park_Exit_Order_time_out = 0;
                                    if (En_Ar)
                                    {
                                        DisplayAlert("Alert", "Your Park Order has been submitted successfully.", "Okay");
                                        Message_Label.Text = "Your Park Order has been submitted successfully.";
                                    }
                                    else
                                    {
                                        DisplayAlert("تنويه", "طلب ركن السيارة تم بنجاح", "حسنا");

                                        Message_Label.Text = "طلب ركن السيارة تم بنجاح";
                                    }
                                    // Each pane has its own embedded confirmation sound. This one
                                    // is for P1.
                                    Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("ValroDor.OrderPark1.mp3");
                                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;

                                    player.Load(stream);
                                    player.Play();

                                    // Deletes the park/exit order record so the same confirmation
                                    // is not handled on the next poll.
                                    MyWebClient wc2 = new MyWebClient();
                                    wc2.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                    string stringData2 = string.Format("delete_Park_Exit_Order={0}&MobileNo_De={1}", WebUtility.UrlEncode("delete_Park_Exit_Order"), WebUtility.UrlEncode(ClienMobileNumber));
                                    var response2 = wc2.UploadData("http://carpark.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(stringData2));

                                    // Only a confirmed delete clears the P1 request flag and
                                    // re-enables the order button. Otherwise the record will be
                                    // seen and handled again on a later poll.
                                    if (Encoding.ASCII.GetString(response2).Contains(ClienMobileNumber + "Deleted"))
                                    {
                                        Park_Exit_Order_Requested_P1 = false;

                                        P_C.IsEnabled = true;
                                        P_C.Text = "Park / Exit Order";
                                    }

                                    // Logs "Park_P1 at" with the current time, whatever the
                                    // outcome of the delete.
                                    MyWebClient wc3 = new MyWebClient();
                                    wc3.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                    string stringData3 = string.Format("App_Users_P_E={0}&Name={1}&Mobile_No={2}&P_E={3}", WebUtility.UrlEncode("App_Users_P_E"), WebUtility.UrlEncode(ClienName), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode("Park_P1 at " + DateTime.Now.ToString("dd/MM/yyyy HH:mm")));
                                    var response3 = wc3.UploadData("http://carpark.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(stringData3));
                                    Encoding.ASCII.GetString(response3);
                                }

                                //Park at P2 Request
                                if (Park_Exit_Order_Requested_P2 && wd[0].Contains(ClienMobileNumber) && wd[1].Contains("Par_Ok_P2"))
                                {
                                    // Same as the P1 branch, but gated by the P2 request flag and
                                    // a status containing "Par_Ok_P2". Both branches are tested
                                    // for every record.
                                    Park_Exit_Order_time_out = 0;
                                    if (En_Ar)
                                    {
                                        DisplayAlert("Alert", "Your Park Order has been submitted successfully.", "Okay");
                                        Message_Label.Text = "Your Park Order has been submitted successfully.";
                                    }
                                    else
                                    {
                                        DisplayAlert("تنويه", "طلب ركن السيارة تم بنجاح", "حسنا");

                                        Message_Label.Text = "طلب ركن السيارة تم بنجاح";
                                    }
                                    // Plays the P2 confirmation sound.
                                    Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("ValroDor.OrderPark2.mp3");
                                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;

                                    player.Load(stream);
                                    player.Play();

                                    MyWebClient wc2 = new MyWebClient();
                                    wc2.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                    string stringData2 = string.Format("delete_Park_Exit_Order={0}&MobileNo_De={1}", WebUtility.UrlEncode("delete_Park_Exit_Order"), WebUtility.UrlEncode(ClienMobileNumber));
                                    var response2 = wc2.UploadData("http://carpark.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(stringData2));

                                    // A confirmed delete clears the P2 request flag and re-enables
                                    // the order button.
                                    if (Encoding.ASCII.GetString(response2).Contains(ClienMobileNumber + "Deleted"))
                                    {
                                        Park_Exit_Order_Requested_P2 = false;

                                        P_C.IsEnabled = true;
                                        P_C.Text = "Park / Exit Order";
                                    }

                                    MyWebClient wc3 = new MyWebClient();
                                    wc3.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                    // The log text is "Park_P2 at" with the current time.
                                    string stringData3 = string.Format("App_Users_P_E={0}&Name={1}&Mobile_No={2}&P_E={3}", WebUtility.UrlEncode("App_Users_P_E"), WebUtility.UrlEncode(ClienName), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode("Park_P2 at " + DateTime.Now.ToString("dd/MM/yyyy HH:mm")));
                                    var response3 = wc3.UploadData("http://carpark.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(stringData3));
                                    Encoding.ASCII.GetString(response3);
                                }
                            }
                        }
                    }
                }
            }
            catch (WebException)
            {
                // Network failures are handled the same way as in the cancel check: the timer is
                // rebuilt, failures are retried silently up to four times, and then the user is
                // asked to exit or try again.
                TTimer.Dispose();
                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000); // 4 seconds

                Stop_Program_Reading = true;

                // NoTry is shared by all three checks, so failures from any of them count toward
                // the same limit.
                if (NoTry < 4)
                {
                    NoTry++;
                    Stop_Program_Reading = false;
                }
                else
                {
                    NoTry = 0;

                    // This dialog runs on the main thread and leaves polling paused until Try
                    // Again is chosen.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (En_Ar)
                        {
                            var answer = await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try Again");
                            if (answer)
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
                            var answer = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
                            if (answer)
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
        }

        /// <summary>
        /// Reads the same park/exit feed as the park check but acts on exit confirmations. Unlike
        /// the park branches, no request flag has to be set for it to fire.
        /// </summary>
        private void Check_Exit_Order_Request()
        {
            try
            {
                if (Stop_Program_Reading != true)
                {
                    // Holds the number and status slots for the record being read, first set to
                    // "*".
                    string[] wd = new string[2];
                    MyWebClient myWebClient = new MyWebClient();
                    string url = "http://carpark.example/carpark/P_E_Order.php";
                    byte[] readData = myWebClient.DownloadData(url);

                    string a = new UTF8Encoding().GetString(readData);

                    if (a.IndexOf(" ** ") > -1)
                    {
                        string b = a.Replace(" ** ", "");

                        b = b.Replace("[Park_Exit_Order] -", "");

                        b = b.Replace("None Park_Exit_Order", "");

                        string[] separator1 = { "<br>" };

                        string[] singleWordsArray1 = b.Split(separator1, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = wd.Length - 1; i >= 0; i--)
                        {
                            wd[i] = "*"; //Mean No Park / Exit Order Request
                        }

                        foreach (var w in singleWordsArray1)
                        {
                            // Requires the same three keys as the park check, so the exit record
                            // has the same layout.
                            if (w.Contains("MobileNo_C") && w.Contains("Park_Exit_Status") && w.Contains("Order_Date"))
                            {
                                // Parses the mobile number and status the same way as the park
                                // check.
                                wd[0] = midReturn(w, "MobileNo_C=", "- Park_Exit_Status=");
                                wd[0] = wd[0].Replace("=", "");
                                wd[0] = wd[0].Replace("-", "");
                                wd[1] = midReturn(w, "- Park_Exit_Status=", "- Order_Date=");
                                wd[1] = wd[1].Replace("=", "");
                                wd[1] = wd[1].Replace("-", "");

                                //Exit Order Request
                                if (wd[0].Contains(ClienMobileNumber) && wd[1].Contains("Exi_Ok"))
                                {
                                    // Reached when the number matches and the status includes
                                    // "Exi_Ok". The same time-out counter as for park orders is
                                    // cleared.
                                    Park_Exit_Order_time_out = 0;
                                    if (En_Ar)
                                    {
                                        DisplayAlert("Alert", "Your Exit Order has been submitted successfully.", "Okay");
                                        Message_Label.Text = "Your Exit Order has been submitted successfully.";
                                    }
                                    else
                                    {
                                        DisplayAlert("تنويه", "طلب استعادة السيارة تم بنجاح", "حسنا");

                                        Message_Label.Text = "طلب استعادة السيارة تم بنجاح";
                                    }
                                    // Plays the exit confirmation sound from the embedded
                                    // resources.
                                    Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("ValroDor.OrderExit.mp3");
                                    ISimpleAudioPlayer player = CrossSimpleAudioPlayer.Current;

                                    player.Load(stream);
                                    player.Play();

                                    // Sends the same delete request as the park check, because
                                    // exit orders live in the same server list.
                                    MyWebClient wc2 = new MyWebClient();
                                    wc2.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                    string stringData2 = string.Format("delete_Park_Exit_Order={0}&MobileNo_De={1}", WebUtility.UrlEncode("delete_Park_Exit_Order"), WebUtility.UrlEncode(ClienMobileNumber));
                                    var response2 = wc2.UploadData("http://carpark.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(stringData2));

                                    // A confirmed delete clears Exit_Order_Requested, re-enables
                                    // the order button and restores its text.
                                    if (Encoding.ASCII.GetString(response2).Contains(ClienMobileNumber + "Deleted"))
                                    {
                                        Exit_Order_Requested = false;

                                        P_C.IsEnabled = true;
                                        P_C.Text = "Park / Exit Order";
                                    }

                                    // Logs "Exit at" with the current time. The reply is read and
                                    // discarded.
                                    MyWebClient wc3 = new MyWebClient();
                                    wc3.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                    string stringData3 = string.Format("App_Users_P_E={0}&Name={1}&Mobile_No={2}&P_E={3}", WebUtility.UrlEncode("App_Users_P_E"), WebUtility.UrlEncode(ClienName), WebUtility.UrlEncode(ClienMobileNumber), WebUtility.UrlEncode("Exit at " + DateTime.Now.ToString("dd/MM/yyyy HH:mm")));
                                    var response3 = wc3.UploadData("http://carpark.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(stringData3));
                                    Encoding.ASCII.GetString(response3);
                                }
                            }
                        }
                    }
                }
            }
            catch (WebException)
            {
                // This failure path is the same as in the other two checks and shares their timer,
                // counter and pause flag.
                TTimer.Dispose();
                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000); // 4 seconds

                Stop_Program_Reading = true;

                // Four silent retries come before the dialog, counted across all checks.
                if (NoTry < 4)
                {
                    NoTry++;
                    Stop_Program_Reading = false;
                }
                else
                {
                    NoTry = 0;

                    // The exit-or-retry dialog runs on the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (En_Ar)
                        {
                            var answer = await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try Again");
                            if (answer)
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
                            var answer = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
                            if (answer)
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
        }

        /// <summary>
        /// Spins the element in full turns until Read_finished becomes true. If Read_finished is
        /// already true, the method returns at once.
        /// </summary>
        private async Task RotateElement(VisualElement element)
        {
            // The flag is only tested between turns, so a turn that has started always finishes
            // before the loop ends.
            while (Read_finished != true)
            {
                // Finish_rotate is false while a turn is in progress and true between turns. Other
                // code can read it to tell whether the element is mid-spin.
                Finish_rotate = false;
                // Only when the scroll view itself is spinning does the button for the pane being
                // shown turn green for the turn.
                if (element == myScrollView)
                {
                    if (Showing_P1)
                    {
                        P_B1.BackgroundColor = Color.Green;
                    }
                    else
                    {
                        P_B2.BackgroundColor = Color.Green;
                    }
                }
                // One full turn lasts 1000 ms and eases in and out.
                await element.RotateTo(360, 1000, Easing.CubicInOut);
                // RotateTo sets an absolute angle. Without this snap back to 0, the element would
                // already be at 360 and the next RotateTo(360) would not move it.
                await element.RotateTo(0, 0);// _reset the angle before looping
                // After each turn the button returns to its pane colour: RoyalBlue for P1 and
                // Crimson for P2.
                if (element == myScrollView)
                {
                    if (Showing_P1)
                    {
                        P_B1.BackgroundColor = Color.RoyalBlue;
                    }
                    else
                    {
                        P_B2.BackgroundColor = Color.Crimson;
                    }
                }
                // Marks the end of a turn before Read_finished is tested again.
                Finish_rotate = true;
            }
        }

        /// <summary>
        /// Switches between the P1 and P2 queue lists and puts the page into its loading state.
        /// </summary>
        public void onSwipe()
        {
            try
            {
                // Showing_P1 is flipped at once on the calling thread. The UI work is queued to
                // the main thread and runs later.
                if(Showing_P1 == true)
                {
                    // Moving from P1 to P2.
                    Showing_P1 = false;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Clearing Read_finished keeps or starts the RotateElement loop until
                        // loading is done.
                        Read_finished = false;

                        // For a switch to P2, myGrid_1 is made visible.
                        myGrid_1.IsVisible = true;

                        activity.IsEnabled = true;

                        activity.IsRunning = true;
                        activity.IsVisible = true;
                        // The activity indicator replaces the scroll view's content while the list
                        // loads.
                        myScrollView.Content = activity;

                        if (En_Ar)
                        {
                            Main_Label.Text = "Loading P2 Q List...";
                        }
                        else
                        {
                            Main_Label.Text = "جاري عرض طابور الانتظار للموقف 2";
                        }

                        Main_Label.HorizontalTextAlignment = TextAlignment.Center;
                        // Crimson matches the P2 button's colour in RotateElement.
                        Main_Label.BackgroundColor = Color.Crimson;
                    });
                }
                else
                {
                    // Moving from P2 to P1. The same loading steps follow, but myGrid_2 is shown.
                    Showing_P1 = true;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Read_finished is cleared for the P1 load, as it is for P2.
                        Read_finished = false;

                        myGrid_2.IsVisible = true;

                        activity.IsEnabled = true;

                        activity.IsRunning = true;

                        activity.IsVisible = true;

                        myScrollView.Content = activity;

                        if (En_Ar)
                        {
                            Main_Label.Text = "Loading P1 Q List...";
                        }
                        else
                        {
                            Main_Label.Text = "جاري عرض طابور الانتظار للموقف 1";
                        }

                        Main_Label.HorizontalTextAlignment = TextAlignment.Center;
                        // RoyalBlue matches the P1 button's colour in RotateElement.
                        Main_Label.BackgroundColor = Color.RoyalBlue;
                    });
                }
            }
            catch (NullReferenceException)
            {

            }
        }
    }
}
