using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxviDor.Atomics
{
    /// <summary>
    /// Helpers on two-dimensional tables indexed [row, column].
    /// </summary>
    public class MatrixMath
    {
        public static List<T[]> ConvertToRowsList<T>(T[,] table)
        {
            List<T[]> rows = new List<T[]>();
            for (int i = 0; i < table.GetLength(0); i++)
                rows.Add(GetRow(table, i));
            return rows;
        }

        /// <summary>
        /// One table row per list entry; the width is that of the first entry.
        /// </summary>
        public static float[,] CreateFromRowsList(List<float[]> rows)
        {
            int cols = rows.Count > 0 ? rows[0].Length : 0;
            float[,] table = new float[rows.Count, cols];
            for (int i = 0; i < rows.Count; i++)
                for (int j = 0; j < cols; j++)
                    table[i, j] = rows[i][j];
            return table;
        }

        public static List<float[]> ConvertToColumnsList(float[,] table)
        {
            int rows = table.GetLength(0);
            List<float[]> columns = new List<float[]>();
            for (int j = 0; j < table.GetLength(1); j++)
            {
                float[] column = new float[rows];
                for (int i = 0; i < rows; i++)
                    column[i] = table[i, j];
                columns.Add(column);
            }
            return columns;
        }

        public static T[] GetRow<T>(T[,] table, int row)
        {
            T[] res = new T[table.GetLength(1)];
            for (int j = 0; j < res.Length; j++)
                res[j] = table[row, j];
            return res;
        }

        /// <summary>
        /// A rows x cols mask holding value at each point (X is the column, Y the row) and the
        /// default value elsewhere.
        /// </summary>
        public static T[,] CreateFromPoints<T>(int rows, int cols, List<Point> points, T value)
        {
            T[,] res = new T[rows, cols];
            foreach (Point pt in points)
                res[pt.Y, pt.X] = value;
            return res;
        }

        /// <summary>
        /// Pads the table with rows rows above and below and cols columns left and right, each
        /// padding cell repeating the nearest cell of the table.
        /// </summary>
        public static float[,] CreateBorders(float[,] table, int rows, int cols)
        {
            int height = table.GetLength(0);
            int width = table.GetLength(1);
            float[,] res = new float[height + 2 * rows, width + 2 * cols];
            for (int i = 0; i < res.GetLength(0); i++)
                for (int j = 0; j < res.GetLength(1); j++)
                {
                    int si = Math.Min(Math.Max(i - rows, 0), height - 1);
                    int sj = Math.Min(Math.Max(j - cols, 0), width - 1);
                    res[i, j] = table[si, sj];
                }
            return res;
        }

        public static float[,] Mul(float[,] table, float factor)
        {
            float[,] res = new float[table.GetLength(0), table.GetLength(1)];
            for (int i = 0; i < table.GetLength(0); i++)
                for (int j = 0; j < table.GetLength(1); j++)
                    res[i, j] = table[i, j] * factor;
            return res;
        }

        public static float Sum(float[,] table)
        {
            float sum = 0;
            foreach (float v in table)
                sum += v;
            return sum;
        }

        /// <summary>
        /// Keeps the values where the mask is above 0 and sets the others to 0.
        /// </summary>
        public static float[,] PointsFilter(float[,] values, float[,] mask)
        {
            float[,] res = new float[values.GetLength(0), values.GetLength(1)];
            for (int i = 0; i < values.GetLength(0); i++)
                for (int j = 0; j < values.GetLength(1); j++)
                    if (mask[i, j] > 0)
                        res[i, j] = values[i, j];
            return res;
        }

        /// <summary>
        /// Distance between two tables of feature rows whose row counts may differ: for each row
        /// of one table the Euclidean distance to the nearest row of the other, averaged over the
        /// rows, and the two directions averaged. It is 0 for equal tables and symmetric.
        /// </summary>
        public static float TableDistance(float[,] a, float[,] b)
        {
            return 0.5f * (MeanNearestRowDistance(a, b) + MeanNearestRowDistance(b, a));
        }

        private static float MeanNearestRowDistance(float[,] from, float[,] to)
        {
            int cols = Math.Min(from.GetLength(1), to.GetLength(1));
            double sum = 0;
            for (int i = 0; i < from.GetLength(0); i++)
            {
                double nearest = double.MaxValue;
                for (int k = 0; k < to.GetLength(0); k++)
                {
                    double d = 0;
                    for (int j = 0; j < cols && d < nearest; j++)
                        d += (from[i, j] - to[k, j]) * (from[i, j] - to[k, j]);
                    nearest = Math.Min(nearest, d);
                }
                sum += Math.Sqrt(nearest);
            }
            return (float)(sum / from.GetLength(0));
        }

        /// <summary>
        /// The entries above the diagonal, row by row.
        /// </summary>
        public static float[] ConvertToVectorTriUIgnoreDiag(float[,] table)
        {
            List<float> res = new List<float>();
            for (int i = 0; i < table.GetLength(0); i++)
                for (int j = i + 1; j < table.GetLength(1); j++)
                    res.Add(table[i, j]);
            return res.ToArray();
        }

        public static double[,] ConvertToDoubles(float[,] table)
        {
            double[,] res = new double[table.GetLength(0), table.GetLength(1)];
            for (int i = 0; i < table.GetLength(0); i++)
                for (int j = 0; j < table.GetLength(1); j++)
                    res[i, j] = table[i, j];
            return res;
        }
    }
}
