/*
 * Holds the feature maps computed for one image, each a DescriptionEntry with a float table, and
 * builds them from a bitmap. CreateFromBitmap optionally resizes the image and asks the point
 * detector for points. It then computes the features at those points or, when none were found, at
 * every pixel, and normalizes each entry. The ConvertToPixelProperties overloads flatten the
 * entries into one float vector per row of the table that ImageDescriptionElements builds, along
 * with a header naming the features.
 */
using System;
using System.Collections.Generic;
using IxviDor.Atomics;
using System.Drawing;
using IxviDor.Molecules.MachineLearning;

namespace IxviDor.Molecules.Image
{
    [Serializable()]
    public class ImageDescription
    {
        public const int DEFAULT_LOCAL_NEIGHBORHOOD_RADIUS = 2;
        #region Variables & properties
        #region private string n;
        private string n;
        #endregion
        #region public List<DescriptionEntry> Entries
        private List<DescriptionEntry> entries = new List<DescriptionEntry>();
        public List<DescriptionEntry> Entries
        {
            get { return entries; }
            set { entries = value; }
        }
        #endregion
        #region public string ImageName
        public string ImageName
        {
            get { return n; }
            set { n = value; }
        }
        #endregion
        #endregion
        /// <summary>
        /// The points select which pixels become rows. The header comes back through the out
        /// parameter from ImageDescriptionElements, and each table row becomes one list element.
        /// </summary>
        public List<float[]> ConvertToPixelProperties(List<Point> points, out string header)
        {
            float[,] table = ImageDescriptionElements.ConvertToPixelPropertiesTable(entries, points, out header);
            return MatrixMath.ConvertToRowsList<float>(table);
        }
        /// <summary>
        /// Same as the point overload, but rows are produced for an image of the given size rather
        /// than for chosen points.
        /// </summary>
        public List<float[]> ConvertToPixelProperties(Size size, out string header)
        {
            float[,] table = ImageDescriptionElements.ConvertToPixelPropertiesTable(entries, size, out header);
            return MatrixMath.ConvertToRowsList<float>(table);
        }
        public string GetPixelFeaturesHeader()
        {
            return ImageDescriptionElements.GetPixelFeaturesHeader(entries);
        }
        /// <summary>
        /// Entries whose Values is null are skipped; each other table is handed to NormalizeSelf
        /// and stored back on its entry.
        /// </summary>
        public void NormalizeEntries()
        {
            foreach(DescriptionEntry entry in entries)
            {
                if (entry.Values != null)
                {
                    float[,] values = entry.Values;
                    Performance.MatrixMath.NormalizeSelf(values);
                    entry.Values = values;
                }
            }
        }
        #region Static CTors
        /// <summary>
        /// The writer from LogWriter.Instance() is disabled before any progress line below is
        /// written. The returned ImageName is empty, so the caller sets it. pts comes back holding
        /// the detected points, in the coordinates of the image after any resizing.
        /// </summary>
        public static ImageDescription CreateFromBitmap(Bitmap img, ImageDescriptionProperties props, out List<Point> pts)
        {
            LogWriter log = LogWriter.Instance();
            log.Enabled = false;
            ImageDescription res = new ImageDescription();
            res.ImageName = "";
            // Seeded from the millisecond part of the clock, so there are only 1000 possible
            // seeds; two calls within the same millisecond give the point detector the same random
            // sequence.
            Random rndGen = new Random(DateTime.Now.Millisecond);

            if (props.MaxImageDimension > 0)
            {
                log.WriteLine("ImageConversion.ResizeReduceOnly");
                img = ImageConversion.ResizeReduceOnly(img, props.MaxImageDimension);
            }
            log.WriteLine("ImageAnalysis.GetImagePoints");
            pts = ImageAnalysis.GetImagePoints(img, props.PointDetectorName, rndGen);
            // An empty point list switches to the whole-image overload, so the entries then cover
            // every pixel.
            res.Entries = pts.Count > 0 ?
                         CalculateDescriptionElements(img, pts, props) :
                         CalculateDescriptionElements(img, props);
            log.WriteLine("NormalizeEntries");
            res.NormalizeEntries();
            return res;
        }
        #endregion
        #region Static methods
        /// <summary>
        /// Local means are computed from img itself, so colour stays available. Variance, entropy
        /// and edge orientation read a grayscale copy, which is converted only when img is not
        /// already grayscale. selectedPixels is an img.Height by img.Width table with 1 at each
        /// given point, passed to every calculation as the pixel selection. Entries are appended in
        /// a fixed order: means, variance, entropy, then edge orientations.
        /// </summary>
        public static List<DescriptionEntry> CalculateDescriptionElements(Bitmap img, List<Point> pts,
            ImageDescriptionProperties props)
        {
            LogWriter log = LogWriter.Instance();
            List<DescriptionEntry> entries = new List<DescriptionEntry>();
            bool isGrayscale = ImageConversion.IsGrayscale(img);
            Bitmap grBmp = new Bitmap(img);
            if (isGrayscale == false)
            {
                ImageConversion.ConvertToGrayscale(grBmp);
            }
            log.WriteLine("Calculating features for selected image pixels");
            float[,] selectedPixels = MatrixMath.CreateFromPoints<float>(img.Height, img.Width, pts, 1f);
            if (props.UseLocalBrightness || props.UseLocalColor)
            {
                List<DescriptionEntry> localBrightnessEntries = ImageDescriptionElements.CalculateLocalMeans(img, selectedPixels, props.Radius, isGrayscale);
                entries.AddRange(localBrightnessEntries);
            }
            if (props.UseLocalBrightnessVariance)
            {
                DescriptionEntry localBrightnessVar = ImageDescriptionElements.CalculateLocalBrightnessVariance(grBmp, selectedPixels, props.Radius);
                entries.Add(localBrightnessVar);
            }
            if (props.UseLocalBrightnessEntropy)
            {
                DescriptionEntry localBrightnessEntr = ImageDescriptionElements.CalculateLocalBrightnessEntropy(grBmp, selectedPixels, props.Radius);
                entries.Add(localBrightnessEntr);
            }
            if (props.UseLocalEdgeOrientation)
            {
                List<DescriptionEntry> localEdgeOrientations = ImageDescriptionElements.CalculateLocalEdgeOrientation(grBmp, selectedPixels, props.Radius);
                entries.AddRange(localEdgeOrientations);
            }
            // The grayscale copy is disposed once every enabled feature has been computed.
            grBmp.Dispose();
            return entries;
        }
        /// <summary>
        /// Same feature selection and order as the point overload, but with no pixel selection, so
        /// each feature is computed over the whole image.
        /// </summary>
        public static List<DescriptionEntry> CalculateDescriptionElements(Bitmap img, ImageDescriptionProperties props)
        {
            LogWriter log = LogWriter.Instance();
            List<DescriptionEntry> entries = new List<DescriptionEntry>();
            bool isGrayscale = ImageConversion.IsGrayscale(img);
            Bitmap grBmp = new Bitmap(img);
            if (isGrayscale == false)
            {
                ImageConversion.ConvertToGrayscale(grBmp);
            }
            log.WriteLine("Calculate features for all image pixels");
            if (props.UseLocalBrightness || props.UseLocalColor)
            {
                List<DescriptionEntry> localBrightnessEntries = ImageDescriptionElements.CalculateLocalMeans(img, props.Radius, isGrayscale);
                entries.AddRange(localBrightnessEntries);
            }
            if (props.UseLocalBrightnessVariance)
            {
                DescriptionEntry localBrightnessVar = ImageDescriptionElements.CalculateLocalBrightnessVariance(grBmp, props.Radius);
                entries.Add(localBrightnessVar);
            }
            if (props.UseLocalBrightnessEntropy)
            {
                DescriptionEntry localBrightnessEntr = ImageDescriptionElements.CalculateLocalBrightnessEntropy(grBmp, props.Radius);
                entries.Add(localBrightnessEntr);
            }
            if (props.UseLocalEdgeOrientation)
            {
                List<DescriptionEntry> localEdgeOrientations = ImageDescriptionElements.CalculateLocalEdgeOrientation(grBmp, props.Radius);
                entries.AddRange(localEdgeOrientations);
            }
            grBmp.Dispose();
            return entries;
        }
        #endregion
    }
}
