// Stand-in for the car park's web service (PHP pages), mail server and bay controllers, which cannot be had here.
// The car park's tables: one tab-separated file per table, header line first, re-read on every use.
namespace CarParkService;

public class Table
{
    public string[] Cols;
    public List<string[]> Rows = new();

    public int Col(string name) => Array.IndexOf(Cols, name);
    public string Get(string[] row, string col) { int i = Col(col); return i >= 0 && i < row.Length ? row[i] : ""; }
    public void Set(string[] row, string col, string value) => row[Col(col)] = value;

    public string[] Add(params (string col, string value)[] values)
    {
        var row = Enumerable.Repeat("", Cols.Length).ToArray();
        foreach (var (c, v) in values) Set(row, c, v);
        Rows.Add(row);
        return row;
    }
}

public class DataStore
{
    public static readonly Dictionary<string, string[]> Schemas = new()
    {
        ["Car_Park_Users"] = new[] { "Name", "MobileNo", "MobileNoAlt" },
        ["Registered_Users"] = new[] { "MobileNo_R", "Exist", "Name" },
        ["Administrators"] = new[] { "Name", "MobileNo", "Type" },
        ["Online_Users"] = new[] { "Name", "Mobile_No", "Last_Seen", "count_uses_daily", "P_E" },
        ["Parking1Q"] = QCols, ["Parking2Q"] = QCols,
        ["Cancelled_Orders"] = new[] { "MobileNo_C", "Ca_Status", "Cancel_Date" },
        ["Read_Finish_1"] = new[] { "Sn", "Read_St" }, ["Read_Finish_2"] = new[] { "Sn", "Read_St" },
        ["Park_Exit_Order"] = new[] { "MobileNo_C", "Park_Exit_Status", "Order_Date", "Order_Type", "Name" },
        ["Status_Message_P1"] = new[] { "P1", "P2", "P3" }, ["Status_Message_P2"] = new[] { "P1", "P2", "P3" },
        ["Users_History"] = new[] { "Sn", "Name", "MobileNo", "Order_Type" },
        ["Configuration"] = new[] { "Sr", "IP_Address" },
        ["Users_Tokens"] = new[] { "Platform", "MobileNo", "Token" },
    };
    static string[] QCols => new[] { "Q_MobileNo", "Q_Name", "Q_CarNo", "Q_Time", "Q_Status", "IsSent2Process", "Order_Status", "Order_Cancel" };

    public readonly string Folder;
    public readonly object Lock = new();
    public DataStore(string folder) { Folder = Path.GetFullPath(folder); }

    string FileOf(string table) => Path.Combine(Folder, table + ".tsv");

    public Table Load(string table)
    {
        var t = new Table { Cols = Schemas[table] };
        var file = FileOf(table);
        if (!File.Exists(file)) return t;
        var lines = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).ToList();
        if (lines.Count == 0) return t;
        var header = lines[0].Split('\t').Select(h => h.Trim()).ToArray();
        foreach (var line in lines.Skip(1))
        {
            var cells = line.Split('\t');
            var row = t.Cols.Select(c => { int i = Array.IndexOf(header, c); return i >= 0 && i < cells.Length ? cells[i].Trim() : ""; }).ToArray();
            t.Rows.Add(row);
        }
        return t;
    }

    public void Save(string table, Table t)
    {
        static string Clean(string v) => (v ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        var lines = new[] { string.Join('\t', t.Cols) }.Concat(t.Rows.Select(r => string.Join('\t', r.Select(Clean))));
        var tmp = FileOf(table) + ".tmp";
        File.WriteAllLines(tmp, lines);
        File.Move(tmp, FileOf(table), true);
    }

    /// <summary>Load, change and save one table under the store's lock.</summary>
    public T Change<T>(string table, Func<Table, T> change)
    {
        lock (Lock) { var t = Load(table); var r = change(t); Save(table, t); return r; }
    }

    public Table Read(string table) { lock (Lock) return Load(table); }

    public void Outbox(string line) => Append("outbox.txt", line);
    public void Log(string line) => Append("requests.log", line);
    void Append(string file, string line)
    {
        lock (Lock) File.AppendAllText(Path.Combine(Folder, file), line.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n") + "\n");
    }
}
