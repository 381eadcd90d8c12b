/*
 * Assembles a stock summary control: on load it places a tab control, two quote panels and an
 * Mline chart into their grids, then requests the stock's latest price. The price reply fills both
 * quote panels and then has the chart show, and the tab control is asked to show news for the same
 * stock.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using LORVILIA.Code.view.Ctrl;
using LORVILIA.Code.entity;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.util;
using LORVILIA.Code.config;
using LORVILIA.Code.service.info;
namespace LORVILIA.Code.view.ctrl
{
    public partial class Ctrl_Synthesize : UserControl
    {
        private Ctrl_Tab ctrl_tab;
        private String stockID;
        private Ctrl_Quote ctrl_Quote;
        private Ctrl_QuoteBest ctrl_QuoteBest;
        private Mline mline;
        private double mlineWidth;
        private double mlineHeight;
        private StockNewPriceServer stockNewPriceServer;
        public Ctrl_Synthesize(String stockID,double width,double height)
        {
            InitializeComponent();
            this.stockID = stockID;
            
            // The chart gets three fifths of the width and 35 percent of the height; for 480 by
            // 800 that is 288 by 280.
            mlineWidth = width*3/5;
            mlineHeight = height*3.5/10;
            
            stockNewPriceServer = new StockNewPriceServer(GetNewPriceData);
            
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each grid is cleared before adding, so loading again replaces the parts instead of
            // stacking them.
            InfoGrid.Children.Clear();
            ctrl_tab = new Ctrl_Tab();
            InfoGrid.Children.Add(ctrl_tab);
            
            // 第一部分
            TopGrid.Children.Clear();
            ctrl_Quote = new Ctrl_Quote();
            TopGrid.Children.Add(ctrl_Quote);

            
            // 第二部分
            detailPriceGrid.Children.Clear();
            
            ctrl_QuoteBest = new Ctrl_QuoteBest();
            
            detailPriceGrid.Children.Add(ctrl_QuoteBest);

            // 第三部分
            MlineGrid.Children.Clear();
            mline = new Mline(stockID,mlineWidth, mlineHeight,0);
            MlineGrid.Children.Add(mline);
            // The request is sent only after all parts exist, since the reply writes into the
            // quote panels and the chart.
            Show();
            ctrl_tab.ShowTabNews(stockID);

        }


        public void  Show()
        {
            // No request is made without a stock id.
            if (stockID != null)
            {
                stockNewPriceServer.Run(stockID);                
            }
        }
        
        private void GetNewPriceData(StockNewPrice infoList)
        {
            ctrl_Quote.SetQuotoData(infoList,false);
            ctrl_QuoteBest.SetQuotoData(infoList);
            
            mline.Show();
        }
    }
}
