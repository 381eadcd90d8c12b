/*
 * Shows a quote summary in four text fields, previous close, today's open, total volume and
 * amount, picked from a StockNewPrice by each entry's Chinese label. All updates are marshalled
 * onto the UI thread through the dispatcher, so SetQuotoData can be called from a non-UI thread.
 * When the open is empty, "-" or zero, the fields are reset to dashes and zeros.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using LORVILIA.Code.entity;
using LORVILIA.Code.view;
using LORVILIA.Code.util;
using System.Collections.Generic;

namespace LORVILIA.Code.view.ctrl
{
    public partial class Ctrl_QuoteBest : UserControl
    {
        public Ctrl_QuoteBest()
        {
            InitializeComponent();
        }
        

        public void SetQuotoData(StockNewPrice  stockNewPrice)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                List<StockPriceData> list = stockNewPrice.GetData();

                for (int i = 0; i < list.Count; i++)
                {
                    StockPriceData data = list[i];

                    // Entries with other labels are ignored; the two prices take their colour from
                    // Util.GetColorByID with the entry's colour id, while volume and amount are
                    // set white.
                    switch (data.name)
                    {
                        case "昨收价":
                            this.Close.Text = data.value;
                            this.Close.Foreground = new SolidColorBrush(Util.GetColorByID(data.color));
                            break;
                        case "今开":
                            this.Open.Text = data.value;
                            this.Open.Foreground = new SolidColorBrush(Util.GetColorByID(data.color));
                            break;
                        case "总量":
                            this.Colume.Text =data.value;
                            this.Colume.Foreground = new SolidColorBrush(Colors.White);
                            break;
                        case "金额":
                            this.Amount.Text = data.value;
                            this.Amount.Foreground = new SolidColorBrush(Colors.White);
                            break;
                    }

                }
                //停牌也显示--
                if ((Open.Text != null && Open.Text == "") || Open.Text == "-" || Convert.ToDouble(Open.Text) == 0)
                {
                    Close.Text = "-";
                    Close.Foreground = new SolidColorBrush(Colors.White);
                    Open.Text = "-";
                    Open.Foreground = new SolidColorBrush(Colors.White);
                    Colume.Text = "0";
                    Amount.Text = "0";
                }

            });


        }
    }
    
}
