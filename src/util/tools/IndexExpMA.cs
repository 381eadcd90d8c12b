/*
 * Moving-average helpers over close prices and float arrays. Both calExpMA overloads seed the
 * result with the first value and then apply EMA[i] = (2*x[i] + (period-1)*EMA[i-1]) / (period+1);
 * ccMathMA and ccSSD keep a running window sum of values or of squares, dividing by the points
 * seen so far until the window fills. calc is the same recurrence with a free weight, writing into
 * a caller-supplied array. calExpMA, calSSExpMA and ccMathMA are static; ccSSD, sqrt and calc need
 * an instance.
 */
using System;

using LORVILIA.Code.entity;
using LORVILIA.Code.view.ctrl;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace LORVILIA.Code.util.tools
{
    public class IndexExpMA
    {
        //计算Kline数据的EMA
        public static float[] calExpMA(List<DayData> dayData, int period)
        {
            if(dayData==null||dayData.Count==0)
            {
                return null;
            }
            float[] emaData = new float[dayData.Count];
            
            for (int i = 0; i < dayData.Count; i++)
            {
                if (i == 0)
                {
                    // Close prices are stored as text in closePrice.name and parsed here; text
                    // that is not a number makes float.Parse throw FormatException.
                    emaData[i] = float.Parse(dayData[i].closePrice.name);
                }
                else
                {
                    // Worked example with period 2: closes 10 then 13 give (13*2 + 10*1)/3 = 12.
                    emaData[i] = (float.Parse( dayData[i].closePrice.name) * 2 + emaData[i - 1] * (period - 1)) / (period + 1);                    
                }
            }
            return emaData;

        }
        //计算一般float的EMA
        public static float[] calExpMA(float[] data, int period)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            float[] emaData = new float[data.Length];

            for (int i = 0; i < data.Length; i++)
            {
                if (i == 0)
                {
                    emaData[i] = data[i];
                }
                else
                {
                    emaData[i] = (data[i] * 2 + emaData[i - 1] * (period - 1)) / (period + 1);
                }
            }
            return emaData;

        }

        /// <summary>
        /// Reads data[index] through data[index+period-1], so index+period must not exceed
        /// data.Length; a period of 0 skips the loop and returns 0/0, which is NaN.
        /// </summary>
        public static float calSSExpMA(float[] data, int index, int period)
        {
            float sum = 0;//求和
            float lastSum = 0;//前一日数据的EMA
            // Sums the period values from index and divides by period, and returns the absolute
            // value of the mean.
            for (int i = index; i < index + period; i++)
            {
                sum += data[i];
            }
            lastSum = (Math.Abs(sum)) / period;
            return lastSum;
        }
        
      //处理简单数据的移动平均，计算结果保存在xr中
      public static float[] ccMathMA(float[] data,int period)
        {
            float[] xr = new float[data.Length];
            float sum = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (i < period)
                {
                    sum += data[i];
                    // Until the window is full the mean covers all points so far: data {2,4,6}
                    // with period 2 gives 2, 3, then (12-2)/2 = 5.
                    xr[i] = (float) sum / (i + 1);
                }
                else
                {
                    sum += data[i] - data[i - period];
                    xr[i] = (float) sum / period;
                }
            }
            return xr; 
        }
      
      //处理简单数据的标准方差，计算结果保存在xr中返回
      public float[] ccSSD(float[] data, int period)
      {        
          double dAmount = 0;
          float d;
          float[] xr = new float[data.Length];
          // A period below 1 is raised to 1 so the divisor is never zero.
          if (period < 1)
              period = 1;
          for (int i = 0; i < data.Length; i++)
          {
              if (i < period)
              {
                  d = data[i];
                  dAmount += d * d;
                  // Each value is squared as it stands, so the result is the root mean square of
                  // the window: {3,4} with period 2 gives sqrt((9+16)/2), about 3.54.
                  xr[i] = sqrt(dAmount / (i + 1));
              }
              else
              {
                  d = data[i - period];
                  dAmount -= d * d;
                  d = data[i];
                  dAmount += d * d;
                  xr[i] = sqrt(dAmount / period);
              }
          }
          return xr;
      }
      //求开平方根
      public float sqrt(double source)
      {
          // Zero or negative input returns 0, so a small negative sum left by the subtraction in
          // ccSSD yields 0 instead of NaN.
          if (source <= 0)
              return 0;
          return (float)Math.Sqrt(source);
      }

        //计算指数移动平均
        public bool calc(Kline kline, double[] arResult, int nCount, double nPeriod, double nWeight)
        {
            // With nCount below 1 nothing is written; otherwise arResult needs at least nCount
            // slots and kline.dayDatas at least nCount entries.
            if (nCount < 1)
                return true;
            arResult[0] = double.Parse(kline.dayDatas[0].closePrice.name);
            for (int i = 1; i < nCount; i++)
            {
                // The two weights nWeight/(nPeriod+1) and (nPeriod+1-nWeight)/(nPeriod+1) sum to
                // 1; with nWeight 2 this matches calExpMA, e.g. nPeriod 12 gives 2/13 and 11/13.
                double a = nWeight / (nPeriod + 1);
                arResult[i] = a * double.Parse(kline.dayDatas[i].closePrice.name);
                a = (nPeriod + 1 - nWeight) / (nPeriod + 1);
                arResult[i] = arResult[i] + a * arResult[i - 1];
            }
            return true;
        }

    }



    
}
