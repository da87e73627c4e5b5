using System.Collections.Generic;
using IxviDor.Atomics;

namespace IxviDor.Performance
{
    /// <summary>
    /// Takes the histogram of neighborhood and calculates the mean value for it
    /// </summary>
    public class MeanCalculator : IStatsProcessor
    {
        /// <summary>
        /// Mean is taken over the whole histogram, where each key is a byte value and each count is
        /// how often it occurs.
        /// </summary>
        public virtual float ProcessSingleValue(Dictionary<byte, int> dict)
        {
            return NativeMath.Mean(dict);
        }

        /// <summary>
        /// Returns a fresh instance, since this calculator holds no state to copy.
        /// </summary>
        public virtual IStatsProcessor Clone()
        {
            return new MeanCalculator();
        }
    }

    /// <summary>
    /// Calculates the variance for a given histogram
    /// </summary>
    public class VarianceCalculator : IStatsProcessor
    {
        /// <summary>
        /// The mean is computed first because the variance is measured around it.
        /// </summary>
        public virtual float ProcessSingleValue(Dictionary<byte, int> dict)
        {
            // calculate the values for a histogram
            var mean = NativeMath.Mean(dict);
            return NativeMath.Variance(dict, mean);
        }

        public virtual IStatsProcessor Clone()
        {
            return new VarianceCalculator();
        }
    }

    public class EntropyCalculator : IStatsProcessor
    {
        public virtual float ProcessSingleValue(Dictionary<byte, int> dict)
        {
            // Only the counts go in; entropy depends on how often each bin occurs, not on which
            // byte value it is.
            return NativeMath.Entropy(dict.Values);
        }


        public virtual IStatsProcessor Clone()
        {
            return new EntropyCalculator();
        }
    }
}
