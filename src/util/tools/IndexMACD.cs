/*
 * Computes MACD indicator series from a list of DayData and a symmetric vertical range for drawing
 * them. getMACD calls getDEA, which calls getDIF, so each getter recomputes the whole chain and
 * stores DIF, DEA and MACD in the public fields. calculate runs that chain and then fills KD.
 */
using System;
using System.Collections.Generic;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.util.tools
{
    public class IndexMACD
    {
        private List<DayData> data;
        public float[] DIF;
        public float[] DEA;
        public float[] MACD ;
        /// <summary>
        /// Filled only by calculate, with the top value, the zero line and the bottom value.
        /// </summary>
        public float[] KD = new float[3];//液晶屏最大值最小值
        //data是后台传过来的值
        public IndexMACD(List<DayData> data)
        {
            this.data = data;
        }
        public void calculate()
        {
            getMACD();
            // Starting both bounds at 0 keeps zero inside the range even when every value has the
            // same sign.
            float max = 0;
            float min = 0;
            for (int i = 0; i < MACD.Length; i++)
            {
                if (MACD[i] > max) { max = MACD[i]; }
                if (DIF[i] > max) { max = DIF[i]; }
                if (DEA[i] > max) { max = DEA[i]; }

                if (MACD[i] < min) { min = MACD[i]; }
                if (DIF[i] < min) { min = DIF[i]; }
                if (DEA[i] < min) { min = DEA[i]; }
            }
            // The larger magnitude sets both ends. With max 3 and min -5, KD becomes 5, 0, -5.
            if (Math.Abs(max) > Math.Abs(min))
            {
                KD[0] = Math.Abs(max);
                KD[1] = 0;
                KD[2] = -Math.Abs(max);
            }
            else
            {
                KD[0] = Math.Abs(min);
                KD[1] = 0;
                KD[2] = -Math.Abs(min);
            }
        }
        public float[] getDIF()
        {
            if (data == null || data.Count == 0)
            {
                return null;
            }

            float[] DIF = new float[data.Count];
            float[] EMA12 =IndexExpMA.calExpMA(data, 12);
            float[] EMA26 = IndexExpMA.calExpMA(data, 26);

            for (int i = 0; i < DIF.Length; i++)
            {
                DIF[i] = EMA12[i] - EMA26[i];
            }
            this.DIF = DIF;
            return DIF;
        }

        public float[] getDEA()
        {
            this.getDIF();
            float[] DEA = IndexExpMA.calExpMA(this.DIF, 9);
            this.DEA =DEA;
            return DEA;
        }

        public float[] getMACD()
        {
            this.getDEA();
            float[] MACD = new float[data.Count];
            for (int i = 0; i < MACD.Length; i++ )
            {
                // Example: DIF 0.5 and DEA 0.3 give a bar of 0.4.
                MACD[i] = (this.DIF[i] - this.DEA[i]) * 2;
            }
            this.MACD = MACD;
            return MACD;
        }
    }
}
