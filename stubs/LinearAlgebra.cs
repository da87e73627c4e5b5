// Stand-in for Math.NET Iridium's non-generic Matrix and Vector (Iridium is not served): only the
// members that LinearRegression calls, handing the work on to MathNet.Numerics 5's Matrix<double>.
namespace MathNet.Numerics.LinearAlgebra
{
    /// <summary>
    /// A dense vector of doubles.
    /// </summary>
    public class Vector
    {
        internal readonly Vector<double> Inner;

        private Vector(Vector<double> inner)
        {
            Inner = inner;
        }

        public static Vector Create(double[] values)
        {
            return new Vector(Vector<double>.Build.DenseOfArray(values));
        }
    }

    /// <summary>
    /// A dense matrix of doubles.
    /// </summary>
    public class Matrix
    {
        private readonly Matrix<double> inner;

        private Matrix(Matrix<double> inner)
        {
            this.inner = inner;
        }

        public static Matrix Create(double[,] values)
        {
            return new Matrix(Matrix<double>.Build.DenseOfArray(values));
        }

        /// <summary>
        /// A square matrix with the vector on its diagonal and zeros elsewhere.
        /// </summary>
        public static Matrix Diagonal(Vector diagonal)
        {
            return new Matrix(Matrix<double>.Build.DenseOfDiagonalVector(diagonal.Inner));
        }

        /// <summary>
        /// The matrix X for which this * X = rhs.
        /// </summary>
        public Matrix Solve(Matrix rhs)
        {
            return new Matrix(inner.Solve(rhs.inner));
        }

        public double this[int row, int column]
        {
            get { return inner[row, column]; }
        }
    }
}
