/*
 * Computes the DMI indicator series from daily high, low and close prices, which are parsed from
 * strings. calcuate runs getPDI, getMDI, getADX and getADXR. Each method first calls the steps it
 * depends on (getMTR runs getTR, and getPDI and getMDI run getMTR and getDM), so any one can be
 * called on its own. The public arrays always hold the latest results. IndexExpMA.ccMathMA smooths
 * TR and DM with N = 14 and ADX and ADXR with M = 6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVILIA.Code.entity;
using System.Windows.Controls;

namespace LORVILIA.Code.util.tools
{
    public class IndexDMI
    {
        private List<DayData> data;
        public Single[] arTR;
        public Single[] arMTR;
        public Single[] arDMP;
        public Single[] arDMM;
        public Single[] PDI;
        public Single[] MDI;
        public Single[] ADX;
        public Single[] ADXR;
        private int M = 6;
        private int N = 14;
        /// <summary>
        /// calcuate fills this with 100 and 0.
        /// </summary>
        public Single[] KD = new Single[2];

        public IndexDMI(List<DayData> data)
        {
            this.data = data;
        }

        public void calcuate()
        {
            getPDI();
            getMDI();
            getADX();
            getADXR();
            KD[0] = 100;
            KD[1] = 0;
        }
        //求真实波幅
        public void getTR()
        {
            // At least one day is needed; with empty data the read of data[0] below throws.
            arTR = new Single[data.Count];
            Single[] result = new Single[arTR.Length];
            Single a, b, c;
            // Day 0 has no previous close, so its range is high minus low of that same day.
            result[0] = Single.Parse(data[0].highPrice.name) - Single.Parse(data[0].lowPrice.name);

            for (int i = 1; i < data.Count; i++)
            {
                // The range is the largest of three differences. For high 12, low 10 and previous
                // close 9: a = 2, b = 3, c = 1, so the result is 3.
                a = Math.Abs(Single.Parse(data[i].highPrice.name) - Single.Parse(data[i].lowPrice.name));
                b = Math.Abs(Single.Parse(data[i].highPrice.name) - Single.Parse(data[i - 1].closePrice.name));
                c = Math.Abs(Math.Abs(Single.Parse(data[i - 1].closePrice.name)) - Math.Abs(Single.Parse(data[i].lowPrice.name)));
                a = Math.Max(a, b);
                result[i] = Math.Max(a, c);
            }
            arTR = result;
        }
        //求TR的指数移动平均
        public void getMTR()
        {
            getTR();
            arMTR = IndexExpMA.ccMathMA(arTR, N);
        }
        //求方向移动值的平均
        public void getDM()
        {
            // These arrays start zeroed, so day 0 keeps 0 for both directional moves.
            Single[] r1 = new Single[data.Count];
            Single[] r2 = new Single[data.Count];
            arDMP = new Single[data.Count];
            arDMM = new Single[data.Count];
            arDMP[0] = arDMM[0] = 0f;
            Single val1;
            Single val2;
            for (int i = 1; i < data.Count; i++)
            {
                val1 = Single.Parse(data[i].highPrice.name) - Single.Parse(data[i - 1].highPrice.name);
                val2 = Single.Parse(data[i - 1].lowPrice.name) - Single.Parse(data[i].lowPrice.name);
                // A move counts only when it is positive and larger than the opposite move. For
                // high 12 over 11 and low 10.5 over 10, val1 = 1 and val2 = -0.5, giving r1 = 1
                // and r2 = 0. Equal moves give 0 to both.
                if (val1 > 0f && val1 > val2)
                {
                    r1[i] = val1;
                }
                else
                {
                    r1[i] = 0;
                }
                if (val2 > 0f && val2 > val1)
                {
                    r2[i] = val2;
                }
                else
                {
                    r2[i] = 0;
                }
            }
            arDMP = IndexExpMA.ccMathMA(r1, N);
            arDMM = IndexExpMA.ccMathMA(r2, N);
        }
        //求PDI      
        public void getPDI()
        {
            getMTR();
            getDM();
            PDI = new Single[data.Count];
            // Day 0 is computed as MDI below computes it.
            for (int i = 0; i < data.Count; i++)
            {
                // A zero average range gives 100 instead of dividing by zero.
                if (arMTR[i] == 0f)
                {
                    PDI[i] = 100f;
                    continue;
                }
                PDI[i] = arDMP[i] * 100f / arMTR[i];
            }
        }
        //求MDI
        public void getMDI()
        {
            getMTR();
            getDM();
            MDI = new Single[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                if (arMTR[i] == 0f)
                {
                    MDI[i] = 100f;
                    continue;
                }
                MDI[i] = arDMM[i] * 100f / arMTR[i];
            }
        }
        //求ADX
        public void getADX()
        {
            getPDI();
            getMDI();
            Single[] temp = new Single[data.Count];
            ADX = new Single[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                // When both are zero the value is set to 0 to avoid 0/0. Otherwise MDI 20 and PDI
                // 30 give 10 / 50 × 100 = 20.
                if (MDI[i] == 0f && PDI[i] == 0f)
                {
                    temp[i] = 0f;
                }
                else
                {
                    temp[i] = Math.Abs(MDI[i] - PDI[i]) / (MDI[i] + PDI[i]) * 100f;
                }
            }
            ADX = IndexExpMA.ccMathMA(temp, M);
        }
        //评估ADX 
        public void getADXR()
        {
            getADX();
            ADXR = new Single[data.Count];
            // ADXR is the ccMathMA of ADX with period M.
            ADXR = IndexExpMA.ccMathMA(ADX, M);
        }
    }
}
