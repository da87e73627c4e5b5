namespace IxviDor.Molecules.Image
{
    /// <summary>
    /// The options of an image description: which features are computed, at which points, over
    /// which radius, and whether the result is quantized.
    /// </summary>
    public class ImageDescriptionProperties
    {
        public bool UseLocalColor { get; set; }
        public bool UseLocalBrightness { get; set; }
        public bool UseLocalBrightnessVariance { get; set; }
        public bool UseLocalBrightnessEntropy { get; set; }
        public bool UseLocalEdgeOrientation { get; set; }
        public bool UseVectorQuantization { get; set; }
        /// <summary>
        /// One of ImageAnalysis.POINT_DETECTORS.
        /// </summary>
        public string PointDetectorName { get; set; }
        public int MaxQuantizationVectorsCount { get; set; }
        /// <summary>
        /// Larger images are reduced so that their longer side is this long; 0 keeps the size.
        /// </summary>
        public int MaxImageDimension { get; set; }
        public int Radius { get; set; }
    }
}
