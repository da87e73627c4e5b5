/*
 * Tests turn generated bitmaps into feature tables and check what comes out: which columns each
 * option adds, that values at chosen points match values computed everywhere, and that reduced,
 * flat and quantized images still give finite, normalised rows. Further groups save, serialize,
 * compare and summarise sparse descriptions, turn them into training samples, build the deprecated
 * per-point entries, and train, write and reload Kohonen maps. AllFeatures, Colour and SaveBmp
 * supply the properties, image and file most tests start from; the other image helpers and
 * NewFolder come from TestImages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using IxviDor.Molecules.Image;
using IxviDor.Molecules.MachineLearning;
using Xunit;
using static IxviDor.Tests.TestImages;

namespace IxviDor.Tests
{
    /// <summary>
    /// Jobs 1, 2, 3, 11 and 12: describing images, keeping and comparing descriptions, the
    /// deprecated entries and the Kohonen map.
    /// </summary>
    public class DescriptionTests
    {
        /// <summary>
        /// Every feature on, MaxImageDimension 0 so images keep their size, Radius 1 for windows
        /// one pixel around each point, and a quantization cap of 9 that the quantized test uses as
        /// its upper bound.
        /// </summary>
        private static ImageDescriptionProperties AllFeatures(string detector, bool quantize)
        {
            return new ImageDescriptionProperties
            {
                UseLocalColor = true,
                UseLocalBrightness = true,
                UseLocalBrightnessVariance = true,
                UseLocalBrightnessEntropy = true,
                UseLocalEdgeOrientation = true,
                UseVectorQuantization = quantize,
                MaxQuantizationVectorsCount = 9,
                PointDetectorName = detector,
                MaxImageDimension = 0,
                Radius = 1
            };
        }

        private static Bitmap Colour()
        {
            // A 24 x 16 image in two regions; the tests below read its left part as the flat
            // colour (200, 40, 10).
            return TwoRegions(24, 16, Color.FromArgb(200, 40, 10), Color.FromArgb(20, 90, 250), Color.White);
        }

        private static string SaveBmp(Bitmap bmp, string name)
        {
            // BMP is lossless, so CreateFromFile reads back exactly the pixels drawn; each call
            // writes into a fresh folder.
            string file = Path.Combine(NewFolder(), name);
            bmp.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
            return file;
        }

        #region Job 1: describe an image
        [Fact]
        public void DescribingAFileGivesOneRowPerPointWithEveryFeature()
        {
            string file = SaveBmp(Colour(), "colour.bmp");
            var descr = SparseImageDescription.CreateFromFile(file, AllFeatures(ImageAnalysis.RANDOM_POINTS, false));
            Assert.Equal(file, descr.ImageName);
            // Without quantization there is no quantization error, so it is NaN.
            Assert.True(float.IsNaN(descr.QuantizationError));
            // Random points give at least 10 and at most a quarter of the 384 pixels, 96.
            Assert.InRange(descr.PixelProperties.Count, 10, 24 * 16 / 4);
            string[] header = descr.FeaturesHeader.Split('\t');
            Assert.Equal(new[] { "LocalMeanRed", "LocalMeanGreen", "LocalMeanBlue", "LocalBrightnessVariance", "LocalBrightnessEntropy" }, header.Take(5));
            // 13 columns: three colour means, variance, entropy and eight edge orientation bins, 3
            // + 1 + 1 + 8.
            Assert.Equal(13, header.Length);
            Assert.All(descr.PixelProperties, row => Assert.Equal(13, row.Length));
            // Every value is normalised into [0, 1].
            Assert.All(descr.PixelProperties, row => Assert.All(row, v => Assert.InRange(v, 0f, 1f)));
        }

        [Fact]
        public void DescribingAtPointsGivesTheValuesOfDescribingEveryPixel()
        {
            var img = Colour();
            var pts = new List<Point> { new Point(3, 4), new Point(12, 0), new Point(20, 9), new Point(23, 15) };
            var props = AllFeatures(ImageAnalysis.RANDOM_POINTS, false);
            // One element per feature column, each a full image-sized table indexed [row, column],
            // that is [Y, X].
            var atPoints = ImageDescription.CalculateDescriptionElements(img, pts, props);
            var everywhere = ImageDescription.CalculateDescriptionElements(img, props);
            Assert.Equal(13, atPoints.Count);
            for (int k = 0; k < atPoints.Count; k++)
            {
                Assert.Equal(everywhere[k].Name, atPoints[k].Name);
                foreach (var p in pts)
                    Assert.Equal(everywhere[k].Values[p.Y, p.X], atPoints[k].Values[p.Y, p.X]);
                // Pixels that are not among the given points, such as row 8, column 8, stay 0.
                Assert.Equal(0f, atPoints[k].Values[8, 8]);
            }
            // In the flat left region the colour means are the colour itself.
            Assert.Equal(200f, everywhere[0].Values[4, 3]);
            Assert.Equal(40f, everywhere[1].Values[4, 3]);
            Assert.Equal(10f, everywhere[2].Values[4, 3]);
            Assert.Equal(0f, everywhere[3].Values[4, 3]);
            // The window at column 20, row 9 holds more than one brightness, so its variance is
            // large and its entropy, in nats, is ln 2 = 0.693 at one decimal, as two values with
            // near-equal counts give: counts of 4 and 5 give 0.687.
            Assert.True(everywhere[3].Values[9, 20] > 1000f);
            Assert.Equal((float)Math.Log(2), everywhere[4].Values[9, 20], 1);
        }

        [Fact]
        public void EachOptionAddsOrRemovesItsColumns()
        {
            var gray = GrayTwoRegions(12, 8);
            var props = AllFeatures(ImageAnalysis.RANDOM_POINTS, false);
            // A grey image gets one LocalMeanBrightness column where a colour image gets three
            // colour means; at row 4, column 2 it is 60.
            Assert.Equal("LocalMeanBrightness", ImageDescription.CalculateDescriptionElements(gray, props)[0].Name);
            Assert.Equal(60f, ImageDescription.CalculateDescriptionElements(gray, props)[0].Values[4, 2]);

            var colour = Colour();
            // With both UseLocalColor and UseLocalBrightness off, no mean column remains.
            props.UseLocalColor = props.UseLocalBrightness = false;
            Assert.Equal(new[] { "LocalBrightnessVariance", "LocalBrightnessEntropy" }, Names(colour, props).Take(2));
            props.UseLocalBrightnessVariance = false;
            Assert.Equal("LocalBrightnessEntropy", Names(colour, props)[0]);
            props.UseLocalBrightnessEntropy = false;
            // With only edge orientation on, the columns are its eight bins, numbered from 0.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => "LocalEdgeOrientation[" + i + "]"), Names(colour, props));
            props.UseLocalEdgeOrientation = false;
            props.UseLocalBrightnessVariance = true;
            Assert.Equal(new[] { "LocalBrightnessVariance" }, Names(colour, props));
            // On a colour image UseLocalBrightness alone brings back the three colour means, ahead
            // of variance.
            props.UseLocalBrightness = true;
            Assert.Equal(new[] { "LocalMeanRed", "LocalMeanGreen", "LocalMeanBlue", "LocalBrightnessVariance" }, Names(colour, props));
        }

        /// <summary>
        /// Returns the feature names at a single point after checking they equal the names from
        /// describing every pixel.
        /// </summary>
        private static List<string> Names(Bitmap img, ImageDescriptionProperties props)
        {
            var pts = new List<Point> { new Point(1, 1) };
            var names = ImageDescription.CalculateDescriptionElements(img, pts, props).Select(e => e.Name).ToList();
            Assert.Equal(names, ImageDescription.CalculateDescriptionElements(img, props).Select(e => e.Name));
            return names;
        }

        [Fact]
        public void DescribingAFlatImageDescribesEveryPixelOfTheReducedImage()
        {
            var props = AllFeatures(ImageAnalysis.LOG_EXTREMA, false);
            props.MaxImageDimension = 10;
            List<Point> pts;
            // LOG_EXTREMA finds no point in a flat image, and the 20 x 16 image is reduced so its
            // longer side is 10, giving 8 rows of 10 columns.
            var descr = ImageDescription.CreateFromBitmap(Flat(20, 16, Gray(90)), props, out pts);
            Assert.Empty(pts);
            Assert.Equal(new[] { 8, 10 }, new[] { descr.Entries[0].Values.GetLength(0), descr.Entries[0].Values.GetLength(1) });

            string file = SaveBmp(Flat(20, 16, Gray(90)), "flat.bmp");
            var sparse = SparseImageDescription.CreateFromFile(file, props);
            // With no points found, the sparse description takes every pixel of the reduced image:
            // 10 * 8 = 80 rows.
            Assert.Equal(80, sparse.PixelProperties.Count);
            string header;
            // Size is width then height, so Size(10, 8) matches the 8-row, 10-column tables.
            Assert.Equal(80, descr.ConvertToPixelProperties(new Size(10, 8), out header).Count);
            Assert.Equal(descr.GetPixelFeaturesHeader(), header);

            // Features that are the same everywhere normalise to 0, so the same file is 0 apart.
            Assert.All(sparse.PixelProperties, row => Assert.All(row, v => Assert.Equal(0f, v)));
            var again = SparseImageDescription.CreateFromFile(file, props);
            Assert.Equal(0f, ImageDescriptionElements.CalculateDistances(new[] { sparse, again })[0, 1]);
            var redBlack = SparseImageDescription.CreateFromFile(SaveBmp(TwoRegions(20, 12, Color.Red, Color.Black, Color.Black), "rb.bmp"),
                AllFeatures(ImageAnalysis.RANDOM_POINTS, false));
            // Red and black regions still normalise into [0, 1].
            Assert.All(redBlack.PixelProperties, row => Assert.All(row, v => Assert.InRange(v, 0f, 1f)));
        }

        [Fact]
        public void QuantizedDescriptionsHoldAtMostTheMaximumOfFiniteVectors()
        {
            var img = Colour();
            var props = AllFeatures(ImageAnalysis.RANDOM_POINTS, true);
            List<Point> pts;
            var full = ImageDescription.CreateFromBitmap(img, props, out pts);
            // The description is quantized both ways: at the detector's points and over the whole
            // image size.
            var atPoints = SparseImageDescription.CreateFromImageDescription(full, props, pts);
            var everywhere = SparseImageDescription.CreateFromImageDescription(full, props, img.Size);
            foreach (var d in new[] { atPoints, everywhere })
            {
                // Each quantized description holds between 1 and 9 vectors, 9 being
                // MaxQuantizationVectorsCount, with finite values and a finite error.
                Assert.InRange(d.PixelProperties.Count, 1, 9);
                Assert.All(d.PixelProperties, row => Assert.All(row, v => Assert.False(float.IsNaN(v) || float.IsInfinity(v))));
                Assert.False(float.IsNaN(d.QuantizationError) || float.IsInfinity(d.QuantizationError));
            }
        }
        #endregion

        #region Job 2: keep descriptions
        [Fact]
        public void SavedAndSerializedDescriptionsComeBack()
        {
            var descrs = new List<SparseImageDescription>
            {
                new SparseImageDescription(new List<float[]> { new[] { 1f, 2.5f }, new[] { 3f, 4f } }, "A\tB", "one.bmp"),
                new SparseImageDescription(new List<float[]> { new[] { 5f, 6f } }, "A\tB", "two.bmp")
            };
            string dir = NewFolder();
            string text = Path.Combine(dir, "d.txt");
            ImageDescriptionElements.Save(descrs, text);
            // Per description the text holds its name, its header, one tab-separated line per row,
            // then an empty line. The expected 2.5 is formatted by string concatenation in the
            // current culture, so the test expects Save to format floats the same way.
            Assert.Equal(new[] { "one.bmp", "A\tB", 1f + "\t" + 2.5f, "3\t4", "", "two.bmp", "A\tB", "5\t6", "" }, File.ReadAllLines(text));

            string bin = Path.Combine(dir, "d.bin");
            ImageDescriptionElements.Serialize(descrs, bin);
            // The binary round trip keeps order, names, headers and rows.
            var back = ImageDescriptionElements.Deserialize(bin);
            Assert.Equal(2, back.Count);
            Assert.Equal("two.bmp", back[1].ImageName);
            Assert.Equal("A\tB", back[0].FeaturesHeader);
            Assert.Equal(descrs[0].PixelProperties, back[0].PixelProperties);

            // A file that holds anything else is refused before its objects are built.
            string other = Path.Combine(dir, "names.bin");
            // A genuine BinaryFormatter stream of a List<string> is written, so only the type it
            // holds can make Deserialize refuse it.
            using (var stream = File.Create(other))
                new BinaryFormatter().Serialize(stream, new List<string> { "one.bmp" });
            Assert.Throws<SerializationException>(() => ImageDescriptionElements.Deserialize(other));
        }
        #endregion

        #region Job 3: compare descriptions
        private static List<SparseImageDescription> ThreeDescriptions()
        {
            // Edge orientation is off and the images are grey, so each description has three
            // columns: mean brightness, variance and entropy.
            var props = AllFeatures(ImageAnalysis.RANDOM_POINTS, false);
            props.UseLocalEdgeOrientation = false;
            // first and same are one picture under two names; other uses different greys.
            var first = SparseImageDescription.CreateFromFile(SaveBmp(GrayTwoRegions(20, 12), "a.bmp"), props);
            var same = SparseImageDescription.CreateFromFile(SaveBmp(GrayTwoRegions(20, 12), "b.bmp"), props);
            var other = SparseImageDescription.CreateFromFile(SaveBmp(TwoRegions(20, 12, Gray(200), Gray(0), Gray(100)), "c.bmp"), props);
            return new List<SparseImageDescription> { first, same, other };
        }

        [Fact]
        public void DistancesAreZeroOnTheDiagonalSymmetricAndLargerBetweenDifferentImages()
        {
            var d = ThreeDescriptions();
            var dist = ImageDescriptionElements.CalculateDistances(d.ToArray());
            for (int i = 0; i < 3; i++)
            {
                // Each description is 0 from itself, and every distance is symmetric.
                Assert.Equal(0f, dist[i, i]);
                for (int j = 0; j < 3; j++)
                    Assert.Equal(dist[i, j], dist[j, i]);
            }
            // Two copies of one picture lie nearer than a different picture.
            Assert.True(dist[0, 2] > dist[0, 1]);
            Assert.True(dist[1, 2] > 0.1f);
            // The two-list overload puts the first list on rows and the second on columns.
            var cross = ImageDescriptionElements.CalculateDistances(new[] { d[0] }, new[] { d[0], d[2] });
            Assert.Equal(0f, cross[0, 0]);
            Assert.Equal(dist[0, 2], cross[0, 1]);
            // Tables with the same rows in another order, one of them repeated, are 0 apart.
            Assert.Equal(0f, IxviDor.Atomics.MatrixMath.TableDistance(new float[,] { { 1, 2 }, { 3, 4 } }, new float[,] { { 3, 4 }, { 1, 2 }, { 1, 2 } }));
        }

        [Fact]
        public void DetailedStatsNameEveryFeatureAndImage()
        {
            var d = ThreeDescriptions();
            var stats = ImageDescriptionElements.CalculateDetailedStats(d);
            // 3 whole-list, 9 per-image, 3 mean-feature entries and the distances.
            Assert.Equal(16, stats.Count);
            // Each of the three features has a whole-list key and a key per image; the per-image
            // mean of LocalMeanBrightness equals the average of column 0 to four decimals.
            foreach (var feature in d[0].FeaturesHeader.Split('\t'))
            {
                Assert.Contains(String.Format("The whole list, [{0}] feature stats", feature), stats.Keys);
                Assert.Contains(String.Format("Image [{0}], feature [{1}] stats", d[2].ImageName, feature), stats.Keys);
            }
            Assert.Equal(d[2].PixelProperties.Average(r => r[0]), stats["Image [" + d[2].ImageName + "], feature [LocalMeanBrightness] stats"].Mean, 4);

            var lines = ImageDescriptionElements.GetDetailedStatsStrings(d);
            // One line per stats entry, with the distance stats last.
            Assert.Equal(16, lines.Count);
            Assert.Equal("Distance stats", lines[15][0]);
            // Name, count, mean, deviation, minimum and maximum; the three distances.
            Assert.Equal(6, lines[15].Length);
            // Three images give 3 * 2 / 2 = 3 pairwise distances.
            Assert.Equal("3", lines[15][1]);
        }

        [Fact]
        public void TrainingSamplesKeepTheCategorisedImagesWithTheirIds()
        {
            var d = ThreeDescriptions();
            var cats = new Dictionary<string, string> { { d[0].ImageName, "1" }, { d[2].ImageName, "0" } };
            // Only images with a category become samples, in list order, with the category text
            // parsed into ClassID.
            var samples = ImageDescriptionElements.ConvertToTrainingSamples(d, cats);
            Assert.Equal(new[] { d[0].ImageName, d[2].ImageName }, samples.Select(s => s.Name));
            Assert.Equal(new[] { 1, 0 }, samples.Select(s => s.ClassID));
            // Data has one row per pixel-property row, so [1, 2] is row 1, feature 2.
            Assert.Equal(d[0].PixelProperties.Count, samples[0].Data.GetLength(0));
            Assert.Equal(d[0].PixelProperties[1][2], samples[0].Data[1, 2]);

            // A null category map keeps every image with ClassID -1, as does the overload that
            // takes no map.
            Assert.All(ImageDescriptionElements.ConvertToTrainingSamples(d, null), s => Assert.Equal(-1, s.ClassID));
            var all = ImageDescriptionElements.ConvertToTrainingSamples(d);
            Assert.Equal(3, all.Count);
            Assert.Equal(-1, all[1].ClassID);
        }
        #endregion

        #region Job 11: deprecated entries
        [Fact]
        public void DeprecatedEntriesLieAtTheMaskedOrSampledPointsWithTheirMeans()
        {
            var colour = Colour();
            // The mask is indexed [row, column] over the 24 x 16 image; its nonzero cells pick the
            // points.
            var mask = new float[16, 24];
            mask[5, 2] = 0.5f;
            mask[7, 18] = 1;
            var entries = ImageDescriptionElements.Deprecated.GetBasicDescriptionEntriesColor(colour, mask, 1);
            // Entries lie at the nonzero mask cells as Point(column, row), row 5 before row 7.
            Assert.Equal(new[] { new Point(2, 5), new Point(18, 7) }, entries.Select(e => e.Coord));
            Assert.Equal(new[] { 200f, 40f, 10f }, new[] { entries[0].MeanR, entries[0].MeanG, entries[0].MeanB });
            // Interest is the mask value at the point.
            Assert.Equal(0.5f, entries[0].Interest);
            // In the flat left region variance and entropy are 0; the second point's window holds
            // more than one brightness.
            Assert.Equal(0f, entries[0].BrightnessVariance);
            Assert.Equal(0f, entries[0].Entropy);
            Assert.True(entries[1].Entropy > 0);

            var gray = GrayTwoRegions(24, 16);
            var grayEntries = ImageDescriptionElements.Deprecated.GetBasicDescriptionEntriesGrayscale(gray, mask, 1);
            // A grey image stores its mean brightness in the colour fields, 60 in the left region.
            Assert.Equal(60f, grayEntries[0].MeanG);
            Assert.Equal(1f, grayEntries[1].Interest);
            Assert.True(grayEntries[1].BrightnessVariance > 0);

            // A rate of 1 samples every pixel, 24 * 16 = 384 entries; a rate of 0 samples none,
            // and 0.5 gives between a quarter and three quarters.
            var all = ImageDescriptionElements.Deprecated.GetRndBasicDescriptionEntriesGrayscale(gray, 1, new Random(3), 1.0f);
            Assert.Equal(24 * 16, all.Count);
            Assert.Equal(60f, all.First(e => e.Coord == new Point(3, 3)).MeanR);
            Assert.Empty(ImageDescriptionElements.Deprecated.GetRndBasicDescriptionEntriesColor(colour, 1, new Random(3), 0f));
            var some = ImageDescriptionElements.Deprecated.GetRndBasicDescriptionEntriesColor(colour, 1, new Random(3), 0.5f);
            Assert.InRange(some.Count, 24 * 16 / 4, 24 * 16 * 3 / 4);
            // Left of column 11 every sampled entry reads the left region's red, 200.
            Assert.All(some.Where(e => e.Coord.X < 11), e => Assert.Equal(200f, e.MeanR));
        }
        #endregion

        #region Job 12: Kohonen map
        private static List<float[]> TwoClusters()
        {
            // The fixed seed makes the data the same on every run.
            var rand = new Random(5);
            var data = new List<float[]>();
            for (int i = 0; i < 30; i++)
            {
                // Even indices lie in [0, 1) in both coordinates and odd ones in [10, 11), so the
                // cluster centres are near 0.5 and 10.5.
                float c = i % 2 == 0 ? 0 : 10;
                data.Add(new[] { c + (float)rand.NextDouble(), c + (float)rand.NextDouble() });
            }
            return data;
        }

        private static void AssertNearBothClusters(List<float[]> weights)
        {
            Assert.NotEmpty(weights);
            Assert.All(weights, w => Assert.All(w, v => Assert.False(float.IsNaN(v) || float.IsInfinity(v))));
            // A weight within 1.5 of each centre in both coordinates must exist, and every weight
            // must be finite.
            Assert.Contains(weights, w => Math.Abs(w[0] - 0.5f) < 1.5f && Math.Abs(w[1] - 0.5f) < 1.5f);
            Assert.Contains(weights, w => Math.Abs(w[0] - 10.5f) < 1.5f && Math.Abs(w[1] - 10.5f) < 1.5f);
        }

        [Fact]
        public void KohonenMapLearnsTwoClustersAndKeepsItsWeights()
        {
            var map = new KohonenMap { Dimensions = new Size(3, 3), TrainingData = TwoClusters() };
            map.TrainBatch(KohonenMap.BATCH_TRAINING_EPOCHS, false);
            var weights = map.GetResultingWeights();
            AssertNearBothClusters(weights);
            // Batch training on the 3 x 3 map returns fewer weights than its nine nodes.
            Assert.True(weights.Count < 9);

            string dir = NewFolder();
            string text = Path.Combine(dir, "weights.txt");
            map.WriteResultingWeights(text);
            var lines = File.ReadAllLines(text);
            Assert.Equal(weights.Count, lines.Length);
            // Each line starts with one extra column before the weight components, so component 1
            // is column 2.
            Assert.Equal(weights[0][1], float.Parse(lines[0].Split('\t')[2]), 4);

            string bin = Path.Combine(dir, "map.bin");
            map.Save(bin);
            // Save and Load round-trip both weights and dimensions.
            var loaded = KohonenMap.Load(bin);
            Assert.Equal(weights, loaded.GetResultingWeights());
            Assert.Equal(map.Dimensions, loaded.Dimensions);
        }

        [Fact]
        public void KohonenMapTrainsOnlineToo()
        {
            var map = new KohonenMap { Dimensions = new Size(4, 4), TrainingData = TwoClusters() };
            map.Train(100, false);
            AssertNearBothClusters(map.GetResultingWeights());
            // Online training records one error per epoch: 100 for 100 epochs.
            Assert.Equal(100, map.TrainingError.Count);
        }

        [Fact]
        public void OneHighMapsTrainToFiniteWeights()
        {
            var data = TwoClusters();
            var single = new KohonenMap { Dimensions = new Size(1, 1), TrainingData = data };
            single.TrainBatch(KohonenMap.BATCH_TRAINING_EPOCHS, false);
            var mean = single.GetResultingWeights().Single();
            // A single node ends at the mean of all the data, to three decimals, which for these
            // clusters lies near 5.5.
            Assert.Equal(data.Average(v => v[0]), mean[0], 3);
            Assert.Equal(data.Average(v => v[1]), mean[1], 3);

            var row = new KohonenMap { Dimensions = new Size(4, 1), TrainingData = data };
            // A one-high row of four nodes trains online to finite errors and weights.
            row.Train(50, false);
            Assert.All(row.TrainingError, e => Assert.False(float.IsNaN(e) || float.IsInfinity(e)));
            Assert.All(row.GetResultingWeights(), w => Assert.All(w, v => Assert.False(float.IsNaN(v) || float.IsInfinity(v))));
        }

        [Fact]
        public void BatchTrainingRecordsOneErrorForAnEpochThatGivesNaN()
        {
            var data = TwoClusters();
            // One NaN component in the data makes each of the four epochs record an error of 100.
            data[3] = new[] { float.NaN, 1f };
            var map = new KohonenMap { Dimensions = new Size(2, 2), TrainingData = data };
            map.TrainBatch(4, false);
            Assert.Equal(new[] { 100f, 100f, 100f, 100f }, map.TrainingError);
        }

        [Fact]
        public void MapDistancesUseEveryComponent()
        {
            var nodes = new List<List<IxviDor.Atomics.Node2D>>
            {
                new List<IxviDor.Atomics.Node2D>
                {
                    new IxviDor.Atomics.Node2D { W = new List<float> { 0, 0, 0 } },
                    new IxviDor.Atomics.Node2D { W = new List<float> { 0, 0, 4 } }
                }
            };
            // Distances from (0, 3, 4): to node (0, 0, 0) sqrt(0 + 9 + 16) = 5, to node (0, 0, 4)
            // sqrt(0 + 9 + 0) = 3, so every component counts.
            var dist = (float[,])IxviDor.Performance.StructMath.CalculateDistances(nodes, new float[] { 0, 3, 4 });
            Assert.Equal(new float[,] { { 5, 3 } }, dist);
            // Each sample index goes to its nearest node: (0, 0, 5) is 1 from node 1 and 5 from
            // node 0, so sample 0 lands in [0, 1]; (0, 0, -1) is 1 from node 0 and 5 from node 1,
            // so sample 1 lands in [0, 0].
            var batches = IxviDor.Performance.StructMath.GetBatches(nodes, new List<float[]> { new float[] { 0, 0, 5 }, new float[] { 0, 0, -1 } });
            Assert.Equal(new[] { 1 }, batches[0, 0]);
            Assert.Equal(new[] { 0 }, batches[0, 1]);
        }
        #endregion
    }
}
