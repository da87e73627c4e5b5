/*
 * Resolves objective-function names to ObjectiveFunction delegates; the sphere function is the one
 * that Functions lists and GetFunction returns.
 */
using System;
using IxviDor.Atomics;

namespace IxviDor.Molecules.MachineLearning
{
    public class ObjectiveFunctions
    {
        #region Constants

        public static string SPHERE_FUNCTION = "Sphere function";
        public static string RASTRIGIN_FUNCTION = "Rastrigin's function";
        public static string ROSENBROCK_FUNCTION = "Rosenbrock's function";

        #endregion

        #region Public methods

        public static string[] Functions()
        {
            return new string[] { SPHERE_FUNCTION };
        }

        public static ObjectiveFunction GetFunction(string name)
        {
            // Case-insensitive comparison, so "sphere FUNCTION" also matches; any other name
            // throws.
            if (String.Compare(name, SPHERE_FUNCTION, true) == 0)
            {
                return new ObjectiveFunction(SphereFunction);
            }
            throw new Exception("Unknown objective function");
        }

        #region Objective functions

        /// <summary>
        /// Sum of squares: {1, 2, 3} gives 14. The minimum is 0 at the origin, and an empty vector
        /// also gives 0.
        /// </summary>
        public static float SphereFunction(float[] v)
        {
            float res = 0;
            for (int i = 0; i < v.Length; i++)
            {
                float t = v[i];
                res += t * t;
            }
            return res;
        }
        #endregion

        #endregion
    }
}
