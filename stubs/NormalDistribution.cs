// Stand-in for Math.NET Iridium's NormalDistribution (Iridium is not served): only the members
// that ImageFilter calls, handing the density on to MathNet.Numerics 5.
namespace MathNet.Numerics.Distributions
{
    /// <summary>
    /// The normal distribution with the given mean and standard deviation.
    /// </summary>
    public class NormalDistribution
    {
        private readonly double mean;
        private readonly double sigma;

        public NormalDistribution(double mean, double sigma)
        {
            this.mean = mean;
            this.sigma = sigma;
        }

        public double ProbabilityDensity(double x)
        {
            return Normal.PDF(mean, sigma, x);
        }
    }
}
