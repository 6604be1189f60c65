// Stand-in for the car park's web service (PHP pages), mail server and bay controllers, which cannot be had here.
// The /carpark/ pages: each answer is written in exactly the marker form the app's parsers cut.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace CarParkService;

public class Pages
{
    readonly DataStore db;
    public Pages(DataStore db) { this.db = db; }

    static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"); // 1x1 white

    /// <summary>The body's fields in their order, url-decoded.</summary>
    static List<KeyValuePair<string, string>> ParseForm(string body)
    {
        string Dec(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
        return body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p =>
        {
            int i = p.IndexOf('=');
            string k = i < 0 ? p : p[..i], v = i < 0 ? "" : p[(i + 1)..];
            return new KeyValuePair<string, string>(Dec(k), Dec(v));
        }).ToList();
    }

    public async Task Handle(HttpContext ctx)
    {
        var req = ctx.Request;
        string body = "";
        if (req.ContentLength > 0 || req.Method == "POST")
            using (var r = new StreamReader(req.Body, Encoding.UTF8)) body = await r.ReadToEndAsync();
        var form = ParseForm(body);
        db.Log($"{req.Method} {req.Host.Host} {req.Path}{req.QueryString} {string.Join("&", form.Select(f => f.Key + "=" + f.Value))}".TrimEnd());

        string page = req.Path.Value ?? "";
        if (!page.StartsWith("/carpark/", StringComparison.OrdinalIgnoreCase)) { ctx.Response.StatusCode = 404; return; }
        page = page["/carpark/".Length..];
        if (Regex.IsMatch(page, @"^img/AppImage_[123]\.png$", RegexOptions.IgnoreCase))
        {
            ctx.Response.ContentType = "image/png";
            await ctx.Response.Body.WriteAsync(Png);
            return;
        }
        string F(string key) => form.FirstOrDefault(f => f.Key == key).Value ?? "";
        string answer = req.Method == "POST" ? Post(page, form, F) : Get(page);
        if (answer == null) { ctx.Response.StatusCode = 404; await ctx.Response.WriteAsync("Not Found"); return; }
        ctx.Response.ContentType = "text/html; charset=UTF-8";
        await ctx.Response.WriteAsync(answer);
    }

    static string Now(string format) => DateTime.Now.ToString(format, CultureInfo.InvariantCulture);

    string Rows(string table, string none, Func<Table, string[], string> row, Func<Table, string[], bool> where = null)
    {
        var t = db.Read(table);
        var rows = t.Rows.Where(r => where == null || where(t, r)).ToList();
        return rows.Count == 0 ? none : string.Concat(rows.Select(r => row(t, r)));
    }

    string Get(string page)
    {
        switch (page.ToLowerInvariant())
        {
            case "car_park_users.php":
                return Rows("Car_Park_Users", " ** None Car_Park_Users", (t, r) =>
                    $" ** [Car_Park_Users] - Name={t.Get(r, "Name")}- MobileNo={t.Get(r, "MobileNo")}- MobileNoAlt={t.Get(r, "MobileNoAlt")}-&<br>");
            case "check_register.php":
                return Rows("Registered_Users", "None Registered_Users", (t, r) =>
                    $"[Registered_Users] - MobileNo_R={t.Get(r, "MobileNo_R")}- Exist={t.Get(r, "Exist")}- Name={t.Get(r, "Name")}-/<br>");
            case "administrators.php":
                return Rows("Administrators", "None Administrators", (t, r) =>
                    $"[Administrators] - Name={t.Get(r, "Name")}- MobileNo={t.Get(r, "MobileNo")}- Type={t.Get(r, "Type")}-/<br>");
            case "online_users.php":
                return Rows("Online_Users", " ** None Online_Users", (t, r) =>
                    $" ** [Online_Users] - Name={t.Get(r, "Name")}- Mobile_No={t.Get(r, "Mobile_No")}- Last_Seen={t.Get(r, "Last_Seen")} - count_uses_daily={t.Get(r, "count_uses_daily")} - P_E={t.Get(r, "P_E")}<br>");
            case "readdata.php":
                string Queue(string q) => Rows(q, "None " + q, (t, r) => $"[{q}] - - " +
                    string.Join("- ", t.Cols.Select(c => c + "=" + t.Get(r, c))) + "<br>");
                string Finish(string f, string end) => Rows(f, "None " + f, (t, r) =>
                    $"[{f}] - Sn={t.Get(r, "Sn")}- Read_St={t.Get(r, "Read_St")}-{end}<br>");
                return Queue("Parking1Q") + " ** " + Queue("Parking2Q") + " () " +
                    Rows("Cancelled_Orders", "None Cancelled_Orders", (t, r) =>
                        $"[Cancelled_Orders] - MobileNo_C={t.Get(r, "MobileNo_C")}- Ca_Status={t.Get(r, "Ca_Status")}/<br>") +
                    " ^^ " + Finish("Read_Finish_1", "/") + " && " + Finish("Read_Finish_2", "%");
            case "p_e_order.php":
                return Rows("Park_Exit_Order", " ** None Park_Exit_Order", (t, r) =>
                    $" ** [Park_Exit_Order] - MobileNo_C={t.Get(r, "MobileNo_C")}- Park_Exit_Status={t.Get(r, "Park_Exit_Status")}- Order_Date={t.Get(r, "Order_Date")}<br>");
            case "status_message.php":
                string Status(string s) => Rows(s, "None " + s, (t, r) =>
                    $"[{s}] - P1={t.Get(r, "P1")}- P2={t.Get(r, "P2")}- P3={t.Get(r, "P3")}-/<br>");
                return Status("Status_Message_P1") + " ** " + Status("Status_Message_P2");
            case "users_history.php":
                return History(d => d.Year == DateTime.Now.Year && d.Month == DateTime.Now.Month);
            case "daily_users_history.php":
                return History(d => d.Date == DateTime.Today);
            case "read_configuration.php":
                return Rows("Configuration", " ** None Configuration", (t, r) =>
                    $" ** [Configuration] - Sr={t.Get(r, "Sr")}- IP_Address={t.Get(r, "IP_Address")}-&<br>");
        }
        return null;
    }

