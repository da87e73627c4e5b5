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
			for (int i = 0; i < vy.Length; i++)
				ret[i] = (float)x[i, i];
			return ret;
		}

		public LinearRegression() { }
    }
}
