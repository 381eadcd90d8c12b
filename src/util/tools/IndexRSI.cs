/*
 * Computes RSI values from the closing prices of a list of DayData. getRSI splits each day's
 * change into an up part and a down part, and getArray smooths each part with weight 2/(period+1).
 * It then gives RSI = AU / (AU + AD) × 100 for each day. calculate runs this for periods 6, 12 and
 * 24 and keeps each returned array. The public work arrays are replaced on every getRSI call, so
 * after calculate AU, AD and RSI hold the period-24 values.
 */
using System.Collections.Generic;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.util.tools
{
    /// <summary>
    /// RSI指标
    /// </summary>
    public class IndexRSI
    {
        private List<DayData> data;
        public float[] KD = new float[2];
        public float[] AU;
        public float[] A_up;
        public float[] AD;
        public float[] A_down;
        public float[] RSI;
        public float[] rsi6;
        public float[] rsi12;
        public float[] rsi24;


        public IndexRSI(List<DayData> data)
        {
            this.data = data;
            KD[0] = 100;
            KD[1] = 0;
        }

        public void calculate()
        {
            rsi6 = getRSI(6);
            rsi12 = getRSI(12);
            rsi24 = getRSI(24);
        }

        /// <summary>
        /// 获取RSI
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public float[] getRSI(int period)
        {
            A_up = new float[data.Count];
            AU = new float[data.Count];
            A_down = new float[data.Count];
            AD = new float[data.Count];

            // The first day has no previous close, so both parts start at half the first close;
            // for a close of 10 they are 5 and 5, giving RSI 50 on day 0. The list needs at least
            // one day, and every closePrice.name must parse as a float.
            A_up[0] = A_down[0] = (float.Parse(data[0].closePrice.name) / 2);
            for (int i = 1; i < data.Count; i++)
            {
                float temp;
                // Closes 10 then 10.5 give up 0.5 and down 0; a flat day takes the else branch
                // with both parts 0.
                if ((temp = (float.Parse(data[i].closePrice.name) - float.Parse(data[i - 1].closePrice.name))) > 0)
                {
                    A_up[i] = temp;
                    A_down[i] = 0;
                }
                else
                {
                    A_up[i] = 0;
                    A_down[i] = -temp;
                }
            }

            getArray(A_up, AU, period, 2);
            getArray(A_down, AD, period, 2);
            RSI = new float[data.Count];

            for (int i = 0; i < data.Count; i++)
            {
                // With no movement in either smoothed part, the RSI is set to the midpoint 50
                // rather than dividing by zero.
                if (AD[i] + AU[i] == 0)
                {
                    if(AU[i]==0)
                    {
                        RSI[i] = (float)50.00;
                    }else
                    {
                        RSI[i] = 100;
                    }
                    
                }else
                {
                    // For example, AU 0.3 and AD 0.1 give 0.3 / 0.4 × 100 = 75.
                    RSI[i] = AU[i] / (AD[i] + AU[i]) * 100;
                }
            }
            return RSI;
        }

        /// <summary>
        /// The parameters hide the fields of the same name and the result is written into the array
        /// passed as AU. The loop runs to data.Count, so both arrays must be at least that long.
        /// With period 6 and weight 2, each value is 2/7 of today's part plus 5/7 of the previous
        /// value; for a previous value of 1 and today's 0.5 that is 0.143 + 0.714 ≈ 0.857.
        /// </summary>
        public void getArray(float[] A_up, float[] AU, int period, float nSmmothIndex)
        {
            AU[0] = A_up[0];
            for (int i = 1; i < data.Count; i++)
            {
                double nTemp = nSmmothIndex / (period + 1);
                AU[i] = (float)nTemp * A_up[i];
                nTemp = (period + 1 - nSmmothIndex) / (period + 1);
                AU[i] = AU[i] + (float)nTemp * AU[i - 1];
            }

        }
    }
}
