// Replacement for the app's token server and application (quote/news) server, which cannot be
// reached from here. It listens on 127.0.0.1 and answers every request from its own data files
// (data/*.txt): each reply is computed from the data and the request, framed as the app reads it
// (<Page> + base64(header + payload) + </Page>; the token reply is raw XML).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace QuoteServer
{
    public class Stock
    {
        public string Code, Name;
        public string[] Lists;
        public double Prev, Open, High, Low, Last, Volume, Amount;
        public double Change { get { return Last - Prev; } }
        public double Percent { get { return Prev == 0 ? 0 : Change * 100 / Prev; } }
    }

    public class News
    {
        public string Id, Type, Date, Title;
        public string[] Parts;
    }

    public partial class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, List<string>> watchlists = new Dictionary<string, List<string>>();
        public readonly List<Stock> Stocks;
        public readonly List<News> NewsItems;
        public readonly List<string[]> Columns;
        public readonly List<string[]> Help;
        public readonly Dictionary<string, string[]> Texts;
        private readonly string[] defaultWatchlist;
        private Thread thread;

        /// <summary>The base URL, handed out as server1 in the token reply.</summary>
        public string BaseUrl { get; private set; }
        public string TokenUrl { get { return BaseUrl + "/auth/getToken"; } }

        /// <summary>The token reply's result: 0 grants a token, anything else refuses.</summary>
        public int TokenResult = 0;

        /// <summary>The version text F_AutoUpdate answers (the app's own version unless set).</summary>
        public string UpdateVersion = "W1.10.01000.1207311.10000";

        /// <summary>Every request path received, in order (a request is a path and its query).</summary>
        public readonly List<string> Requests = new List<string>();

        /// <summary>Requests being answered now, and when the last answer was sent (Environment.TickCount64).</summary>
        public int Open;
        public long LastAnswered;

        public Server(int port)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "data");
            Stocks = Rows(Path.Combine(dir, "stocks.txt")).Select(f => new Stock
            {
                Code = f[0], Name = f[1], Lists = f[2].Split(','),
                Prev = D(f[3]), Open = D(f[4]), High = D(f[5]), Low = D(f[6]), Last = D(f[7]), Volume = D(f[8]), Amount = D(f[9])
            }).ToList();
            NewsItems = Rows(Path.Combine(dir, "news.txt")).Select(f => new News { Id = f[0], Type = f[1], Date = f[2], Title = f[3], Parts = f[4].Split('^') }).ToList();
            Columns = Rows(Path.Combine(dir, "columns.txt")).ToList();
            Help = Rows(Path.Combine(dir, "help.txt")).ToList();
            Texts = Rows(Path.Combine(dir, "texts.txt")).ToDictionary(f => f[0], f => f);
            defaultWatchlist = Rows(Path.Combine(dir, "watchlist.txt")).Select(f => f[0]).ToArray();
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
        }

        private static IEnumerable<string[]> Rows(string file)
        {
            return File.ReadAllLines(file, Encoding.UTF8).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|'));
        }

        private static double D(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

        public Server Start()
        {
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "QuoteServer" };
            thread.Start();
            return this;
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            Interlocked.Increment(ref Open);
            byte[] body;
            int status = 200;
            try
            {
                string act = ctx.Request.Url.AbsolutePath.TrimStart('/');
                Dictionary<string, string> q = Query(ctx.Request.Url.Query);
                lock (Requests) Requests.Add(act + ctx.Request.Url.Query);
                string token = TokenOf(ctx.Request);
                body = act == "auth/getToken" ? Encoding.UTF8.GetBytes(Token(ctx.Request)) : Encoding.ASCII.GetBytes(Answer(act, q, token));
            }
            catch (Exception ex)
            {
                body = Encoding.UTF8.GetBytes(ex.Message);
                status = ex is KeyNotFoundException ? 404 : 500;
            }
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/html; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The server was stopped while answering, or the caller went away.
            }
            Interlocked.Exchange(ref LastAnswered, Environment.TickCount64);
            Interlocked.Decrement(ref Open);
        }

        private static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> q = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in query.TrimStart('?').Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                q[key] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            return q;
        }

        /// <summary>Each device (the FK header) gets its own token.</summary>
        private static string TokenOf(HttpListenerRequest r)
        {
            string given = r.Headers["token"];
            if (!string.IsNullOrEmpty(given)) return given;
            string fk = r.Headers["FK"] ?? "";
            using (SHA1 sha = SHA1.Create())
            {
                return "T" + Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(fk))).Substring(0, 16);
            }
        }

        private string Token(HttpListenerRequest r)
        {
            string fk = r.Headers["FK"] ?? "";
            using (SHA1 sha = SHA1.Create())
            {
                string token = "T" + Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(fk))).Substring(0, 16);
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?><resp><result>" + TokenResult + "</result><msisdn>13800000000</msisdn><server1>" + BaseUrl
                    + "</server1><server2>" + BaseUrl + "</server2><token>" + token + "</token><msdn>13800000000</msdn></resp>";
            }
        }

        public List<string> Watchlist(string token)
        {
            lock (watchlists)
            {
                List<string> list;
                if (!watchlists.TryGetValue(token, out list))
                {
                    list = new List<string>(defaultWatchlist);
                    watchlists[token] = list;
                }
                return list;
            }
        }

        private static string Frame(byte[] payload, int header)
        {
            byte[] all = new byte[header + payload.Length];
            Array.Copy(payload, 0, all, header, payload.Length);
            return "<Page>" + Convert.ToBase64String(all) + "</Page>";
        }

        private static string Xml(string xml) { return Frame(Encoding.UTF8.GetBytes("<r>" + xml + "</r>"), 33); }

        private static string Esc(string s) { return System.Security.SecurityElement.Escape(s); }

        private static string F(double v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }

        private static int ColorOf(double change) { return change > 0 ? 1 : change < 0 ? 2 : 3; }

        private Stock Find(string code)
        {
            return Stocks.FirstOrDefault(s => s.Code.Equals(code, StringComparison.OrdinalIgnoreCase));
        }

        private string Answer(string act, Dictionary<string, string> q, string token)
        {
            switch (act)
            {
                case "F_AutoUpdate":
                    return Frame(Encoding.UTF8.GetBytes("UpdateVersion=" + UpdateVersion + "\nDownloadPath=" + BaseUrl + "/LORVILIA.xap"), 33);
                case "F_MyStockCodeGetAct":
                    return MyStockCodes(Watchlist(token));
                case "F_IP_InfoCenterPage":
                    return Xml(string.Concat(Columns.Select(c => "<item t=\"" + Esc(c[0]) + "\" type=\"" + c[1] + "\" ad=\"" + Esc("F_InfoListPage?InfoType=" + c[1] + "&pageNum=40&flag=1") + "\"/>")));
                case "F_InfoListPage":
                    return NewsList(NewsItems.Where(n => n.Type == q["InfoType"]).ToList(), "F_InfoListPage?InfoType=" + q["InfoType"] + "&flag=1", q);
                case "F_WP_DataListPage":
                    return DataList(q, token);
            }
            string more = More(act, q, token);
            if (more != null) return more;
            throw new KeyNotFoundException("no such page: " + act);
        }

        /// <summary>The binary watchlist: an end offset, then each code with its length.</summary>
        private static string MyStockCodes(List<string> codes)
        {
            List<byte> body = new List<byte>();
            lock (codes)
            {
                foreach (string c in codes)
                {
                    byte[] b = Encoding.UTF8.GetBytes(c);
                    body.Add((byte)(b.Length >> 8));
                    body.Add((byte)b.Length);
                    body.AddRange(b);
                }
            }
            int end = body.Count + 2;
            body.InsertRange(0, new[] { (byte)(end >> 8), (byte)end });
            return Frame(body.ToArray(), 35);
        }

        /// <summary>A page of news items, with the previous and next page and the total.</summary>
        private string NewsList(List<News> items, string baseAd, Dictionary<string, string> q)
        {
            string size;
            int pageNum = q.TryGetValue("pageNum", out size) && size != "" ? int.Parse(size) : 20;
            string pgText;
            int pg = q.TryGetValue("PG", out pgText) && pgText != "" ? int.Parse(pgText) : 0;
            StringBuilder sb = new StringBuilder();
            foreach (News n in items.Skip(pg).Take(pageNum))
            {
                sb.Append("<item id=\"" + n.Id + "\" date=\"" + n.Date + "\" type=\"" + n.Type + "\">" + Esc(n.Title) + "</item>");
            }
            sb.Append(Paging(baseAd + "&pageNum=" + pageNum, pg, pageNum, items.Count));
            return Xml(sb.ToString());
        }

        /// <summary>The pre, nxt and total elements of a page that starts at row pg.</summary>
        private static string Paging(string baseAd, int pg, int size, int total)
        {
            int prev = Math.Max(0, pg - size);
            bool hasPrev = pg > 0, hasNext = pg + size < total;
            return "<pre flag=\"" + (hasPrev ? 1 : 0) + "\" pfn=\"" + (prev + 1) + "\" pln=\"" + pg + "\" pread=\"" + (hasPrev ? Esc(baseAd + "&PG=" + prev) : "") + "\"/>"
                + "<nxt flag=\"" + (hasNext ? 1 : 0) + "\" nfn=\"" + (pg + size + 1) + "\" nln=\"" + Math.Min(total, pg + 2 * size) + "\" nxtad=\"" + (hasNext ? Esc(baseAd + "&PG=" + (pg + size)) : "") + "\"/>"
                + "<total num=\"" + total + "\"/>";
        }

        private static readonly string Titles = "代码,名称,最新价,涨幅,涨跌,成交量,成交额";

        /// <summary>One table row: code, name, latest, change %, change, volume, amount, each with a colour id.</summary>
        private static string Row(Stock s)
        {
            int c = ColorOf(s.Change);
            return "<l>" + s.Code + ",3;" + Esc(s.Name) + ",5;" + F(s.Last) + "," + c + ";" + F(s.Percent) + "," + c + ";" + F(s.Change) + "," + c + ";"
                + s.Volume.ToString("0", CultureInfo.InvariantCulture) + ",3;" + s.Amount.ToString("0", CultureInfo.InvariantCulture) + ",3</l>";
        }

        private string DataList(Dictionary<string, string> q, string token)
        {
            string type = q["type"];
            IEnumerable<Stock> rows;
            if (type == "mystocks")
            {
                List<string> list = Watchlist(token);
                lock (list) rows = list.Select(Find).Where(s => s != null).ToList();
            }
            else if (type == "auto")
            {
                rows = q["secuCode"].Split(',').Select(Find).Where(s => s != null).ToList();
            }
            else
            {
                rows = DepthRows(type) ?? Stocks.Where(s => s.Lists.Contains(type));
            }
            return Xml("<sortstr>" + Titles + "</sortstr><flag>1</flag>" + string.Concat(rows.Select(Row)));
        }
    }
}
