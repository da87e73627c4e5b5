using System;
using System.Collections.Generic;
using System.Globalization;

namespace IxviDor.Atomics
{
    /// <summary>
    /// Helpers on one-dimensional arrays.
    /// </summary>
    public class VectorMath
    {
        public static Stats CalculateStats(byte[] values)
        {
            return new Stats(Array.ConvertAll(values, v => (float)v));
        }

        public static Stats CalculateStats(ushort[] values)
        {
            return new Stats(Array.ConvertAll(values, v => (float)v));
        }

        public static Stats CalculateStats(int[] values)
        {
            return new Stats(Array.ConvertAll(values, v => (float)v));
        }

        public static Stats CalculateStats(float[] values)
        {
            return new Stats(values);
        }

        /// <summary>
        /// The outer product v v'.
        /// </summary>
        public static float[,] DyadicProduct(float[] v)
        {
            float[,] res = new float[v.Length, v.Length];
            for (int i = 0; i < v.Length; i++)
                for (int j = 0; j < v.Length; j++)
                    res[i, j] = v[i] * v[j];
            return res;
        }

        public static int Max(int[] values)
        {
            int max = int.MinValue;
            foreach (int v in values)
                max = Math.Max(max, v);
            return max;
        }

        public static float Max(float[] values)
        {
            float max = float.MinValue;
            foreach (float v in values)
                max = Math.Max(max, v);
            return max;
        }

        /// <summary>
        /// The largest element of all the vectors.
        /// </summary>
        public static float Max(List<float[]> vectors)
        {
            float max = float.MinValue;
            foreach (float[] v in vectors)
                max = Math.Max(max, Max(v));
            return max;
        }

        public static float Min(float[] values)
        {
            float min = float.MaxValue;
            foreach (float v in values)
                min = Math.Min(min, v);
            return min;
        }

        /// <summary>
        /// The smallest element of all the vectors.
        /// </summary>
        public static float Min(List<float[]> vectors)
        {
            float min = float.MaxValue;
            foreach (float[] v in vectors)
                min = Math.Min(min, Min(v));
            return min;
        }

        /// <summary>
        /// How many elements equal value.
        /// </summary>
        public static int Calculate<T>(T[] values, T value)
        {
            int count = 0;
            foreach (T v in values)
                if (EqualityComparer<T>.Default.Equals(v, value))
                    count++;
            return count;
        }

        /// <summary>
        /// The index of the first element equal to value, or -1 when there is none.
        /// </summary>
        public static int FirstIndexOf<T>(T[] values, T value)
        {
            return Array.IndexOf(values, value);
        }

        public static void Mul(ref float[] v, float factor)
        {
            for (int i = 0; i < v.Length; i++)
                v[i] *= factor;
        }

        public static void Accumulate(ref float[] sum, float[] v)
        {
            for (int i = 0; i < sum.Length; i++)
                sum[i] += v[i];
        }

        /// <summary>
        /// Divides every element by count. A count of 0 leaves the vector as it is, so the mean of
        /// no vectors stays the zero vector rather than NaN.
        /// </summary>
        public static void Divide(ref float[] v, int count)
        {
            if (count == 0)
                return;
            for (int i = 0; i < v.Length; i++)
                v[i] /= count;
        }

        public static float[] Zeros(int length)
        {
            return new float[length];
        }

        /// <summary>
        /// Elements drawn uniformly from [min, max).
        /// </summary>
        public static float[] CreateRandomVector(Random rand, int length, float min, float max)
        {
            float[] v = new float[length];
            for (int i = 0; i < length; i++)
                v[i] = (float)(min + (max - min) * rand.NextDouble());
            return v;
        }

        /// <summary>
        /// Parses each non-empty string as a number with '.' decimals; empty strings, which
        /// splitting on repeated blanks leaves, are skipped.
        /// </summary>
        public static float[] CreateFromStringsArray(string[] strings)
        {
            List<float> res = new List<float>();
            foreach (string s in strings)
                if (s.Trim().Length > 0)
                    res.Add(float.Parse(s, CultureInfo.InvariantCulture));
            return res.ToArray();
        }

        public static double[] ConvertToDoubles(float[] v)
        {
            return Array.ConvertAll(v, f => (double)f);
        }
    }
}
