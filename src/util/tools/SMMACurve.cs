/*
 * Computes a per-point average line over up to 670 prices. ccMathMA(true) fills SMMA with a
 * cumulative volume-weighted average and ccMathMA(false) with a simple moving average over Period.
 * Callers fill Price, Volume and Count first and read SMMA afterwards.
 */
namespace LORVILIA.Code.util.tools
{
    public class SMMACurve
    {
        private static readonly int MAX_DATA_COUNT = 670;
        private int Period;
        /// <summary>
        /// Number of valid points in Price and Volume; it must not exceed 670, the array length.
        /// </summary>
        public int Count;
        public double[] Price = new double[MAX_DATA_COUNT];
        public double[] Volume = new double[MAX_DATA_COUNT];
        public double[] SMMA = new double[MAX_DATA_COUNT];

        public SMMACurve()
        { }
        public SMMACurve(int nPeriod)
        {
            Period = nPeriod;
        }

        public bool ccMathMA(bool isMline)
        {
            double Sum = 0;
            if (isMline == true)
            {
                // Each SMMA[i] weights Price[0..i] by Volume, and the division by 100 cancels in
                // the ratio; where the volumes up to i sum to zero, Price[i] itself is used.
                for (int i = 0; i < Count; i++)
                {
                    Sum = 0;
                    double SumVol = 0;
                    for (int j = 0; j <= i; j++)
                    {
                        double dVol = Volume[j] / 100;
                        double pPrice = Price[j];
                        Sum += pPrice * dVol;
                        SumVol += dVol;
                    }
                    if (SumVol != 0)
                        SMMA[i] = Sum / SumVol;
                    else
                        SMMA[i] = Price[i];
                }
            }
            else
            {
                // Too few points: SMMA is set to null, so callers must check it; a later call with
                // enough points makes it again.
                if (Count < Period)
                {
                    this.SMMA = null;
                    return true;
                }
                if (this.SMMA == null)
                {
                    this.SMMA = new double[MAX_DATA_COUNT];
                }
                // Until a full window exists, SMMA[i] is the mean of the points so far; with
                // Period 3 and prices 1, 2, 3, 4 this gives 1, 1.5, 2, and the window step below
                // then gives 3.
                for (int i = 0; i < (Period < Count ? Period : Count); i++)
                {
                    Sum += Price[i];
                    this.SMMA[i] = Sum / (i + 1);
                }
                for (int i = Period; i < Count; i++)
                {
                    Sum += Price[i] - Price[i - Period];
                    this.SMMA[i] = Sum / Period;
                }
            }
            return true;
        }
    }
}
