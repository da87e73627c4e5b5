using System.Drawing;

namespace IxviDor.Molecules.Image
{
    /// <summary>
    /// The Gaussian envelope of a Gabor filter: Magnitude * exp(-pi * (ScaleXSqr * X^2 +
    /// ScaleYSqr * Y^2)), with X and Y measured from Center along axes turned by Angle radians.
    /// </summary>
    public class GaussianEnvelopeParameters
    {
        public float Angle { get; set; }
        public PointF Center { get; set; }
        public float Magnitude { get; set; }
        public float ScaleXSqr { get; set; }
        public float ScaleYSqr { get; set; }
    }
}
