/*
 * Computes per-pixel image features and wraps each result grid in a named DescriptionEntry. A
 * Bitmap is first turned into a byte or float table by ImageConversion. The table is then reduced
 * by MatrixMath.CalculateLocalStats, using a mean, variance or entropy calculator, or convolved
 * with edge masks. Lists of entries can be flattened into a pixel-by-feature table with a
 * tab-separated header. Sets of SparseImageDescription objects can be turned into training
 * samples, written as text or binary, compared by pairwise distances, and summarised as named
 * statistics.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using IxviDor.Atomics;
using IxviDor.Performance;
using IxviDor.Molecules.Image.Deprecated;
using static IxviDor.Molecules.Image.ImageFilter;
using static IxviDor.Molecules.Image.ImageAnalysis;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;

namespace IxviDor.Molecules.Image
{
    [Serializable]
    public class ImageDescriptionElements
    {
        /// <summary>
        /// Strong identifiers used to avoid potential mistakes
        /// </summary>
        public static string LOCAL_MEAN_COLOR = "LocalMeanColor";
        public static string LOCAL_MEAN_RED = "LocalMeanRed";
        public static string LOCAL_MEAN_GREEN = "LocalMeanGreen";
        public static string LOCAL_MEAN_BLUE = "LocalMeanBlue";

        /// <summary>
        /// These names become DescriptionEntry.Name and therefore the column titles built by
        /// GetPixelFeaturesHeader. Edge orientation entries add an index suffix, one per mask.
        /// </summary>
        public static string LOCAL_MEAN_BRIGHTNESS = "LocalMeanBrightness";
        public static string LOCAL_BRIGHTNESS_VARIANCE = "LocalBrightnessVariance";
        public static string LOCAL_BRIGHTNESS_ENTROPY = "LocalBrightnessEntropy";
        public static string LOCAL_EDGE_ORIENTATION = "LocalEdgeOrientation";
        public static string POINT_DETECTOR_RESPONSE = "PointDetectorResponse";

        // common image analysis parameters
        #region LOCAL_FEATURES
        public static List<DescriptionEntry> CalculateLocalMeans(Bitmap img, float[,] points, int radius, bool isGrayscale)
        {
            // Returns one entry when isGrayscale is set and three entries otherwise, in the order
            // red, green, blue. Callers must therefore not assume a fixed list length.
            List<DescriptionEntry> result = new List<DescriptionEntry>();
            if (isGrayscale)
            {
                // In the gray case, brightness is read from channel 0 alone, so every channel of
                // the image is expected to hold the same value.
                DescriptionEntry entryMean = new DescriptionEntry(LOCAL_MEAN_BRIGHTNESS, img.Size);
                byte[,] grayTable = ImageConversion.ConvertTo2DTable(img, 0);
                // The grid allocated by the sized constructor is replaced here by the grid that
                // CalculateLocalStats returns.
                entryMean.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(grayTable, points, radius, new MeanCalculator());
                result.Add(entryMean);
            }
            else
            {
                result = CalculateLocalColorMeans(img, points, radius);
            }
            return result;
        }

        public static List<DescriptionEntry> CalculateLocalMeans(Bitmap img, int radius, bool isGrayscale)
        {
            // Same as the overload above, but without the points map, so local stats are requested
            // for the whole image.
            List<DescriptionEntry> result = new List<DescriptionEntry>();
            if (isGrayscale)
            {
                DescriptionEntry entryMean = new DescriptionEntry(LOCAL_MEAN_BRIGHTNESS, img.Size);
                byte[,] grayTable = ImageConversion.ConvertTo2DTable(img, 0);
                entryMean.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(grayTable, radius, new MeanCalculator());
                result.Add(entryMean);
            }
            else
            {
                result = CalculateLocalColorMeans(img, radius);
            }
            return result;
        }

        /// <summary>
        /// Always returns a single LocalMeanBrightness entry. Color input is first collapsed to a
        /// grayscale table, while gray input reuses channel 0 directly.
        /// </summary>
        public static DescriptionEntry CalculateLocalBrightness(Bitmap img, float[,] points, int radius, bool isGrayscale)
        {
            DescriptionEntry entry = new DescriptionEntry(LOCAL_MEAN_BRIGHTNESS, img.Size);
            byte[,] brightness = isGrayscale ? ImageConversion.ConvertTo2DTable(img, 0) : ImageConversion.ConvertToGrayscaleTable(img);
            entry.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(brightness, points, radius, new MeanCalculator());
            return entry;
        }

        /// <summary>
        /// Whole-image form of the method above, with the same color handling.
        /// </summary>
        public static DescriptionEntry CalculateLocalBrightness(Bitmap img, int radius, bool isGrayscale)
        {
            DescriptionEntry entry = new DescriptionEntry(LOCAL_MEAN_BRIGHTNESS, img.Size);
            byte[,] brightness = isGrayscale ? ImageConversion.ConvertTo2DTable(img, 0) : ImageConversion.ConvertToGrayscaleTable(img);
            entry.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(brightness, radius, new MeanCalculator());
            return entry;
        }

        /// <summary>
        /// Channel indices 2, 1 and 0 are taken as red, green and blue. Each channel gets its own
        /// mean grid, restricted by the same points map.
        /// </summary>
        public static List<DescriptionEntry> CalculateLocalColorMeans(Bitmap img, float[,] points, int radius)
        {
            byte[,] R = ImageConversion.ConvertTo2DTable(img, 2);
            byte[,] G = ImageConversion.ConvertTo2DTable(img, 1);
            byte[,] B = ImageConversion.ConvertTo2DTable(img, 0);
            // The parameterless constructor allocates no grid; Values is filled only by the
            // CalculateLocalStats result below.
            DescriptionEntry entryMeanR = new DescriptionEntry();
            DescriptionEntry entryMeanG = new DescriptionEntry();
            DescriptionEntry entryMeanB = new DescriptionEntry();
            entryMeanR.Name = LOCAL_MEAN_RED;
            entryMeanG.Name = LOCAL_MEAN_GREEN;
            entryMeanB.Name = LOCAL_MEAN_BLUE;

            entryMeanR.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(R, points, radius, new MeanCalculator());
            entryMeanG.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(G, points, radius, new MeanCalculator());
            entryMeanB.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(B, points, radius, new MeanCalculator());

            List<DescriptionEntry> result = new List<DescriptionEntry> { entryMeanR, entryMeanG, entryMeanB };
            return result;
        }

        /// <summary>
        /// Whole-image form of CalculateLocalColorMeans, returning entries in the same red, green,
        /// blue order.
        /// </summary>
        public static List<DescriptionEntry> CalculateLocalColorMeans(Bitmap img, int radius)
        {
            byte[,] R = ImageConversion.ConvertTo2DTable(img, 2);
            byte[,] G = ImageConversion.ConvertTo2DTable(img, 1);
            byte[,] B = ImageConversion.ConvertTo2DTable(img, 0);

            DescriptionEntry entryMeanR = new DescriptionEntry();
            DescriptionEntry entryMeanG = new DescriptionEntry();
            DescriptionEntry entryMeanB = new DescriptionEntry();

            entryMeanR.Name = LOCAL_MEAN_RED;
            entryMeanG.Name = LOCAL_MEAN_GREEN;
            entryMeanB.Name = LOCAL_MEAN_BLUE;

            entryMeanR.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(R, radius, new MeanCalculator());
            entryMeanG.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(G, radius, new MeanCalculator());
            entryMeanB.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(B, radius, new MeanCalculator());

            var result = new List<DescriptionEntry> { entryMeanR, entryMeanG, entryMeanB };
            return result;
        }


        /// <summary>
        /// Local brightness variance at the given points. Only channel 0 is read, so the image is
        /// expected to be gray already.
        /// </summary>
        public static DescriptionEntry CalculateLocalBrightnessVariance(Bitmap img, float[,] points, int radius)
        {
            DescriptionEntry entry = new DescriptionEntry(LOCAL_BRIGHTNESS_VARIANCE, img.Size);
            byte[,] brightness = ImageConversion.ConvertTo2DTable(img, 0);
            entry.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(brightness, points, radius, new VarianceCalculator());
            return entry;
        }

        public static DescriptionEntry CalculateLocalBrightnessVariance(Bitmap img, int radius)
        {
            DescriptionEntry entry = new DescriptionEntry(LOCAL_BRIGHTNESS_VARIANCE, img.Size);
            byte[,] brightness = ImageConversion.ConvertTo2DTable(img, 0);
            entry.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(brightness, radius, new VarianceCalculator());
            return entry;
        }

        /// <summary>
        /// Local brightness entropy from channel 0, computed in the same way as the variance
        /// methods but with EntropyCalculator.
        /// </summary>
        public static DescriptionEntry CalculateLocalBrightnessEntropy(Bitmap img, float[,] points, int radius)
        {
            DescriptionEntry entry = new DescriptionEntry(LOCAL_BRIGHTNESS_ENTROPY, img.Size);
            byte[,] brightness = ImageConversion.ConvertTo2DTable(img, 0);
            entry.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(brightness, points, radius, new EntropyCalculator());
            return entry;
        }

        /// <summary>
        /// Whole-image form of the entropy method above.
        /// </summary>
        public static DescriptionEntry CalculateLocalBrightnessEntropy(Bitmap img, int radius)
        {
            DescriptionEntry entry = new DescriptionEntry(LOCAL_BRIGHTNESS_ENTROPY, img.Size);
            byte[,] brightness = ImageConversion.ConvertTo2DTable(img, 0);
            entry.Values = IxviDor.Performance.MatrixMath.CalculateLocalStats(brightness, radius, new EntropyCalculator());
            return entry;
        }

        /// <summary>
        /// Computes the edge responses over the whole image first and only then applies the points
        /// map to each response grid. The cost is therefore that of the full-image version.
        /// </summary>
        public static List<DescriptionEntry> CalculateLocalEdgeOrientation(Bitmap grayImg, float[,] points, int radius)
        {
            var result = CalculateLocalEdgeOrientation(grayImg, radius);
            foreach (var descr in result)
            {
                // Each entry's grid is replaced by the PointsFilter result; the names and the
                // order of the entries are kept.
                descr.Values = IxviDor.Atomics.MatrixMath.PointsFilter(descr.Values, points);
            }
            return result;
        }

        /// <summary>
        /// The mask side is 2 * radius + 1; for example, radius 3 gives 7x7 masks. The list holds
        /// one entry per mask that the generator returns.
        /// </summary>
        public static List<DescriptionEntry> CalculateLocalEdgeOrientation(Bitmap grayImg, int radius)
        {
            // detect edge orientation of all points
            int maskSize = radius * 2 + 1;
            // number of possible directions
            List<float[,]> filterMap = EdgeOrientationMaskGenerator.CreateGaborMasks8Lines(maskSize);
            // Sobel is applied to this clone so that the caller's bitmap is left unchanged. The
            // clone is disposed once channel 0 has been copied to floats.
            Bitmap img = (Bitmap)grayImg.Clone();
            // remove all contant areas using Sobel filter
            EdgeDetector.Sobel(img, 0f);
            float[,] gray = ImageConversion.ConvertTo2DTableFloat(img, 0);
            img.Dispose();
            List<DescriptionEntry> result = new List<DescriptionEntry>();
            for (int i = 0; i < filterMap.Count; i++)
            {
                DescriptionEntry entryEdge = new DescriptionEntry();
                // Names run LocalEdgeOrientation[0], LocalEdgeOrientation[1] and so on, following
                // the order of the masks in filterMap.
                entryEdge.Name = LOCAL_EDGE_ORIENTATION + "[" + i + "]";
                // Each entry's grid is the Sobel-filtered image convolved with one orientation
                // mask.
                entryEdge.Values = Generic.Convolve(gray, filterMap[i]);
                result.Add(entryEdge);
            }

            return result;
        }

        /// <summary>
        /// Builds one row per point and one column per entry, so the column order matches the
        /// header. Grids are read at [Y, X], and a point outside any grid throws.
        /// </summary>
        public static float[,] ConvertToPixelPropertiesTable(List<DescriptionEntry> entries, List<Point> points, out string header)
        {
            float[,] resultTable = new float[points.Count, entries.Count];
            for (int i = 0; i < points.Count; i++)
            {
                Point pt = points[i];
                for (int j = 0; j < entries.Count; j++)
                {
                    // An entry without a grid adds the same Value to every row, which lets scalar
                    // features sit alongside per-pixel ones.
                    if (entries[j].Values != null && entries[j].Values.Length > 0)
                    {
                        resultTable[i, j] = entries[j].Values[pt.Y, pt.X];
                    }
                    else
                    {
                        resultTable[i, j] = entries[j].Value;
                    }
                }
            }
            header = GetPixelFeaturesHeader(entries);
            return resultTable;
        }

        /// <summary>
        /// Row-major flattening of every pixel, so the pixel at row i, column j lands in row i *
        /// Width + j. For example, with width 4, row 2 and column 1 give row 9. Each grid must be
        /// at least size.Height by size.Width.
        /// </summary>
        public static float[,] ConvertToPixelPropertiesTable(List<DescriptionEntry> entries, Size size, out string header)
        {
            float[,] resultTable = new float[size.Height * size.Width, entries.Count];
            int index = 0;
            for (int i = 0; i < size.Height; i++)
            {
                for (int j = 0; j < size.Width; j++, index++)
                {
                    for (int k = 0; k < entries.Count; k++)
                    {
                        if (entries[k].Values != null && entries[k].Values.Length > 0)
                        {
                            resultTable[index, k] = entries[k].Values[i, j];
                        }
                        else
                        {
                            resultTable[index, k] = entries[k].Value;
                        }
                    }
                }
            }
            header = GetPixelFeaturesHeader(entries);
            return resultTable;
        }

        /// <summary>
        /// Joins entry names with tabs, for example "LocalMeanRed\tLocalMeanGreen\tLocalMeanBlue".
        /// An empty list throws when entries[0] is read.
        /// </summary>
        public static string GetPixelFeaturesHeader(List<DescriptionEntry> entries)
        {
            string result = entries[0].Name;
            for (int i = 1; i < entries.Count; i++)
            {
                result += "\t" + entries[i].Name;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Builds BasicDescriptionEntry records with fixed fields in place of named
        /// DescriptionEntry lists. Coord is Point(column, row), so X is the column index.
        /// </summary>
        public class Deprecated
        {
            /// <summary>
            /// Keeps only pixels whose points value is above zero and stores that value as
            /// Interest. The points map must cover the full image height and width.
            /// </summary>
            public static List<BasicDescriptionEntry> GetBasicDescriptionEntriesGrayscale(Bitmap img, float[,] points, int radius)
            {
                int height = img.Height;
                int width = img.Width;

                byte[,] grayTable = ImageConversion.ConvertTo2DTable(img, 0);
                float[,] variance = IxviDor.Performance.MatrixMath.CalculateLocalStats(grayTable, points, radius, new VarianceCalculator());
                float[,] mean = IxviDor.Performance.MatrixMath.CalculateLocalStats(grayTable, points, radius, new MeanCalculator());

                float[,] entropy = IxviDor.Performance.MatrixMath.CalculateLocalStats(grayTable, points, radius, new EntropyCalculator());

                List<BasicDescriptionEntry> res = new List<BasicDescriptionEntry>();
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        if (points[i, j] <= 0)
                        {
                            continue;
                        }
                        // A gray image has a single mean, so that mean is copied into MeanR, MeanG
                        // and MeanB.
                        BasicDescriptionEntry bde = new BasicDescriptionEntry
                        {
                            Interest = points[i, j],
                            Coord = new Point(j, i),
                            Entropy = entropy[i, j],
                            MeanR = mean[i, j],
                            MeanG = mean[i, j],
                            MeanB = mean[i, j],
                            BrightnessVariance = variance[i, j]

                        };
                        res.Add(bde);
                    }
                }
                return res;
            }

            /// <summary>
            /// Samples pixels at random in place of using a points map. Each sampled record gets
            /// Interest 0.
            /// </summary>
            public static List<BasicDescriptionEntry> GetRndBasicDescriptionEntriesGrayscale(Bitmap img, int radius, Random rand, float randomPointsRate)
            {
                int height = img.Height;
                int width = img.Width;

                byte[,] grayTable = ImageConversion.ConvertTo2DTable(img, 0);
                float[,] variance = IxviDor.Performance.MatrixMath.CalculateLocalStats(grayTable, radius, new VarianceCalculator());
                float[,] mean = IxviDor.Performance.MatrixMath.CalculateLocalStats(grayTable, radius, new MeanCalculator());

                float[,] entropy = IxviDor.Performance.MatrixMath.CalculateLocalStats(grayTable, radius, new EntropyCalculator());

                List<BasicDescriptionEntry> res = new List<BasicDescriptionEntry>();
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        // A pixel is kept when NextDouble() is below randomPointsRate. A rate of
                        // 0.1 keeps about a tenth of the pixels, 1 or more keeps them all, and 0
                        // or less keeps none.
                        if (randomPointsRate <= rand.NextDouble())
                        {
                            continue;
                        }
                        BasicDescriptionEntry bde = new BasicDescriptionEntry
                        {
                            Interest = 0,
                            Coord = new Point(j, i),
                            Entropy = entropy[i, j],
                            MeanR = mean[i, j],
                            MeanG = mean[i, j],
                            MeanB = mean[i, j],
                            BrightnessVariance = variance[i, j]

                        };
                        res.Add(bde);
                    }
                }
                return res;
            }

            /// <summary>
            /// Color version of the points-based builder, with separate channel means.
            /// </summary>
            public static List<BasicDescriptionEntry> GetBasicDescriptionEntriesColor(Bitmap img, float[,] points, int radius)
            {
                int height = img.Height;
                int width = img.Width;

                byte[,] R = ImageConversion.ConvertTo2DTable(img, 2);
                byte[,] G = ImageConversion.ConvertTo2DTable(img, 1);
                byte[,] B = ImageConversion.ConvertTo2DTable(img, 0);
                // Variance and entropy come from a grayscale table, while the means come from the
                // three channels.
                byte[,] Gray = ImageConversion.ConvertToGrayscaleTable(img);
                float[,] meanR = IxviDor.Performance.MatrixMath.CalculateLocalStats(R, points, radius, new MeanCalculator());
                float[,] meanG = IxviDor.Performance.MatrixMath.CalculateLocalStats(G, points, radius, new MeanCalculator());
                float[,] meanB = IxviDor.Performance.MatrixMath.CalculateLocalStats(B, points, radius, new MeanCalculator());
                float[,] variance = IxviDor.Performance.MatrixMath.CalculateLocalStats(Gray, points, radius, new VarianceCalculator());

                float[,] entropy = IxviDor.Performance.MatrixMath.CalculateLocalStats(Gray, points, radius, new EntropyCalculator());

                List<BasicDescriptionEntry> res = new List<BasicDescriptionEntry>();
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        if (points[i, j] <= 0)
                        {
                            continue;
                        }
                        BasicDescriptionEntry bde = new BasicDescriptionEntry
                        {
                            Interest = points[i, j],
                            Coord = new Point(j, i),
                            Entropy = entropy[i, j],
                            MeanR = meanR[i, j],
                            MeanG = meanG[i, j],
                            MeanB = meanB[i, j],
                            BrightnessVariance = variance[i, j]

                        };
                        res.Add(bde);
                    }
                }
                return res;
            }

            /// <summary>
            /// Random-sampling color version, which uses the same keep rule and the same channel
            /// handling as the methods above.
            /// </summary>
            public static List<BasicDescriptionEntry> GetRndBasicDescriptionEntriesColor(Bitmap img, int radius, Random rand, float randomPointsRate)
            {
                int height = img.Height;
                int width = img.Width;

                byte[,] R = ImageConversion.ConvertTo2DTable(img, 2);
                byte[,] G = ImageConversion.ConvertTo2DTable(img, 1);
                byte[,] B = ImageConversion.ConvertTo2DTable(img, 0);
                byte[,] Gray = ImageConversion.ConvertToGrayscaleTable(img);
                float[,] meanR = IxviDor.Performance.MatrixMath.CalculateLocalStats(R, radius, new MeanCalculator());
                float[,] meanG = IxviDor.Performance.MatrixMath.CalculateLocalStats(G, radius, new MeanCalculator());
                float[,] meanB = IxviDor.Performance.MatrixMath.CalculateLocalStats(B, radius, new MeanCalculator());
                float[,] variance = IxviDor.Performance.MatrixMath.CalculateLocalStats(Gray, radius, new VarianceCalculator());

                float[,] entropy = IxviDor.Performance.MatrixMath.CalculateLocalStats(Gray, radius, new EntropyCalculator());

                List<BasicDescriptionEntry> res = new List<BasicDescriptionEntry>();
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        if (randomPointsRate <= rand.NextDouble())
                        {
                            continue;
                        }
                        BasicDescriptionEntry bde = new BasicDescriptionEntry
                        {
                            Interest = 0,
                            Coord = new Point(j, i),
                            Entropy = entropy[i, j],
                            MeanR = meanR[i, j],
                            MeanG = meanG[i, j],
                            MeanB = meanB[i, j],
                            BrightnessVariance = variance[i, j]

                        };
                        res.Add(bde);
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// With catInfo null, every description becomes a sample with ClassID -1. Otherwise, only
        /// images listed in catInfo are kept.
        /// </summary>
        public static List<TrainingSample> ConvertToTrainingSamples(List<SparseImageDescription> descrs, Dictionary<string, string> catInfo)
        {
            List<TrainingSample> result = new List<TrainingSample>();
            foreach (var descr in descrs)
            {
                if (catInfo != null && !catInfo.ContainsKey(descr.ImageName))
                {
                    continue;
                }
                // Data holds one row per stored pixel. The class label string is parsed with
                // Int32.Parse, so a non-integer label throws a FormatException.
                TrainingSample sample = new TrainingSample
                {
                    Name = descr.ImageName,
                    Data = IxviDor.Atomics.MatrixMath.CreateFromRowsList(descr.PixelProperties),
                    ClassID = catInfo == null ? -1 : Int32.Parse(catInfo[descr.ImageName])
                };
                result.Add(sample);
            }
            return result;
        }

        /// <summary>
        /// Unlabelled form: every description becomes a sample with ClassID -1.
        /// </summary>
        public static List<TrainingSample> ConvertToTrainingSamples(List<SparseImageDescription> descrs)
        {
            List<TrainingSample> result = new List<TrainingSample>();
            foreach (var descr in descrs)
            {
                TrainingSample sample = new TrainingSample
                {
                    Name = descr.ImageName,
                    Data = IxviDor.Atomics.MatrixMath.CreateFromRowsList(descr.PixelProperties),
                    ClassID = -1
                };
                result.Add(sample);
            }
            return result;
        }

        public static float CrossCheck(List<SparseImageDescription> descrs, bool doEdgeAlignment)
        {
            float result = 0f;
            foreach (var descr in descrs)
            {

            }
            return result;
        }

        /// <summary>
        /// Writes a text file, replacing any existing one. Each description comes from its own
        /// Write call.
        /// </summary>
        public static void Save(IList<SparseImageDescription> descrs, string filename)
        {
            using (StreamWriter writer = new StreamWriter(filename))
            {
                foreach (var descr in descrs)
                {
                    descr.Write(writer, true);
                    // An empty line after each description separates the descriptions in the file.
                    writer.WriteLine();
                }
            }
        }

        /// <summary>
        /// Writes the whole collection with BinaryFormatter to a newly created or truncated file.
        /// </summary>
        public static void Serialize(IList<SparseImageDescription> descrs, string filename)
        {
            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
            // Deserialize casts the result to List<SparseImageDescription>, and its binder admits
            // only that list type. A file written from an array or another IList therefore can't
            // be read back.
            formatter.Serialize(stream, descrs);
            stream.Close();
        }

        /// <summary>
        /// Reads a file made by Serialize. Any type the binder rejects stops reading with a
        /// SerializationException.
        /// </summary>
        public static List<SparseImageDescription> Deserialize(string filename)
        {
            IFormatter formatter = new BinaryFormatter();
            // The binder must be set before Deserialize is called, so that every type name in the
            // stream is checked.
            formatter.Binder = new DescriptionBinder();
            List<SparseImageDescription> res;
            using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                res = (List<SparseImageDescription>)formatter.Deserialize(stream);
            return res;
        }

        /// <summary>
        /// Lets a description file name only the types that Serialize writes, so Deserialize
        /// builds no object of any other type.
        /// </summary>
        private sealed class DescriptionBinder : SerializationBinder
        {
            /// <summary>
            /// Only these exact types pass. A new field type in SparseImageDescription must be
            /// added here, or its files will no longer load.
            /// </summary>
            private static readonly Type[] allowed = { typeof(List<SparseImageDescription>), typeof(SparseImageDescription),
                typeof(List<float[]>), typeof(float[][]), typeof(float[]) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // A name that doesn't resolve gives null, which is not in the list, so it is
                // rejected as well.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (Array.IndexOf(allowed, type) < 0)
                    throw new SerializationException("A description file holds no " + typeName + ".");
                return type;
            }
        }

        /// <summary>
        /// Returns a symmetric n-by-n matrix with zeros on the diagonal. Each pair is measured
        /// once, so 4 descriptions need 6 TableDistance calls.
        /// </summary>
        public static float[,] CalculateDistances(SparseImageDescription[] descriptions)
        {
            int length = descriptions.Length;
            float[,] dist = new float[length, length];
            List<float[,]> tables = new List<float[,]>();
            for (int i = 0; i < length; i++)
            {
                // Each description is converted to a table once up front, rather than once per
                // pair.
                tables.Add(IxviDor.Atomics.MatrixMath.CreateFromRowsList(descriptions[i].PixelProperties));
            }
            for (int i = 0; i < length; i++)
            {
                dist[i, i] = 0;
                for (int j = i + 1; j < length; j++)
                {
                    // One result fills both mirror cells.
                    dist[j, i] = dist[i, j] = IxviDor.Atomics.MatrixMath.TableDistance(tables[i], tables[j]);
                }
            }
            tables.Clear();
            return dist;
        }

        /// <summary>
        /// Returns a length1-by-length2 matrix, where row i is descr1[i] and column j is descr2[j].
        /// No symmetry is assumed, so every pair is measured.
        /// </summary>
        public static float[,] CalculateDistances(SparseImageDescription[] descr1, SparseImageDescription[] descr2)
        {
            int length1 = descr1.Length;
            int length2 = descr2.Length;
            float[,] dist = new float[length1, length2];
            List<float[,]> tables1 = new List<float[,]>();
            for (int i = 0; i < length1; i++)
            {
                tables1.Add(IxviDor.Atomics.MatrixMath.CreateFromRowsList(descr1[i].PixelProperties));
            }
            List<float[,]> tables2 = new List<float[,]>();
            for (int i = 0; i < length2; i++)
            {
                tables2.Add(IxviDor.Atomics.MatrixMath.CreateFromRowsList(descr2[i].PixelProperties));
            }
            for (int i = 0; i < length1; i++)
            {
                for (int j = 0; j < length2; j++)
                {
                    dist[i, j] = IxviDor.Atomics.MatrixMath.TableDistance(tables1[i], tables2[j]);
                }
            }
            tables1.Clear();
            tables2.Clear();
            return dist;
        }

        /// <summary>
        /// Takes the feature names from the first description's header and assumes that every
        /// description has the same columns. An empty list throws.
        /// </summary>
        public static Dictionary<string, Stats> CalculateDetailedStats(List<SparseImageDescription> descrs)
        {
            List<float[]> propArray = new List<float[]>();
            // Dictionary.Add throws on duplicate keys. Two descriptions with the same ImageName,
            // or repeated feature names, therefore make this method fail.
            string header = descrs[0].FeaturesHeader;
            string[] propNames = header.Split('\t');
            foreach (var descr in descrs)
            {
                propArray.AddRange(descr.PixelProperties);
            }
            // Pools the pixels of all images, then turns the rows into columns so that props[i]
            // holds feature i across all pixels.
            var props = IxviDor.Atomics.MatrixMath.ConvertToColumnsList(IxviDor.Atomics.MatrixMath.CreateFromRowsList(propArray));
            Dictionary<string, Stats> stats = new Dictionary<string, Stats>();
            // calculate distribution stats of the whole pixel set
            for (int i = 0; i < propNames.Length; i++)
            {
                string str = String.Format("The whole list, [{0}] feature stats", propNames[i]);

                stats.Add(str, VectorMath.CalculateStats(props[i]));
            }
            // Each row holds one image's per-feature means. These rows feed the "Mean feature"
            // stats below.
            List<float[]> meanProps = new List<float[]>();
            // calculate intra-image stats for each image and put them in to a list
            foreach (var descr in descrs)
            {
                // Per-image statistics for each feature column, keyed by image name and feature
                // name.
                var propsi = IxviDor.Atomics.MatrixMath.ConvertToColumnsList(IxviDor.Atomics.MatrixMath.CreateFromRowsList(descr.PixelProperties));
                float[] msd_i = new float[propsi.Count];
                for (int k = 0; k < propsi.Count; k++)
                {
                    string str = String.Format("Image [{0}], feature [{1}] stats", descr.ImageName, propNames[k]);
                    var iStats = VectorMath.CalculateStats(propsi[k]);
                    stats.Add(str, iStats);
                    msd_i[k] = iStats.Mean;
                }
                meanProps.Add(msd_i);
            }
            // convert to columns
            var meanT = IxviDor.Atomics.MatrixMath.ConvertToColumnsList(IxviDor.Atomics.MatrixMath.CreateFromRowsList(meanProps));
            // After transposing, meanT[k] holds feature k's mean for each image. Its stats show
            // how image averages spread.
            for (int k = 0; k < propNames.Length; k++)
            {
                string str = String.Format("Mean feature [{0}] stats", propNames[k]);
                var iStats = VectorMath.CalculateStats(meanT[k]);
                stats.Add(str, iStats);
            }
            // Adds one "Distance stats" entry, computed over the distinct image pairs of the
            // distance matrix. For example, 3 images give 3 distances.
            var distances = CalculateDistances(descrs.ToArray());
            var vdist = IxviDor.Atomics.MatrixMath.ConvertToVectorTriUIgnoreDiag(distances);
            var vstats = VectorMath.CalculateStats(vdist);
            stats.Add("Distance stats", vstats);
            return stats;
        }

        /// <summary>
        /// Returns one string array per stats entry: the key first, then the fields of
        /// GetStatsString split at tabs.
        /// </summary>
        public static List<string[]> GetDetailedStatsStrings(List<SparseImageDescription> descrs)
        {
            Dictionary<string, Stats> stats = CalculateDetailedStats(descrs);
            var stringsList = new List<string[]>();
            foreach (var pair in stats)
            {
                var pairStrings = new List<string> { pair.Key };
                pairStrings.AddRange(pair.Value.GetStatsString().Split('\t'));
                stringsList.Add(pairStrings.ToArray());
            }
            return stringsList;
        }
    }
}
