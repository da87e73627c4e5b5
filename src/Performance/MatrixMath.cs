using IxviDor.Atomics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace IxviDor.Performance
{
    /// <summary>
    /// An implementation turns one neighbourhood histogram into one number; Clone gives each caller
    /// its own instance.
    /// </summary>
    public interface IStatsProcessor
    {
        float ProcessSingleValue(Dictionary<byte, int> dict);

        IStatsProcessor Clone();
    }

    /// <summary>
    /// A bunch of performance critical code
    /// </summary>
    public class MatrixMath
    {
        /// <summary>
        /// Builds the histogram of the values in the neighborhood of the given coordinate
        /// </summary>
        public static Dictionary<byte, int> GetNeighborhoodStats(Array src, ValueType coord, int radius)
        {
            return NativeMath.GetNeighborhoodStats(src, coord, radius);
        }

        /// <summary>
        /// Applies the <see cref="IStatsProcessor"/> on each neighborhood for each of the points
        /// </summary>
        public static float[,] CalculateLocalStats(byte[,] data, float[,] points, int radius, IStatsProcessor procObj)
        {
            // points is a mask of the data's shape: a cell above 0 marks a point, and the result
            // holds the point's value in the same cell, 0 elsewhere.
            float[,] result = new float[points.GetLength(0), points.GetLength(1)];
            for (int i = 0; i < points.GetLength(0); i++)
                for (int j = 0; j < points.GetLength(1); j++)
                {
                    if (points[i, j] <= 0)
                        continue;

                    // calculate a histogram
                    var dict = MatrixMath.GetNeighborhoodStats(data, new Point(j, i), radius);

                    // process the histogram to calculate stats
                    result[i, j] = procObj.ProcessSingleValue(dict);
                }

            return result;
        }

        /// <summary>
        /// Applies the <see cref="IStatsProcessor"/> on every neighborhood for every pixel
        /// </summary>
        public static float[,] CalculateLocalStats(byte[,] data, int radius, IStatsProcessor procObj)
        {
            // Output has the same shape as the input, one value per pixel.
            float[,] result = new float[data.GetLength(0), data.GetLength(1)];

            for (int i = 0; i < data.GetLength(0); i++)
                for (int j = 0; j < data.GetLength(1); j++)
                {
                    // calculate a histogram
                    var dict = MatrixMath.GetNeighborhoodStats(data, new Point(j, i), radius);

                    // process the histogram to calculate stats
                    result[i, j] = procObj.ProcessSingleValue(dict);
                }

            return result;
        }

        /// <summary>
        /// Normalises the matrix m in place to the range [0, 1]
        /// </summary>
        public static void NormalizeSelf(Array m)
        {
            // Only float[,] arrays work here, since the values are read and written through that
            // cast.
            int rows = m.GetLength(0);
            int cols = m.GetLength(1);

            // The whole array is scanned twice to find the range. For values 2 to 6, the value 4
            // maps to (4 - 2) / (6 - 2) = 0.5.
            float omax = m.Cast<float>().Max();
            float omin = m.Cast<float>().Min();

            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    ((float[,])m)[i, j] = (((float[,])m)[i, j] - omin) / (omax > omin ? omax - omin : 1);
        }

        /// <summary>
        /// Finds the index of the minimum element
        /// </summary>
        public static Point IndexOfMin(float[,] data)
        {
            // Min on an empty array throws, so this default is returned only if no element
            // compares equal to the minimum.
            Point pt = new Point();

            var min = data.Cast<float>().Min();

            for (int i = 0; i < data.GetLength(0); i++)
                for (int j = 0; j < data.GetLength(1); j++)
                {
                    // The first match in row-major order wins, so ties go to the lowest row and
                    // then the lowest column. The result holds the column as X and the row as Y.
                    if (min == data[i, j])
                        return new Point(j, i);
                }

            return pt;
        }
    }
}
