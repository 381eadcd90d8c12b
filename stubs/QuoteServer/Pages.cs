// Replacement for the app's application server (see QuoteServer.cs): the ranking, search,
// watchlist, stock detail, news text, depth and help pages. Minute and daily series are derived
// from each stock's day in data/stocks.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace QuoteServer
{
    public partial class Server
    {
        private static string Q(Dictionary<string, string> q, string key, string fallback)
        {
            string v;
            return q.TryGetValue(key, out v) && v != "" ? v : fallback;
        }

        private static string Cell(string v, int color) { return v + "," + color; }

        private string More(string act, Dictionary<string, string> q, string token)
        {
            switch (act)
            {
                case "F_WP_SortStockDataListPage": return Ranking(q);
                case "F_WP_SearchPage": return Q(q, "Type", "0") == "1" ? NewsSearch(q) : StockSearch(q);
                case "F_IP_MyStocks": return MyStocks(q, token);
            }
            if (act == "F_InfoDataPage") return Article(q);
            if (act == "F_Help") return HelpList();
            if (act == "F_HelpText") return Text(Help[int.Parse(q["id"])][1], Help[int.Parse(q["id"])][2], "");
            if (act == "F_Disclaimer") return Text(Texts["disclaimer"][1], Texts["disclaimer"][2], "");
            if (act == "F_Feedback") return Text("意见反馈", "已收到您的意见：" + Q(q, "verifyCode", ""), "Help_ListRetForm.xml");
            if (act == "F_DataDepth") return Depth();
            if (act == "F_StockDetailsPage") return StockNews(q["SecuCode"]);
            Stock s = Find(Q(q, "SecuCode", ""));
            if (s == null) throw new KeyNotFoundException("no such stock: " + act);
            switch (act)
            {
                case "F_WP_NewPriceDataPage": return Quote(s);
                case "F_WP_MlineDataPage": return MinuteLine(s);
                case "F_WP_BSPriceAmtDataPage": return BidAsk(s);
                case "F_WP_BargainDetailDataPage": return Trades(s);
                case "F_WP_KlineDataPage": return KLine(s, int.Parse(Q(q, "Ktype", "3")), int.Parse(Q(q, "KMN", "100")));
                case "F_F10InfoListPage": return DocList(s, "f10", null);
                case "F_HPInfoListPage": return DocList(s, "notice", null);
                case "F_MLHPInfoList": return DocList(s, "notice", q["time"]);
                case "F_KLHPInfoList": return DocList(s, "notice", q["time"]);
                case "F_StockDoc": return StockDoc(s, q["key"], int.Parse(q["n"]));
            }
            throw new KeyNotFoundException("no such page: " + act);
        }

        private static readonly Dictionary<string, Func<Stock, double>> sortKeys = new Dictionary<string, Func<Stock, double>>
        {
            { "1", s => s.Percent }, { "7", s => s.Last }, { "8", s => s.Change }
        };

        private string Ranking(Dictionary<string, string> q)
        {
            string type = q["StockType"], sort = Q(q, "SortType", "1"), direct = Q(q, "SortDirect", "0");
            int pg = int.Parse(Q(q, "PG", "0")), size = int.Parse(Q(q, "pNum", "40"));
            Func<Stock, double> key = sortKeys.ContainsKey(sort) ? sortKeys[sort] : sortKeys["1"];
            List<Stock> all = Stocks.Where(s => s.Lists.Contains(type)).ToList();
            all = (direct == "1" ? all.OrderByDescending(key) : all.OrderBy(key)).ToList();
            string baseAd = "F_WP_SortStockDataListPage?StockType=" + type + "&SortType=" + sort + "&SortDirect=" + direct + "&pNum=" + size;
            return Xml("<sortstr>" + Titles + "</sortstr>" + string.Concat(all.Skip(pg).Take(size).Select(Row)) + Paging(baseAd, pg, size, all.Count));
        }

        private string StockSearch(Dictionary<string, string> q)
        {
            string key = Q(q, "key", "");
            int pg = int.Parse(Q(q, "range", "0")), size = 20;
            List<Stock> hits = Stocks.Where(s => key != "" && (s.Code.Contains(key, StringComparison.OrdinalIgnoreCase) || s.Name.Contains(key))).ToList();
            StringBuilder sb = new StringBuilder();
            foreach (Stock s in hits.Skip(pg).Take(size)) sb.Append("<item stockid=\"" + s.Code + "\">" + Esc(s.Name + " " + s.Code) + "</item>");
            return Xml(sb + Paging("F_WP_SearchPage?Type=0&key=" + key, pg, size, hits.Count).Replace("PG=", "range="));
        }

        private string NewsSearch(Dictionary<string, string> q)
        {
            string key = Q(q, "Key", "");
            Dictionary<string, string> paged = new Dictionary<string, string> { { "pageNum", "20" }, { "PG", Q(q, "PG", Q(q, "range", "0")) } };
            string reply = NewsList(NewsItems.Where(n => key != "" && n.Title.Contains(key)).ToList(), "F_WP_SearchPage?Type=1&Key=" + key, paged);
            return reply;
        }

        private string MyStocks(Dictionary<string, string> q, string token)
        {
            List<string> list = Watchlist(token);
            string[] codes = Q(q, "SecuCode", "").Split(',').Where(c => c != "").ToArray();
            int status;
            lock (list)
            {
                if (codes.Length == 0 || codes.Any(c => Find(c) == null)) status = -1;
                else if (q["optType"] == "1")
                {
                    string[] fresh = codes.Where(c => !list.Contains(c)).ToArray();
                    list.AddRange(fresh);
                    status = fresh.Length > 0 ? 1 : 0;
                }
                else if (q["optType"] == "2")
                {
                    list.RemoveAll(codes.Contains);
                    status = 2;
                }
                else status = -1;
            }
            return Xml("<status>" + status + "</status>");
        }

        private string Quote(Stock s)
        {
            int c = ColorOf(s.Change);
            double amplitude = s.Prev == 0 ? 0 : (s.High - s.Low) * 100 / s.Prev;
            string[] cells =
            {
                Cell(Esc(s.Name), 5), Cell(s.Code, 3), Cell(F(s.Last), c), Cell(F(s.Change), c), Cell(F(s.Percent), c), Cell(F(s.Prev), 3),
                Cell(F(s.Open), ColorOf(s.Open - s.Prev)), Cell(F(s.High), ColorOf(s.High - s.Prev)), Cell(F(s.Low), ColorOf(s.Low - s.Prev)),
                Cell(s.Volume.ToString("0"), 3), Cell(s.Amount.ToString("0"), 3), Cell(F(amplitude) + "%", 3), Cell("1.00", 3), Cell("0.00", 3)
            };
            return Xml("<sortstr>名称,代码,最新价,涨跌,涨幅,昨收价,今开,最高价,最低价,总量,金额,振幅,量比,委比</sortstr><l>" + string.Join(";", cells) + "</l>");
        }

        /// <summary>The day's minutes: 09:30–11:30 and 13:01–15:00, open to high to low to latest.</summary>
        public static List<string> MinuteTimes()
        {
            List<string> t = new List<string>();
            for (int m = 9 * 60 + 30; m <= 11 * 60 + 30; m++) t.Add((m / 60).ToString("00") + (m % 60).ToString("00"));
            for (int m = 13 * 60 + 1; m <= 15 * 60; m++) t.Add((m / 60).ToString("00") + (m % 60).ToString("00"));
            return t;
        }

        public static double[] MinutePrices(Stock s)
        {
            int n = 241;
            double[] p = new double[n];
            for (int i = 0; i < n; i++)
            {
                double f = i / (double)(n - 1);
                double v = f < 1 / 3.0 ? s.Open + (s.High - s.Open) * f * 3
                    : f < 2 / 3.0 ? s.High + (s.Low - s.High) * (f - 1 / 3.0) * 3
                    : s.Low + (s.Last - s.Low) * (f - 2 / 3.0) * 3;
                p[i] = Math.Round(v, 2);
            }
            return p;
        }

        public static double MinuteVolume(Stock s, int i)
        {
            return Math.Round(s.Volume / 241 * (1 + 0.5 * Math.Sin(i / 10.0)));
        }

        /// <summary>A notice falls on the minute 10:00 of a stock with a .sh or .sz code.</summary>
        private static bool HasNotices(Stock s) { return s.Code.Contains(".sh") || s.Code.Contains(".sz"); }

        private string MinuteLine(Stock s)
        {
            List<string> times = MinuteTimes();
            double[] p = MinutePrices(s);
            double spread = Math.Max(Math.Max(Math.Abs(s.High - s.Prev), Math.Abs(s.Low - s.Prev)) * 1.1, 0.01);
            double maxVolume = Enumerable.Range(0, p.Length).Max(i => MinuteVolume(s, i));
            StringBuilder sb = new StringBuilder("<sortstr>" + Esc(s.Name) + ",0930,1130/1300,1500,241," + F(s.Prev - spread) + "," + F(s.Prev - spread / 2) + ","
                + F(s.Prev) + "," + F(s.Prev + spread / 2) + "," + F(s.Prev + spread) + "," + maxVolume.ToString("0") + "</sortstr>");
            for (int i = 0; i < p.Length; i++)
            {
                int c = ColorOf(p[i] - s.Prev);
                sb.Append("<l>" + times[i] + ",3;" + Cell(F(p[i]), c) + ";" + MinuteVolume(s, i).ToString("0") + ",3;" + (HasNotices(s) && times[i] == "1000" ? 1 : 0) + ",3;"
                    + Cell(F(p[i] - s.Prev), c) + ";" + Cell(F(s.Prev == 0 ? 0 : (p[i] - s.Prev) * 100 / s.Prev) + "%", c) + ";手,3</l>");
            }
            return Xml(sb.ToString());
        }

        private string BidAsk(Stock s)
        {
            List<string> e = new List<string>();
            for (int i = 1; i <= 5; i++) e.AddRange(new[] { Cell("买" + i, 3), Cell(F(s.Last - 0.01 * i), ColorOf(s.Last - 0.01 * i - s.Prev)), Cell((100 * i + 37).ToString(), 3) });
            for (int i = 1; i <= 5; i++) e.AddRange(new[] { Cell("卖" + i, 3), Cell(F(s.Last + 0.01 * i), ColorOf(s.Last + 0.01 * i - s.Prev)), Cell((90 * i + 11).ToString(), 3) });
            return Xml("<sortstr>买卖盘</sortstr><l>" + string.Join(";", e) + "</l>");
        }

        private string Trades(Stock s)
        {
            double[] p = MinutePrices(s);
            List<string> times = MinuteTimes();
            StringBuilder sb = new StringBuilder("<sortstr>成交明细</sortstr>");
            for (int i = p.Length - 10; i < p.Length; i++)
            {
                sb.Append("<l>" + times[i] + "00,3;" + Cell(F(p[i]), ColorOf(p[i] - s.Prev)) + ";" + Cell(MinuteVolume(s, i).ToString("0"), 3) + "</l>");
            }
            return Xml(sb.ToString());
        }

        /// <summary>Daily bars up to today, oldest first: a walk back from the previous close, seeded by the code.</summary>
        public static List<double[]> DailyBars(Stock s, int days)
        {
            List<double[]> bars = new List<double[]>();
            double close = s.Prev;
            int seed = s.Code.Aggregate(17, (h, ch) => h * 31 + ch) & 0x7fffffff;
            Random r = new Random(seed);
            for (int d = 0; d < days - 1; d++)
            {
                double open = close * (1 + (r.NextDouble() - 0.5) * 0.02);
                double high = Math.Max(open, close) * (1 + r.NextDouble() * 0.01), low = Math.Min(open, close) * (1 - r.NextDouble() * 0.01);
                bars.Insert(0, new[] { Math.Round(open, 2), Math.Round(high, 2), Math.Round(low, 2), Math.Round(close, 2), Math.Round(s.Volume * (0.6 + r.NextDouble() * 0.8)) });
                close = open * (1 + (r.NextDouble() - 0.5) * 0.01);
            }
            bars.Add(new[] { s.Open, s.High, s.Low, s.Last, s.Volume });
            return bars;
        }

        private static readonly DateTime Today = new DateTime(2012, 7, 31);

        private string KLine(Stock s, int ktype, int count)
        {
            List<string> times = new List<string>();
            List<double[]> bars = new List<double[]>();
            if (ktype == 3 || ktype == 11 || ktype == 12)
            {
                int days = ktype == 3 ? count : ktype == 11 ? count * 5 : Math.Min(count * 21, 670);
                List<double[]> daily = DailyBars(s, days);
                List<DateTime> dates = new List<DateTime>();
                for (DateTime d = Today; dates.Count < daily.Count; d = d.AddDays(-1)) if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday) dates.Insert(0, d);
                Func<DateTime, string> group = ktype == 3 ? (d => d.ToString("yyyyMMdd")) : ktype == 11 ? (d => d.AddDays(-(int)d.DayOfWeek).ToString("yyyyMMdd")) : (Func<DateTime, string>)(d => d.ToString("yyyyMM"));
                Aggregate(daily, dates.Select(group).ToList(), times, bars);
            }
            else
            {
                int per = ktype == 7 ? 5 : ktype == 8 ? 15 : ktype == 9 ? 30 : 60;
                double[] p = MinutePrices(s);
                List<string> mt = MinuteTimes();
                List<double[]> minutes = Enumerable.Range(0, p.Length).Select(i => new[] { i == 0 ? s.Open : p[i - 1], Math.Max(p[i], i == 0 ? s.Open : p[i - 1]), Math.Min(p[i], i == 0 ? s.Open : p[i - 1]), p[i], MinuteVolume(s, i) }).ToList();
                Aggregate(minutes, Enumerable.Range(0, p.Length).Select(i => mt[Math.Min(p.Length - 1, (i / per + 1) * per - 1)]).ToList(), times, bars);
            }
            int skip = Math.Max(0, bars.Count - count);
            times = times.Skip(skip).ToList();
            bars = bars.Skip(skip).ToList();
            double max = bars.Max(b => b[1]), min = bars.Min(b => b[2]), maxVol = bars.Max(b => b[4]);
            StringBuilder sb = new StringBuilder("<sortstr>" + string.Join(",", Enumerable.Range(0, 5).Select(i => F(min + (max - min) * i / 4))) + "," + (maxVol / 10000).ToString("0") + "万手," + F(max) + "," + F(min) + "," + maxVol.ToString("0") + "</sortstr>");
            for (int i = 0; i < bars.Count; i++)
            {
                double[] b = bars[i];
                double before = i == 0 ? b[0] : bars[i - 1][3];
                bool notice = HasNotices(s) && i == bars.Count - 5;
                sb.Append("<l>" + times[i] + ",3;" + Cell(F(b[0]), 3) + ";" + Cell(F(b[1]), ColorOf(b[1] - before)) + ";" + Cell(F(b[2]), ColorOf(b[2] - before)) + ";"
                    + Cell(F(b[3]), ColorOf(b[3] - before)) + ";" + Cell(b[4].ToString("0"), 3) + ";" + Cell(notice ? "1" : "0", 3) + "</l>");
            }
            return Xml(sb.ToString());
        }

        /// <summary>Merges consecutive bars of the same key into one (open, high, low, close, volume).</summary>
        private static void Aggregate(List<double[]> src, List<string> keys, List<string> times, List<double[]> bars)
        {
            for (int i = 0; i < src.Count; i++)
            {
                if (times.Count == 0 || times[times.Count - 1] != keys[i])
                {
                    times.Add(keys[i]);
                    bars.Add((double[])src[i].Clone());
                    continue;
                }
                double[] b = bars[bars.Count - 1];
                b[1] = Math.Max(b[1], src[i][1]);
                b[2] = Math.Min(b[2], src[i][2]);
                b[3] = src[i][3];
                b[4] += src[i][4];
            }
        }

        private string Article(Dictionary<string, string> q)
        {
            News n = NewsItems.First(x => x.Id == q["InfoID"]);
            int page = int.Parse(Q(q, "Page", "1"));
            bool next = page < n.Parts.Length;
            return Xml("<item id=\"" + n.Id + "\" date=\"" + n.Date + "\" type=\"" + n.Type + "\">" + Esc(n.Title) + "</item><cont>" + Esc(n.Parts[page - 1]) + "</cont><split flag=\"1\"><pre flag=\"0\"/><nxt flag=\""
                + (next ? 1 : 0) + "\">" + (next ? Esc("F_InfoDataPage?InfoID=" + n.Id + "&InfoType=" + n.Type + "&Page=" + (page + 1)) : "none") + "</nxt></split>");
        }

        private static string Text(string title, string text, string ad)
        {
            return Xml("<item>" + Esc(title) + "</item><cont>" + Esc(text) + "</cont>" + (ad == "" ? "" : "<ad>" + ad + "</ad>"));
        }

        /// <summary>The guide: leaves as items, each group as one item holding its children.</summary>
        private string HelpList()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Help.Count; i++)
            {
                string group = Help[i][0];
                if (group == "")
                {
                    sb.Append("<item t=\"" + Esc(Help[i][1]) + "\" ad=\"F_HelpText?id=" + i + "\"></item>");
                    continue;
                }
                sb.Append("<item t=\"" + Esc(group) + "\" ad=\"\">");
                for (; i < Help.Count && Help[i][0] == group; i++) sb.Append("<citem t=\"" + Esc(Help[i][1]) + "\" ad=\"F_HelpText?id=" + i + "\"/>");
                i--;
                sb.Append("</item>");
            }
            return Xml(sb.ToString());
        }

        private static readonly string[][] depthTabs =
        {
            new[] { "资金流向", "成交额前列:amount", "成交量前列:volume" },
            new[] { "涨跌排行", "涨幅前列:rise", "跌幅前列:fall" }
        };

        private string Depth()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string[] cat in depthTabs)
            {
                sb.Append("<item t=\"" + cat[0] + "\">");
                foreach (string tab in cat.Skip(1)) sb.Append("<citem t=\"" + tab.Split(':')[0] + "\" ad=\"F_WP_DataListPage?type=depth_" + tab.Split(':')[1] + "\"/>");
                sb.Append("</item>");
            }
            return Xml(sb.ToString());
        }

        /// <summary>The tables behind the depth categories: A shares ordered by the tab's measure.</summary>
        private IEnumerable<Stock> DepthRows(string type)
        {
            IEnumerable<Stock> a = Stocks.Where(s => s.Code.Contains(".sh") || s.Code.Contains(".sz"));
            switch (type)
            {
                case "depth_amount": return a.OrderByDescending(s => s.Amount).Take(10);
                case "depth_volume": return a.OrderByDescending(s => s.Volume).Take(10);
                case "depth_rise": return a.OrderByDescending(s => s.Percent).Take(10);
                case "depth_fall": return a.OrderBy(s => s.Percent).Take(10);
            }
            return null;
        }

        private string StockNews(string code)
        {
            Stock s = Find(code);
            StringBuilder sb = new StringBuilder();
            string[] cats = { "新闻", "公告" };
            for (int c = 0; c < cats.Length; c++)
            {
                sb.Append("<item t=\"" + cats[c] + "\">");
                if (c == 0)
                {
                    foreach (News n in NewsItems.Where(n => s != null && (n.Title.Contains(s.Name) || n.Type == "TYPE_161")).Take(5))
                        sb.Append("<citem t=\"" + Esc(n.Title) + "\" date=\"" + n.Date.Substring(5, 5) + "\" ad=\"" + Esc("F_InfoDataPage?InfoID=" + n.Id + "&InfoType=" + n.Type) + "\"/>");
                }
                else if (s != null)
                {
                    string[] titles = Texts["notice"][1].Split('^');
                    for (int i = 0; i < titles.Length; i++)
                        sb.Append("<citem t=\"" + Esc(s.Name + titles[i]) + "\" date=\"07-" + (31 - i) + "\" ad=\"" + Esc("F_StockDoc?SecuCode=" + s.Code + "&key=notice&n=" + i) + "\"/>");
                }
                sb.Append("</item>");
            }
            return Xml(sb.ToString());
        }

        /// <summary>F10 titles or notices of a stock; with a time only the notices on that minute or bar.</summary>
        private string DocList(Stock s, string key, string time)
        {
            string[] titles = Texts[key][1].Split('^');
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < titles.Length; i++)
            {
                if (time != null && i > 0) break;
                string date = time != null ? time : "2012-07-" + (31 - i);
                sb.Append("<item t=\"" + Esc((key == "notice" ? s.Name : "") + titles[i]) + "\" date=\"" + date + "\" ad=\"" + Esc("F_StockDoc?SecuCode=" + s.Code + "&key=" + key + "&n=" + i) + "\"/>");
            }
            return Xml(sb.ToString());
        }

        private string StockDoc(Stock s, string key, int n)
        {
            string title = (key == "notice" ? s.Name : "") + Texts[key][1].Split('^')[n];
            string text = s.Name + "（" + s.Code + "）" + title + "：最新价" + F(s.Last) + "，昨收" + F(s.Prev) + "，最高" + F(s.High) + "，最低" + F(s.Low) + "，成交量" + s.Volume.ToString("0") + "。";
            return Xml("<item id=\"" + s.Code + n + "\" date=\"2012-07-31\" type=\"" + key + "\">" + Esc(title) + "</item><cont>" + Esc(text) + "</cont><split flag=\"1\"><pre flag=\"0\"/><nxt flag=\"0\">none</nxt></split>");
        }
    }
}
