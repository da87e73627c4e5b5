/*
 * Static activation functions matching the ActivationFunction delegate, each combining weights w,
 * inputs x, bias and scale a into one float. Most loops run over x.Length and index w with the
 * same counter, so w must be at least as long as x; Sigmoid instead runs over w.Length, so x must
 * be at least as long as w. Product and Gaussian ignore bias, and Identity ignores everything but
 * x[0].
 */
using System;
using IxviDor.Atomics;

namespace IxviDor.Molecules.MachineLearning
{
    public class ActivationFunctions
    {
        public static float Quadratic(float[] w, float[] x, float bias, float a)
        {
            int cnt = x.Length;
            float[,] m = IxviDor.Atomics.VectorMath.DyadicProduct(w);
            float ret = bias;
            for (int i = 0; i < cnt; i++)
            {
                // Diagonal terms are added once, and each pair i<j is added with factor 2, so the
                // sum equals bias + xᵀmx whenever m is symmetric.
                ret += x[i] * x[i] * m[i, i];
                for (int j = i + 1; j < cnt; j++)
                {
                    ret += 2 * x[i] * x[j] * m[i, j];
                }
            }
            return ret * a;
        }

        public static float Product(float[] w, float[] x, float bias, float a)
        {
            int cnt = x.Length;
            // Starts at 1 so an empty x returns a.
            float ret = 1;
            for (int i = 0; i < cnt; i++)
            {
                float dist = x[i] - w[i];
                ret *= dist;
            }
            return ret * a;
        }

        public static float Gaussian(float[] w, float[] x, float bias, float a)
        {
            int cnt = x.Length;
            float ret = 0;
            for (int i = 0; i < cnt; i++)
            {
                float dist = x[i] - w[i];
                ret += dist * dist;
            }
            // For x equal to w the exponent is 0 and the result is 1; the value falls toward 0 as
            // the squared distance or a grows.
            return (float)Math.Exp(-ret * a * 0.5);
        }

        public static float Sigmoid(float[] w, float[] x, float bias, float a)
        {
            float s = bias;
            for (int i = 0; i < w.Length; i++)
            {
                s += x[i] * w[i];
            }
            // A weighted sum s of 0 gives 0.5; larger a makes the curve steeper around that point.
            return (float)(1 / (1 + Math.Exp(-a * s)));
        }

        public static float Identity(float[] w, float[] x, float bias, float a)
        {
            return x[0];
        }
    }
}