    string History(Func<DateTime, bool> when)
    {
        bool InRange(string orderType)
        {
            var m = Regex.Match(orderType, @"\d{2}/\d{2}/\d{4} \d{2}:\d{2}");
            return m.Success && DateTime.TryParseExact(m.Value, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && when(d);
        }
        return Rows("Users_History", " ** None Users_History", (t, r) =>
            $" ** [Users_History] - Sn={t.Get(r, "Sn")}- Name={t.Get(r, "Name")}- MobileNo={t.Get(r, "MobileNo")} - Order_Type={t.Get(r, "Order_Type")}-&<br>",
            (t, r) => InRange(t.Get(r, "Order_Type")));
    }

    string Post(string page, List<KeyValuePair<string, string>> form, Func<string, string> F)
    {
        switch (page.ToLowerInvariant())
        {
            case "verify_user.php":
                db.Outbox($"SMS to {F("MobileNo_V")}: Your RenraRix PIN is {F("PIN_V")}");
                return F("MobileNo_V") + "Verify" + F("PIN_V");
            case "store.php":
                return Store(form.Count > 0 ? form[0].Key : "", F);
            case "store_notifications.php":
                db.Change("Users_Tokens", t =>
                {
                    t.Rows.RemoveAll(r => t.Get(r, "MobileNo") == F("MobileNo") && t.Get(r, "Platform").Equals(F("Platform"), StringComparison.OrdinalIgnoreCase));
                    return t.Add(("Platform", F("Platform")), ("MobileNo", F("MobileNo")), ("Token", F("Token")));
                });
                return "Token Stored";
            case "broadcast_notification.php":
                Broadcast(F("MobileNo"), F("Message"), F("Device"), F("Type"));
                return "Data Sent";
        }
        return null;
    }

    void Broadcast(string to, string message, string device, string type)
    {
        bool all = to.Equals("ALL", StringComparison.OrdinalIgnoreCase);
        if (type.Equals("SMS", StringComparison.OrdinalIgnoreCase))
        {
            var users = db.Read("Car_Park_Users");
            var targets = all ? users.Rows.Select(r => users.Get(r, "MobileNo")).Where(m => m != "").ToList() : new List<string> { to };
            foreach (var m in targets) db.Outbox($"SMS to {m}: {message}");
            return;
        }
        string title = type == "App_Update" ? "RenraRix Tower: Car Park (Update)" : "RenraRix Tower: Car Park";
        var devices = device.Split('+', ' ').Select(d => d.Trim()).Where(d => d != "").ToList();
        var tokens = db.Read("Users_Tokens");
        var rows = tokens.Rows.Where(r => all
            ? devices.Any(d => d.Equals(tokens.Get(r, "Platform"), StringComparison.OrdinalIgnoreCase))
            : tokens.Get(r, "MobileNo") == to).ToList();
        foreach (var r in rows)
            db.Outbox($"PUSH to {tokens.Get(r, "MobileNo")} ({tokens.Get(r, "Platform")}) [{type}]: {message} | title={title} | token={tokens.Get(r, "Token")}");
        if (rows.Count == 0)
            db.Outbox(all ? $"PUSH to ALL ({device}) [{type}]: {message} | title={title} | no device token of those platforms"
                          : $"PUSH to {to} (no token) [{type}]: {message} | title={title} | no device token stored for this number");
    }

    string Store(string action, Func<string, string> F)
    {
        string mob;
        switch (action)
        {
            case "Check_Registered":
                mob = F("MobileNo_R");
                var user = db.Read("Car_Park_Users");
                var found = user.Rows.FirstOrDefault(r => mob != "" && (user.Get(r, "MobileNo") == mob || user.Get(r, "MobileNoAlt") == mob));
                db.Change("Registered_Users", t =>
                {
                    t.Rows.RemoveAll(r => t.Get(r, "MobileNo_R") == mob);
                    return t.Add(("MobileNo_R", mob), ("Exist", found != null ? "Yes" : "No"), ("Name", found != null ? user.Get(found, "Name") : ""));
                });
                return mob + "Check";
            case "Delete_Registered":
                mob = F("MobileNo_R");
                db.Change("Registered_Users", t => t.Rows.RemoveAll(r => t.Get(r, "MobileNo_R") == mob));
                return mob + "Deleted";
            case "App_Users":
                mob = F("Mobile_No");
                db.Change("Online_Users", t =>
                {
                    t.Rows.RemoveAll(r => t.Get(r, "Mobile_No") == mob);
                    return t.Add(("Name", F("Name")), ("Mobile_No", mob), ("Last_Seen", F("Last_Seen")), ("count_uses_daily", F("count_uses_daily")));
                });
                return mob + "Saved";
            case "App_Users_Co":
                OnlineUser(F("Mobile_No"), F("Name"), "count_uses_daily", F("count_uses_daily"));
                return "frequency";
            case "App_Users_U":
                OnlineUser(F("Mobile_No"), F("Name"), "Last_Seen", F("Last_Seen"));
                return F("Mobile_No") + "Updated";
            case "App_Users_P_E":
                mob = F("Mobile_No");
                OnlineUser(mob, F("Name"), "P_E", F("P_E"));
                db.Change("Users_History", t =>
                {
                    int sn = t.Rows.Select(r => int.TryParse(t.Get(r, "Sn"), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                    return t.Add(("Sn", sn.ToString()), ("Name", F("Name")), ("MobileNo", mob), ("Order_Type", F("P_E")));
                });
                return mob + "Stored";
            case "Park_Exit_Order":
                mob = F("MobileNo_C");
                string answer = F("Order_Type") switch
                {
                    "Or_Pa_1" => "Park_Order_P1_Submitted",
                    "Or_Pa_2" => "Park_Order_P2_Submitted",
                    "Or_Ex" => "Exit_Order_Submitted",
                    _ => null,
                };
                if (answer == null) return "Unknown Order_Type";
                db.Change("Park_Exit_Order", t => t.Add(("MobileNo_C", mob), ("Park_Exit_Status", "pending"),
                    ("Order_Date", F("Order_Date")), ("Order_Type", F("Order_Type")), ("Name", F("Name"))));
                return mob + answer;
            case "Cancel_Order":
                mob = F("MobileNo_C");
                db.Change("Cancelled_Orders", t => t.Add(("MobileNo_C", mob), ("Ca_Status", "pending"), ("Cancel_Date", F("Cancel_Date"))));
                return mob + "Submitted";
            case "delete_Park_Exit_Order":
            case "delete_Cancelled_Orders":
                mob = F("MobileNo_De");
                db.Change(action["delete_".Length..], t => t.Rows.RemoveAll(r => t.Get(r, "MobileNo_C") == mob));
                return mob + "Deleted";
        }
        return "Unknown action";
    }

    /// <summary>Sets one field of the Online_Users row of that number, adding the row if it is missing.</summary>
    // Only the daily count adds a missing app user (with its count); the others update one.
    void OnlineUser(string mob, string name, string col, string value) => db.Change("Online_Users", t =>
    {
        var row = t.Rows.FirstOrDefault(r => t.Get(r, "Mobile_No") == mob);
        if (row == null && col == "count_uses_daily")
            row = t.Add(("Name", name), ("Mobile_No", mob), ("Last_Seen", Now("dd/MM/yyyy 'at' HH:mm:ss")));
        if (row != null)
            t.Set(row, col, value);
        return row;
    });
}
