using IxviDor.Atomics;
using IxviDor.Performance.MachineLearningElements;
using System.Collections.Generic;

namespace IxviDor.Performance
{
    /// <summary>
    /// General machine learning functions that are performance sensitive
    /// </summary>
    public class MachineLearning
    {
        /// <summary>
        /// Trains an entire pool of classifiers using bootstrap aggregating.
        /// </summary>
        public static void TrainBagging(List<TrainingSample> data, List<IClassifier> clrs)
        {
            // The whole pool is trained against the same sample list.
            Bagging.Train(data, clrs);
        }

        /// <summary>
        /// Runs the classifier on the test data and returns the results per class.
        /// </summary>
        public static Dictionary<string, int> TestAlgorithm(IClassifier alg, IList<TrainingSample> testData)
        {
            // The result maps each sample name to the class id the classifier gave it.
            return IxviDor.Molecules.MachineLearning.MachineLearningElements.TestAlgorithm(alg, testData);
        }
    }
}
