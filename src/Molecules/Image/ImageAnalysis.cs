using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxviDor.Molecules.Image
{
    /// <summary>
    /// Point detectors that choose the pixels an image description is computed at, and the edge
    /// orientation masks of the descriptions.
    /// </summary>
    public class ImageAnalysis
    {
        public const string RANDOM_POINTS = "Random points";
        public const string LOG_EXTREMA = "LoG extrema";
        public const string DOG_MAXIMA = "DoG maxima";

        /// <summary>
        /// The names GetImagePoints accepts.
        /// </summary>
        public static readonly string[] POINT_DETECTORS = { RANDOM_POINTS, LOG_EXTREMA, DOG_MAXIMA };

        /// <summary>
        /// Share of the pixels the random sampler picks.
        /// </summary>
        private const float RANDOM_POINTS_RATE = 0.1f;
        /// <summary>
        /// A peak is kept when its response is above this share of the strongest peak's. The ring
        /// around a blob's LoG response peaks at about 0.14 of its centre, so it stays out.
        /// </summary>
        private const float PEAK_THRESHOLD_RATE = 0.2f;
        private const float LOG_SIGMA = 1.4f;
        private const int DOG_RADIUS = 2;

        /// <summary>
        /// Runs the named detector on the image. An empty list means that no point was found and
        /// every pixel is to be described.
        /// </summary>
        public static List<Point> GetImagePoints(Bitmap img, string detectorName, Random rand)
        {
            if (detectorName == RANDOM_POINTS)
            {
                List<Point> points = new List<Point>();
                for (int i = 0; i < img.Height; i++)
                    for (int j = 0; j < img.Width; j++)
                        if (rand.NextDouble() < RANDOM_POINTS_RATE)
                            points.Add(new Point(j, i));
                return points;
            }
            if (detectorName == LOG_EXTREMA)
            {
                // Blobs and lines give strong responses of either sign, so the magnitude is used.
                float[,] response = ImageFilter.LaplacianOfGaussian.CalculateOffsetFloat(img, LOG_SIGMA, 0);
                for (int i = 0; i < response.GetLength(0); i++)
                    for (int j = 0; j < response.GetLength(1); j++)
                        response[i, j] = Math.Abs(response[i, j]);
                return GetPeaks(response, ImageFilter.LaplacianOfGaussian.CalculateKernelFloat(LOG_SIGMA).GetLength(0) / 2);
            }
            if (detectorName == DOG_MAXIMA)
            {
                byte[,] dog = ImageFilter.DifferenceOfGaussians.Calculate(img, DOG_RADIUS);
                float[,] response = new float[dog.GetLength(0), dog.GetLength(1)];
                Array.Copy(dog, response, dog.Length);
                return GetPeaks(response, (int)((DOG_RADIUS * 1.6) + 0.5));
            }
            throw new Exception("[ImageAnalysis.GetImagePoints]: Unknown point detector: " + detectorName);
        }

        /// <summary>
        /// The strict local maxima of the response that pass the threshold. Cells closer than
        /// border to the edge are left out, since the filters there see a cut window and respond
        /// even to a flat image.
        /// </summary>
        private static List<Point> GetPeaks(float[,] response, int border)
        {
            float[,] peaks = ImageFilter.Max(response);
            float max = 0;
            for (int i = 0; i < peaks.GetLength(0); i++)
                for (int j = 0; j < peaks.GetLength(1); j++)
                {
                    if (i < border || j < border || i >= peaks.GetLength(0) - border || j >= peaks.GetLength(1) - border)
                        peaks[i, j] = 0;
                    max = Math.Max(max, peaks[i, j]);
                }
            return Generic.GetPoints(peaks, PEAK_THRESHOLD_RATE * max);
        }

        public class EdgeOrientationMaskGenerator
        {
            /// <summary>
            /// Eight even Gabor masks of the given odd size that respond to lines at the angles
            /// k * pi / 8: the envelope is stretched along the line and the carrier's crests run
            /// along it, with a period of twice the mask's radius.
            /// </summary>
            public static List<float[,]> CreateGaborMasks8Lines(int maskSize)
            {
                float radius = Math.Max(maskSize / 2, 1);
                float freq = 1.0f / (2 * radius);
                List<float[,]> masks = new List<float[,]>();
                for (int k = 0; k < 8; k++)
                {
                    float angle = (float)(k * Math.PI / 8);
                    GaussianEnvelopeParameters envelope = new GaussianEnvelopeParameters
                    {
                        Angle = angle,
                        Center = PointF.Empty,
                        Magnitude = 1,
                        // exp(-pi * s * d^2) is a Gaussian of deviation sigma when s = 1 / (2 pi sigma^2).
                        ScaleXSqr = (float)(1 / (2 * Math.PI * radius * radius)),
                        ScaleYSqr = (float)(4 / (2 * Math.PI * radius * radius))
                    };
                    masks.Add(ImageFilter.GaborFilter.CreateFilterMask(new Size(maskSize, maskSize),
                        -freq * (float)Math.Sin(angle), freq * (float)Math.Cos(angle), 0, envelope));
                }
                return masks;
            }
        }
    }
}
