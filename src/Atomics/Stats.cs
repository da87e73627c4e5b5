using System;
using System.Globalization;

namespace IxviDor.Atomics
{
    /// <summary>
    /// Summary figures of a set of values. A Stats made with no values has a count and every
    /// figure of 0.
    /// </summary>
    public class Stats
    {
        private int count;
        private float stdDev;
        private float min;
        private float max;

        public float Mean { get; private set; }

        public Stats()
        {
        }

        internal Stats(float[] values)
        {
            count = values.Length;
            if (count == 0)
                return;
            double sum = 0;
            min = float.MaxValue;
            max = float.MinValue;
            foreach (float v in values)
            {
                sum += v;
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            double mean = sum / count;
            double sqSum = 0;
            foreach (float v in values)
                sqSum += (v - mean) * (v - mean);
            Mean = (float)mean;
            stdDev = (float)Math.Sqrt(sqSum / count);
        }

        /// <summary>
        /// Count, mean, standard deviation, minimum and maximum, separated by tabs.
        /// </summary>
        public string GetStatsString()
        {
            return String.Join("\t", count.ToString(CultureInfo.InvariantCulture),
                Mean.ToString(CultureInfo.InvariantCulture), stdDev.ToString(CultureInfo.InvariantCulture),
                min.ToString(CultureInfo.InvariantCulture), max.ToString(CultureInfo.InvariantCulture));
        }
    }
}
