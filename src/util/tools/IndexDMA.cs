/*
 * Computes the DMA indicator for a list of daily records. DIF is the 10-period exponential average
 * minus the 50-period one, both from IndexExpMA.calExpMA, and AMA is a 10-period exponential
 * average of DIF. calculate runs both and stores in KD the largest and the smallest value across
 * the two series.
 */
using System.Collections.Generic;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.util.tools
{
    public class IndexDMA
    {
        List<DayData> data;
        public float[] DIF;
        public float[] AMA;
        public float[] KD = new float[2];

        public IndexDMA(List<DayData> data)
        {
            this.data = data;

        }
        public void calculate()
        {
            getDIF();
            getAMA();
            // Both bounds start at zero, so the range always includes zero; if DIF and AMA all lie
            // between 0.2 and 0.8, KD becomes [0.8, 0].
            float max = 0;
            float min = 0;
            for (int i = 0; i < data.Count; i++)
            {
                if (DIF[i] > max)
                {
                    max = DIF[i];
                }
                if (AMA[i] > max)
                {
                    max = AMA[i];
                }
                if (DIF[i] < min)
                {
                    min = DIF[i];
                }
                if (AMA[i] < min)
                {
                    min = AMA[i];
                }
            }
            KD[0] = max;
            KD[1] = min;
        }
        /// <summary>
        /// 1.首先通过收盘价计算MA10与MA50，然后用MA10减去MA50得到DIF
        ///
        //2.接下0去要算的是DIF的10日移动平均线AMA
        /// </summary>
        public float[] getDIF()
        {
            if (data == null || data.Count == 0)
                return null;

            DIF = new float[data.Count];


            float[] EMA10 = IndexExpMA.calExpMA(data, 10);
            float[] EMA50 =IndexExpMA.calExpMA(data, 50);

            for (int i = 0; i < data.Count; i++)
            {
                DIF[i] = EMA10[i] - EMA50[i];
            }

            return DIF;

        }
        public float[] getAMA()
        {

             // Recomputes DIF so that AMA can be requested on its own.
             getDIF();

            AMA = new float[data.Count];

            AMA = IndexExpMA.calExpMA(DIF,10);

          
            return AMA;
        }
    }
}
