using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxviDor.Performance
{
    /// <summary>
    /// Neighbourhood histograms and the statistics taken from them.
    /// </summary>
    public class NativeMath
    {
        /// <summary>
        /// Histogram of the byte table's values in the (2 * radius + 1) square window around the
        /// Point coord (X column, Y row), clipped to the table.
        /// </summary>
        public static Dictionary<byte, int> GetNeighborhoodStats(Array src, ValueType coord, int radius)
        {
            byte[,] table = (byte[,])src;
            Point pt = (Point)coord;
            Dictionary<byte, int> hist = new Dictionary<byte, int>();
            int top = Math.Max(pt.Y - radius, 0);
            int bottom = Math.Min(pt.Y + radius, table.GetLength(0) - 1);
            int left = Math.Max(pt.X - radius, 0);
            int right = Math.Min(pt.X + radius, table.GetLength(1) - 1);
            for (int i = top; i <= bottom; i++)
                for (int j = left; j <= right; j++)
                {
                    int count;
                    hist.TryGetValue(table[i, j], out count);
                    hist[table[i, j]] = count + 1;
                }
            return hist;
        }

        public static float Mean(Dictionary<byte, int> hist)
        {
            double sum = 0;
            int count = 0;
            foreach (KeyValuePair<byte, int> pair in hist)
            {
                sum += pair.Key * pair.Value;
                count += pair.Value;
            }
            return (float)(sum / count);
        }

        /// <summary>
        /// The mean squared deviation of the values from mean.
        /// </summary>
        public static float Variance(Dictionary<byte, int> hist, float mean)
        {
            double sum = 0;
            int count = 0;
            foreach (KeyValuePair<byte, int> pair in hist)
            {
                sum += (pair.Key - mean) * (pair.Key - mean) * pair.Value;
                count += pair.Value;
            }
            return (float)(sum / count);
        }

        /// <summary>
        /// Shannon entropy, in nats, of the distribution the counts give.
        /// </summary>
        public static float Entropy(IEnumerable<int> counts)
        {
            double total = 0;
            foreach (int c in counts)
                total += c;
            double entropy = 0;
            foreach (int c in counts)
                if (c > 0)
                    entropy -= c / total * Math.Log(c / total);
            return (float)entropy;
        }
    }
}
