using System.Drawing;

namespace IxviDor.Molecules.Image.Deprecated
{
    /// <summary>
    /// The basic features of one image point: its interest, local entropy, local channel means
    /// and local brightness variance.
    /// </summary>
    public class BasicDescriptionEntry
    {
        public float Interest { get; set; }
        public Point Coord { get; set; }
        public float Entropy { get; set; }
        public float MeanR { get; set; }
        public float MeanG { get; set; }
        public float MeanB { get; set; }
        public float BrightnessVariance { get; set; }
    }

    /// <summary>
    /// The basic description of an image, paired with its category in ImageDescriptionPair.
    /// </summary>
    public class BasicImageDescription
    {
    }
}
