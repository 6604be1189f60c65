/*
 * Lets a car park client send cancel, park or exit orders to a web service, and polls a status
 * page to show what the car park system is doing. Show_Order_Options posts URL-encoded forms to
 * Store.php and treats a reply as success only if it contains the client's mobile number followed
 * by a fixed token. Read_Status_Message downloads Status_Message.php, splits it into two sections
 * and writes one status line to Message_Label. Both methods share the Stop_Program_Reading flag:
 * while it is true, new status reads and order dialogs are skipped. On a WebException, both
 * rebuild TTimer and count failures in NoTry, and then offer to exit or try again.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Windows;
using System.Net;
using System.Text;
using System.Diagnostics;
using Plugin.LocalNotifications;
using Plugin;
using Plugin.LocalNotifications.Abstractions;
using Plugin.SimpleAudioPlayer;

namespace ValroDor
{
    public partial class QList : ContentPage
    {
        /// <summary>
        /// Runs only when no other request holds the Stop_Program_Reading flag. The text of P_C
        /// decides the mode: cancelling an order, or choosing a park or exit order. Each branch
        /// that finishes sets the flag back to false.
        /// </summary>
        void Show_Order_Options()
        {

            // If the flag is already set, the call does nothing and is not queued.
            if (Stop_Program_Reading == false)
            {
                // DisplayAlert and DisplayActionSheet are awaited inside this lambda, so all the
                // work runs on the UI thread. The upload calls are synchronous, so each reply
                // arrives before the next statement runs.
                Device.BeginInvokeOnMainThread(async () =>  {
                    try
                    {

                        // The flag is set before the first await, so a status poll or a second tap
                        // during the dialog sees it and backs off.
                        Stop_Program_Reading = true;
                        // Both the English and the Arabic button captions select the cancel path.
                        if (this.P_C.Text == "Cancel Order" || this.P_C.Text == "إلغاء الطلب")
                        {

                            bool answer = await DisplayAlert("Confirm","Are You Sure You Want To Cancel The Order ?", "Yes", "No");
                            // Answering "No" only releases the flag. No request is sent.
                            if (answer == true)
                            {
                                // Changing the caption also stops the park/exit check below from
                                // matching on this same call.
                                this.P_C.Text = "Please Wait..";
                                MyWebClient webClient = new MyWebClient();
                                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                // The Cancel_Order field carries its own name as its value. The
                                // timestamp uses the pattern dd/MM/yyyy HH:mm:ss, and UrlEncode
                                // turns its space into '+' and its '/' and ':' into %2F and %3A.
                                string data = string.Format("Cancel_Order={0}&MobileNo_C={1}&Cancel_Date={2}",

                                  WebUtility.UrlEncode("Cancel_Order"),
                                  WebUtility.UrlEncode(this.ClienMobileNumber),
                                  WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} {0:HH:mm:ss}", DateTime.Now))
                                  );
                                // Write the data to upload. 
                                byte[] response = webClient.UploadData("http://carpark-service.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(data));
                                // Convert the returned data to a string.
                                string reply = System.Text.Encoding.ASCII.GetString(response);
                                // Success is found by substring, not by parsing. For mobile number
                                // 0500, the reply must contain "0500Submitted" somewhere.
                                if (reply.Contains(this.ClienMobileNumber + "Submitted"))
                                {
                                    this.Message_Label.Text = "Your Cancel Request has been Submitted!";
                                    // Cancel_Requested marks that a cancel is pending.
                                    // can_request_time_out is reset on both success and failure.
                                    this.Cancel_Requested = true;
                                    can_request_time_out = 0;
                                    // This alert is not awaited, so the flag below is released
                                    // while the alert is still on screen.
                                    DisplayAlert("Alert", "Your Cancel Request has been Submitted!", "Okay");
                                }
                                else
                                {
                                    this.Message_Label.Text = "Cancel Request Faild, please try again";
                                    can_request_time_out = 0;
                                    DisplayAlert("Alert", "Cancel Request Faild, please try again", "Okay");
                                }
                       
                                // Releases the flag so status polling can resume.
                                Stop_Program_Reading = false;
                            }
                            else
                            {
                                Stop_Program_Reading = false;

                            }
                        }
                        // This is a separate if, not an else. It is reached after the cancel block
                        // too, but it does not match then, because that block leaves P_C showing
                        // "Please Wait.." or "Cancel Order".
                        if (this.P_C.Text == "Park / Exit Order" || this.P_C.Text == "ركن/استعادة سيارتك")
                        {
                            // The action sheet returns the caption of the tapped button. Choosing
                            // "Cancel", or any other result, ends up in the final else, which only
                            // releases the flag.
                            var action = await DisplayActionSheet("Please Select Order:", "Cancel", null,"Park in Parking 1","Park in Parking 2","Exit My Car");

                            if (action == "Park in Parking 1")
                            {
                                this.P_C.Text = "Please Wait..";
                                MyWebClient webClient = new MyWebClient();
                                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                // The three order branches send the same fields and differ only in
                                // Order_Type (Or_Pa_1, Or_Pa_2 or Or_Ex) and in the reply token
                                // they expect.
                                string data = string.Format("Park_Exit_Order={0}&MobileNo_C={1}&Order_Type={2}&Order_Date={3}&Name={4}",
                                  WebUtility.UrlEncode("Park_Exit_Order"),
                                  WebUtility.UrlEncode(this.ClienMobileNumber),
                                  WebUtility.UrlEncode("Or_Pa_1"),
                                  WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} {0:HH:mm:ss}", DateTime.Now)),
                                  WebUtility.UrlEncode(this.ClienName)
                                  );
                                // Write the data to upload. 
                                byte[] response = webClient.UploadData("http://carpark-service.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(data));
                                // Convert the returned data to a string.
   
                                string reply = System.Text.Encoding.ASCII.GetString(response);
                                // The expected token joins the mobile number and
                                // "Park_Order_P1_Submitted". For 0500 that is
                                // "0500Park_Order_P1_Submitted".
                                if (reply.Contains(this.ClienMobileNumber + "Park_Order_P1_Submitted"))
                                {
                                    this.Message_Label.Text = "Your Park Order Request has been Submitted!";
                                    Park_Exit_Order_time_out = 0;
                                    // On success the button is disabled, so no second order can be
                                    // placed from here.
                                    this.P_C.IsEnabled = false;
                                    // The three order flags are set so that exactly one is true:
                                    // the one for the order that was just accepted.
                                    this.Park_Exit_Order_Requested_P1 = true;
                                    this.Park_Exit_Order_Requested_P2 = false;
                                    this.Exit_Order_Requested = false;
                                    DisplayAlert("Alert", "Your Park Order Request has been Submitted, please wait for order confirmation", "Okay");
                                }
                                else
                                {
                                    // On failure the button stays enabled and the order flags keep
                                    // their earlier values. Only the timeout counter is reset.
                                    this.Message_Label.Text = "Park Order Request Faild, please try again.";
                                    Park_Exit_Order_time_out = 0;
                                    DisplayAlert("Alert", "Park Order Request Faild, please try again.", "Okay");
                                }

                                // Releases the flag whether the order succeeded or failed.
                                Stop_Program_Reading = false;
                            }
                            else if (action == "Park in Parking 2")
                            {
                                // Same flow as parking 1, but with Order_Type Or_Pa_2.
                                this.P_C.Text = "Please Wait..";
                                MyWebClient webClient = new MyWebClient();
                                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                string data = string.Format("Park_Exit_Order={0}&MobileNo_C={1}&Order_Type={2}&Order_Date={3}&Name={4}",
                                  WebUtility.UrlEncode("Park_Exit_Order"),
                                  WebUtility.UrlEncode(this.ClienMobileNumber),
                                  WebUtility.UrlEncode("Or_Pa_2"),
                                  WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} {0:HH:mm:ss}", DateTime.Now)),
                                  WebUtility.UrlEncode(this.ClienName)
                                  );
                                // Write the data to upload. 
                                byte[] response = webClient.UploadData("http://carpark-service.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(data));
                                // Convert the returned data to a string.
                                string reply = System.Text.Encoding.ASCII.GetString(response);
                                // The token here is the mobile number followed by
                                // "Park_Order_P2_Submitted".
                                if (reply.Contains(this.ClienMobileNumber + "Park_Order_P2_Submitted"))
                                {
                                    this.Message_Label.Text = "Your Park Order Request has been Submitted!";
                                    Park_Exit_Order_time_out = 0;
                                    // Disables the button and marks parking 2 as the only active
                                    // order.
                                    this.P_C.IsEnabled = false;
                                    this.Park_Exit_Order_Requested_P1 = false;
                                    this.Park_Exit_Order_Requested_P2 = true;
                                    this.Exit_Order_Requested = false;
                                    DisplayAlert("Alert", "Your Park Order Request has been Submitted, please wait for order confirmation", "Okay");
                                }
                                else
                                {
                                    // The label text differs from the alert, but no new request is
                                    // made from this branch.
                                    this.Message_Label.Text = "Park Order Request Faild, Trying again..";
                                    Park_Exit_Order_time_out = 0;
                                    DisplayAlert("Alert", "Park Order Request Faild, please try again.", "Okay");
                                }
                                // Releases the flag after the parking 2 request.
                                Stop_Program_Reading = false;
                            }
                            else if (action == "Exit My Car")
                            {
                                // Exit order, sent with Order_Type Or_Ex.
                                this.P_C.Text = "Please Wait..";
                                MyWebClient webClient = new MyWebClient();
                                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                string data = string.Format("Park_Exit_Order={0}&MobileNo_C={1}&Order_Type={2}&Order_Date={3}&Name={4}",
                                  WebUtility.UrlEncode("Park_Exit_Order"),
                                  WebUtility.UrlEncode(this.ClienMobileNumber),
                                  WebUtility.UrlEncode("Or_Ex"),
                                  WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} {0:HH:mm:ss}", DateTime.Now)),
                                  WebUtility.UrlEncode(this.ClienName)
                                  );
                                // Write the data to upload. 
                                byte[] response = webClient.UploadData("http://carpark-service.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(data));
                                // Convert the returned data to a string.
                                string reply = System.Text.Encoding.ASCII.GetString(response);
                                // The token here is the mobile number followed by
                                // "Exit_Order_Submitted".
                                if (reply.Contains(this.ClienMobileNumber + "Exit_Order_Submitted"))
                                {
                                    this.Message_Label.Text = "Your Exit Order Request has been Submitted!";
                                    Park_Exit_Order_time_out = 0;
                                    // Disables the button and marks the exit order as the only
                                    // active order flag.
                                    this.P_C.IsEnabled = false;
                                    this.Park_Exit_Order_Requested_P1 = false;
                                    this.Park_Exit_Order_Requested_P2 = false;
                                    this.Exit_Order_Requested = true;
                                    DisplayAlert("Alert", "Your Exit Order Request has been Submitted, please wait for order confirmation", "Okay");
                                }
                                else
                                {
                                    // On failure, only the message and the timeout counter change.
                                    this.Message_Label.Text = "Exit Order Request Faild, please try again.";
                                    Park_Exit_Order_time_out = 0;
                                    DisplayAlert("Alert", "Exit Order Request Faild, please try again.", "Okay");
                                }

                                // Releases the flag after the exit request.
                                Stop_Program_Reading = false;
                            }
                            else
                            {
                                // Reached when the action sheet returns anything other than the
                                // three order captions.
                                Stop_Program_Reading = false;
                            }

                           
                        }
                    }
                    catch (WebException tt)
                    {

                        // Replaces the polling timer. The new timer first fires ScheduleWebRequest
                        // after 100 ms and then every 4000 ms.
                        TTimer.Dispose();
                        TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000);
                        // Holds the flag while deciding whether to retry quietly or to ask the
                        // user.
                        Stop_Program_Reading = true;
                        // The flag is released silently while NoTry is below 4, and NoTry counts
                        // up each time. Once it has reached 4, it is reset to 0 and a dialog is
                        // shown instead, so the flag stays set until the user answers.
                        if (NoTry < 4)
                        {

                            NoTry += 1;
                            Stop_Program_Reading = false;
                        }
                        else
                        {
                            NoTry = 0;
                            // Queues the dialog as a separate main-thread action.
                            Device.BeginInvokeOnMainThread(async () =>{
                                // En_Ar true selects the English dialog, and false selects the
                                // Arabic one.
                                if(En_Ar == true)
                                {
                                   // The first button ("Exit") returns true, and "Try Again"
                                   // returns false.
                                   var res = await DisplayAlert("Alert","Please Check Your Internet Connection.","Exit", "Try Again");
                                   if (res == true)
                                   {
                                        // Asks the process to close its main window. The flag is
                                        // left set.
                                        Process.GetCurrentProcess().CloseMainWindow();
                                   }
                                   else
                                   {
                                        // Choosing to try again releases the flag so the next
                                        // timer tick can read again.
                                        Stop_Program_Reading = false;
                                   }
                                }
                                else
                                {
                                   // Arabic version of the same exit or retry choice. The first
                                   // button again returns true.
                                   var res = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
                                   if (res == true)
                                   {
                                       Process.GetCurrentProcess().CloseMainWindow();
                                   }
                                   else
                                   {
                                        // Releases the flag when the user chooses to retry.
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
        /// Skipped while Stop_Program_Reading is set. The page text is split at " ** " into a P1
        /// part and a P2 part, and each part is split at "&lt;br&gt;". From each line containing
        /// "P", three fields are taken with midReturn, between the markers "P1=", "- P2=", "- P3="
        /// and "-/". Showing_P1 decides which part may write to Message_Label. If neither part
        /// does, the label is cleared.
        /// </summary>
        void Read_Status_Message()
        {
            try
            {

                // While an order dialog or a retry prompt holds the flag, no status is read.
                if (Stop_Program_Reading == false)
                {
                    // Key holds the three fields of the line being read. It is reused for each
                    // line in both loops.
                    string[] Key = new string[3];
                    MyWebClient webClient = new MyWebClient();
                    String url = "http://carpark-service.example/carpark/Status_Message.php";
                    byte[] data = webClient.DownloadData(url);
                    UTF8Encoding enc = new UTF8Encoding();
                    // This is a second request to the same URL, made after the DownloadData call
                    // above.
                    string[] txt = webClient.DownloadString(url).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    // The parsing below uses this UTF-8 text of the first download.
                    string sFile = enc.GetString(data);
                    Boolean IN_A = false;
                    Boolean IN_E = false;


                    // If the separator is missing, nothing is parsed and the label keeps its
                    // earlier text.
                    if (sFile.IndexOf(" ** ") > -1)
                    {
                        // s1 starts at the separator itself, so it still begins with " ** " until
                        // that is removed below. s2 is everything before it.
                        string s1 = sFile.Substring(sFile.IndexOf(" ** "));
                        string s2 = sFile.Substring(0, sFile.IndexOf(" ** "));
                        // The bracketed label is removed first, then any bare label left over, so
                        // both "[Status_Message_P1] -" and "Status_Message_P1" disappear.
                        s2 = s2.Replace("[Status_Message_P1] -", "");
                        s2 = s2.Replace("Status_Message_P1", "");
                        s1 = s1.Replace("[Status_Message_P2] -", "");
                        s1 = s1.Replace("Status_Message_P2", "");
                        s1 = s1.Replace(" ** ", "");


                        string[] lines_Arrival = s2.Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
                        string[] lines_Exit = s1.Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);

                        // Fills every entry with "*" before parsing.
                        for (int i = Key.Length - 1; i >= 0; i--)
                        {
                            Key[i] = "*";
                        }


                        // Arrival (P1) lines. Each one overwrites Key, so when several lines
                        // qualify, the last one decides the label.
                        foreach (string line in lines_Arrival)
                        {
                            if (line.Contains("P"))
                            {
                                Key[0] = midReturn(line, "P1=", "- P2=");
                                // Removes any "=" left in the extracted text.
                                Key[0] = Key[0].Replace("=", "");
                                Key[1] = midReturn(line, "- P2=", "- P3=");
                                Key[1] = Key[1].Replace("=", "");
                                Key[2] = midReturn(line, "- P3=", "-/");
                                Key[2] = Key[2].Replace("=", "");
                            

                                // Contains is case-sensitive. A line is active only if none of its
                                // three fields holds an uppercase "N". Any active line can change
                                // the label, but only if the matching section is being shown.
                                if (Key[0].Contains("N") == false && Key[1].Contains("N") == false && Key[2].Contains("N") == false)
                                {
                                    // Arrival lines change the label only while Showing_P1 is
                                    // true.
                                    if (Showing_P1 == true)
                                    {

                                        // IN_A records whether the arrival section gave an active
                                        // line. Because an inactive line sets it back to false,
                                        // the last line that contains "P" decides it.
                                        IN_A = true;

                                        if (En_Ar == true)
                                        {
                                            // English view shows the first two fields, e.g. fields
                                            // A and B give "(A B)".
                                            this.Message_Label.Text = "(" + Key[0] + " " + Key[1] + ")";
                                        }
                                        else
                                        {

                                            // Arabic view matches keywords in the second field.
                                            // These are separate ifs, so if several keywords
                                            // match, the last one wins. If none match, the label
                                            // keeps its earlier text.
                                            if (Key[1].Contains("Returning"))
                                            {
                                                Message_Label.Text = "(يعمل النظام على تهيئة بوابة الخروج)";
                                            }
                                            if (Key[1].Contains("Delievering"))
                                            {
                                                Message_Label.Text = "(يعمل النظام على إخراج سيارة)";
                                            }
                                            if (Key[1].Contains("Storing"))
                                            {
                                                Message_Label.Text = "(يعمل النظام على ركن سيارة)";
                                            }

                                            if (Key[1].Contains("Preparing"))
                                            {
                                                Message_Label.Text = "(يعمل النظام على تهيئة بوابة الدخول)";
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // An inactive line clears IN_A, even when Showing_P1 is false.
                                    IN_A = false;
                                }
                            }
                        }
                        // Exit (P2) lines follow the same rules as the arrival lines, but they
                        // change the label only while Showing_P1 is false.
                        foreach (string line in lines_Exit)
                        {
                            if (line.Contains("P"))
                            {

                                Key[0] = midReturn(line, "P1=", "- P2=");
                                Key[0] = Key[0].Replace("=", "");
                                Key[1] = midReturn(line, "- P2=", "- P3=");
                                Key[1] = Key[1].Replace("=", "");
                                Key[2] = midReturn(line, "- P3=", "-/");
                                Key[2] = Key[2].Replace("=", "");
        

                                // The same uppercase "N" test as in the arrival loop.
                                if (Key[0].Contains("N") == false && Key[1].Contains("N") == false && Key[2].Contains("N") == false)
                                {
                                    if (Showing_P1 == false)
                                    {

                                        // IN_E plays the same role for the exit section as IN_A
                                        // does for arrivals.
                                        IN_E = true;

                                        if (En_Ar == true)
                                        {
                                            // English view: the first two fields in parentheses.
                                            this.Message_Label.Text = "(" + Key[0] + " " + Key[1] + ")";
                                        }
                                        else
                                        {

                                            // Arabic keyword mapping, the same as in the arrival
                                            // loop.
                                            if (Key[1].Contains("Returning"))
                                            {
                                                Message_Label.Text = "(يعمل النظام على تهيئة بوابة الخروج)";
                                            }
                                            if (Key[1].Contains("Delievering"))
                                            {
                                                Message_Label.Text = "(يعمل النظام على إخراج سيارة)";
                                            }
                                            if (Key[1].Contains("Storing"))
                                            {
                                                Message_Label.Text = "(يعمل النظام على ركن سيارة)";
                                            }

                                            if (Key[1].Contains("Preparing"))
                                            {
                                                Message_Label.Text = "(يعمل النظام على تهيئة بوابة الدخول)";
                                            }
                                        }

                                    }

                                }
                                else
                                {
                                    // An inactive exit line clears IN_E.
                                    IN_E = false;
                                }
                            }
                        }

                        // If neither loop marked an active line, the status label is emptied.
                        if (IN_A == false && IN_E == false)
                        {
                            Message_Label.Text = "";
                        }
                    }
                }

            }
            catch (WebException tt)
            {

                // Same recovery as in Show_Order_Options: the timer is rebuilt with a 100 ms delay
                // and a 4000 ms period.
                TTimer.Dispose();
                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 100, 4000);
                Stop_Program_Reading = true;
                // Below 4, the failure is counted and the flag is released, so the next tick tries
                // again quietly.
                if (NoTry < 4)
                {

                    NoTry += 1;
                    Stop_Program_Reading = false;
                }
                else
                {
                    // The counter starts again at 0 before the user is asked.
                    NoTry = 0;
                    // The dialog has to run on the UI thread, because this method can be called
                    // from the timer thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (En_Ar == true)
                        {
                            // The "Exit" button returns true, and "Try Again" returns false.
                            var res = await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try Again");
                            if (res == true)
                            {
                                // Closes the main window and leaves the flag set.
                                Process.GetCurrentProcess().CloseMainWindow();
                            }
                            else
                            {
                                // On retry, the flag is released so the next timer tick reads
                                // again.
                                Stop_Program_Reading = false;
                            }
                        }
                        else
                        {
                            // Arabic version of the same choice. The first button returns true.
                            var res = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
                            if (res == true)
                            {
                                Process.GetCurrentProcess().CloseMainWindow();
                            }
                            else
                            {
                                // Releases the flag when the user chooses to retry.
                                Stop_Program_Reading = false;
                            }
                        }
                    });

                }
            }
        }

    }

}
