/*
 * Shows an animated title and greeting, then reads a locally stored user record and chooses which
 * page becomes the app's main page. On the main thread the constructor sets Execute and awaits
 * RotateElement, which keeps spinning the title and scheduling timers that slide both labels down
 * and then diagonally until they pass 60% of App.screenHeight and clear Execute. Only after that
 * loop ends does CreateAndReadFile run. It reads UserData.txt, checks the stored number against a
 * downloaded user list through Check_Valid_User, and then opens QList or EnterUserMoNo or shows an
 * access-denied alert. A network failure offers a retry that calls CreateAndReadFile again after
 * three seconds.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Net;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading;
using System.Net.NetworkInformation;
using Xamarin.Essentials;


namespace ValroDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        public Label Wish_Label { get; set; }
        public Label Moving_Title { get; set; }
        string mPhoneNumber;
        string mClintName;
        /// <summary>
        /// Once set, timer ticks stop the straight-down move and use diagonal steps; nothing resets
        /// it.
        /// </summary>
        bool half;
        /// <summary>
        /// Shared by the rotation loop and its timer callbacks; a timer tick clears it, which ends
        /// the loop and stops every timer at its next tick.
        /// </summary>
        bool Execute { get; set; }

        public WelcomePage()
        {
            mPhoneNumber = "";
            mClintName = "";
            InitializeComponent();

            CancellationTokenSource cts = new CancellationTokenSource();
            Wish_Label = new Label
            {
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                TextColor = Color.Blue,
                Text = "Wish You a Great Experience."

            };

            // Reads Title_Label from the markup, so this must follow InitializeComponent, which
            // creates the named elements.
            Moving_Title = new Label
            {
                FormattedText = Title_Label.FormattedText,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start

            };

            StackLayout Welcome_Stack = new StackLayout
            {
                Padding = 5,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Children = { Moving_Title, Wish_Label }
            };



            // Replaces the markup's content, so only the two labels are shown.
            this.Content = Welcome_Stack;

            // Runs on the UI thread because the animations and the MainPage changes touch UI
            // objects.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Execute = true;
                await RotateElement(Moving_Title, cts.Token);
                await CreateAndReadFile();



            });

        }


        /// <summary>
        /// Each pass spins once for 100 ms and starts another 10 ms timer, so the number of timers
        /// moving the labels grows with every spin until Execute turns false.
        /// </summary>
        private async Task RotateElement(VisualElement element, CancellationToken cancellation)
        {

            while (Execute)
            {
                await element.RotateTo(360, 100, Easing.SinInOut);
                // Snaps the rotation back to 0 at once, so the next RotateTo(360) turns a full
                // circle again instead of finding the element already at 360.
                await element.RotateTo(0, 0);
                Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                {
                    // With screenHeight 800, the labels drop 50 per tick from 0 to 400, then move
                    // 9.5 right and 12.5 down per tick until TranslationY reaches 487.5, past the
                    // 480 limit, where Execute becomes false.
                    if (Wish_Label.TranslationY < 0.6 * App.screenHeight)
                    {
                        if (Wish_Label.TranslationY < 0.5 * App.screenHeight && half == false)
                        {
                            Wish_Label.TranslationY += 50;
                            Moving_Title.TranslationY += 50;
                        }
                        else
                        {
                            half = true;

                            Wish_Label.TranslationX += 9.5;
                            Moving_Title.TranslationX += 9.5;
                            Wish_Label.TranslationY += 12.5;
                            Moving_Title.TranslationY += 12.5;
                        }

                        // Returning true keeps this timer repeating; returning false stops it.
                        return Execute;
                    }
                    else
                        Execute = false;

                    return Execute;
                }
                );

            }
        }





        /// <summary>
        /// Opens or creates UserDataFolder and UserData.txt in local storage and reads the whole
        /// file; each continuation blocks on .Result of the step before it.
        /// </summary>
        private async Task CreateAndReadFile()
        {
            string UserData = await PCLStorage.FileSystem.Current.LocalStorage.CreateFolderAsync("UserDataFolder", CreationCollisionOption.OpenIfExists)
                                              .ContinueWith((result) =>
                                              { return result.Result.CreateFileAsync("UserData.txt", CreationCollisionOption.OpenIfExists).Result; })
                                              .ContinueWith((result) =>
                                              { return result.Result.ReadAllTextAsync().Result; });


            // Expects the first nine characters to be a number starting with "5" and the rest to
            // be the name, so "512345678abc" gives number "512345678" and name "abc".
            if (UserData.Length > 8 && UserData.IndexOf("5") == 0)
            {
                mPhoneNumber = UserData.Substring(0, 9);
                mClintName = UserData.Substring(9);

                if (mPhoneNumber.Length > 8 && mPhoneNumber.IndexOf("5") == 0)
                {

                    // The lookup blocks on its downloads. A "Wait" result after a network failure
                    // matches neither branch, so the retry alert takes over.
                    string valid = Check_Valid_User(mPhoneNumber);
                    if (valid == "Found")
                    {
                        Application.Current.MainPage = new QList(mPhoneNumber, mClintName);
                    }

                   else if (valid == "No")
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert("Alert", "Access denied!, Please check with RenraRix Tower Management", "Ok");
                            // Closes the app's main window after the alert is dismissed.
                            System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                        });
                    }
                    

                }

                else
                {
                    Application.Current.MainPage = new EnterUserMoNo(mPhoneNumber, mClintName);

                }

            }
            else
            {
                // When there is no usable stored record, EnterUserMoNo is given "0" and "-".
                mPhoneNumber = "0";
                mClintName = "-";
                Application.Current.MainPage = new EnterUserMoNo(mPhoneNumber, mClintName);



            }


        }

        /// <summary>
        /// Downloads the user list and keeps the text from the first " ** " onward. It strips the
        /// "[Car_Park_Users] -" labels, splits the rest on "&lt;br&gt;", and stops at the first
        /// entry whose MobileNo or MobileNoAlt field contains MobNo. Returns "Found", "No", or
        /// "Wait" after a WebException.
        /// </summary>
        private string Check_Valid_User(string MobNo)
        {
            try
            {

                string[] dataArr = new string[3];
                MyWebClient client = new MyWebClient();
                string url = "http://carpark-users.example/carpark/Car_Park_Users.php";
                Byte[] pageData = client.DownloadData(url);
                UTF8Encoding utf8 = new UTF8Encoding();
                string pageHtml = client.DownloadString(url);
                string[] pageParts = pageHtml.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                // Decodes the raw bytes as UTF-8 for the parsing below.
                string ret = utf8.GetString(pageData);
                bool Found = false;

                if (ret.IndexOf(" ** ") > -1)
                {
                    string f = ret.Substring(ret.IndexOf(" ** "));
                    f = f.Replace("[Car_Park_Users] -", "");
                    string[] seperator = { "<br>" };
                    string[] users = f.Split(seperator, StringSplitOptions.RemoveEmptyEntries);

                    for (int i = dataArr.Length - 1; i >= 0; i--)
                    {
                        dataArr[i] = "*";
                    }

                    foreach (string s in users)
                    {
                        if (s.Contains("Name") && s.Contains("MobileNo") && s.Contains("MobileNoAlt"))
                        {
                            // For " Name=abc - MobileNo=512345678 - MobileNoAlt=598765432 -&",
                            // dataArr[1] becomes "512345678 ", trailing space included.
                            dataArr[0] = midReturn(s, "Name=", "- MobileNo=");
                            dataArr[0] = dataArr[0].Replace("=", "");
                            dataArr[1] = midReturn(s, "- MobileNo=", "- MobileNoAlt=");
                            dataArr[1] = dataArr[1].Replace("=", "");
                            dataArr[2] = midReturn(s, "- MobileNoAlt=", "-&");
                            dataArr[2] = dataArr[2].Replace("=", "");
                            dataArr[2] = dataArr[2].Replace("-", "");

                            // Matching is a substring test, so surrounding spaces in the extracted
                            // fields do not prevent a match.
                            if (dataArr[1].Contains(MobNo) || dataArr[2].Contains(MobNo))
                            {
                                Found = true;
                                break;
                            }

                        }
                    }


                }

                if (Found)
                {
                    return "Found";
                }
                else
                {
                    return "No";
                }

            }
            catch (WebException)
            {

                Device.BeginInvokeOnMainThread(async () =>
                {

                    // Choosing "Exit" returns true and closes the window. "Try again" schedules
                    // one call to CreateAndReadFile after three seconds, and returning false stops
                    // that timer after a single run.
                    if (await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try again"))
                    {
                        System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();

                    }
                    else
                    {
                        Device.StartTimer(new TimeSpan(0, 0, 3), () =>
                        {
                            CreateAndReadFile();

                            return false;
                        }
                        );
                    }


                });
                return "Wait";
            }

        }

        /// <summary>
        /// Returns the text between the last occurrence of startText and the first occurrence of
        /// endStr. For "a=1-b=2", start "a=" and end "-b", startPos is 2 and the length is 1,
        /// giving "1". If endStr is missing or comes before the start, the length is negative and
        /// Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private string midReturn(string str, string startText, string endStr)
        {
            Int32 startPos = str.LastIndexOf(startText) + startText.Length;
            Int32 endPos = str.IndexOf(endStr) - startPos;
            str = str.Substring(startPos, endPos);
            return str;
        }


    }




}
