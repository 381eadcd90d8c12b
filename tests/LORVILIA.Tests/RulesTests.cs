using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Xml;
using LORVILIA.Code.config;
using LORVILIA.Code.entity;
using LORVILIA.Code.service;
using LORVILIA.Code.util;
using LORVILIA.Code.util.tools;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>The rules the jobs rest on: reply decoding, parsing, indicators and stored settings.</summary>
    public class RulesTests
    {
        private static string Frame(byte[] payload, int header)
        {
            byte[] all = new byte[header + payload.Length];
            payload.CopyTo(all, header);
            return "<Page>" + Convert.ToBase64String(all) + "</Page>";
        }

        [Fact]
        public void ReplyDecodersReadEachFramingAndRejectUnframedReplies()
        {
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

        [Fact]
        public void DecodeDataReadsSignedShortsMaps255ToZeroAndReadsStrings()
        {
            byte[] data = { 0xFF, 0xFE, 0x00, 0xFF, 0x01, 0x00, (byte)'6', (byte)'0' };
            Assert.Equal(-2, DecodeData.DecodeShort(data, 0));
            Assert.Equal(0, DecodeData.DecodeUShort(data, 2));
            Assert.Equal(256, DecodeData.DecodeUShort(data, 4));
            Assert.Equal("60", DecodeData.DecodeString(data, 6, 2));
        }

        [Fact]
        public void UtilSplitsParsesChecksAddressesAndColours()
        {
            Assert.Equal(new[] { "a", "b" }, Util.GetNode("a&b&", "&"));
            Assert.Null(Util.GetNode("", "&"));

            string[,] vars = Util.ParseVar("a=1&b&c=x=y");
            Assert.Equal("1", vars[0, 1]);
            Assert.Equal("", vars[1, 1]);
            Assert.Equal("x=y", vars[2, 1]);

            Assert.True(Util.IsIp("192.168.1.20:8080"));
            Assert.False(Util.IsIp("192.168.1.20"));
            Assert.False(Util.IsIp("300.1.1.1:80"));

            Assert.Equal("F_InfoDataPage?InfoID=1*InfoType=F10", Util.AdToURL("F_InfoDataPage?InfoID=1&InfoType=F10"));
            Assert.Equal("F_InfoDataPage?InfoID=1&InfoType=F10", Util.URLToAd("F_InfoDataPage?InfoID=1*InfoType=F10"));

            int saved = UserConfig.KLINE_COLOR;
            try
            {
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
            arr.SetTitle("代码,名称,最新价,");
            arr.SetData("600000.sh,3;浦发银行;8.30,1;");
            Assert.Equal(new[] { "代码", "名称", "最新价" }, arr.titleList);
            Assert.Equal(new List<string> { "600000.sh", "8.30" }, arr.dataList[0].data);
            Assert.Equal(new List<string> { "3", "1" }, arr.dataList[0].color);
        }

        [Fact]
        public void KlineAndMinuteRowsNeedSevenCells()
        {
            DayData day = new DayData("20120301,3;10.20,3;10.50,1;10.10,2;10.40,1;123456,3;1,3");
            Assert.Equal("10.40", day.closePrice.name);
            Assert.Equal("1", day.infoFlag.name);
            Assert.Null(new DayData("").closePrice);

            MinuteData minute = new MinuteData("0930,3;10.40,1;1200,3;0,3;0.03,1;0.29%,1;手,3");
            Assert.Equal("10.40", minute.newPrice.name);
            Assert.Equal("0.29%", minute.priceIncrease.name);
            Assert.Null(new MinuteData("0930,3;10.40,1").newPrice);
        }

        [Fact]
        public void PostDataCarriesTheQueryAndServerCodeDropsIt()
        {
            NetHttpBase b = new NetHttpBase("F_WP_SearchPage?Type=0&key=6");
            Assert.Equal("F_WP_SearchPage", b.GetServerCode("F_WP_SearchPage?Type=0&key=6"));
            Assert.Equal("?x", b.GetServerCode("?x"));
            Assert.Equal("<page act=F_WP_SearchPage id=0><vo name=Type>0</vo><vo name=key>6</vo><vo name=CVER>J02000</vo></page>",
                b.GetPostData(Util.ParseVar("Type=0&key=6")));
            Assert.Equal("<page act=F_WP_SearchPage id=0></page>", b.GetPostData(null));
        }

        private static List<DayData> Closes(params double[] closes)
        {
            return closes.Select(c => new DayData("20120301,3;" + c + ",3;" + c + ",3;" + c + ",3;" + c + ",3;100,3;0,3")).ToList();
        }

        [Fact]
        public void ExponentialAverageAndMacdFollowTheirRecurrences()
        {
            float[] ema = IndexExpMA.calExpMA(Closes(8, 10), 12);
            Assert.Equal(8f, ema[0]);
            Assert.Equal((10 * 2 + 8 * 11) / 13f, ema[1], 4);
            Assert.Null(IndexExpMA.calExpMA((List<DayData>)null, 12));

            IndexMACD macd = new IndexMACD(Closes(10, 12, 11));
            macd.calculate();
            float ema12 = (12 * 2 + 10 * 11) / 13f, ema26 = (12 * 2 + 10 * 25) / 27f;
            Assert.Equal(ema12 - ema26, macd.DIF[1], 4);
            Assert.Equal(Math.Abs(new[] { macd.DIF, macd.DEA, macd.MACD }.SelectMany(a => a).Select(Math.Abs).Max()), macd.KD[0], 4);
        }

        [Fact]
        public void UserConfigStoresSettingsAndListsWithTheirSeparators()
        {
            using (Phone phone = new Phone(start: false))
            {
                UserConfig.FAVORLIST = new List<string>();
                UserConfig.COLUMNLIST = new List<string>();
                UserConfig.WriteRefresh(15);
                UserConfig.WriteFavorites(new List<string> { "标题&2012&1001&TYPE_159", "b" });
                UserConfig.WriteColumn(new List<string> { "要闻#/Code/view/info/InfoCentrePage.xaml?type=0" });
                string stored;
                IsolatedStorageSettings.ApplicationSettings.TryGetValue("favorites", out stored);
                Assert.Equal("标题&2012&1001&TYPE_159#b#", stored);

                IsolatedStorageSettings.Reload();
                UserConfig.LoadConfig();
                Assert.Equal(15, UserConfig.AUTO_REFRESH);
                Assert.Equal(new List<string> { "标题&2012&1001&TYPE_159", "b" }, UserConfig.FAVORLIST);
                Assert.Equal(new List<string> { "要闻#/Code/view/info/InfoCentrePage.xaml?type=0" }, UserConfig.COLUMNLIST);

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
