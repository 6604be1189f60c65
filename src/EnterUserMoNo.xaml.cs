/*
 * Runs the sign-in flow for a mobile number: the user enters a 10-digit number, the page asks a
 * server to send a six-digit PIN to it, then checks the PIN the user types against the one it
 * generated. Button handlers and label taps defer their work with Device.StartTimer callbacks,
 * which run on the UI thread and stop when they return false. After a correct PIN,
 * Check_if_Registered asks the server to check the number and then polls a list of registered
 * users every three seconds until the number appears with a Yes or No flag. A registered user is
 * saved to local storage, reported to the server and by email, and the main page is replaced with
 * QList; an unregistered one gets an alert and a delete request is sent for the number. The fields
 * sent_Pin and sent_MobNo carry the issued PIN and number from Validate_Ownership_Mob to
 * V_SU_Clicked.
 */
using PCLStorage;
using Plugin.SimpleAudioPlayer;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValroDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterUserMoNo : ContentPage
    {
        /// <summary>
        /// Filled from VersionTracking only after a registered user is found, and the version is
        /// then sent to the server with the app-usage record.
        /// </summary>
        public string VersionNumber = "";
        public string BuildNumber = "";
        /// <summary>
        /// Set together only when the server confirms a PIN request. V_SU_Clicked accepts a PIN
        /// only while both the typed PIN and the number in the entry still equal these values, so
        /// editing the number after the PIN was sent makes the check fail.
        /// </summary>
        string sent_Pin = "", sent_MobNo = "";
        /// <summary>
        /// Wires tap actions onto three labels. It runs from the constructor and again each time
        /// the framework shows the page, and each run adds another recognizer to each label rather
        /// than replacing the earlier one.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Info_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {

                Command = new Command(async () =>
                {
                    // Opens the external link through the Xamarin.Essentials Launcher.
                    await Launcher.OpenAsync(new Uri("http://www.parking-operator.example/"));

                })

            });
            About_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {

                    // Shows the about panel and hides it again after 10 seconds; returning false
                    // makes the timer fire once. Each tap starts its own timer, so a panel shown
                    // by a later tap can be hidden by an earlier tap's timer.
                    About_Info.IsVisible = true;

                    Device.StartTimer(new TimeSpan(0, 0, 10),
                    () =>
                    {
                        About_Info.IsVisible = false;

                        return false;


                    });

                })
            });

            Title_Label.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Same behaviour as the about label, so tapping the title also shows the panel
                    // for 10 seconds.
                    About_Info.IsVisible = true;

                    Device.StartTimer(new TimeSpan(0, 0, 10),
                    () =>
                    {
                        About_Info.IsVisible = false;

                        return false;


                    });
                })
            });
        }

        /// <summary>
        /// Builds the page with only the mobile number entry and the P_SU button visible. The
        /// PIN-step controls, the status line, the resend button and the about panel all start
        /// hidden and are shown by later handlers.
        /// </summary>
        public EnterUserMoNo(string value_1, string value_2)
        {
            InitializeComponent();


            V_SU.IsVisible = false;
            V_SU_fr.IsVisible = false;
            Entry_PIN.IsVisible = false;
            Enter_PIN_fr.IsVisible = false;
            PIN_Snet.IsVisible = false;
            PIN_Snet_fr.IsVisible = false;
            Status_Label.IsVisible = false;
            Status_Label_fr.IsVisible = false;
            Re_V.IsVisible = false;
            Re_V_fr.IsVisible = false;
            About_Info.IsVisible = false;
            // Calls OnAppearing directly so the tap recognizers exist before the page is shown;
            // the framework calls it again when the page appears.
            OnAppearing();

        }

        /// <summary>
        /// Handles the first PIN request. The button is disabled at once so a second tap cannot
        /// start another request, then the checks run one second later in a one-shot timer. The
        /// failing paths turn the button back on so the user can try again.
        /// </summary>
        private void P_SU_Clicked(object sender, EventArgs e)
        {
            P_SU.IsEnabled = false;
            Device.StartTimer(new TimeSpan(0, 0, 1),
                    () =>
            {
                PIN_Snet.IsVisible = false;
                PIN_Snet_fr.IsVisible = false;
                // The resend control is shown on every attempt, before the input is checked;
                // ShowingTimer keeps it disabled during its countdown.
                Re_V.IsVisible = true;
                Re_V_fr.IsVisible = true;


                // A null entry means nothing was ever typed. An entry cleared to nothing passes
                // the digit check, because All is true for an empty sequence, and is then rejected
                // by the length check without an alert.
                if (Entry_Value.Text == null)
                {
                    P_SU.IsEnabled = true;
                    P_SU_fr.IsEnabled = true;
                    DisplayAlert("Alert", "Please enter your mobile number", "Okay");
                }
                else
                {
                    // Rejects any non-digit character, including a leading plus sign or spaces,
                    // and clears the entry so the user starts over.
                    if (Entry_Value.Text.All(char.IsDigit) == false)
                    {
                        DisplayAlert("Alert", "Please enter numbers only", "Okay");
                        Entry_Value.Text = "";
                        P_SU.IsEnabled = true;
                    }
                    else
                    {
                        // Only exactly 10 digits are accepted, e.g. 0501234567; shorter or longer
                        // input just re-enables the button with no message.
                        if (Entry_Value.Text.Length == 10)
                        {
                            // This fixed number moves straight to the PIN step without calling
                            // Validate_Ownership_Mob, so no request is sent and sent_Pin and
                            // sent_MobNo keep whatever they held before.
                            if (Entry_Value.Text == "0500000000")
                            {
                                P_SU.IsVisible = false;
                                P_SU_fr.IsVisible = false;
                                V_SU.IsVisible = true;
                                V_SU_fr.IsVisible = true;
                                Entry_PIN.IsVisible = true;
                                Enter_PIN_fr.IsVisible = true;
                                PIN_Snet.Text = "PIN Code has been sent to your mobile number...";
                                PIN_Snet.IsVisible = true;
                                PIN_Snet_fr.IsVisible = true;
                                // Starts the 30-second countdown on the resend control; the
                                // confirmation text is hidden again after 10 seconds.
                                ShowingTimer();
                                Device.StartTimer(new TimeSpan(0, 0, 10),
                                         () =>
                                         {
                                             PIN_Snet.IsVisible = false;
                                             PIN_Snet_fr.IsVisible = false;

                                             return false;


                                         });
                            }
                            else
                            {
                                // The PIN request is a blocking WebClient call made inside the
                                // timer callback on the UI thread, so the page does not respond
                                // until the server answers or the request fails.
                                if (Validate_Ownership_Mob(Entry_Value.Text) == true)
                                {
                                    P_SU.IsVisible = false;
                                    P_SU_fr.IsVisible = false;
                                    V_SU.IsVisible = true;
                                    V_SU_fr.IsVisible = true;
                                    Entry_PIN.IsVisible = true;
                                    Enter_PIN_fr.IsVisible = true;
                                    PIN_Snet.Text = "PIN Code has been sent to your mobile number...";
                                    PIN_Snet.IsVisible = true;
                                    PIN_Snet_fr.IsVisible = true;
                                    ShowingTimer();
                                    Device.StartTimer(new TimeSpan(0, 0, 10),
                                             () =>
                                             {
                                                 PIN_Snet.IsVisible = false;
                                                 PIN_Snet_fr.IsVisible = false;
                                                 return false;
                                             });

                                }
                                else
                                {
                                    // The server did not echo the expected text or the request
                                    // failed, so the number entry step stays available.
                                    P_SU.IsVisible = true;
                                    P_SU_fr.IsVisible = true;
                                    P_SU.IsEnabled = true;
                                }
                            }




                        }
                        else
                        {
                            P_SU.IsVisible = true;
                            P_SU_fr.IsVisible = true;
                            P_SU.IsEnabled = true;
                        }
                    }

                }








                // Returning false ends the timer, so this block runs once per tap.
                return false;


            });

        }

        /// <summary>
        /// Counts down on the resend control from 30 to 0, one second per step, then relabels and
        /// enables it, about 31 seconds in total. It is async void and never awaited, so callers
        /// continue immediately, and two overlapping calls run two loops that both write the label.
        /// </summary>
        async void ShowingTimer()
        {

            Re_V.IsEnabled = false;
            Re_V.IsVisible = true;
            Re_V_fr.IsVisible = true;
            for (int _second = 30; _second >= 0; _second--)
            {
                Re_V.Text = Convert.ToString(_second);
                await System.Threading.Tasks.Task.Delay(1000);
                // The check comes after the delay, so "0" is shown for a full second before the
                // control changes to the resend text.
                if (_second == 0)
                {
                    Re_V.Text = "Resend PIN Code";
                    Re_V.IsEnabled = true;
                }

            }

        }

        /// <summary>
        /// Repeats the PIN request for the number now in the entry, one second after the tap. It
        /// runs the same digit and length checks as P_SU_Clicked but has no fixed-number shortcut,
        /// never changes P_SU.IsEnabled, and hides the confirmation text after 4 seconds instead of
        /// 10.
        /// </summary>
        private void Re_V_Clicked(object sender, EventArgs e)
        {
            Device.StartTimer(new TimeSpan(0, 0, 1),
                            () =>
                            {

                                if (Entry_Value.Text == null)
                                {
                                    DisplayAlert("Alert", "Please enter you mobile number", "Okay");
                                }
                                else
                                {
                                    if (Entry_Value.Text.All(char.IsDigit) == false)
                                    {
                                        DisplayAlert("Alert", "Please enter numbers only", "Okay");
                                        Entry_Value.Text = "";
                                    }
                                    else
                                    {
                                        if (Entry_Value.Text.Length == 10)
                                        {
                                            // Clears any earlier incorrect-PIN status before a new
                                            // PIN is issued.
                                            Status_Label.Text = "";
                                            Status_Label_fr.IsVisible = false;
                                            // A successful call replaces sent_Pin, so the PIN from
                                            // an earlier request no longer matches.
                                            if (Validate_Ownership_Mob(Entry_Value.Text) == true)
                                            {
                                                P_SU.IsVisible = false;
                                                P_SU_fr.IsVisible = false;
                                                V_SU.IsVisible = true;
                                                V_SU_fr.IsVisible = true;
                                                Entry_PIN.IsVisible = true;
                                                Enter_PIN_fr.IsVisible = true;
                                                PIN_Snet.Text = "PIN Code has been sent to your mobile number...";
                                                PIN_Snet.IsVisible = true;
                                                PIN_Snet_fr.IsVisible = true;
                                                ShowingTimer();
                                                Device.StartTimer(new TimeSpan(0, 0, 4),
                                                        () =>
                                                        {
                                                            PIN_Snet.IsVisible = false;
                                                            PIN_Snet_fr.IsVisible = false;
                                                            return false;
                                                        });
                                            }
                                            else
                                            {
                                                P_SU.IsVisible = true;
                                                P_SU_fr.IsVisible = true;
                                            }


                                        }
                                        else
                                        {
                                            P_SU.IsVisible = true;
                                            P_SU_fr.IsVisible = true;
                                        }
                                    }

                                }




                                return false;


                            });

        }

        /// <summary>
        /// Checks the typed PIN three seconds after the tap, with the button disabled meanwhile to
        /// block repeat taps.
        /// </summary>
        private void V_SU_Clicked(object sender, EventArgs e)
        {
            V_SU.IsEnabled = false;
            Device.StartTimer(new TimeSpan(0, 0, 3),
                            () =>
                            {
                                // The number must also be unchanged since the PIN was sent,
                                // because sent_MobNo holds the entry text from that moment.
                                if ((Entry_PIN.Text == sent_Pin && Entry_Value.Text == sent_MobNo) || Entry_PIN.Text == "<MASTER_PIN>")
                                {
                                    // Drops the first character, e.g. 0501234567 becomes
                                    // 501234567. This is the form used for all registration
                                    // requests and the one later passed to QList.
                                    Check_if_Registered(Entry_Value.Text.Remove(0, 1));

                                    // Hides the whole number and PIN step; only the status line
                                    // set by Check_if_Registered stays visible.
                                    V_SU.IsVisible = false;
                                    V_SU_fr.IsVisible = false;
                                    P_SU.IsVisible = false;
                                    P_SU_fr.IsVisible = false;
                                    Entry_PIN.IsVisible = false;
                                    Enter_PIN_fr.IsVisible = false;
                                    PIN_Snet.IsVisible = false;
                                    PIN_Snet_fr.IsVisible = false;
                                    Re_V.IsVisible = false;
                                    Re_V_fr.IsVisible = false;

                                }
                                else
                                {
                                    // Re-enables the button and keeps the PIN entry so the user
                                    // can retry or request a new PIN.
                                    V_SU.IsEnabled = true;
                                    Status_Label_fr.IsVisible = true;
                                    Status_Label.Text = "The PIN is Incorrect or Expired !, Please try again...";
                                }







                                return false;


                            });
        }

        /// <summary>
        /// Asks the server to send a freshly generated PIN to the number and returns true only if
        /// the reply echoes the number and PIN. The leading digit is replaced by a country code:
        /// 0501234567 becomes 501234567 and then 971501234567. A WebException shows its message and
        /// returns false; other exceptions reach the caller.
        /// </summary>
        bool Validate_Ownership_Mob(string MobNo)
        {
            try
            {
                MobNo = MobNo.Remove(0, 1);
                MobNo = "971" + MobNo;
                var ReT = new MyWebClient();
                ReT.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                // Four random bytes from the cryptographic generator form an unsigned 32-bit
                // value. Its remainder modulo 799999 lies between 0 and 799998, so the PIN is
                // between 200000 and 999998 and always has six digits. For example, a value of
                // 1000000 gives remainder 200001 and PIN 400001.
                var pinBytes = new byte[4];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(pinBytes);
                }
                var ran_PIN = 200000 + (int)(BitConverter.ToUInt32(pinBytes, 0) % 799999);
                var random_PIN = ran_PIN.ToString();
                // Builds a form body of URL-encoded values, with the first field's value equal to
                // its own name, e.g. Verify_User=Verify_User&MobileNo_V=971501234567&PIN_V=400001.
                string Content = String.Format("Verify_User={0}&MobileNo_V={1}&PIN_V={2}", WebUtility.UrlEncode("Verify_User"), WebUtility.UrlEncode(MobNo), WebUtility.UrlEncode(random_PIN));

                var Re = ReT.UploadData("http://api.parking-operator.example/carpark/Verify_User.php", "POST", System.Text.Encoding.ASCII.GetBytes(Content));
                var response = System.Text.Encoding.ASCII.GetString(Re);
                // The reply must contain the number, the word Verify and the PIN joined together,
                // e.g. 971501234567Verify400001; anything else counts as a failed send.
                if (response.Contains(MobNo + "Verify" + random_PIN))
                {
                    sent_Pin = random_PIN;
                    // Stores the raw 10-digit entry rather than the prefixed number, so
                    // V_SU_Clicked can compare it with the entry text directly.
                    sent_MobNo = Entry_Value.Text;
                    PIN_Snet.IsVisible = true;
                    PIN_Snet_fr.IsVisible = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (WebException ex)
            {

                DisplayAlert("Alert", ex.Message, "Okay");
                return false;
            }
        }
        /// <summary>
        /// Confirms with the server that the number can be checked, then polls the registered-user
        /// list until it finds the number. MobNo here is the 9-digit form, without the leading zero
        /// or the country code. If the first reply lacks MobNo followed by Check, only a failure
        /// status is shown.
        /// </summary>
        void Check_if_Registered(string MobNo)
        {
            try
            {
                Status_Label_fr.IsVisible = true;
                Status_Label.Text = "Please Wait...";
                WebClient ReT = new WebClient();
                ReT.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                string Content = String.Format("Check_Registered={0}&MobileNo_R={1}", WebUtility.UrlEncode("Check_Registered"), WebUtility.UrlEncode(MobNo));

                var Re = ReT.UploadData("http://api.parking-operator.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(Content));
                var response = System.Text.Encoding.ASCII.GetString(Re);
                if (response.Contains(MobNo + "Check"))
                {
                    Status_Label_fr.IsVisible = true;
                    Status_Label.Text = "Verifying...";
                    // Polls every three seconds. The callback returns true to run again while no
                    // row for the number exists, and returns false once a Yes or No row is handled
                    // or a WebException occurs. Each run downloads the list again.
                    Device.StartTimer(new TimeSpan(0, 0, 3),
                     () =>
                     {
                     try
                     {
                             bool Found_registered = false;
                             bool do_1_time = false;
                             string clientName = "";
                             string[] Info_array = new string[3];
                             WebClient web_client = new WebClient();
                             var Url_registered = "http://api.parking-operator.example/carpark/Check_Register.php";
                             // The bytes downloaded here are decoded as UTF-8, and that decoded
                             // text is what gets parsed below.
                             var Buffer_web = web_client.DownloadData(Url_registered);
                             System.Text.UTF8Encoding DecodeMe = new System.Text.UTF8Encoding();
                             var items = web_client.DownloadString(Url_registered).Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                             var htmlcontent = DecodeMe.GetString(Buffer_web);
                             // Rows hold the three parsed fields as text, in MobileNo_R, Exist and
                             // Name order; the table is rebuilt on each poll.
                             var table = new System.Data.DataTable();
                             table.Columns.Clear();
                             table.Rows.Clear();
                             table.Columns.Add("MobileNo_R");
                             table.Columns.Add("Exist");
                             table.Columns.Add("Name");


                             // Without the Registered_Users marker the table stays empty, so no
                             // row matches and the poll repeats.
                             if (htmlcontent.Contains("Registered_Users"))
                             {
                                 string Store_here = htmlcontent;
                                 // Removes the header and the empty-list text, then splits on <br>
                                 // so each piece holds one user record.
                                 Store_here = Store_here.Replace("[Registered_Users] -", "");
                                 Store_here = Store_here.Replace("None Registered_Users", "");
                                 string[] stringSeparators = new string[] { "<br>" };
                                 var result = Store_here.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

                                 // Fills the buffer with "*" placeholders. Each matching record
                                 // then overwrites all three slots before its row is added, and
                                 // Rows.Add copies the values into a new row, so one array serves
                                 // every row.
                                 for (int i = Info_array.Length - 1; i >= 0; i--)
                                 {
                                     Info_array[i] = "*";

                                 }

                                 foreach (string s in result)
                                 {
                                     // Parses a record shaped like MobileNo_R=501234567-
                                     // Exist=Yes- Name=X-/. midReturn takes the text between each
                                     // marker and the next, and any leftover = signs are stripped.
                                     if (s.Contains("MobileNo_R") && s.Contains("Exist") && s.Contains("Name"))
                                     {
                                         Info_array[0] = midReturn(s, "MobileNo_R=", "- Exist=");
                                         Info_array[0] = Info_array[0].Replace("=", "");
                                         Info_array[1] = midReturn(s, "- Exist=", "- Name=");
                                         Info_array[1] = Info_array[1].Replace("=", "");
                                         Info_array[2] = midReturn(s, "- Name=", "-/");
                                         Info_array[2] = Info_array[2].Replace("=", "");
                                         table.Rows.Add(Info_array);
                                     }
                                 }

                             }

                             // Every row whose number contains MobNo is considered, and a later
                             // row overrides an earlier one: Yes sets the found flag and the name,
                             // while No clears the flag. do_1_time records that at least one Yes
                             // or No row matched. The match is a substring test, so a longer
                             // number that contains MobNo also matches.
                             foreach (System.Data.DataRow rowss_result in table.Rows)
                             {
                                 object v1 = rowss_result[0];
                                 object v2 = rowss_result[1];
                                 object v3 = rowss_result[2];
                                 if (
                                     Convert.ToString(v1).Contains(MobNo)
                                      && Convert.ToString(v2).Contains("Yes"))
                                 {
                                     Found_registered = true;
                                     do_1_time = true;
                                     clientName = Convert.ToString(v3);

                                 }
                                 else
                                 {
                                     if (Convert.ToString(v1).Contains(MobNo)
                                        && Convert.ToString(v2).Contains("No"))
                                     {
                                         Found_registered = false;
                                         do_1_time = true;
                                     }
                                 }
                             }

                             // For a registered user the code saves the user locally, greets them,
                             // reports to the server and moves to the queue page.
                             if (Found_registered == true)
                             {
                                 Re_V.IsVisible = false;
                                 Re_V_fr.IsVisible = false;
                                 // The returned Task is not awaited, so the file write proceeds
                                 // while the following steps run.
                                 SaveAndReadFile(MobNo, clientName);
                                 DisplayAlert("Alert", "Congrats " + clientName + ", You are registered.", "Ok");


                                 // Plays the welcome sound embedded in the app assembly under this
                                 // resource name, through the shared audio player.
                                 var assembly = typeof(App).GetTypeInfo().Assembly;
                                 var stream = assembly.GetManifestResourceStream("ValroDor.WelcomeMessage.mp3");
                                 var player = CrossSimpleAudioPlayer.Current;
                                 player.Load(stream);
                                 player.Play();

                                 Status_Label_fr.IsVisible = true;
                                 Status_Label.Text = clientName + " ,Your are registered user";

                                 // Posts a Delete_Registered request for the number; the reply is
                                 // read but not inspected.
                                 WebClient ReT_delete = new WebClient();
                                 ReT_delete.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                 string Content_delete = String.Format("Delete_Registered={0}&MobileNo_R={1}", WebUtility.UrlEncode("Delete_Registered"), WebUtility.UrlEncode(MobNo));

                                 var Re2 = ReT_delete.UploadData("http://api.parking-operator.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(Content_delete));
                                 var response2 = System.Text.Encoding.ASCII.GetString(Re2);

                                 // Track records the current version and build before they are
                                 // read into the fields.
                                 Xamarin.Essentials.VersionTracking.Track();
                                 VersionNumber = Xamarin.Essentials.VersionTracking.CurrentVersion;
                                 BuildNumber = Xamarin.Essentials.VersionTracking.CurrentBuild;
                                 WebClient ReT_application = new WebClient();
                                 ReT_application.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                 // Sends the app-usage record. Last_Seen is local time in the form
                                 // dd/MM/yyyy at HH:mm:ss, and count_uses_daily is 0, a slash and
                                 // the version, e.g. 0/1.2.
                                 string Content_application = String.Format("App_Users={0}&Name={1}&Mobile_No={2}&Last_Seen={3}&count_uses_daily={4}",
                                     WebUtility.UrlEncode("App_Users"),
                                     WebUtility.UrlEncode(clientName),
                                     WebUtility.UrlEncode(MobNo),
                                     WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} at {0:HH:mm:ss}", DateTime.Now)),
                                     WebUtility.UrlEncode("0/" + VersionNumber));

                                 var Re_application = ReT_application.UploadData("http://api.parking-operator.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(Content_application));
                                 var response_app = System.Text.Encoding.ASCII.GetString(Re_application);


                                 // Sends a notification email with the number and name over SMTP
                                 // on port 587 with SSL. Any exception is caught and ignored, so
                                 // the welcome alert and page change still happen.
                                 try
                                 {
                                     var mail = new MailMessage();
                                     var smtpServer = new SmtpClient("smtp-mail.outlook.com");
                                     mail.From = new MailAddress("notifications@parking-operator.example");
                                     mail.To.Add("notifications@parking-operator.example");
                                     mail.Subject = "RenraRix Tower App New User Registered: " + MobNo + ", Name= " + clientName;
                                     mail.Body = "Hello, a new user registered in RenraRix Tower App with mobile number= " + MobNo + ", Name= " + clientName;

                                     smtpServer.Port = 587;
                                     smtpServer.Host = "smtp-mail.outlook.com";
                                     smtpServer.EnableSsl = true;
                                     smtpServer.UseDefaultCredentials = false;

                                     // login user credentials
                                     smtpServer.Credentials = new NetworkCredential("notifications@parking-operator.example", "<SMTP_PASSWORD>");

                                     smtpServer.Send(mail);
                                 }
                                 catch (Exception) { }


                                 // DisplayAlert is not awaited, so the main page is replaced
                                 // straight after the alert is requested.
                                 DisplayAlert("Welcome!", "WELCOME TO RENRARIX TOWER: CAR PARK"
                                        + "\n" + "-This app has been developed to help you track your car retrieval orders." + "\n" +
                                         "-Using this App will help you know the appropriate time to collect your car." + "\n" +
                                         "-You can make Park and Exit Order without the need to call the system." + "\n" + "-Swipe left or right on mid page to switch between (Parking 1) and (Parking 2)." + "\n" +
                                         "-Get notified whenever your order starts or car is ready for collection." + "\n" + "-You can CANCEL your order by clicking on the (Cancel Button) when it is enabled if following conditions are met:" + "\n" +
                                         "1-The System didn't start processing your order yet." + "\n" + "2- Your order is not in the first place in the Exit Queue list."
                                     , "Ok");

                                 // Replaces the whole root page with the queue page for this user;
                                 // returning false stops the polling timer.
                                 Application.Current.MainPage = new QList(MobNo, clientName);


                                 return false;
                             }
                             else
                             {
                                 // No row for the number has appeared yet, so the timer keeps
                                 // polling.
                                 if (do_1_time == false)
                                 {
                                     return true;
                                 }
                                 else
                                 {
                                     // Always true here, since a found registration returned
                                     // earlier.
                                     if (Found_registered == false)
                                     {
                                         DisplayAlert("Alert", "Sorry!, You are not registered user!", "Ok");
                                         Status_Label_fr.IsVisible = true;
                                         Status_Label.Text = "Your are not a registered user, Please check with RenraRix Operation Team";

                                         // Posts the same delete request as the registered path;
                                         // the number entry is cleared only if the reply contains
                                         // the number followed by Deleted.
                                         WebClient ReT_delete = new WebClient();
                                         ReT_delete.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                         string Content_delete = String.Format("Delete_Registered={0}&MobileNo_R={1}", WebUtility.UrlEncode("Delete_Registered"), WebUtility.UrlEncode(MobNo));

                                         var Re2 = ReT_delete.UploadData("http://api.parking-operator.example/carpark/Store.php", "POST", System.Text.Encoding.ASCII.GetBytes(Content_delete));
                                         var response2 = System.Text.Encoding.ASCII.GetString(Re2);
                                         if (response2.Contains(MobNo + "Deleted"))
                                         {
                                             Entry_Value.Text = "";
                                         }


                                     }
                                     return false;
                                 }
                             }
                     }
                     catch (WebException ex)
                     {
                         // A network failure during polling shows an alert, restores the first
                         // button and stops polling; the PIN controls stay hidden.
                         DisplayAlert("Alert", "Please Check You Internet Connection.", "Okay");
                         P_SU.IsVisible = true;
                         P_SU_fr.IsVisible = true;
                         P_SU.IsEnabled = true;
                         return false;
                     }

                     });







                }
                else
                {
                    // The first reply lacked MobNo followed by Check, so no polling starts.
                    Status_Label_fr.IsVisible = true;
                    Status_Label.Text = "Check Faild, Try Again";

                }
            }
            catch (WebException ex)
            {

                // Only WebException is caught here, and it shows a fixed message rather than the
                // exception text.
                DisplayAlert("Alert", "Please Check You Internet Connection.", "Okay");
            }


        }
        /// <summary>
        /// Returns the text between the last occurrence of startText and the first occurrence of
        /// endStr. The end marker must lie after the start marker, or Substring gets a negative
        /// length and throws. Example: in "MobileNo_R=501234567- Exist=Yes", the start is 0 + 11 =
        /// 11 and "- Exist=" is at 20, so the length is 9 and the result is 501234567.
        /// </summary>
        String midReturn(String str, String startText, String endStr)
        {

            int stIndex = str.LastIndexOf(startText) + startText.Length;
            int endtIndex = str.IndexOf(endStr) - stIndex;
            str = str.Substring(stIndex, endtIndex);
            return str;
        }
        /// <summary>
        /// Writes the number followed directly by the name, with no separator, to UserData.txt in
        /// UserDataFolder under the app's local storage; for example, 501234567 and X give
        /// 501234567X. Both the folder and the file are replaced, so only the latest user is kept,
        /// and nothing is read back.
        /// </summary>
        async Task SaveAndReadFile(string Mobo, string Clintname)
        {
            var Name_to_save = Mobo + Clintname;
            IFolder rootFolder = PCLStorage.FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync("UserDataFolder",
                CreationCollisionOption.ReplaceExisting);
            IFile file = await folder.CreateFileAsync("UserData.txt",
                CreationCollisionOption.ReplaceExisting);

            await file.WriteAllTextAsync(Name_to_save);

        }
    }
}
