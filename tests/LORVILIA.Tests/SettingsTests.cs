using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.config;
using LORVILIA.Code.view;
using LORVILIA.Code.view.info;
using Microsoft.Phone;
using Xunit;

namespace LORVILIA.Tests
{
    /// <summary>Settings, the guide, feedback and the disclaimer.</summary>
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreStoredSurviveARestartAndResetAsks()
        {
            string storage = Path.Combine(Path.GetTempPath(), "lorvilia-settings-" + Guid.NewGuid().ToString("N"));
            using (Phone phone = new Phone(storage: storage))
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=0", UriKind.Relative));
                phone.WaitForPage<SettingPage>();
                phone.Tap("RefreshNum");
                phone.Tap("高速型10秒一次");
                phone.Tap("确定");
                Assert.Equal(10, UserConfig.AUTO_REFRESH);
                phone.WaitForScreen("#RefreshNum \"高速型10秒一次\"");
                phone.Tap("UpDownSetting");
                phone.WaitForScreen("\"红色跌 绿色涨\"");

                phone.Start();
                phone.WaitForPage<HomePage>();
                Assert.Equal(10, UserConfig.AUTO_REFRESH);
                Assert.Equal(2, UserConfig.KLINE_COLOR);

                PhoneDevice.Frame.Navigate(new Uri("/Code/view/config/SettingPage.xaml?type=0", UriKind.Relative));
                phone.WaitForPage<SettingPage>();
                phone.Answer = MessageBoxResult.Cancel;
                phone.Tap("恢复默认设置");
                Assert.Equal(10, UserConfig.AUTO_REFRESH);
                phone.Answer = MessageBoxResult.OK;
                phone.Tap("恢复默认设置");
                Assert.Contains("此次操作，将要恢复系统默认值？", phone.Messages);
                Assert.Equal(30, UserConfig.AUTO_REFRESH);
                phone.WaitForScreen("\"红色涨 绿色跌\"");
            }
        }

        [Fact]
        public void TheGuideOpensAnEntrysTextAndFeedbackIsAcknowledged()
        {
            using (Phone phone = new Phone())
            {
                phone.WaitForPage<HomePage>();
                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/OperatePage.xaml", UriKind.Relative));
                phone.WaitForPage<OperatePage>();
                phone.WaitForScreen("K线");
                phone.Tap("K线");
                phone.WaitForPage<TextPage>();
                phone.WaitForScreen(phone.Server.Help[8][2]);

                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/IdeaPage.xaml", UriKind.Relative));
                phone.WaitForPage<IdeaPage>();
                phone.Tap("YiJianOK");
                Assert.Contains("请输入意见代码！", phone.Messages);
                PhoneDevice.Type((TextBox)PhoneDevice.Find("IdeaText"), "行情很快");
                phone.Tap("YiJianOK");
                phone.WaitForPage<IdeaOkPage>();
                phone.WaitForScreen("已收到您的意见：行情很快");
                phone.Tap("确定");
                phone.WaitForPage<SettingPage>();

                PhoneDevice.Frame.Navigate(new Uri("/Code/view/info/TextPage.xaml?id=1", UriKind.Relative));
                phone.WaitForPage<TextPage>();
                phone.WaitForScreen(phone.Server.Texts["disclaimer"][2]);
            }
        }
    }
}
