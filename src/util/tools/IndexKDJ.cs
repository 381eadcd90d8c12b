/*
 * Computes KDJ oscillator series from daily prices, which are parsed from strings. calculate runs
 * getKz, getDz and getJz. getDz calls getKz, and getJz calls both; getKz in turn calls getRsv, so
 * each method can be called on its own. RSV places each close between the highest high and the
 * lowest low of the last nine days. K and D are running averages that start at 50 and give one
 * third weight to the new value. J is 3K − 2D clipped to the range 0 to 100.
 */
using System;
using System.Collections.Generic;
using LORVILIA.Code.entity;

namespace LORVILIA.Code.util.tools
{
    public class IndexKDJ
    {
        private List<DayData> data;
        public float[] Rsv;
        public float[] Kz;
        public float[] Dz;
        public float[] Jz;
        /// <summary>
        /// calculate fills this with 100, 50 and 0.
        /// </summary>
        public float[] KD = new Single[3];

        public IndexKDJ(List<DayData> data)
        {
            this.data = data;
        }

        public void calculate()
        {
            getKz();
            getDz();
            getJz();
            Single Max = 0, Min = 0;
            for (int i = 0; i < data.Count; i++)
            {
                if (Kz[i] > Max)
                {
                    Max = Kz[i];
                }
                if (Dz[i] > Max)
                {
                    Max = Dz[i];
                }
                if (Jz[i] > Max)
                {
                    Max = Jz[i];
                }

                if (Kz[i] < Min)
                {
                    Min = Kz[i];
                }
                if (Dz[i] < Min)
                {
                    Min = Dz[i];
                }
                if (Jz[i] < Min)
                {
                    Min = Jz[i];
                }
            }
            KD[0] = 100f;
            KD[1] = 50f;
            KD[2] = 0f;
        }

        //求RSV的值
        public Single[] getRsv()
        {
            Single Max = 0, Min = 0;
            Rsv = new Single[data.Count];
            Single Curr = 0;
            // At least one day is needed; with empty data this assignment throws.
            Rsv[0] = 50;
            for (int i = 0; i < data.Count; i++)
            {
                Curr = Single.Parse(data[i].closePrice.name);
                Max = MaxPrice(data, i, 9);
                Min = MinPrice(data, i, 9);
                // A flat window, where the highest equals the lowest, gives 50 instead of dividing
                // by zero.
                if (Max == Min)
                {
                    Rsv[i] = 50;
                }
                else
                {
                    // For a close of 11 with low 10 and high 14, RSV is (11 − 10) / 4 × 100 = 25.
                    Rsv[i] = (Curr - Min) / (Max - Min) * 100f;
                }
            }
            return Rsv;
        }

        //求K值
        public Single[] getKz()
        {
            getRsv();
            Kz = new Single[data.Count];
            Kz[0] = 50;
            for (int i = 0; i < Kz.Length; i++)
            {
                if (i == 0)
                {
                    Kz[i] = 50;
                    continue;
                }
                // For RSV 80 and a previous K of 50, K is (80 + 100) / 3 = 60.
                Kz[i] = (Rsv[i] + 2 * Kz[i - 1]) / 3f;
            }
            return Kz;
        }
        //求D值
        public Single[] getDz()
        {
            getKz();
            Dz = new Single[data.Count];
            Dz[0] = 50;
            for (int i = 1; i < Dz.Length; i++)
            {
                // D smooths K in the same way: K 60 and a previous D of 50 give 160 / 3 ≈ 53.33.
                Dz[i] = (Kz[i] + 2 * Dz[i - 1]) / 3f;
            }
            return Dz;
        }
        //求J值
        public Single[] getJz()
        {
            getKz();
            getDz();
            Jz = new Single[data.Count];
            Jz[0] = 50;
            for (int i = 1; i < Jz.Length; i++)
            {
                // With K 60 and D 53.33, J is 180 − 106.67 ≈ 73.33. Values outside 0 to 100 are
                // clipped to the nearest bound.
                Jz[i] = 3 * Kz[i] - 2 * Dz[i];
                if (Jz[i] > 100f)
                {
                    Jz[i] = 100f;
                }
                if (Jz[i] < 0f)
                {
                    Jz[i] = 0f;
                }
            }
            return Jz;
        }

        //求period周期内的最高价
        public Single MaxPrice(List<DayData> data, int index, int period)
        {
            int fIndex = 0;
            // The window start is clamped to 0, so early days use fewer than period days. Index 3
            // with period 9 covers days 0 to 3, and index 10 covers days 2 to 10.
            fIndex = (index - period + 1 < 0 ? 0 : index - period + 1);
            // The running maximum is seeded with the first day in the window, so no sentinel value
            // is needed.
            Single max = Single.Parse(data[fIndex].highPrice.name);
            for (int i = fIndex; i < index + 1; i++)
            {
                if (max < Single.Parse(data[i].highPrice.name))
                {
                    max = Single.Parse(data[i].highPrice.name);
                }
            }
            return max;
        }
        //求period周期内的最低价
        public Single MinPrice(List<DayData> data, int index, int period)
        {
            int fIndex = 0;
            fIndex = (index - period + 1 < 0 ? 0 : index - period + 1);
            // The running minimum is seeded with the first day's low in the window. It then takes
            // the lowest low up to and including index.
            Single min = Single.Parse(data[fIndex].lowPrice.name);
            for (int i = fIndex; i < index + 1; i++)
            {
                if (min > Single.Parse(data[i].lowPrice.name))
                {
                    min = Single.Parse(data[i].lowPrice.name);
                }
            }
            return min;
        }
    }
}
