/*
 * Stock detail control that puts a quote header, a trade-detail panel and a minute-line chart for
 * one stock ID together. The constructor sizes the chart and creates three servers, each bound to
 * a callback. Loaded rebuilds the three child controls and calls Show, which starts all three
 * requests. The price callback fills the header and the panel and then redraws the chart, while
 * the order-book and trade lists go to the panel. The callbacks use the child controls, so Show
 * must not run before Loaded has created them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LORVILIA.Code.entity;
using LORVILIA.Code.service.stock;

namespace LORVILIA.Code.view.ctrl
{
    public partial class Ctrl_MLinePage : UserControl
    {
        private Ctrl_Quote ctrl_Quote;
        private String stockID;
        private StockNewPriceServer stockNewPriceServer;
        private BSPriceAmtServer bsPriceAmtServer;
        private BargainDetailServer bargainDetailServer;
        private double mlineWidth, mlineHeight;
        public Mline mline;


        public Boolean isTmp;
        /// <summary>
        /// 成交明细
        /// </summary>
        private Ctrl_Particular ctrl_Particular;
        /// <summary>
        /// stockID:sh000001
        /// isTmp竖屏跳转为true 图表横屏跳转为false
        /// </summary>
        /// <param name="stockID">股票代码</param>
        /// <param name="isTmp">判断屏幕的方向</param>
        public Ctrl_MLinePage(String stockID,double width,double height,Boolean isTmp)
        {
            InitializeComponent();
            this.stockID = stockID;

            this.isTmp = isTmp;


            // The chart takes three fifths of the width and 85% of the height; for example,
            // 800×480 gives 480×408.
            mlineWidth = width * 3 / 5;
            mlineHeight = height*8.5 / 10;
            stockNewPriceServer = new StockNewPriceServer(GetNewPriceData);
            bsPriceAmtServer = new BSPriceAmtServer(GetNewPanKouData);
            bargainDetailServer = new BargainDetailServer(GetNewBaoJiaData);


        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TopGrid.Children.Clear();
            ctrl_Quote = new Ctrl_Quote();
            TopGrid.Children.Add(ctrl_Quote);

            detailPriceGrid.Children.Clear();
            ctrl_Particular = new Ctrl_Particular();

            ctrl_Particular.IsZhishu(isTmp);

            detailPriceGrid.Children.Add(ctrl_Particular);


            MlineGrid.Children.Clear();
            mline = new Mline(stockID, mlineWidth, mlineHeight, 1);
            MlineGrid.Children.Add(mline);

            Show();

        }
        public void Show()
        {
            
          
            // With no stock ID no request is made and the children stay empty.
            if (stockID != null)
            {
                stockNewPriceServer.Run(stockID);
                bsPriceAmtServer.Run(stockID);
                bargainDetailServer.Run(stockID);
            }

        }

        /// <summary>
        /// 获得股票报价数据
        /// </summary>
        /// <param name="infoList"></param>
        private void GetNewBaoJiaData(List<BargainDetailObj> infoList)
        {
            ctrl_Particular.SetMingxiData(infoList);
        }

        private void GetNewPriceData(StockNewPrice infoList)
        {
            ctrl_Quote.SetQuotoData(infoList, false);
            ctrl_Particular.SetQuotoData(infoList);
            // The chart is redrawn only after a price update, not after the other two responses.
            mline.Show();
        }
        private void GetNewPanKouData(List<MinuteDataColor> bsList)
        {
            ctrl_Particular.SetPankouData(bsList);
        }

        public void SetMouseMove(Point p)
        {
            // Ignored until Loaded has created the chart.
            if (mline != null)
                mline.SetOnMoseMove(p);
        }


    }
}
