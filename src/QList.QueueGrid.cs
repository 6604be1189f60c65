/*
 * Polls the car-park web service once per call for both parking queues, splits the delimited reply
 * into two DataTables, and redraws the selected queue as a coloured Xamarin.Forms grid inside
 * myScrollView. CreatGrid runs all of this synchronously on the calling thread and returns a task
 * that is already complete. While parsing, it compares each queue record with ClienMobileNumber to
 * update page state shared with the rest of QList: button and message labels, Number_Found and
 * read_count values, and the timeouts of pending cancel, park and exit requests, which end with
 * delete posts. A WebException restarts TTimer and, after repeated failures, asks whether to exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using Xamarin.Forms;
using PCLStorage;
using Plugin.LocalNotifications;
using System.Data;
using Plugin.Vibrate;
using System.Net;
using System.Reflection;
using System.IO;
using Plugin.SimpleAudioPlayer;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;

namespace ValroDor
{
    public partial class QList : ContentPage
    {
        /// <summary>
        /// Runs one refresh pass. Showing_P1 picks which parking queue is drawn, but a bool is
        /// passed by value, so reassigning it below only steers the rest of this call and never
        /// reaches the caller. Every return path yields true, including the one after a
        /// WebException. Other exceptions leave the method directly rather than through the task,
        /// because the method is not async and only WebException is caught. Examples are Substring
        /// on a short field and DateTime.Parse on a malformed timestamp.
        /// </summary>
        public Task<bool> CreatGrid(bool Showing_P1)
        {
            // The completion source is given its result just before each return, so code awaiting
            // the returned task resumes at once. It wraps work that has already finished and does
            // not start anything asynchronous of its own.
            var tcs = new TaskCompletionSource<bool>();

            try
            {

                // When Stop_Program_Reading is set, the download, grid and labels are all skipped.
                // Control drops straight to the Online_Refresh block, which still advances its
                // timestamp but skips its post because it tests the same flag again.
                if (Stop_Program_Reading == false)
                {
                    // Both queue buttons are re-enabled at the start of every reading pass,
                    // whatever state earlier code left them in, so the user can always switch the
                    // displayed parking while data is being read.
                    P_B1.IsEnabled = true;
                    P_B2.IsEnabled = true;
                    Read_Status_Message();
                    // The flag is tested a second time after Read_Status_Message() returns. If
                    // that call changes Stop_Program_Reading, the change takes effect before the
                    // network download rather than one pass later.
                    if (Stop_Program_Reading == false)
                    {

                        // These are page fields, not locals, so they are cleared before each
                        // parse. They become true again only if this download contains an EXIT
                        // record carrying the client's mobile number. If the reply lacks the " **
                        // " marker they stay false, and the check near the end resets P_C to the
                        // order text.
                        Number_Found_P1 = false;
                        Number_Found_P2 = false;

                        // cntr_1 and cntr_2 count other customers' EXIT records that sit ahead of
                        // the client's own record in each queue. A non-zero count is one of the
                        // conditions that offers the Cancel Order action on P_C.
                        int cntr_1 = 0;
                        int cntr_2 = 0;

                        // Once the client's own record has been seen, later records are no longer
                        // counted, so only records ahead of it matter. Example: a queue of other
                        // EXIT, other EXIT, own EXIT, other EXIT gives cntr_1 = 2, because the
                        // fourth record comes after own_row_reached_1 turned true.
                        bool own_row_reached_1 = false;
                        bool own_row_reached_2 = false;

                        // Set when the client's record is in the car-ready state in either queue.
                        // After both queues are parsed, it is copied into the
                        // Display_Sound_Message field.
                        bool display_sound = false;

                        // En_Ar selects English text when true and Arabic text when false, here
                        // and throughout the method. The same choice later decides which marker
                        // strings the colouring code looks for, so the two must stay in step.
                        if (En_Ar == true)
                        {
                            P_B1.Text = "Parking 1 Q";
                            P_B2.Text = "Parking 2 Q";
                        }
                        else
                        {
                            P_B1.Text = "الموقف(1) ";
                            P_B2.Text = "الموقف(2) ";
                        }


                        Console.WriteLine("New event");

                        // One reusable row buffer whose four cells follow the four DataTable
                        // columns. It first holds the header captions, then each parsed queue
                        // record in turn.
                        string[] data = new string[4];


                        // DownloadData returns the whole body as a byte array, so this call blocks
                        // the pass until the response arrives. A network failure raises the
                        // WebException that the catch block at the end handles.
                        MyWebClient wm = new MyWebClient();
                        var dataURL = "http://carpark-server.example/carpark/ReadData.php";

                        var dataString = wm.DownloadData(dataURL);


                        // The body is decoded as UTF-8 so that non-ASCII names and text survive.
                        // The uploads further down can use ASCII because every form value is
                        // passed through WebUtility.UrlEncode, which percent-encodes non-ASCII
                        // characters.
                        var downloadString = new UTF8Encoding().GetString(dataString);

                        // Fresh tables are built on every pass, so rows from an earlier download
                        // can never leak into this one. dataTable_1 holds parking 1 and
                        // dataTable_2 holds parking 2.
                        DataTable dataTable_1 = new DataTable();
                        DataTable dataTable_2 = new DataTable();

                        dataTable_1.Columns.Clear();
                        dataTable_2.Columns.Clear();

                        dataTable_1.Rows.Clear();
                        dataTable_2.Rows.Clear();


                        // Rendering later reads cells by position (dr[j]), not by column name. The
                        // column order is therefore what matters: name, time, order type, then
                        // order status. This matches the order in which data[0] to data[3] are
                        // filled.
                        dataTable_1.Columns.Add("Q_Name");
                        dataTable_1.Columns.Add("Q_Time");
                        dataTable_1.Columns.Add("Q_Status");
                        dataTable_1.Columns.Add("Order_Status");

                        dataTable_2.Columns.Add("Q_Name");
                        dataTable_2.Columns.Add("Q_Time");
                        dataTable_2.Columns.Add("Q_Status");
                        dataTable_2.Columns.Add("Order_Status");


                        // The reply is treated as valid only if it contains " ** ". The expected
                        // layout is the parking 1 list, " ** ", the parking 2 list, " () ", a
                        // middle section, " ^^ ", the parking 1 read status, " && ", and the
                        // parking 2 read status. Only the first marker is tested; the other three
                        // are assumed to be present and in this order.
                        if (downloadString.IndexOf(" ** ") > -1)
                        {
                            string Park1_Q_List = "";
                            string Park2_Q_List = "";

                            string store_status_1 = "";
                            string store_status_2 = "";

                            string Read_Status_1 = "";
                            string Read_Status_2 = "";

                            // Worked slice: for the reply "AB ** CD () ^^ 1 && 0", IndexOf(" ** ")
                            // is 2 and IndexOf(" () ") is 8. Park1 is Substring(0, 2) = "AB".
                            // Park2 starts at 2 + 4 = 6 with length 8 - 2 - 4 = 2, giving "CD".
                            // Text between " () " and " ^^ " is not read at all.
                            Park1_Q_List = downloadString.Substring(0, downloadString.IndexOf(" ** "));
                            Park2_Q_List = downloadString.Substring(downloadString.IndexOf(" ** ") + 4, downloadString.IndexOf(" () ") - downloadString.IndexOf(" ** ") - 4);

                            // Read_Status_1 is the text between " ^^ " and " && ". Read_Status_2
                            // runs from just after " && " to the end of the reply. In the sample
                            // "AB ** CD () ^^ 1 && 0" these are "1" and "0" before the label
                            // cleanup below.
                            Read_Status_1 = downloadString.Substring(downloadString.IndexOf(" ^^ ") + 4, downloadString.IndexOf(" && ") - downloadString.IndexOf(" ^^ ") - 4);
                            Read_Status_2 = downloadString.Substring(downloadString.IndexOf(" && ") + 4);


                            // Each section starts with a bracketed label followed by " -", and an
                            // empty section is sent as a "None ..." phrase. Removing both leaves
                            // only record text, or at most whitespace, for the split below. Stray
                            // whitespace entries are later dropped by the record filter.
                            Park1_Q_List = Park1_Q_List.Replace("[Parking1Q] -", "");
                            Park1_Q_List = Park1_Q_List.Replace("None Parking1Q", "");

                            Park2_Q_List = Park2_Q_List.Replace("[Parking2Q] -", "");
                            Park2_Q_List = Park2_Q_List.Replace("None Parking2Q", "");

                            Read_Status_1 = Read_Status_1.Replace("[Read_Finish_1] -", "");
                            Read_Status_1 = Read_Status_1.Replace("None Read_Finish_1", "");

                            Read_Status_2 = Read_Status_2.Replace("[Read_Finish_2] -", "");
                            Read_Status_2 = Read_Status_2.Replace("None Read_Finish_2", "");

                            // Records are separated by "<br>". RemoveEmptyEntries drops the empty
                            // pieces left by leading, trailing or doubled separators, so an empty
                            // queue gives an empty or whitespace-only array.
                            var Park1_Q = Park1_Q_List.Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
                            var Park2_Q = Park2_Q_List.Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
                            var Read_Status_P1 = Read_Status_1.Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
                            var Read_Status_P2 = Read_Status_2.Split(new[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);

                            // These captions become row 0 of both tables and are later drawn as
                            // the grid's header row. Their order matches the four columns: name,
                            // time, order type (shown as Order), and order status (shown as
                            // Status).
                            if (En_Ar == true)
                            {

                                data[0] = "Name";
                                data[1] = "Time";
                                data[2] = "Order";
                                data[3] = "Status";
                            }
                            else
                            {
                                data[0] = "الاسم";
                                data[1] = "الوقت";
                                data[2] = "طلب";
                                data[3] = "الحالة";



                            }



                            // DataRowCollection.Add(object[]) builds a new DataRow from the
                            // array's values. That is why the same data array can be overwritten
                            // for each record without changing rows already added.
                            dataTable_1.Rows.Add(data);
                            dataTable_2.Rows.Add(data);


                            // The cells are reset to "*" placeholders between uses. Every accepted
                            // queue record assigns all four cells before it is added, so the
                            // placeholders are never added as a row themselves.
                            for (int form = 0; form < data.Length; form++)
                            {
                                data[form] = "*";
                            }

                            // Only lines containing "Sn" or "Read_St" are parsed, and each match
                            // overwrites P1_Data_Found, so the last matching line wins.
                            // P1_Data_Found is a field: if no line matches, it keeps the value
                            // from the previous pass instead of being cleared.
                            foreach (string a in Read_Status_P1)
                            {

                                if (a.Contains("Sn") || a.Contains("Read_St"))
                                {
                                    // The parking 1 status is cut between "Read_St=" and "-/",
                                    // while parking 2 uses "-%" as its closing marker, so the two
                                    // sections are not interchangeable. Any "=" left in the
                                    // returned text is removed so that the later comparisons with
                                    // "0" and "1" see the bare code.
                                    P1_Data_Found = midReturn(a, "Read_St=", "-/");
                                    P1_Data_Found = P1_Data_Found.Replace("=", "");
                                }


                            }

                            foreach (string a in Read_Status_P2)
                            {

                                if (a.Contains("Sn") || a.Contains("Read_St"))
                                {
                                    P2_Data_Found = midReturn(a, "Read_St=", "-%");
                                    P2_Data_Found = P2_Data_Found.Replace("=", "");
                                }


                            }

                            cntr_1 = 0;
                            cntr_2 = 0;

                            // These flags are recomputed from scratch on each parse. Either one
                            // becomes true when some other customer's EXIT record in that queue is
                            // in the St_R state, which also qualifies the client for the Cancel
                            // Order action.
                            Another_Order_InProcess_P1 = false;
                            Another_Order_InProcess_P2 = false;

                            // read_count_1 counts consecutive passes whose parking 1 status is
                            // "0", and any other value sets it back to zero. Example: statuses 0,
                            // 0, 1, 0 give counts 1, 2, 0, 1. The display code further down reacts
                            // once the count exceeds 1 and then resets it.
                            if (P1_Data_Found == "0")
                            {
                                read_count_1 = read_count_1 + 1;
                            }
                            else
                            {
                                read_count_1 = 0;
                            }

                            // Parking 2 keeps its own consecutive-"0" counter with the same rules,
                            // so idle detection for the two queues is independent. A status of "1"
                            // or any other value zeroes read_count_2.
                            if (P2_Data_Found == "0")
                            {
                                read_count_2 = read_count_2 + 1;
                            }
                            else
                            {
                                read_count_2 = 0;
                            }

                            //Parking 1
                            if (P1_Data_Found == "1")
                            {
                                // Only a status of "1" rebuilds parking 1. The grid's rows and
                                // children are emptied here and refilled from dataTable_1 in the
                                // render step. For any other status the previous drawing stays on
                                // screen until the idle check replaces it.
                                myGrid_1.RowDefinitions.Clear();
                                foreach (var r in myGrid_1.RowDefinitions)
                                {
                                    myGrid_1.RowDefinitions.Remove(r);
                                }
                                myGrid_1.Children.Clear();

                                // Only records containing "Q" or "Is" are parsed, which skips
                                // whitespace fragments left after the label cleanup. Each accepted
                                // record produces exactly one table row, in server order, and that
                                // order is what the ahead-of-you counting depends on.
                                foreach (string a in Park1_Q)
                                {
                                    if (a.Contains("Q") || a.Contains("Is"))
                                    {

                                        // The name is the text between "- Q_Name=" and "-
                                        // Q_CarNo=" with "=" removed. The regex class [\d-.]
                                        // matches digits, hyphens and dots, so a returned value
                                        // "AB-12." is shown as "AB".
                                        data[0] = midReturn(a, "- Q_Name=", "- Q_CarNo=");
                                        data[0] = data[0].Replace("=", "");
                                        data[0] = Regex.Replace(data[0], @"[\d-.]", string.Empty);

                                        // The time cell keeps the first five characters, so
                                        // "08:15:30" becomes "08:15". The field must hold at least
                                        // five characters after "=" is removed. A shorter value
                                        // makes Substring throw ArgumentOutOfRangeException, which
                                        // the WebException handler does not catch.
                                        data[1] = midReturn(a, "- Q_Time=", "- Q_Status=");
                                        data[1] = data[1].Replace("=", "");
                                        data[1] = data[1].Substring(0, 5);

                                        // The raw type code sits between "- Q_Status=" and "-
                                        // IsSent2Process=". "P" is tested before "R", so a code
                                        // containing both is shown as a park order. A code
                                        // containing neither stays as raw text, and that record
                                        // never counts as the client's exit order.
                                        data[2] = midReturn(a, "- Q_Status=", "- IsSent2Process=");
                                        data[2] = data[2].Replace("=", "");

                                        if (data[2].Contains("P") == true)
                                        {

                                            if (En_Ar == true)
                                            {
                                                data[2] = "PARK";
                                            }
                                            else
                                            {
                                                data[2] = "رَكِن";
                                            }

                                        }
                                        else if (data[2].Contains("R") == true)
                                        {

                                            if (En_Ar == true)
                                            {
                                                data[2] = "EXIT";
                                            }
                                            else
                                            {
                                                data[2] = "خروج";
                                            }

                                            // Number_Found_P1 is set only for exit records whose
                                            // mobile field contains ClienMobileNumber as a
                                            // substring. A park record belonging to the client
                                            // does not set it, so the "Your Car in Parking 1"
                                            // message and the cancel logic apply only to exit
                                            // orders.
                                            if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                            {
                                                Number_Found_P1 = true;
                                            }

                                        }

                                        // All "=" and "-" characters are stripped from the status,
                                        // leaving text such as "St_R 10:30". Because no hyphen
                                        // survives this step, the leading "-" added below for
                                        // overdue cars is the only hyphen in the cell, which the
                                        // colouring code relies on.
                                        data[3] = midReturn(a, "- Order_Status=", "- Order_Cancel=");
                                        data[3] = data[3].Replace("=", "");
                                        data[3] = data[3].Replace("-", "");
                                        if (data[3].Contains("Ca_R") == true)
                                        {
                                            // The status text after "Ca_R " is parsed as the ready
                                            // time. Only the TimeOfDay parts are subtracted, so
                                            // the date part of the parsed value plays no role.
                                            // Example: ready at 10:00:00 and now 10:03:20 gives an
                                            // elapsed time of 200 seconds.
                                            DateTime ready_time = DateTime.Parse(data[3].Replace("Ca_R ", ""));

                                            // More than 150 seconds since ready gets a leading
                                            // "-", which marks the cell for red. The "0" custom
                                            // format rounds minutes to a whole number, and the
                                            // letters after it are copied literally. Example: 200
                                            // seconds is 3.33 minutes, giving "-Car Ready", a
                                            // newline, then " since 3 Minutes".
                                            if (DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalSeconds > 150)
                                            {
                                                if (En_Ar == true)
                                                {
                                                    data[3] = "-Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minutes");
                                                }
                                                else
                                                {
                                                    data[3] = "-السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقائق");
                                                }
                                            }
                                            else
                                            {
                                                // Within 150 seconds the cell has no leading "-" and
                                                // is not marked as overdue. Over one minute uses the
                                                // plural word: 90 seconds is 1.5 minutes, which
                                                // rounds to "2 Minutes". Otherwise the singular is
                                                // used: 40 seconds (0.67 minutes) shows "1 Minute"
                                                // and 20 seconds shows "0 Minute".
                                                if (DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes > 1)
                                                {
                                                    if (En_Ar == true)
                                                    {
                                                        data[3] = "Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minutes");
                                                    }
                                                    else
                                                    {
                                                        data[3] = "السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقائق");
                                                    }
                                                }
                                                else
                                                {
                                                    if (En_Ar == true)
                                                    {
                                                        data[3] = "Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minute");
                                                    }
                                                    else
                                                    {
                                                        data[3] = "السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقيقة");
                                                    }
                                                }

                                            }




                                            // For the client's own ready car the cell is rewritten
                                            // with a "*" after any overdue "-". The renderer turns
                                            // "*Car Ready" green and keeps "-*Car Ready" red,
                                            // stripping the markers from the displayed text.
                                            // display_sound and the P_C caption are also set here,
                                            // and the caption is always English.
                                            if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                            {
                                                display_sound = true;
                                                P_C.Text = "Park / Exit Order";

                                                if (DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalSeconds > 150)
                                                {
                                                    if (En_Ar == true)
                                                    {
                                                        data[3] = "-*Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minutes");
                                                    }
                                                    else
                                                    {
                                                        data[3] = "-*السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقائق");
                                                    }
                                                }
                                                else
                                                {
                                                    if (DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes > 1)
                                                    {
                                                        if (En_Ar == true)
                                                        {
                                                            data[3] = "*Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minutes");
                                                        }
                                                        else
                                                        {
                                                            data[3] = "*السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقائق");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (En_Ar == true)
                                                        {
                                                            data[3] = "*Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minute");
                                                        }
                                                        else
                                                        {
                                                            data[3] = "*السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقيقة");
                                                        }
                                                    }
                                                }


                                            }

                                        }
                                        else if (data[3].Contains("St_R") == true)
                                        {
                                            // Remove(0, 5) drops the four-letter code and its
                                            // following space, so "St_R 10:30" is shown as "In
                                            // Process", a newline, then "10:30". The code must
                                            // start the cell. Contains matches it anywhere, but
                                            // only a leading code is removed cleanly.
                                            if (En_Ar == true)
                                            {
                                                data[3] = "In Process" + Environment.NewLine + data[3].Remove(0, 5);
                                            }
                                            else
                                            {
                                                data[3] = "قيد المعالجة" + Environment.NewLine + data[3].Remove(0, 5);
                                            }

                                            // The vibration fires only on the pass where
                                            // Order_Starts flips from false to true. Later passes
                                            // that still see the client's St_R record skip it, and
                                            // nothing in this method sets the flag back to false.
                                            if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                            {
                                                if (Order_Starts == false)
                                                {
                                                    Order_Starts = true;
                                                    CrossVibrate.Current.Vibration(TimeSpan.FromSeconds(2));
                                                }
                                                P_C.Text = "Park / Exit Order";
                                            }
                                        }
                                        else if (data[3].Contains("St_P") == true)
                                        {
                                            // St_P records are shown as In Process just like St_R,
                                            // with the same five-character cut. However, a St_P
                                            // record never triggers the vibration or the P_C
                                            // change, and it never counts as another order in
                                            // process.
                                            if (En_Ar == true)
                                            {
                                                data[3] = "In Process" + Environment.NewLine + data[3].Remove(0, 5);
                                            }
                                            else
                                            {
                                                data[3] = "قيد المعالجة" + Environment.NewLine + data[3].Remove(0, 5);
                                            }

                                        }
                                        else if (data[3].Contains("Ca_C") == true)
                                        {
                                            // Ca_C and Ca_B follow the same pattern: a caption, a
                                            // newline, and the status minus its first five
                                            // characters. Any status code not matched by this
                                            // chain stays as the stripped raw text and is drawn
                                            // with the plain row colours.
                                            if (En_Ar == true)
                                            {
                                                data[3] = "Car exited" + Environment.NewLine + data[3].Remove(0, 5);
                                            }
                                            else
                                            {
                                                data[3] = "السيارة خرجت" + Environment.NewLine + data[3].Remove(0, 5);
                                            }

                                        }
                                        else if (data[3].Contains("Ca_B") == true)
                                        {
                                            if (En_Ar == true)
                                            {
                                                data[3] = "Car Return" + Environment.NewLine + data[3].Remove(0, 5);
                                            }
                                            else
                                            {
                                                data[3] = "إعادة السيارة" + Environment.NewLine + data[3].Remove(0, 5);
                                            }

                                        }

                                        // The raw status is read again here because data[3] has
                                        // already been replaced by display text. If the client
                                        // asked to cancel but its own record has reached St_R or
                                        // Ca_R, the cancel is reported as failed.
                                        if (midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("St_R") == true || midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("Ca_R") == true)
                                        {
                                            // Cancel_Requested is cleared and the timeout counter
                                            // zeroed first, so each request is reported failed at
                                            // most once. DisplayAlert returns a Task that is not
                                            // awaited here, so parsing continues while the alert
                                            // is shown.
                                            if (Cancel_Requested == true && midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                            {

                                                Cancel_Requested = false;
                                                can_request_time_out = 0;
                                                if (En_Ar)
                                                {
                                                    DisplayAlert("Alert", "Your Cancel Request Faild.\nYour Order will be Processed.\nPlease Pickup Your Car Now.", "Okay");

                                                    Message_Label.Text = "Your Cancel Request Faild";
                                                }
                                                else
                                                {
                                                    DisplayAlert("تنويه", "طلب الإلغاء لم يكتمل بنجاح.\n سوف يتم اخراج السيارة.\n يرجى استلام السيارة الآن.", "حسنا");

                                                    Message_Label.Text = "طلب الإلغاء لم يكتمل بنجاح";

                                                }


                                                //plays Cancel
                                                System.IO.Stream audioStream2 = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("ValroDor.NoCancel.mp3");
                                                // The failure sound is read from a manifest resource
                                                // in the App assembly and played through the shared
                                                // CrossSimpleAudioPlayer instance. The two-second
                                                // vibration below fires together with it.
                                                var player2 = CrossSimpleAudioPlayer.Current;
                                                player2.Load(audioStream2);
                                                player2.Play();

                                                CrossVibrate.Current.Vibration(TimeSpan.FromSeconds(2));

                                                // The form body sends the literal value
                                                // "delete_Cancelled_Orders" under the key of the
                                                // same name, plus the URL-encoded mobile number
                                                // under MobileNo_De. The POST blocks until the
                                                // service replies, and a network failure here also
                                                // lands in the WebException handler.
                                                MyWebClient wc5 = new MyWebClient();
                                                wc5.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                                var paramString5 = string.Format("delete_Cancelled_Orders={0}&MobileNo_De={1}",

                                                    WebUtility.UrlEncode("delete_Cancelled_Orders"),
                                                    WebUtility.UrlEncode(ClienMobileNumber));

                                                var response5 = wc5.UploadData("http://carpark-server.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(paramString5));

                                                var receiveString5 = Encoding.ASCII.GetString(response5);

                                            }
                                        }


                                        // store_status_1 becomes Not_Started when the client's own
                                        // record is neither St_R nor Ca_R and its order cell does
                                        // not read PARK. This is one of the three conditions,
                                        // tested after both queues, that switch P_C to Cancel
                                        // Order.
                                        if (midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("Ca_R") != true && midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("St_R") != true && data[2].Contains("PARK") != true && midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                        {
                                            store_status_1 = "Not_Started";
                                        }

                                        // Other customers' records count toward cntr_1 only if
                                        // their order cell reads EXIT, they are not yet Ca_R, and
                                        // the client's record has not been reached. The else
                                        // branch marks the client's record as reached, so records
                                        // after it are never counted.
                                        if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber) != true && midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("Ca_R") != true && data[2].Contains("EXIT") == true && own_row_reached_1 == false)
                                        {
                                            cntr_1 = cntr_1 + 1;
                                        }
                                        else if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                        {
                                            own_row_reached_1 = true;
                                        }

                                        // Unlike cntr_1, this check ignores queue position. Any
                                        // other customer's EXIT record in St_R sets the flag, even
                                        // one listed after the client's own record.
                                        if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber) != true && midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("St_R") == true && data[2].Contains("EXIT") == true)
                                        {
                                            Another_Order_InProcess_P1 = true;
                                        }

                                        // The row is added only after all four cells hold their
                                        // final display text, so the table keeps exactly what the
                                        // renderer will draw, in server order after the header
                                        // row.
                                        dataTable_1.Rows.Add(data);

                                    }

                                }
                            }



                            // The buffer goes back to placeholders so that nothing from parking 1
                            // is visible while parking 2 is parsed with the same array. The header
                            // row already added to dataTable_2 is not affected.
                            for (int form = 0; form < data.Length; form++)
                            {
                                data[form] = "*";
                            }

                            //Parking 2
                            if (P2_Data_Found == "1")
                            {

                                // Parking 2 mirrors the parking 1 parse. Its grid is emptied only
                                // when the parking 2 status is "1", and records fill dataTable_2,
                                // cntr_2, own_row_reached_2 and Another_Order_InProcess_P2, all
                                // separate from the parking 1 state.
                                myGrid_2.RowDefinitions.Clear();
                                foreach (var r in myGrid_2.RowDefinitions)
                                {
                                    myGrid_2.RowDefinitions.Remove(r);
                                }
                                myGrid_2.Children.Clear();
                                foreach (string a in Park2_Q)
                                {
                                    if (a.Contains("Q") || a.Contains("Is"))
                                    {
                                        data[0] = midReturn(a, "- Q_Name=", "- Q_CarNo=");
                                        data[0] = data[0].Replace("=", "");



                                        // As in parking 1, digits, hyphens and dots are removed
                                        // from the name. A returned value "K.9-Z" is shown as
                                        // "KZ".
                                        data[0] = Regex.Replace(data[0], @"[\d-.]", string.Empty);


                                        data[1] = midReturn(a, "- Q_Time=", "- Q_Status=");
                                        data[1] = data[1].Replace("=", "");
                                        // Only the first five characters are kept, so "17:45:02"
                                        // is shown as "17:45"; the same minimum of five characters
                                        // applies.
                                        data[1] = data[1].Substring(0, 5);

                                        // Type codes map the same way as in parking 1: P is tested
                                        // first and becomes PARK or its Arabic equivalent, then R
                                        // becomes EXIT or its Arabic equivalent.
                                        data[2] = midReturn(a, "- Q_Status=", "- IsSent2Process=");
                                        data[2] = data[2].Replace("=", "");
                                        if (data[2].Contains("P") == true)
                                        {
                                            if (En_Ar == true)
                                            {
                                                data[2] = "PARK";
                                            }
                                            else
                                            {
                                                data[2] = "رَكِن";
                                            }
                                        }
                                        else if (data[2].Contains("R") == true)
                                        {
                                            if (En_Ar == true)
                                            {
                                                data[2] = "EXIT";
                                            }
                                            else
                                            {
                                                data[2] = "خروج";
                                            }

                                            // Number_Found_P2 is set for the client's EXIT record
                                            // in parking 2. Because the parking 2 message is
                                            // applied after the parking 1 message, a client
                                            // matched in both queues is told parking 2 and shown
                                            // that queue.
                                            if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                            {
                                                Number_Found_P2 = true;
                                            }

                                        }

                                        // Every "=" and "-" is removed again, so the only hyphen
                                        // that can appear in a parking 2 status cell is the
                                        // overdue marker added below.
                                        data[3] = midReturn(a, "- Order_Status=", "- Order_Cancel=");
                                        data[3] = data[3].Replace("=", "");
                                        data[3] = data[3].Replace("-", "");

                                        if (data[3].Contains("Ca_R") == true)
                                        {
                                            // Ready-time handling matches parking 1. Example:
                                            // ready at 14:58:00 and now 15:00:10 gives 130
                                            // seconds, which is not over 150 but is over one
                                            // minute, so the cell reads "Car Ready", a newline,
                                            // then " since 2 Minutes" with no red marker.
                                            DateTime ready_time = DateTime.Parse(data[3].Replace("Ca_R ", ""));

                                            if (DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalSeconds > 150)
                                            {
                                                if (En_Ar == true)
                                                {
                                                    data[3] = "-Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minutes");
                                                }
                                                else
                                                {
                                                    data[3] = "-السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقائق");
                                                }
                                            }
                                            else
                                            {
                                                if (DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes > 1)
                                                {
                                                    if (En_Ar == true)
                                                    {
                                                        data[3] = "Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minutes");
                                                    }
                                                    else
                                                    {
                                                        data[3] = "السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقائق");
                                                    }
                                                }
                                                else
                                                {
                                                    if (En_Ar == true)
                                                    {
                                                        data[3] = "Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minute");
                                                    }
                                                    else
                                                    {
                                                        data[3] = "السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقيقة");
                                                    }
                                                }

                                            }





                                            // The client's own ready car in parking 2 also sets
                                            // display_sound and gets the "*" marker. Example: 170
                                            // seconds since ready gives "-*Car Ready", a newline,
                                            // then " since 3 Minutes", which is drawn red without
                                            // the markers.
                                            if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                            {
                                                display_sound = true;
                                                P_C.Text = "Park / Exit Order";

                                                if (DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalSeconds > 150)
                                                {
                                                    if (En_Ar == true)
                                                    {
                                                        data[3] = "-*Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minutes");
                                                    }
                                                    else
                                                    {
                                                        data[3] = "-*السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقائق");
                                                    }
                                                }
                                                else
                                                {
                                                    if (DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes > 1)
                                                    {
                                                        if (En_Ar == true)
                                                        {
                                                            data[3] = "*Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minutes");
                                                        }
                                                        else
                                                        {
                                                            data[3] = "*السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقائق");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (En_Ar == true)
                                                        {
                                                            data[3] = "*Car Ready" + Environment.NewLine + " since " + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 Minute");
                                                        }
                                                        else
                                                        {
                                                            data[3] = "*السيارة جاهزة" + Environment.NewLine + "منذ" + DateTime.Now.TimeOfDay.Subtract(ready_time.TimeOfDay).TotalMinutes.ToString("0 دقيقة");
                                                        }
                                                    }
                                                }

                                            }

                                        }
                                        else if (data[3].Contains("St_R") == true)
                                        {
                                            // St_R in parking 2 is handled as in parking 1.
                                            // Example: "St_R 09:05" shows "In Process", a newline,
                                            // then "09:05".
                                            if (En_Ar == true)
                                            {
                                                data[3] = "In Process" + Environment.NewLine + data[3].Remove(0, 5);
                                            }
                                            else
                                            {
                                                data[3] = "قيد المعالجة" + Environment.NewLine + data[3].Remove(0, 5);
                                            }

                                            // Order_Starts is shared by both queues, so the first
                                            // St_R sighting of the client's order in either
                                            // parking triggers the single vibration.
                                            if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                            {
                                                if (Order_Starts == false)
                                                {
                                                    Order_Starts = true;
                                                    CrossVibrate.Current.Vibration(TimeSpan.FromSeconds(2));
                                                }
                                                P_C.Text = "Park / Exit Order";

                                            }
                                        }
                                        else if (data[3].Contains("St_P") == true)
                                        {
                                            // St_P, Ca_C and Ca_B in parking 2 use the same
                                            // captions and five-character cut as parking 1.
                                            // Example: "Ca_B 11:20" shows "Car Return", a newline,
                                            // then "11:20".
                                            if (En_Ar == true)
                                            {
                                                data[3] = "In Process" + Environment.NewLine + data[3].Remove(0, 5);
                                            }
                                            else
                                            {
                                                data[3] = "قيد المعالجة" + Environment.NewLine + data[3].Remove(0, 5);
                                            }

                                        }
                                        else if (data[3].Contains("Ca_C") == true)
                                        {
                                            if (En_Ar == true)
                                            {
                                                data[3] = "Car exited" + Environment.NewLine + data[3].Remove(0, 5);
                                            }
                                            else
                                            {
                                                data[3] = "السيارة خرجت" + Environment.NewLine + data[3].Remove(0, 5);
                                            }

                                        }
                                        else if (data[3].Contains("Ca_B") == true)
                                        {
                                            if (En_Ar == true)
                                            {
                                                data[3] = "Car Return" + Environment.NewLine + data[3].Remove(0, 5);
                                            }
                                            else
                                            {
                                                data[3] = "إعادة السيارة" + Environment.NewLine + data[3].Remove(0, 5);
                                            }

                                        }

                                        // Cancel detection for a failed cancel is done only in the
                                        // parking 1 loop. The parking 2 loop only records whether
                                        // the client's non-park order there has not started yet.
                                        if (midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("Ca_R") != true && midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("St_R") != true && data[2].Contains("PARK") != true && midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                        {
                                            store_status_2 = "Not_Started";
                                        }

                                        // Counting of records ahead in parking 2 follows the same
                                        // rules as cntr_1, using own_row_reached_2 so the two
                                        // queues are counted independently.
                                        if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber) != true && midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("Ca_R") != true && data[2].Contains("EXIT") == true && own_row_reached_2 == false)
                                        {
                                            cntr_2 = cntr_2 + 1;
                                        }
                                        else if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber))
                                        {
                                            own_row_reached_2 = true;
                                        }

                                        // Like its parking 1 counterpart, this flag ignores queue
                                        // position and looks only for another customer's St_R EXIT
                                        // record.
                                        if (midReturn(a, "- Q_MobileNo=", "- Q_Name=").Replace("=", "").Contains(ClienMobileNumber) != true && midReturn(a, "- Order_Status=", "- Order_Cancel=").Contains("St_R") == true && data[2].Contains("EXIT") == true)
                                        {
                                            Another_Order_InProcess_P2 = true;
                                        }

                                        // Each parking 2 record is appended to dataTable_2 after
                                        // its four cells are finalised, following the header row
                                        // added earlier.
                                        dataTable_2.Rows.Add(data);

                                    }

                                }
                            }


                            // && binds tighter than ||, so this reads as (parking 1 order not
                            // started AND (someone ahead OR another exit in process) AND client
                            // found in parking 1) OR the same test for parking 2. Either queue
                            // alone can switch P_C to Cancel Order.
                            if (store_status_1 == "Not_Started" && (cntr_1 > 0 || Another_Order_InProcess_P1 == true) && Number_Found_P1 == true || store_status_2 == "Not_Started" && (cntr_2 > 0 || Another_Order_InProcess_P2 == true) && Number_Found_P2 == true)
                            {
                                P_C.Text = "Cancel Order";
                            }


                            // The local flag is reset and its value handed to the
                            // Display_Sound_Message field, so the alert state outlives this call.
                            // The local reset has no effect after this point because the flag is
                            // not read again.
                            if (display_sound == true)
                            {
                                display_sound = false;
                                Display_Sound_Message = true;
                            }


                            // Finding the client's exit order forces the view to that parking for
                            // the rest of this pass, overriding the Showing_P1 argument.
                            if (Number_Found_P1 == true)
                            {
                                Showing_P1 = true;
                                if (En_Ar == true)
                                {
                                    Message_Label.Text = "Your Car in Parking 1";
                                }
                                else
                                {
                                    Message_Label.Text = "سيارتك في الموقف رقم 1";
                                }



                            }

                            // This runs after the parking 1 check, so when both queues hold the
                            // client's exit order the view and message end on parking 2.
                            if (Number_Found_P2 == true)
                            {
                                Showing_P1 = false;
                                if (En_Ar == true)
                                {
                                    Message_Label.Text = "Your Car in Parking 2";

                                }
                                else
                                {
                                    Message_Label.Text = "سيارتك في الموقف رقم 2";
                                }



                            }
                        }




                        // Main_Label is set for the chosen parking on every reading pass, even
                        // when no new data arrives. RoyalBlue for parking 1 and Crimson for
                        // parking 2 match the header colours of the two grids.
                        if (Showing_P1 == true)
                        {
                            if (En_Ar == true)
                            {
                                Main_Label.Text = "SHOWING PARKING (1) Q LIST";

                            }
                            else
                            {
                                Main_Label.Text = "تشاهد الآن طابور انتظار الموقف 1";

                            }

                            Main_Label.BackgroundColor = Color.RoyalBlue;

                            // After more than one consecutive "0" status, the shown parking grid
                            // is emptied, its counter is reset, and an image replaces it. Example:
                            // with counts 1, 2, 1, 2 the image swap happens on the second and
                            // fourth passes.
                            if (read_count_1 > 1 && P1_Data_Found == "0")
                            {
                                myGrid_1.RowDefinitions.Clear();
                                foreach (var r in myGrid_1.RowDefinitions)
                                {
                                    myGrid_1.RowDefinitions.Remove(r);
                                }
                                myGrid_1.Children.Clear();
                                read_count_1 = 0;
                                // The time window is inclusive: from 06:00:00 through 20:00:00
                                // _downloadedImage_2 is shown, and at any other time
                                // _downloadedImage_1.
                                if (DateTime.Now.TimeOfDay >= new TimeSpan(6, 0, 0) && DateTime.Now.TimeOfDay <= new TimeSpan(20, 0, 0))
                                {
                                    myScrollView.Content = _downloadedImage_2;
                                }
                                else
                                {
                                    myScrollView.Content = _downloadedImage_1;
                                }


                            }

                        }
                        else
                        {
                            if (En_Ar == true)
                            {
                                Main_Label.Text = "SHOWING PARKING (2) Q LIST";

                            }
                            else
                            {
                                Main_Label.Text = "تشاهد الآن طابور انتظار الموقف 2";

                            }

                            Main_Label.BackgroundColor = Color.Crimson;

                            // Parking 2 uses its own counter with the same two-pass rule and the
                            // same time window to choose between the two images.
                            if (read_count_2 > 1 && P2_Data_Found == "0")
                            {
                                myGrid_2.RowDefinitions.Clear();
                                foreach (var r in myGrid_2.RowDefinitions)
                                {
                                    myGrid_2.RowDefinitions.Remove(r);
                                }
                                myGrid_2.Children.Clear();
                                read_count_2 = 0;
                                if (DateTime.Now.TimeOfDay >= new TimeSpan(6, 0, 0) && DateTime.Now.TimeOfDay <= new TimeSpan(20, 0, 0))
                                {
                                    myScrollView.Content = _downloadedImage_2;
                                }
                                else
                                {
                                    myScrollView.Content = _downloadedImage_1;
                                }

                            }
                        }


                        // The grid is redrawn only when at least one queue delivered fresh data.
                        // The nested checks below also require that the fresh data belongs to the
                        // parking being shown. Showing parking 1 while only parking 2 reports "1"
                        // redraws nothing.
                        if (P1_Data_Found == "1" || P2_Data_Found == "1")
                        {
                            // The branch is chosen by language because the status cells were
                            // written in that language. English mode looks for "Car Ready" and "In
                            // Process"; Arabic mode looks for their Arabic counterparts and strips
                            // the markers somewhat differently.
                            if (En_Ar == true)
                            {

                                if (Showing_P1 == true && P1_Data_Found == "1")
                                {
                                    if (En_Ar == true)
                                    {
                                        Main_Label.Text = "SHOWING PARKING (1) Q LIST";

                                    }
                                    else
                                    {
                                        Main_Label.Text = "تشاهد الآن طابور انتظار الموقف 1";

                                    }

                                    Main_Label.BackgroundColor = Color.RoyalBlue;

                                    // The table is copied into a 2D array. After the loops, cnt_1
                                    // equals the row count and cnt_2 the column count. Example: a
                                    // header plus three records gives cnt_1 = 4 and cnt_2 = 4. The
                                    // header row always exists, so cnt_2 is 4 on this path.
                                    string[,] arry_2 = new string[dataTable_1.Rows.Count, dataTable_1.Columns.Count];

                                    int cnt_1 = 0;
                                    int cnt_2 = 0;

                                    for (int i = 0; i < dataTable_1.Rows.Count; i++)
                                    {
                                        DataRow dr = dataTable_1.Rows[i];
                                        for (int j = 0; j < dataTable_1.Columns.Count; j++)
                                        {
                                            string myfield = Convert.ToString(dr[j]);

                                            arry_2[i, j] = myfield;
                                            cnt_1 = i + 1;
                                            cnt_2 = j + 1;
                                        }

                                    }



                                    // Row 0 is the header with a fixed height of 30 units. It
                                    // holds the four captions in RoyalBlue with the large named
                                    // font size.
                                    myGrid_1.RowDefinitions.Add(new RowDefinition { Height = 30 });

                                    for (int c = 0; c < cnt_2; c = c + 1)
                                    {
                                        Label label = new Label
                                        {
                                            BackgroundColor = Color.RoyalBlue,
                                            TextColor = Color.Black,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            Text = arry_2[0, c],
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))

                                        };

                                        myGrid_1.Children.Add(label, c, 0);

                                    }

                                    string data_1 = "";

                                    // Data rows start at index 1 to skip the header. Each row gets
                                    // a star height, so all data rows share the remaining space
                                    // equally.
                                    for (int i = 1; i < cnt_1; i = i + 1)
                                    {
                                        myGrid_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                        for (int v = 0; v < cnt_2; v = v + 1)
                                        {

                                            data_1 = arry_2[i, v];

                                            // Rows alternate colours: even indices (2, 4, ...) use
                                            // LightGray and odd indices (1, 3, ...) use LightBlue.
                                            // A status cell containing a ready or in-process
                                            // marker overrides the row colour in both cases.
                                            if (i % 2 == 0)
                                            {


                                                if (data_1.Contains("-*Car Ready") == true || data_1.Contains("*Car Ready") == true || data_1.Contains("-Car Ready") == true || data_1.Contains("In Process") == true)
                                                {
                                                    // "-*Car Ready" also contains "*Car Ready", so the
                                                    // second test is what keeps an overdue own car out
                                                    // of the green style. Only the client's ready car
                                                    // within 150 seconds is drawn LightGreen, with "*C"
                                                    // shown as "C".
                                                    if (data_1.Contains("*Car Ready") == true && data_1.Contains("-*Car Ready") != true)
                                                    {
                                                        Label label_8 = new Label
                                                        {
                                                            BackgroundColor = Color.LightGreen,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_2[i, v].Contains("*C"))
                                                        {
                                                            label_8.Text = arry_2[i, v].Replace("*C", "C");
                                                        }

                                                        myGrid_1.Children.Add(label_8, v, i);
                                                    }
                                                    // The red style covers every overdue car, the
                                                    // client's own included, since both start with "-".
                                                    // "-*C" or "-C" is replaced by "C", so the marker
                                                    // characters are never shown.
                                                    if (data_1.Contains("-*Car Ready") == true || data_1.Contains("-Car Ready") == true)
                                                    {
                                                        Label label_9 = new Label
                                                        {
                                                            BackgroundColor = Color.Red,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_2[i, v].Contains("-*C"))
                                                        {
                                                            label_9.Text = arry_2[i, v].Replace("-*C", "C");
                                                        }
                                                        if (arry_2[i, v].Contains("-C"))
                                                        {
                                                            label_9.Text = arry_2[i, v].Replace("-C", "C");
                                                        }

                                                        myGrid_1.Children.Add(label_9, v, i);
                                                    }
                                                    // In-process cells keep their text unchanged and
                                                    // only receive the DarkTurquoise background.
                                                    if (data_1.Contains("In Process") == true)
                                                    {
                                                        Label label_10 = new Label
                                                        {
                                                            BackgroundColor = Color.DarkTurquoise,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        label_10.Text = arry_2[i, v];

                                                        myGrid_1.Children.Add(label_10, v, i);
                                                    }
                                                }
                                                else
                                                {
                                                    // Cells without any status marker, including the
                                                    // name, time and order cells, take the row's
                                                    // alternating colour. Here that is LightGray for
                                                    // even rows.
                                                    Label label_3 = new Label
                                                    {
                                                        BackgroundColor = Color.LightGray,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalTextAlignment = TextAlignment.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                    };
                                                    label_3.Text = arry_2[i, v];

                                                    myGrid_1.Children.Add(label_3, v, i);
                                                }



                                            }
                                            else
                                            {
                                                // The odd-row branch repeats the marker tests of the
                                                // even-row branch, so a status marker gets the same
                                                // colour on any row. Only unmarked cells differ and
                                                // use LightBlue.
                                                if (data_1.Contains("-*Car Ready") == true || data_1.Contains("*Car Ready") == true || data_1.Contains("-Car Ready") == true || data_1.Contains("In Process") == true)
                                                {
                                                    if (data_1.Contains("*Car Ready") == true && data_1.Contains("-*Car Ready") != true)
                                                    {
                                                        Label label_8 = new Label
                                                        {
                                                            BackgroundColor = Color.LightGreen,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_2[i, v].Contains("*C"))
                                                        {
                                                            label_8.Text = arry_2[i, v].Replace("*C", "C");
                                                        }

                                                        myGrid_1.Children.Add(label_8, v, i);
                                                    }
                                                    if (data_1.Contains("-*Car Ready") == true || data_1.Contains("-Car Ready") == true)
                                                    {
                                                        Label label_9 = new Label
                                                        {
                                                            BackgroundColor = Color.Red,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_2[i, v].Contains("-*C"))
                                                        {
                                                            label_9.Text = arry_2[i, v].Replace("-*C", "C");
                                                        }
                                                        if (arry_2[i, v].Contains("-C"))
                                                        {
                                                            label_9.Text = arry_2[i, v].Replace("-C", "C");
                                                        }


                                                        myGrid_1.Children.Add(label_9, v, i);
                                                    }
                                                    if (data_1.Contains("In Process") == true)
                                                    {
                                                        Label label_10 = new Label
                                                        {
                                                            BackgroundColor = Color.DarkTurquoise,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        label_10.Text = arry_2[i, v];

                                                        myGrid_1.Children.Add(label_10, v, i);
                                                    }

                                                }
                                                else
                                                {
                                                    // The odd-row fallback colour, alternating with
                                                    // LightGray, gives the striped look of the data
                                                    // rows.
                                                    Label label_7 = new Label
                                                    {
                                                        BackgroundColor = Color.LightBlue,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalTextAlignment = TextAlignment.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                    };
                                                    label_7.Text = arry_2[i, v];

                                                    myGrid_1.Children.Add(label_7, v, i);
                                                }

                                            }

                                        }

                                    }

                                    // Two-unit gaps between cells let the grid's background show
                                    // through as separators.
                                    myGrid_1.RowSpacing = 2;
                                    myGrid_1.ColumnSpacing = 2;

                                    // Both grids are made visible, and myScrollView is pointed at
                                    // parking 1's grid, replacing any idle image or the parking 2
                                    // grid that was shown before.
                                    myGrid_1.IsVisible = true;
                                    myGrid_2.IsVisible = true;

                                    myScrollView.Content = myGrid_1;


                                }


                                // Parking 2 is drawn with the same steps when it is the selected
                                // view and its status is "1". Its header uses Crimson to match
                                // Main_Label.
                                if (Showing_P1 == false && P2_Data_Found == "1")
                                {
                                    if (En_Ar == true)
                                    {
                                        Main_Label.Text = "SHOWING PARKING (2) Q LIST";

                                    }
                                    else
                                    {
                                        Main_Label.Text = "تشاهد الآن طابور انتظار الموقف 2";

                                    }

                                    Main_Label.BackgroundColor = Color.Crimson;

                                    // Example: an empty parking 2 queue gives a one-row table, so
                                    // cnt_1 = 1, the data-row loop below runs zero times, and only
                                    // the header is drawn.
                                    string[,] arry_3 = new string[dataTable_2.Rows.Count, dataTable_2.Columns.Count];

                                    int cnt_1 = 0;
                                    int cnt_2 = 0;

                                    for (int i = 0; i < dataTable_2.Rows.Count; i++)
                                    {
                                        DataRow dr = dataTable_2.Rows[i];
                                        for (int j = 0; j < dataTable_2.Columns.Count; j++)
                                        {
                                            string myfield = Convert.ToString(dr[j]);

                                            arry_3[i, j] = myfield;
                                            cnt_1 = i + 1;
                                            cnt_2 = j + 1;
                                        }

                                    }



                                    // The parking 2 header has the same fixed 30-unit height and
                                    // large font; only the colour differs from parking 1.
                                    myGrid_2.RowDefinitions.Add(new RowDefinition { Height = 30 });

                                    for (int c = 0; c < cnt_2; c = c + 1)
                                    {
                                        Label label = new Label
                                        {
                                            BackgroundColor = Color.Crimson,
                                            TextColor = Color.Black,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            Text = arry_3[0, c],
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))

                                        };

                                        myGrid_2.Children.Add(label, c, 0);

                                    }

                                    string data_2 = "";

                                    // Data rows again start at index 1 with star heights; the
                                    // inner index x walks the four columns.
                                    for (int i = 1; i < cnt_1; i = i + 1)
                                    {
                                        myGrid_2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                        for (int x = 0; x < cnt_2; x = x + 1)
                                        {

                                            data_2 = arry_3[i, x];

                                            if (i % 2 == 0)
                                            {
                                                if (data_2.Contains("-*Car Ready") == true || data_2.Contains("*Car Ready") == true || data_2.Contains("-Car Ready") == true || data_2.Contains("In Process") == true)
                                                {
                                                    // As in parking 1, the second test is needed because
                                                    // an overdue own car's text also contains "*Car
                                                    // Ready"; without it the cell would get both a green
                                                    // and a red label.
                                                    if (data_2.Contains("*Car Ready") == true && data_2.Contains("-*Car Ready") != true)
                                                    {
                                                        Label label_8 = new Label
                                                        {
                                                            BackgroundColor = Color.LightGreen,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_3[i, x].Contains("*C"))
                                                        {
                                                            label_8.Text = arry_3[i, x].Replace("*C", "C");
                                                        }

                                                        myGrid_2.Children.Add(label_8, x, i);
                                                    }
                                                    // Overdue cells lose their "-*" or "-" prefix before
                                                    // display, so the text starts at "Car Ready" on a
                                                    // red background.
                                                    if (data_2.Contains("-*Car Ready") == true || data_2.Contains("-Car Ready") == true)
                                                    {
                                                        Label label_9 = new Label
                                                        {
                                                            BackgroundColor = Color.Red,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_3[i, x].Contains("-*C"))
                                                        {
                                                            label_9.Text = arry_3[i, x].Replace("-*C", "C");
                                                        }
                                                        if (arry_3[i, x].Contains("-C"))
                                                        {
                                                            label_9.Text = arry_3[i, x].Replace("-C", "C");
                                                        }
                                                        myGrid_2.Children.Add(label_9, x, i);
                                                    }
                                                    if (data_2.Contains("In Process") == true)
                                                    {
                                                        Label label_10 = new Label
                                                        {
                                                            BackgroundColor = Color.DarkTurquoise,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        label_10.Text = arry_3[i, x];

                                                        myGrid_2.Children.Add(label_10, x, i);
                                                    }
                                                }
                                                else
                                                {
                                                    // Unmarked parking 2 cells on even rows use
                                                    // LightGray, the same stripe as parking 1.
                                                    Label label_3 = new Label
                                                    {
                                                        BackgroundColor = Color.LightGray,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalTextAlignment = TextAlignment.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                    };
                                                    label_3.Text = arry_3[i, x];

                                                    myGrid_2.Children.Add(label_3, x, i);
                                                }



                                            }
                                            else
                                            {
                                                // Odd rows of parking 2 apply the same marker
                                                // colours before falling back to LightBlue.
                                                if (data_2.Contains("-*Car Ready") == true || data_2.Contains("*Car Ready") == true || data_2.Contains("-Car Ready") == true || data_2.Contains("In Process") == true)
                                                {
                                                    if (data_2.Contains("*Car Ready") == true && data_2.Contains("-*Car Ready") != true)
                                                    {
                                                        Label label_8 = new Label
                                                        {
                                                            BackgroundColor = Color.LightGreen,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_3[i, x].Contains("*C"))
                                                        {
                                                            label_8.Text = arry_3[i, x].Replace("*C", "C");
                                                        }

                                                        myGrid_2.Children.Add(label_8, x, i);
                                                    }
                                                    if (data_2.Contains("-*Car Ready") == true || data_2.Contains("-Car Ready") == true)
                                                    {
                                                        Label label_9 = new Label
                                                        {
                                                            BackgroundColor = Color.Red,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_3[i, x].Contains("-*C"))
                                                        {
                                                            label_9.Text = arry_3[i, x].Replace("-*C", "C");
                                                        }
                                                        if (arry_3[i, x].Contains("-C"))
                                                        {
                                                            label_9.Text = arry_3[i, x].Replace("-C", "C");
                                                        }


                                                        myGrid_2.Children.Add(label_9, x, i);
                                                    }
                                                    if (data_2.Contains("In Process") == true)
                                                    {
                                                        Label label_10 = new Label
                                                        {
                                                            BackgroundColor = Color.DarkTurquoise,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        label_10.Text = arry_3[i, x];

                                                        myGrid_2.Children.Add(label_10, x, i);
                                                    }
                                                }
                                                else
                                                {
                                                    Label label_7 = new Label
                                                    {
                                                        BackgroundColor = Color.LightBlue,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalTextAlignment = TextAlignment.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                    };
                                                    label_7.Text = arry_3[i, x];

                                                    myGrid_2.Children.Add(label_7, x, i);
                                                }

                                            }



                                        }

                                    }

                                    // Parking 2 uses the same two-unit spacing, then myScrollView
                                    // switches to its grid.
                                    myGrid_2.RowSpacing = 2;
                                    myGrid_2.ColumnSpacing = 2;

                                    myGrid_1.IsVisible = true;
                                    myGrid_2.IsVisible = true;

                                    myScrollView.Content = myGrid_2;
                                }

                            }
                            else
                            {

                                // Arabic mode builds the grid the same way but searches for the
                                // Arabic ready and in-process phrases. Marker removal is broader
                                // here: "*" is removed everywhere in the cell, and a lone "-" is
                                // removed everywhere.
                                if (Showing_P1 == true && P1_Data_Found == "1")
                                {
                                    if (En_Ar == true)
                                    {
                                        Main_Label.Text = "SHOWING PARKING (1) Q LIST";

                                    }
                                    else
                                    {
                                        Main_Label.Text = "تشاهد الآن طابور انتظار الموقف 1";

                                    }

                                    Main_Label.BackgroundColor = Color.RoyalBlue;

                                    string[,] arry_2 = new string[dataTable_1.Rows.Count, dataTable_1.Columns.Count];

                                    int cnt_1 = 0;
                                    int cnt_2 = 0;

                                    for (int i = 0; i < dataTable_1.Rows.Count; i++)
                                    {
                                        DataRow dr = dataTable_1.Rows[i];
                                        for (int j = 0; j < dataTable_1.Columns.Count; j++)
                                        {
                                            string myfield = Convert.ToString(dr[j]);

                                            arry_2[i, j] = myfield;
                                            cnt_1 = i + 1;
                                            cnt_2 = j + 1;
                                        }

                                    }



                                    myGrid_1.RowDefinitions.Add(new RowDefinition { Height = 30 });

                                    for (int c = 0; c < cnt_2; c = c + 1)
                                    {
                                        Label label = new Label
                                        {
                                            BackgroundColor = Color.RoyalBlue,
                                            TextColor = Color.Black,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            Text = arry_2[0, c],
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))

                                        };

                                        myGrid_1.Children.Add(label, c, 0);

                                    }

                                    string data_1 = "";

                                    for (int i = 1; i < cnt_1; i = i + 1)
                                    {
                                        myGrid_1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                        for (int v = 0; v < cnt_2; v = v + 1)
                                        {

                                            data_1 = arry_2[i, v];

                                            if (i % 2 == 0)
                                            {
                                                // The marker tests mirror the English branch. The
                                                // Arabic ready phrase preceded by "-*" or "-" is
                                                // red, preceded by "*" alone is green, and the
                                                // in-process phrase is turquoise.
                                                if (data_1.Contains("-*السيارة جاهزة") == true || data_1.Contains("*السيارة جاهزة") == true || data_1.Contains("-السيارة جاهزة") == true || data_1.Contains("قيد المعالجة") == true)
                                                {
                                                    if (data_1.Contains("*السيارة جاهزة") == true && data_1.Contains("-*السيارة جاهزة") != true)
                                                    {
                                                        Label label_8 = new Label
                                                        {
                                                            BackgroundColor = Color.LightGreen,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        // Replace("*", "") removes every asterisk in the
                                                        // cell, not only the marker before the ready phrase.
                                                        if (arry_2[i, v].Contains("*"))
                                                        {
                                                            label_8.Text = arry_2[i, v].Replace("*", "");
                                                        }

                                                        myGrid_1.Children.Add(label_8, v, i);
                                                    }
                                                    if (data_1.Contains("-*السيارة جاهزة") == true || data_1.Contains("-السيارة جاهزة") == true)
                                                    {
                                                        Label label_9 = new Label
                                                        {
                                                            BackgroundColor = Color.Red,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        // The else-if ensures that only one of the two
                                                        // removals is applied. "-*" is removed when present;
                                                        // otherwise every "-" in the cell is removed.
                                                        if (arry_2[i, v].Contains("-*"))
                                                        {
                                                            label_9.Text = arry_2[i, v].Replace("-*", "");
                                                        }
                                                        else if (arry_2[i, v].Contains("-"))
                                                        {
                                                            label_9.Text = arry_2[i, v].Replace("-", "");
                                                        }



                                                        myGrid_1.Children.Add(label_9, v, i);
                                                    }

                                                    if (data_1.Contains("قيد المعالجة") == true)
                                                    {
                                                        Label label_10 = new Label
                                                        {
                                                            BackgroundColor = Color.DarkTurquoise,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        label_10.Text = arry_2[i, v];

                                                        myGrid_1.Children.Add(label_10, v, i);
                                                    }

                                                }
                                                else
                                                {
                                                    // Unmarked Arabic-mode cells on even rows fall back
                                                    // to LightGray.
                                                    Label label_3 = new Label
                                                    {
                                                        BackgroundColor = Color.LightGray,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalTextAlignment = TextAlignment.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                    };
                                                    label_3.Text = arry_2[i, v];

                                                    myGrid_1.Children.Add(label_3, v, i);
                                                }



                                            }
                                            else
                                            {
                                                if (data_1.Contains("-*السيارة جاهزة") == true || data_1.Contains("*السيارة جاهزة") == true || data_1.Contains("-السيارة جاهزة") == true || data_1.Contains("قيد المعالجة") == true)
                                                {
                                                    if (data_1.Contains("*السيارة جاهزة") == true && data_1.Contains("-*السيارة جاهزة") != true)
                                                    {
                                                        Label label_8 = new Label
                                                        {
                                                            BackgroundColor = Color.LightGreen,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };


                                                        // On odd rows the asterisks are removed without a
                                                        // prior Contains check, which gives the same result
                                                        // as the guarded form on even rows.
                                                        label_8.Text = arry_2[i, v].Replace("*", "");
                                                        myGrid_1.Children.Add(label_8, v, i);
                                                    }
                                                    if (data_1.Contains("-*السيارة جاهزة") == true || data_1.Contains("-السيارة جاهزة") == true)
                                                    {
                                                        Label label_9 = new Label
                                                        {
                                                            BackgroundColor = Color.Red,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        // Red odd-row cells use the same two-step prefix
                                                        // removal as the even rows.
                                                        if (arry_2[i, v].Contains("-*"))
                                                        {
                                                            label_9.Text = arry_2[i, v].Replace("-*", "");
                                                        }
                                                        else if (arry_2[i, v].Contains("-"))
                                                        {
                                                            label_9.Text = arry_2[i, v].Replace("-", "");
                                                        }

                                                        myGrid_1.Children.Add(label_9, v, i);
                                                    }
                                                    if (data_1.Contains("قيد المعالجة") == true)
                                                    {
                                                        Label label_10 = new Label
                                                        {
                                                            BackgroundColor = Color.DarkTurquoise,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        label_10.Text = arry_2[i, v];

                                                        myGrid_1.Children.Add(label_10, v, i);
                                                    }

                                                }
                                                else
                                                {
                                                    // Unmarked odd-row cells in Arabic mode use
                                                    // LightBlue, matching the English stripes.
                                                    Label label_7 = new Label
                                                    {
                                                        BackgroundColor = Color.LightBlue,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalTextAlignment = TextAlignment.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                    };
                                                    label_7.Text = arry_2[i, v];

                                                    myGrid_1.Children.Add(label_7, v, i);
                                                }

                                            }

                                        }



                                    }

                                    // Parking 1 spacing and visibility are set as in English mode,
                                    // then myScrollView shows myGrid_1.
                                    myGrid_1.RowSpacing = 2;
                                    myGrid_1.ColumnSpacing = 2;

                                    myGrid_1.IsVisible = true;
                                    myGrid_2.IsVisible = true;

                                    myScrollView.Content = myGrid_1;


                                }


                                // Arabic-mode parking 2 rendering, taken when parking 2 is
                                // selected and has fresh data.
                                if (Showing_P1 == false && P2_Data_Found == "1")
                                {
                                    if (En_Ar == true)
                                    {
                                        Main_Label.Text = "SHOWING PARKING (2) Q LIST";

                                    }
                                    else
                                    {
                                        Main_Label.Text = "تشاهد الآن طابور انتظار الموقف 2";

                                    }

                                    Main_Label.BackgroundColor = Color.Crimson;

                                    // Table-to-array copying and the cnt_1 and cnt_2 row and
                                    // column counts work as in the other three rendering blocks.
                                    string[,] arry_3 = new string[dataTable_2.Rows.Count, dataTable_2.Columns.Count];

                                    int cnt_1 = 0;
                                    int cnt_2 = 0;

                                    for (int i = 0; i < dataTable_2.Rows.Count; i++)
                                    {
                                        DataRow dr = dataTable_2.Rows[i];
                                        for (int j = 0; j < dataTable_2.Columns.Count; j++)
                                        {
                                            string myfield = Convert.ToString(dr[j]);

                                            arry_3[i, j] = myfield;
                                            cnt_1 = i + 1;
                                            cnt_2 = j + 1;
                                        }

                                    }



                                    // Crimson header row with a fixed 30-unit height, matching
                                    // Main_Label for parking 2.
                                    myGrid_2.RowDefinitions.Add(new RowDefinition { Height = 30 });

                                    for (int c = 0; c < cnt_2; c = c + 1)
                                    {
                                        Label label = new Label
                                        {
                                            BackgroundColor = Color.Crimson,
                                            TextColor = Color.Black,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            VerticalTextAlignment = TextAlignment.Center,
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            Text = arry_3[0, c],
                                            FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))

                                        };

                                        myGrid_2.Children.Add(label, c, 0);

                                    }

                                    string data_2 = "";

                                    for (int i = 1; i < cnt_1; i = i + 1)
                                    {
                                        myGrid_2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                        for (int x = 0; x < cnt_2; x = x + 1)
                                        {

                                            data_2 = arry_3[i, x];

                                            if (i % 2 == 0)
                                            {
                                                if (data_2.Contains("-*السيارة جاهزة") == true || data_2.Contains("*السيارة جاهزة") == true || data_2.Contains("-السيارة جاهزة") == true || data_2.Contains("قيد المعالجة") == true)
                                                {
                                                    // Green for the client's ready car within 150
                                                    // seconds, written in Arabic. The "-*" exclusion
                                                    // keeps the overdue own car out of this style.
                                                    if (data_2.Contains("*السيارة جاهزة") == true && data_2.Contains("-*السيارة جاهزة") != true)
                                                    {
                                                        Label label_8 = new Label
                                                        {
                                                            BackgroundColor = Color.LightGreen,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_3[i, x].Contains("*"))
                                                        {
                                                            label_8.Text = arry_3[i, x].Replace("*", "");
                                                        }

                                                        myGrid_2.Children.Add(label_8, x, i);
                                                    }
                                                    if (data_2.Contains("-*السيارة جاهزة") == true || data_2.Contains("-السيارة جاهزة") == true)
                                                    {
                                                        Label label_9 = new Label
                                                        {
                                                            BackgroundColor = Color.Red,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        // Overdue Arabic cells drop "-*" if present,
                                                        // otherwise every "-", before being drawn red.
                                                        if (arry_3[i, x].Contains("-*"))
                                                        {
                                                            label_9.Text = arry_3[i, x].Replace("-*", "");
                                                        }
                                                        else if (arry_3[i, x].Contains("-"))
                                                        {
                                                            label_9.Text = arry_3[i, x].Replace("-", "");
                                                        }
                                                        myGrid_2.Children.Add(label_9, x, i);
                                                    }
                                                    if (data_2.Contains("قيد المعالجة") == true)
                                                    {
                                                        Label label_10 = new Label
                                                        {
                                                            BackgroundColor = Color.DarkTurquoise,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        label_10.Text = arry_3[i, x];

                                                        myGrid_2.Children.Add(label_10, x, i);
                                                    }
                                                }
                                                else
                                                {
                                                    // Even-row fallback for unmarked parking 2 cells in
                                                    // Arabic mode.
                                                    Label label_3 = new Label
                                                    {
                                                        BackgroundColor = Color.LightGray,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalTextAlignment = TextAlignment.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                    };
                                                    label_3.Text = arry_3[i, x];

                                                    myGrid_2.Children.Add(label_3, x, i);
                                                }



                                            }
                                            else
                                            {
                                                if (data_2.Contains("-*السيارة جاهزة") == true || data_2.Contains("*السيارة جاهزة") == true || data_2.Contains("-السيارة جاهزة") == true || data_2.Contains("قيد المعالجة") == true)
                                                {
                                                    if (data_2.Contains("*السيارة جاهزة") == true && data_2.Contains("-*السيارة جاهزة") != true)
                                                    {
                                                        Label label_8 = new Label
                                                        {
                                                            BackgroundColor = Color.LightGreen,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };


                                                        // Every asterisk is removed from the green cell's
                                                        // text on odd rows.
                                                        label_8.Text = arry_3[i, x].Replace("*", "");
                                                        myGrid_2.Children.Add(label_8, x, i);
                                                    }
                                                    if (data_2.Contains("-*السيارة جاهزة") == true || data_2.Contains("-السيارة جاهزة") == true)
                                                    {
                                                        Label label_9 = new Label
                                                        {
                                                            BackgroundColor = Color.Red,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        if (arry_3[i, x].Contains("-*"))
                                                        {
                                                            label_9.Text = arry_3[i, x].Replace("-*", "");
                                                        }
                                                        else if (arry_3[i, x].Contains("-"))
                                                        {
                                                            label_9.Text = arry_3[i, x].Replace("-", "");
                                                        }

                                                        myGrid_2.Children.Add(label_9, x, i);
                                                    }
                                                    if (data_2.Contains("قيد المعالجة") == true)
                                                    {
                                                        Label label_10 = new Label
                                                        {
                                                            BackgroundColor = Color.DarkTurquoise,
                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                                            VerticalTextAlignment = TextAlignment.Center,
                                                            HorizontalTextAlignment = TextAlignment.Center,
                                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                        };
                                                        label_10.Text = arry_3[i, x];

                                                        myGrid_2.Children.Add(label_10, x, i);
                                                    }

                                                }
                                                else
                                                {
                                                    // Odd-row fallback colour for parking 2 in Arabic
                                                    // mode.
                                                    Label label_7 = new Label
                                                    {
                                                        BackgroundColor = Color.LightBlue,
                                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                                        VerticalTextAlignment = TextAlignment.Center,
                                                        HorizontalTextAlignment = TextAlignment.Center,
                                                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))

                                                    };
                                                    label_7.Text = arry_3[i, x];

                                                    myGrid_2.Children.Add(label_7, x, i);
                                                }

                                            }



                                        }

                                    }

                                    // Final layout settings for parking 2, after which
                                    // myScrollView shows myGrid_2.
                                    myGrid_2.RowSpacing = 2;
                                    myGrid_2.ColumnSpacing = 2;

                                    myGrid_1.IsVisible = true;
                                    myGrid_2.IsVisible = true;

                                    myScrollView.Content = myGrid_2;
                                }

                            }



                        }


                        // With no exit order found for the client in either queue, P_C goes back
                        // to the order caption. This undoes an earlier Cancel Order caption once
                        // the client's exit record disappears from the queues.
                        if (Number_Found_P1 == false && Number_Found_P2 == false)
                        {
                            if (En_Ar == true)
                            {
                                P_C.Text = "Park / Exit Order";
                            }
                            else
                            {
                                P_C.Text = "ركن/استعادة سيارتك";
                            }

                        }

                        // Each reading pass while a cancel request is pending shows a waiting
                        // message and advances can_request_time_out, so the timeout is counted in
                        // passes, not seconds.
                        if (Cancel_Requested == true)
                        {
                            if (En_Ar == true)
                            {
                                Message_Label.Text = "Processing your cancel request...Please wait";
                            }
                            else
                            {

                                Message_Label.Text = "جاري معالجة طلب الإلغاء...يرجى الإنتظار";
                            }
                            can_request_time_out = can_request_time_out + 1;

                            // Starting from 0, the counter exceeds 15 on the sixteenth pending
                            // pass. The request is then abandoned, the user is told, and the
                            // service is asked to delete the client's cancelled-order entry. An
                            // earlier cancel failure found by the parse clears Cancel_Requested
                            // first, so this branch is skipped for that request.
                            if (can_request_time_out > 15)
                            {
                                Cancel_Requested = false;
                                can_request_time_out = 0;
                                if (En_Ar)
                                {
                                    Message_Label.Text = "Your cancel request timed out...";
                                    DisplayAlert("Alert", "Your cancel request timed out...", "Okay");


                                }
                                else
                                {
                                    Message_Label.Text = "طلب الإلغاء لم يتم بنجاح";
                                    DisplayAlert("تنويه", "طلب الإلغاء لم يتم بنجاح", "حسنا");


                                }

                                // The same delete_Cancelled_Orders post used for a failed cancel,
                                // sent here after a timeout, keyed by the URL-encoded mobile
                                // number.
                                MyWebClient wc5 = new MyWebClient();
                                wc5.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                var paramString5 = string.Format("delete_Cancelled_Orders={0}&MobileNo_De={1}",

                                    WebUtility.UrlEncode("delete_Cancelled_Orders"),
                                    WebUtility.UrlEncode(ClienMobileNumber));

                                var response5 = wc5.UploadData("http://carpark-server.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(paramString5));

                                var receiveString5 = Encoding.ASCII.GetString(response5);


                            }

                            // Check_Cancel_Order_Request runs on every pass that began with a
                            // pending cancel, including the pass that just timed it out and
                            // cleared the flag.
                            Check_Cancel_Order_Request();


                        }


                        // A pending park request for either parking shows a waiting message and
                        // counts passes in Park_Exit_Order_time_out.
                        if (Park_Exit_Order_Requested_P1 == true || Park_Exit_Order_Requested_P2 == true)
                        {
                            if (En_Ar == true)
                            {
                                Message_Label.Text = "Processing your Park Order Request...Please wait";
                            }
                            else
                            {

                                Message_Label.Text = "جاري معالجة طلبك...يرجى الإنتظار";
                            }
                            // The exit block below adds to this same counter. When a park request
                            // and an exit request are both pending, it advances by two per pass
                            // and reaches the timeout in half as many passes.
                            Park_Exit_Order_time_out = Park_Exit_Order_time_out + 1;

                            // After the timeout, both park flags and the counter are cleared,
                            // delete_Park_Exit_Order is posted for the client's number, and P_C is
                            // re-enabled with the English order caption.
                            if (Park_Exit_Order_time_out > 15)
                            {
                                Park_Exit_Order_Requested_P1 = false;
                                Park_Exit_Order_Requested_P2 = false;
                                Park_Exit_Order_time_out = 0;
                                if (En_Ar)
                                {
                                    Message_Label.Text = "Your Park Order request timed out...";
                                    DisplayAlert("Alert", "Your Park Order request timed out...", "Okay");

                                }
                                else
                                {
                                    Message_Label.Text = "طلبك لم يتم بنجاح";

                                    DisplayAlert("تنويه", "طلبك لم يتم بنجاح", "حسنا");
                                }

                                MyWebClient wc5 = new MyWebClient();
                                wc5.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                var paramString5 = string.Format("delete_Park_Exit_Order={0}&MobileNo_De={1}",

                                    WebUtility.UrlEncode("delete_Park_Exit_Order"),
                                    WebUtility.UrlEncode(ClienMobileNumber));

                                var response5 = wc5.UploadData("http://carpark-server.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(paramString5));

                                var receiveString5 = Encoding.ASCII.GetString(response5);

                                P_C.IsEnabled = true;
                                P_C.Text = "Park / Exit Order";
                            }

                            // Check_Park_Order_Request runs on every pass that began with a
                            // pending park request, after any timeout handling above.
                            Check_Park_Order_Request();


                        }

                        // Exit requests use the same waiting message, counter and delete post as
                        // park requests.
                        if (Exit_Order_Requested == true)
                        {

                            if (En_Ar == true)
                            {
                                Message_Label.Text = "Processing your Exit Order Request...Please wait";
                            }
                            else
                            {

                                Message_Label.Text = "جاري معالجة طلبك...يرجى الإنتظار";
                            }
                            // Starting from 0 with only an exit pending, the sixteenth pass pushes
                            // the counter past 15 and ends the request.
                            Park_Exit_Order_time_out = Park_Exit_Order_time_out + 1;

                            if (Park_Exit_Order_time_out > 15)
                            {
                                Exit_Order_Requested = false;
                                Park_Exit_Order_time_out = 0;
                                if (En_Ar)
                                {
                                    Message_Label.Text = "Your Exit Order request timed out...";
                                    DisplayAlert("Alert", "Your Exit Order request timed out...", "Okay");

                                }
                                else
                                {
                                    Message_Label.Text = "طلبك لم يتم بنجاح";

                                    DisplayAlert("تنويه", "طلبك لم يتم بنجاح", "حسنا");
                                }

                                // Only the exit timeout adds a one-second vibration; the park
                                // timeout above does not vibrate.
                                CrossVibrate.Current.Vibration(TimeSpan.FromSeconds(1));

                                MyWebClient wc5 = new MyWebClient();
                                wc5.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                                var paramString5 = string.Format("delete_Park_Exit_Order={0}&MobileNo_De={1}",

                                    WebUtility.UrlEncode("delete_Park_Exit_Order"),
                                    WebUtility.UrlEncode(ClienMobileNumber));

                                // The delete_Park_Exit_Order post is shared by park and exit
                                // timeouts and is keyed only by the mobile number.
                                var response5 = wc5.UploadData("http://carpark-server.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(paramString5));

                                var receiveString5 = Encoding.ASCII.GetString(response5);

                                P_C.IsEnabled = true;
                                P_C.Text = "Park / Exit Order";
                            }

                            // Check_Exit_Order_Request runs on every pass that began with a
                            // pending exit request.
                            Check_Exit_Order_Request();


                        }



                        // Device.StartTimer runs the callback on the UI thread about 0.1 seconds
                        // later. Because it returns false, it fires only once per pass.
                        Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
                        {
                            Title_Label.BackgroundColor = Color.Thistle;

                            return false; // True = Repeat again, False = Stop the timer
                        });
                        // The activity indicator is hidden at the end of every reading pass,
                        // whether or not the reply contained the expected markers.
                        activity.IsEnabled = false;
                        activity.IsRunning = false;
                        activity.IsVisible = false;

                    }

                    // onStart guards a one-time action: the first pass that gets this far calls
                    // Show_Order_Options, and later passes skip it.
                    if (onStart == false)
                    {
                        onStart = true;

                        Show_Order_Options();
                    }
                }


                // Online_Refresh
                if (DateTime.Now.Subtract(Online_Refresh).TotalSeconds > 10)
                {
                    // The last-seen post is sent only when more than ten seconds have passed since
                    // the previous one. Example: 10.5 seconds triggers it and 9 seconds does not.
                    // The timestamp advances even when reading is stopped, so the next attempt
                    // again waits ten seconds.
                    Online_Refresh = DateTime.Now;
                    if (Stop_Program_Reading == false)
                    {
                        MyWebClient wc = new MyWebClient();
                        wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                        // In the custom date format, "/" and ":" are the current culture's date
                        // and time separators, so the Last_Seen text can vary with device settings
                        // before it is URL-encoded.
                        var paramString = string.Format("App_Users_U={0}&Name={1}&Mobile_No={2}&Last_Seen={3}",

                            WebUtility.UrlEncode("App_Users_U"),
                            WebUtility.UrlEncode(ClienName),
                            WebUtility.UrlEncode(ClienMobileNumber),
                            WebUtility.UrlEncode(string.Format("{0:dd/MM/yyyy} at {0:HH:mm:ss}", DateTime.Now)));

                        var response = wc.UploadData("http://carpark-server.example/carpark/Store.php", "POST", Encoding.ASCII.GetBytes(paramString));

                        var receiveString = Encoding.ASCII.GetString(response);
                    }

                }


                // Read_finished is a page field set on every successful path, then passed on as
                // the task result.
                Read_finished = true;
                tcs.SetResult(Read_finished);
                return tcs.Task;
            }

            catch (WebException e)
            {
                // Disposing the old timer before creating the new one keeps two timers from
                // calling ScheduleWebRequest. The new one first fires after 1000 ms and then every
                // 4000 ms.
                TTimer.Dispose();
                TTimer = new System.Threading.Timer(ScheduleWebRequest, null, 1000, 4000);
                // The flag is set first and cleared again while NoTry is below 4. The first four
                // failures counted since NoTry was last zeroed retry silently, and the fifth
                // zeroes NoTry and keeps reading stopped until the user answers.
                Stop_Program_Reading = true;
                if (NoTry < 4)
                {
                    NoTry = NoTry + 1;
                    Stop_Program_Reading = false;
                }
                else
                {
                    NoTry = 0;
                    // BeginInvokeOnMainThread queues the dialog on the UI thread and returns at
                    // once, so this method completes its task before the user answers. Reading
                    // stays stopped until Try Again is chosen.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (En_Ar)
                        {
                            // With separate accept and cancel buttons, DisplayAlert returns true
                            // for the accept button (Exit here), which closes the main window. Try
                            // Again resumes reading.
                            var result_2 = await DisplayAlert("Alert", "Please Check Your Internet Connection.", "Exit", "Try Again");
                            if (result_2)
                            {
                                Process.GetCurrentProcess().CloseMainWindow();
                            }
                            else
                            {
                                Stop_Program_Reading = false;

                            }
                        }
                        else
                        {
                            var result_2 = await DisplayAlert("تنويه", "يرجى التحقق من أتصالك للأنترنت", "خروج من البرنامج", "المحاولة مجددا");
                            if (result_2)
                            {
                                Process.GetCurrentProcess().CloseMainWindow();
                            }
                            else
                            {
                                Stop_Program_Reading = false;

                            }

                        }

                    });
                }
                // Failure paths also complete the task with true, so the result alone does not
                // tell a caller whether this pass read any data.
                tcs.SetResult(true);
                return tcs.Task;
            }
        }
    }
}
