using System;

namespace LORVILIA.Code.config
{
    /// <summary>
    /// 描述说明:配置文件  相关配置信息
    /// </summary>
    public class ConfigStr
    {
        /// <summary>
        /// 是否版本升级
        /// </summary>
        public static String AUTO_UPDATE_URL = "F_AutoUpdate?FileURL=verwp100.txt";

        /// <summary>
        /// 根据token获取自选股ID列表
        /// </summary>
        public static String MY_STOCK_ID_LIST_URL = "F_MyStockCodeGetAct";

        /// <summary>
        /// 我的自选股个股行情列表
        /// </summary>
        public static String MY_STOCK_INFO_URL = "F_WP_DataListPage?type=";

        /// <summary>
        /// 排序股票列表
        /// </summary>
        public static String SORT_STOCK_LIST_URL = "F_WP_SortStockDataListPage?";

        /// <summary>
        /// 顶部新闻列表
        /// </summary>
        public static String TOP_NEWS_LIST_URL = "F_InfoListPage?InfoType=TYPE_159&pageNum=10&flag=1";

        /// <summary>
        /// 资讯列表
        /// </summary>
        public static String NEWS_LIST_TYPE_URL = "F_InfoListPage";

        /// <summary>
        /// 资讯内容
        /// </summary>
        public static String NEWS_INFO_URL = "F_InfoDataPage";

        /// <summary>
        /// 获取资讯中心八个栏目
        /// </summary>
        public static String NEWS_COLUMN_URL = "F_IP_InfoCenterPage";

        /// <summary>
        /// 搜索相关资讯
        /// </summary>
        public static String SER_INFOLIST_URL = "F_WP_SearchPage?";

        /// <summary>
        /// 关注添加
        /// </summary>
        public static String MY_STOCK_OP_URL = "F_IP_MyStocks?";

        /// <summary>
        /// 公司概况
        /// </summary>
        public static String DEEP_DATA_URL = "F_DataDepth";

        /// <summary>
        /// 行情详细新闻
        /// </summary>
        public static String DETAIL_NEWS_URL = "F_StockDetailsPage?SecuCode=";

        /// <summary>
        /// 股票的行情实时价格
        /// </summary>
        public static String STOCK_NEWS_PRICE_URL = "F_WP_NewPriceDataPage?SecuCode=";

        /// <summary>
        /// 分笔成交
        /// </summary>
        public static String MLINE_URL = "F_WP_MlineDataPage?SecuCode=";

        /// <summary>
        /// Kline
        /// </summary>
        public static String KLINE_URL = "F_WP_KlineDataPage?SecuCode=";

        /// <summary>
        /// 买卖盘1，2，3，4，5的盘口信息和成交单数信息
        /// </summary>
        public static String BS_PRICE_AMT_URL = "F_WP_BSPriceAmtDataPage?SecuCode=";

        /// <summary>
        /// F10资料
        /// </summary>
        public static String F10_LIST_URL = "F_F10InfoListPage?SecuCode=";

        /// <summary>
        /// 帮助-操作指南
        /// </summary>
        public static String HELPCAOZUO_URL = "F_Help?num=10";

        /// <summary>
        /// 交易提示
        /// </summary>
        public static String STOCK_NOTICE_LIST_URL = "F_HPInfoListPage?SecuCode=";

        /// <summary>
        /// 分钟交易提示
        /// </summary>
        public static String STOCK_NOTICE_TIME_LIST_URL = "F_MLHPInfoList?secuCode=";

        /// <summary>
        /// K线交易提示
        /// </summary>
        public static String STOCK_NOTICE_K_LIST_URL = "F_KLHPInfoList?secuCode=";

        /// <summary>
        /// 逐笔
        /// </summary>
        public static String BARGIN_DETAIL_URL = "F_WP_BargainDetailDataPage?SecuCode=";

        /// <summary>
        /// Message order is fixed: index 0 means the service address is empty, index 1 means the
        /// request timed out.
        /// </summary>
        public static String[] ERROR_CODE_STR = { "请求服务地址为空", "请求网络超时,请重试！" };

        /// <summary>
        /// Readonly, unlike the URL fields above, which are plain static fields and can be
        /// reassigned at runtime. URLs ending in = or ? expect the value appended directly, as
        /// MlineServer does with a stock id. NEWS_INFO_URL has no ? because NewsInfoServer adds its
        /// own query.
        /// </summary>
        public static readonly Double MOVING_SPEED_LIMIT = 50;  //滑动时速度阀值
    }
}
