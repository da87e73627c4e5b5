/*
 * Delegate types that let comparisons, objective functions, population operators and activations
 * be passed as plain methods.
 */
namespace IxviDor.Molecules.MachineLearning
{
    public delegate bool FitnessComparison(float f1, float f2);

    public delegate float ObjectiveFunction(float[] v);

    // base function for all operators
    public delegate Individual[] Operator(Individual[] ind);

    public delegate float ActivationFunction(float[] w, float[] x, float bias, float a);
}
