using System.Collections.Generic;
using IxviDor.Atomics;

namespace IxviDor.Performance.MachineLearningElements
{
    /// <summary>
    /// The element namespace places this beside Node2D and the classifier types.
    /// </summary>
    public class Bagging
    {
        /// <summary>
        /// Bootstrap aggregating: each classifier is trained on its own bootstrap resample of the
        /// data.
        /// </summary>
        public static void Train(List<TrainingSample> data, List<IClassifier> clrs)
        {
            var resamples = IxviDor.Molecules.MachineLearning.MachineLearningElements.ResampleBootstrap(data, clrs.Count);
            for (int i = 0; i < clrs.Count; i++)
                clrs[i].Train(resamples[i]);
        }
    }
}
