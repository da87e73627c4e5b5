/*
 * Solves the square system A·x = y in double precision with Math.NET and returns x as floats, e.g.
 * A = [[2,0],[0,4]] and y = [2,8] give [1,2].
 */
using System;
using IxviDor.Atomics;
using MathNet.Numerics.LinearAlgebra;

namespace IxviDor.Molecules.MachineLearning
{
    [Serializable()]
    public class LinearRegression
    {
        public static float[] Solve(float[,] mA, float[] vy)
        {
			Vector r = Vector.Create(VectorMath.ConvertToDoubles(vy));
			Matrix A = Matrix.Create(MatrixMath.ConvertToDoubles(mA));
			Matrix R = Matrix.Diagonal(r);
			Matrix x = A.Solve(R);
			
			float[] ret = new float[vy.Length];
			// Row i of A^-1 * diag(y) sums to (A^-1 * y)[i].
			for (int i = 0; i < vy.Length; i++)
				for (int j = 0; j < vy.Length; j++)
					ret[i] += (float)x[i, j];
			return ret;
		}

		public LinearRegression() { }
    }
}
