using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using LORVILIA.Code.entity;
using Microsoft.Phone.Controls;

namespace LORVILIA.Code.config
{
    public class Config
    {
        /// <summary>
        /// 客户端编译版本号
        /// </summary>
        public static string CVER = "J02000";

        /// <summary>
        /// 监测到的版本号
        /// </summary>
        public static string VERSION = "W1.10.01000.1207311.10000";

        /// <summary>
        /// 令牌地址
        /// </summary>
        public static string TOKEN_URL = "http://mobile.stockapp.example:8080/auth/getToken";

        /// <summary>
        /// 是否已获得令牌
        /// </summary>
        public static bool HASTOKEN = false;

        /// <summary>
        /// 是否已线下注册标志
        /// </summary>
        public static bool INITSELFSTOCK_OK = false;

        /// <summary>
        /// 检查升级有没有进行过
        /// </summary>
        public static bool CHECK_AUTOUPGRADE_OK = false;

        /// <summary>
        /// 检查滚动资讯栏目有没有进行过
        /// </summary>
        public static bool CHECK_NEWS_COLUMN_OK = false;

        /// <summary>
        /// 认证码
        /// 从EpushService获取的AuthenticationCode
        /// </summary>
        public static string AUTHENTICATION_CODE = "";

        /// <summary>
        /// 手机号码
        /// </summary>
        public static string MSISDN = "";

        /// <summary>
        /// 鉴权令牌,获取应用令牌 需要AuthenticationCode， MSISDN
        /// </summary>
        public static string TOKEN = "";

        public static string MSDN = null;

        /// <summary>
        /// 应用服务器 域名 =》 ip
        /// </summary>
        public static string SERVER1 = "";
        /// <summary>
        /// 反向代理服务器 域名 =》 ip
        /// </summary>
        public static string SERVER2 = "";

        /// <summary>
        /// Set only by the watchlist list page; null until its first successful fetch.
        /// </summary>
        public static StockArray MYSTOCKARRAY = null;

        /// <summary>
        /// 自选股 代码
        /// </summary>
        public static List<string> MYSTOCKLIST = new List<string>();
        
        /// <summary>
        /// 新浏览股票代码
        /// </summary>
        public static List<string> TOP_BROWSE_STOCK_LIST = new List<string>();

        /// <summary>
        /// 请求时执行的第一个标记操作 开始执行操作
        /// </summary>
        public static string[] PAGE_FIRST_TAGS_RECEIVE = new string[] { "<Page>", "</Page>" };

        /// <summary>
        /// Page that receives the dimming from StartNetLink and ExitNetLink; each page sets itself
        /// here on construction and on load.
        /// </summary>
        public static PhoneApplicationPage PAGEINDEX = null; //当前导航界面

        /// <summary>
        /// 弹出网络界面
        /// </summary>
        public static Popup popup = new Popup();

        /// <summary>
        /// Replaced whenever a profile list arrives; INDEX_INFO_SELECTED indexes into this list.
        /// </summary>
        public static List<Infomation> INDEX_INFO_LIST = null;//新闻列表

        public static int INDEX_INFO_SELECTED = 0;   //当前选择的新闻界面

        public static InfoColumn INFO_COLUMN;   //新闻栏目

        public static List<Message> DEP_INFO_LIST = null; //股评咨询列表

    }
}
