/*
 * Checks the helpers behind the app's request jobs and charts by calling them directly with built
 * inputs. These cover reply framing and decoding, XML list replies, binary and text parsing, Util
 * helpers, row types, indicator arithmetic and stored settings. Frame builds a framed reply, and
 * Reply feeds an XML reply to a server object through its private request field and callback. The
 * last test uses an unstarted Phone only for its fresh storage directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using LORVILIA.Code.service;
using LORVILIA.Code.service.info;
using LORVILIA.Code.util;
using LORVILIA.Code.util.tools;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>The rules the jobs rest on: reply decoding, parsing, indicators and stored settings.</summary>
    public class RulesTests
    {
        /// <summary>
        /// Places the payload after header zero bytes, Base64-encodes the whole and wraps it in
        /// &lt;Page&gt; tags; for example, a 16-byte payload with header 33 becomes 49 bytes before
        /// encoding.
        /// </summary>
        private static string Frame(byte[] payload, int header)
        {
            byte[] all = new byte[header + payload.Length];
            payload.CopyTo(all, header);
            return "<Page>" + Convert.ToBase64String(all) + "</Page>";
        }

        [Fact]
        public void ReplyDecodersReadEachFramingAndRejectUnframedReplies()
        {
            // The string and XML decoders skip a 33-byte header and the byte decoder skips 35;
            // unframed text gives "", null gives null, and a <Page> without a closing tag gives
            // null.
            Assert.Equal("UpdateVersion=x\n", NetThreadSend.recStrDecode(Frame(Encoding.UTF8.GetBytes("UpdateVersion=x\n"), 33)));
            Assert.Equal("", NetThreadSend.recStrDecode("plain text"));
            Assert.Null(NetThreadSend.recStrDecode(null));

            Assert.Equal(new byte[] { 0, 5, 1 }, NetThreadSend.recStrDecodeByte(Frame(new byte[] { 0, 5, 1 }, 35)));
            Assert.Null(NetThreadSend.recStrDecodeByte("<Page>AAAA"));

            XmlReader reader = NetThreadSend.recStrDecodeXml(Frame(Encoding.UTF8.GetBytes("<r><status>1</status></r>"), 33));
            reader.ReadToFollowing("status");
            Assert.Equal("1", reader.ReadElementContentAsString());
            Assert.Null(NetThreadSend.recStrDecodeXml("<r/>"));
        }

        /// <summary>Hands a server object an XML reply as the end of its request does.</summary>
        private static void Reply(BaseServer server, string xml)
        {
            // Reflection reaches the private sendRequest field and CallBack method by name, so
            // renaming either makes GetField or GetMethod return null and the test fail with an
            // exception.
            SendRequest request = new SendRequest("", 3);
            request.recXml = XmlReader.Create(new StringReader(xml));
            typeof(BaseServer).GetField("sendRequest", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(server, request);
            typeof(BaseServer).GetMethod("CallBack", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, null);
        }

        [Fact]
        public void ListRepliesKeepEveryItemWhetherEmptyOrClosed()
        {
            List<Operate> guide = null;
            Reply(new OperateServer(list => guide = list),
                "<r><item t=\"a\" ad=\"1\"/><item t=\"g\" ad=\"\"><citem t=\"c1\" ad=\"2\"></citem><citem t=\"c2\" ad=\"3\"/></item><item t=\"b\" ad=\"4\"/></r>");
            Assert.Equal(new[] { "a", "g", "b" }, guide.Select(o => o.title));
            Assert.Empty(guide[0].opChild);
            Assert.Equal(new[] { "c1", "c2" }, guide[1].opChild.Select(c => c.title));

            List<DetailNewsObj> tabs = null;
            Reply(new DetailNewsServer(list => tabs = list),
                "<r><item t=\"新闻\"><citem t=\"n1\" ad=\"1\"></citem><citem t=\"n2\" ad=\"2\"/></item><item t=\"公告\"/><item t=\"研报\"><citem t=\"r1\" ad=\"3\"/></item></r>");
            Assert.Equal(new[] { "新闻", "公告", "研报" }, tabs.Select(d => d.title));
            Assert.Equal(new[] { "n1", "n2" }, tabs[0].newsColumn.Select(c => c.name));
            Assert.Empty(tabs[1].newsColumn);

            InfoListObj news = null;
            // Items without text keep a null title.
            Reply(new NewsListServer(list => news = list), "<r><item id=\"1\"/><item id=\"2\"></item><item id=\"3\">标题</item></r>");
            Assert.Equal(new[] { "1", "2", "3" }, news.infoList.Select(i => i.id));
            Assert.Equal(new[] { null, null, "标题" }, news.infoList.Select(i => i.title));
        }

        [Fact]
        public void DecodeDataReadsSignedAndUnsignedShortsAndStrings()
        {
            // Bytes are read big-endian: FF FE is -2 signed and 65534 (0xFFFE) unsigned, 00 FF is
            // 255, 01 00 is 256, and the last two bytes are ASCII "60".
            byte[] data = { 0xFF, 0xFE, 0x00, 0xFF, 0x01, 0x00, (byte)'6', (byte)'0' };
            Assert.Equal(-2, DecodeData.DecodeShort(data, 0));
            Assert.Equal(65534, DecodeData.DecodeUShort(data, 0));
            Assert.Equal(255, DecodeData.DecodeUShort(data, 2));
            Assert.Equal(256, DecodeData.DecodeUShort(data, 4));
            Assert.Equal("60", DecodeData.DecodeString(data, 6, 2));
        }

        [Fact]
        public void UtilSplitsParsesChecksAddressesAndColours()
        {
            // The trailing separator leaves no empty node, and an empty input gives null rather
            // than an empty array.
            Assert.Equal(new[] { "a", "b" }, Util.GetNode("a&b&", "&"));
            Assert.Null(Util.GetNode("", "&"));

            // Each pair splits at its first '=', so "c=x=y" has the value "x=y", and "b" without
            // '=' has "".
            string[,] vars = Util.ParseVar("a=1&b&c=x=y");
            Assert.Equal("1", vars[0, 1]);
            Assert.Equal("", vars[1, 1]);
            Assert.Equal("x=y", vars[2, 1]);

            // An address needs four octets of at most 255 and a port.
            Assert.True(Util.IsIp("192.168.1.20:8080"));
            Assert.False(Util.IsIp("192.168.1.20"));
            Assert.False(Util.IsIp("300.1.1.1:80"));

            // AdToURL turns '&' into '*' so an ad can sit inside another query, and URLToAd
            // reverses it.
            Assert.Equal("F_InfoDataPage?InfoID=1*InfoType=F10", Util.AdToURL("F_InfoDataPage?InfoID=1&InfoType=F10"));
            Assert.Equal("F_InfoDataPage?InfoID=1&InfoType=F10", Util.URLToAd("F_InfoDataPage?InfoID=1*InfoType=F10"));

            // KLINE_COLOR is static, so it is restored in finally for later tests.
            int saved = UserConfig.KLINE_COLOR;
            try
            {
                // Setting 1 maps id 1 to red and id 2 to green, setting 2 swaps them, and any
                // other id gives white.
                UserConfig.KLINE_COLOR = 1;
                Assert.Equal(System.Windows.Media.Colors.Red, Util.GetColorByID(1));
                Assert.Equal(System.Windows.Media.Colors.Green, Util.GetColorByID(2));
                UserConfig.KLINE_COLOR = 2;
                Assert.Equal(System.Windows.Media.Colors.Green, Util.GetColorByID(1));
                Assert.Equal(System.Windows.Media.Colors.Red, Util.GetColorByID(2));
                Assert.Equal(System.Windows.Media.Colors.White, Util.GetColorByID(9));
            }
            finally { UserConfig.KLINE_COLOR = saved; }
        }

        [Fact]
        public void StockArrayTrimsTitlesAndDropsCellsWithoutColour()
        {
            StockArray arr = new StockArray();
            // The trailing comma leaves no empty title.
            arr.SetTitle("代码,名称,最新价,");
            // Cells are "value,colour" pairs separated by ';'; 浦发银行 has no colour and is dropped,
            // which keeps the data and colour lists aligned.
            arr.SetData("600000.sh,3;浦发银行;8.30,1;");
            Assert.Equal(new[] { "代码", "名称", "最新价" }, arr.titleList);
            Assert.Equal(new List<string> { "600000.sh", "8.30" }, arr.dataList[0].data);
            Assert.Equal(new List<string> { "3", "1" }, arr.dataList[0].color);

            // A quote pairs titles and cells by position, as far as both go.
            StockNewPrice quote = new StockNewPrice();
            // Three titles and two cells give two pairs, and the extra title is ignored.
            quote.SetTitle("最新价,涨幅,涨跌");
            quote.SetData("8.30,1;1.10,1");
            Assert.Equal(new[] { "最新价", "涨幅" }, quote.GetData().Select(d => d.name));
            Assert.Equal("1.10", quote.GetData()[1].value);
        }

        [Fact]
        public void KlineAndMinuteRowsNeedSevenCells()
        {
            // A row needs seven cells: close is the fifth and infoFlag the seventh; an empty or
            // five-cell row leaves closePrice null.
            DayData day = new DayData("20120301,3;10.20,3;10.50,1;10.10,2;10.40,1;123456,3;1,3");
            Assert.Equal("10.40", day.closePrice.name);
            Assert.Equal("1", day.infoFlag.name);
            Assert.Null(new DayData("").closePrice);
            Assert.Null(new DayData("20120301,3;10.20,3;10.50,1;10.10,2;10.40,1").closePrice);

            // In a minute row the price is the second cell and the increase the sixth; a two-cell
            // row leaves newPrice null.
            MinuteData minute = new MinuteData("0930,3;10.40,1;1200,3;0,3;0.03,1;0.29%,1;手,3");
            Assert.Equal("10.40", minute.newPrice.name);
            Assert.Equal("0.29%", minute.priceIncrease.name);
            Assert.Null(new MinuteData("0930,3;10.40,1").newPrice);
        }

        [Fact]
        public void PostDataCarriesTheQueryAndServerCodeDropsIt()
        {
            NetHttpBase b = new NetHttpBase("F_WP_SearchPage?Type=0&key=6");
            // The server code is the text before '?', but a '?' at the start leaves the text
            // whole.
            Assert.Equal("F_WP_SearchPage", b.GetServerCode("F_WP_SearchPage?Type=0&key=6"));
            Assert.Equal("?x", b.GetServerCode("?x"));
            // Each query pair becomes a vo element and CVER is appended; null pairs give an empty
            // page element.
            Assert.Equal("<page act=F_WP_SearchPage id=0><vo name=Type>0</vo><vo name=key>6</vo><vo name=CVER>J02000</vo></page>",
                b.GetPostData(Util.ParseVar("Type=0&key=6")));
            Assert.Equal("<page act=F_WP_SearchPage id=0></page>", b.GetPostData(null));
        }

        private static List<DayData> Closes(params double[] closes)
        {
            // Each close becomes a seven-cell row with all four prices equal to it, volume 100 and
            // flag 0.
            return closes.Select(c => new DayData("20120301,3;" + c + ",3;" + c + ",3;" + c + ",3;" + c + ",3;100,3;0,3")).ToList();
        }

        [Fact]
        public void ExponentialAverageAndMacdFollowTheirRecurrences()
        {
            // The first average is the first close; each later one is (2·close +
            // (n−1)·previous)/(n+1), so with n=12 it is (20 + 88)/13 ≈ 8.308. A null list gives
            // null.
            float[] ema = IndexExpMA.calExpMA(Closes(8, 10), 12);
            Assert.Equal(8f, ema[0]);
            Assert.Equal((10 * 2 + 8 * 11) / 13f, ema[1], 4);
            Assert.Null(IndexExpMA.calExpMA((List<DayData>)null, 12));

            IndexMACD macd = new IndexMACD(Closes(10, 12, 11));
            macd.calculate();
            // For closes 10 then 12, the 12- and 26-period averages at index 1 are 134/13 ≈ 10.308
            // and 274/27 ≈ 10.148, so DIF[1] ≈ 0.160.
            float ema12 = (12 * 2 + 10 * 11) / 13f, ema26 = (12 * 2 + 10 * 25) / 27f;
            Assert.Equal(ema12 - ema26, macd.DIF[1], 4);
            // KD[0] holds the largest absolute value across DIF, DEA and MACD.
            Assert.Equal(Math.Abs(new[] { macd.DIF, macd.DEA, macd.MACD }.SelectMany(a => a).Select(Math.Abs).Max()), macd.KD[0], 4);
        }

        [Fact]
        public void AveragesOverAPeriodTakeThePeriodsValuesAndWaitForEnoughPoints()
        {
            // 3.5 is the mean of 3 and 4, the last two of the four values.
            Assert.Equal(3.5f, IndexExpMA.calSSExpMA(new float[] { 1, 2, 3, 4 }, 2, 2));

            SMMACurve curve = new SMMACurve(3);
            curve.Count = 2;
            // With Count below the period of 3, no average is made.
            curve.ccMathMA(false);
            Assert.Null(curve.SMMA);
            curve.Count = 3;
            curve.Price[0] = 2; curve.Price[1] = 4; curve.Price[2] = 6;
            // With the three prices 2, 4 and 6, the average at index 2 is (2+4+6)/3 = 4.
            curve.ccMathMA(false);
            Assert.Equal(4, curve.SMMA[2]);
        }

        [Fact]
        public void XmlBase64DecodesWhatItEncodesBehindTheMarker()
        {
            // Encode takes sbyte, so the UTF-8 bytes are cast first.
            sbyte[] text = Encoding.UTF8.GetBytes("股票ab").Select(b => (sbyte)b).ToArray();
            // A leading '~' marks encoded text; without it, Decode returns the text unchanged.
            Assert.Equal("股票ab", XmlBase64.Decode("~" + XmlBase64.Encode(text)));
            Assert.Equal("plain", XmlBase64.Decode("plain"));
        }

        [Fact]
        public void UserConfigStoresSettingsAndListsWithTheirSeparators()
        {
            // The app is not started; the Phone only points IsolatedStorageSettings at a new
            // directory.
            using (Phone phone = new Phone(start: false))
            {
                // The lists are static, so they are reset before writing.
                UserConfig.FAVORLIST = new List<string>();
                UserConfig.COLUMNLIST = new List<string>();
                UserConfig.WriteRefresh(15);
                UserConfig.WriteFavorites(new List<string> { "标题&2012&1001&TYPE_159", "b" });
                UserConfig.WriteColumn(new List<string> { "要闻#/Code/view/info/InfoCentrePage.xaml?type=0" });
                string stored;
                IsolatedStorageSettings.ApplicationSettings.TryGetValue("favorites", out stored);
                // Entries are joined with '#', and each entry is followed by one, the last
                // included.
                Assert.Equal("标题&2012&1001&TYPE_159#b#", stored);

                // Reload re-reads the stored settings before LoadConfig parses them back into the
                // statics.
                IsolatedStorageSettings.Reload();
                UserConfig.LoadConfig();
                Assert.Equal(15, UserConfig.AUTO_REFRESH);
                Assert.Equal(new List<string> { "标题&2012&1001&TYPE_159", "b" }, UserConfig.FAVORLIST);
                Assert.Equal(new List<string> { "要闻#/Code/view/info/InfoCentrePage.xaml?type=0" }, UserConfig.COLUMNLIST);

                // SystemReset stores autoRefresh back as the string "30", removes the favourites
                // key and empties FAVORLIST.
                UserConfig.SystemReset();
                IsolatedStorageSettings.Reload();
                IsolatedStorageSettings.ApplicationSettings.TryGetValue("autoRefresh", out stored);
                Assert.Equal("30", stored);
                Assert.False(IsolatedStorageSettings.ApplicationSettings.Contains("favorites"));
                Assert.Empty(UserConfig.FAVORLIST);
            }
        }
    }
}
