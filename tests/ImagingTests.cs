/*
 * Checks the image helpers for conversion, filtering, point detection, convolution, markers,
 * morphology and local statistics with xUnit facts. Inputs are tiny synthetic bitmaps and tables,
 * so the expected values can be worked out by hand. Bitmaps and tables come from the statically
 * imported TestImages helpers (Flat, Gray, TwoRegions, Filled, NewFolder), and most checks read
 * single pixels or cells. Tables are indexed [row, column], so table[y, x] matches bitmap pixel
 * (x, y). The two aliases pick the Molecules.Image ImageMaths and the Performance MatrixMath;
 * other classes with the same names are written out in full where they are used. Each fact builds
 * its own inputs, so the facts share no state and need no order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using IxviDor.Molecules.Image;
using IxviDor.Molecules.Image.Struct;
using IxviDor.Performance;
using Xunit;
using static IxviDor.Tests.TestImages;
using ImageMaths = IxviDor.Molecules.Image.ImageMaths;
using MatrixMath = IxviDor.Performance.MatrixMath;

namespace IxviDor.Tests
{
    /// <summary>
    /// Jobs 4 to 8: image conversion, filters and point detectors, convolution and markers,
    /// morphology and local statistics.
    /// </summary>
    public class ImagingTests
    {
        #region Job 4: convert images
        /// <summary>
        /// Every pixel is (200, 100, 50), so any cell gives the same value; the varied coordinates
        /// only check that a 4 by 2 image is read as table[row, column] without going out of range.
        /// </summary>
        [Fact]
        public void ConversionComputesGrayHueSaturationValueAndChannels()
        {
            var bmp = Flat(4, 2, Color.FromArgb(200, 100, 50));
            Assert.False(ImageConversion.IsGrayscale(bmp));
            // 50 * 0.072169 + 100 * 0.715160 + 200 * 0.212671 = 117.66
            Assert.Equal(117, ImageConversion.ConvertToGrayscaleTable(bmp)[1, 3]);
            Assert.Equal(117.66f, ImageConversion.ConvertToGrayscaleTableFloat(bmp)[1, 3], 2);
            // Channel 0 is the blue byte, channel 2 the red one.
            Assert.Equal(50, ImageConversion.ConvertTo2DTable(bmp, 0)[0, 0]);
            Assert.Equal(200f, ImageConversion.ConvertTo2DTableFloat(bmp, 2)[1, 2]);
            // Hue 20 degrees, saturation 255 * 150 / 200, value 200.
            Assert.Equal(14, ImageConversion.GetHueTable(bmp)[1, 1]);
            // The hue, saturation and value bitmaps are read through the R, G and B channels in
            // turn.
            Assert.Equal(14, ImageConversion.GetHue(bmp).GetPixel(1, 1).R);
            Assert.Equal(191, ImageConversion.GetSaturationTable(bmp)[0, 1]);
            Assert.Equal(191, ImageConversion.GetSaturation(bmp).GetPixel(0, 1).G);
            Assert.Equal(200, ImageConversion.GetValue(bmp).GetPixel(3, 1).B);
            // None of the getters above may alter the source bitmap; only ConvertToGrayscale below
            // works in place.
            Assert.Equal(Color.FromArgb(200, 100, 50).ToArgb(), bmp.GetPixel(1, 1).ToArgb());

            // ConvertToGrayscale rewrites bmp itself, so IsGrayscale then turns true and each
            // channel holds the 117 from the table.
            ImageConversion.ConvertToGrayscale(bmp);
            Assert.True(ImageConversion.IsGrayscale(bmp));
            Assert.Equal(117, bmp.GetPixel(2, 1).R);
        }

        [Fact]
        public void GrayscaleDetectionSkipsRowPaddingAndFindsOneColouredPixel()
        {
            // Width 5 gives 15 pixel bytes and a padded stride of 16.
            var bmp = Flat(5, 3, Gray(90));
            Assert.True(ImageConversion.IsGrayscale(bmp));
            // Only the blue byte of the very last pixel changes, by one, so IsGrayscale has to
            // reach the final pixel of the final padded row to see it.
            bmp.SetPixel(4, 2, Color.FromArgb(90, 90, 91));
            Assert.False(ImageConversion.IsGrayscale(bmp));
        }

        [Fact]
        public void HueAndSaturationOfGrayAndBlackPixelsAreZero()
        {
            var bmp = Flat(2, 1, Gray(120));
            bmp.SetPixel(1, 0, Color.Black);
            // The expected arrays have one row and two columns, matching the 2 by 1 bitmap; with
            // no spread between channels, both gray and black give hue and saturation 0.
            Assert.Equal(new byte[,] { { 0, 0 } }, ImageConversion.GetHueTable(bmp));
            Assert.Equal(new byte[,] { { 0, 0 } }, ImageConversion.GetSaturationTable(bmp));
        }

        [Fact]
        public void BitmapsFromTablesAreGrayAndNormalisedOnesSpanTheByteRange()
        {
            var table = new float[,] { { 2, 4 }, { 6, 3.9f } };
            var plain = ImageConversion.CreateBmpFromGrayscaleTable(table);
            // Pixel (1, 1) reads table[1, 1] = 3.9, which comes out as 3, so the plain conversion
            // truncates.
            Assert.Equal(3, plain.GetPixel(1, 1).G);
            // A one-row byte table becomes a 2 by 1 bitmap, so pixel (1, 0) holds the 6.
            Assert.Equal(6, ImageConversion.CreateBmpFromGrayscaleTable(new byte[,] { { 1, 6 } }).GetPixel(1, 0).B);

            // The normalised form maps the minimum 2 to 0 and the maximum 6 to 255; table[0, 1] =
            // 4 gives (4 - 2) / (6 - 2) * 255 = 127.5, stored as 127.
            var norm = ImageConversion.CreateBmpFromGrayscaleTableNorm(table);
            Assert.Equal(0, norm.GetPixel(0, 0).R);
            Assert.Equal(127, norm.GetPixel(1, 0).R);
            Assert.Equal(255, norm.GetPixel(0, 1).R);
            // Normalising leaves the caller's table as it was.
            Assert.Equal(4f, table[0, 1]);

            string prefix = Path.Combine(NewFolder(), "table");
            // Files are named prefix_index.png with indices from 0, and each table is saved
            // normalised, so { 9, 1 } becomes 255 and 0.
            ImageConversion.SaveTablesAsBitmaps(new List<float[,]> { table, new float[,] { { 9, 1 } } }, prefix);
            using (var saved = new Bitmap(prefix + "_1.png"))
            {
                Assert.Equal(255, saved.GetPixel(0, 0).R);
                Assert.Equal(0, saved.GetPixel(1, 0).R);
            }
            Assert.True(File.Exists(prefix + "_0.png"));
        }

        [Fact]
        public void ResizeReduceOnlyShrinksTheLongerSideAndKeepsSmallImages()
        {
            var wide = Flat(40, 20, Color.Red);
            // The longer side goes to the limit and the other keeps the ratio: 40 by 20 at limit
            // 10 gives 10 by 20 * 10 / 40 = 5.
            Assert.Equal(new Size(10, 5), ImageConversion.ResizeReduceOnly(wide, 10).Size);
            Assert.Equal(new Size(5, 10), ImageConversion.ResizeReduceOnly(Flat(20, 40, Color.Red), 10).Size);
            // When the longer side does not exceed the limit, here 40 against 40, the same Bitmap
            // instance comes back, not a copy.
            Assert.Same(wide, ImageConversion.ResizeReduceOnly(wide, 40));
        }
        #endregion

        #region Job 5: filter images
        [Fact]
        public void GaussianMeansKeepFlatInteriorsAndSmoothEdges()
        {
            // A flat table of 100 stays 100 in the middle but drops at the corner, so border cells
            // are not padded with their own value.
            var flat = Filled<byte>(12, 12, 100);
            var ring = ImageFilter.CalculateGaussianMeans(flat, 2);
            Assert.Equal(100f, ring[6, 6], 1);
            Assert.True(ring[0, 0] < 100f);
            // The bitmap overload on a gray image at the same level must give exactly the byte
            // overload's table.
            Assert.Equal(ring, ImageFilter.CalculateGaussianMeans(Flat(12, 12, Gray(100)), 2));

            // The float sigma overload also keeps a flat interior, and on a flat table the Ex form
            // equals it cell for cell, borders included.
            var sigma = ImageFilter.CalculateGaussianMeans(Filled<float>(20, 20, 100), 1.0f);
            Assert.Equal(100f, sigma[10, 10], 2);
            Assert.Equal(sigma, ImageFilter.CalculateGaussianMeansEx(Filled<float>(20, 20, 100), 1.0f));

            var step = TwoRegions(20, 10, Color.Black, Color.White, Color.White);
            // (2, 5) lies deep enough in black to stay 0, while (10, 5), white in the input, is
            // pulled part way down by the black side; the last check shows the blur leaves its
            // input untouched.
            var blurred = ImageFilter.GaussianBlur(step, 1.0f);
            Assert.Equal(0, blurred.GetPixel(2, 5).R);
            Assert.InRange(blurred.GetPixel(10, 5).R, 100, 254);
            Assert.Equal(Color.White.ToArgb(), step.GetPixel(10, 5).ToArgb());
        }

        [Fact]
        public void GaussianMeansRejectAnEmptyTable()
        {
            // Assert.Throws<Exception> passes only when the thrown type is exactly
            // System.Exception, not a subclass; both the int and the float overload must reject a
            // 0 by 0 table, and the same exact-type rule holds for every Throws check below.
            Assert.Throws<Exception>(() => ImageFilter.CalculateGaussianMeans(new float[0, 0], 2));
            Assert.Throws<Exception>(() => ImageFilter.CalculateGaussianMeans(new float[0, 0], 1.0f));
        }

        [Fact]
        public void GaussianKernelIsSymmetricAndPeaksAtItsCentre()
        {
            var k = ImageFilter.CalculateGaussianKernelFloat(1.0f);
            // The kernel must be square, and n / 2 is its centre only when n is odd.
            int n = k.GetLength(0), c = n / 2;
            Assert.Equal(n, k.GetLength(1));
            // 0.39894 is 1 / sqrt(2 * pi) to four decimals.
            Assert.Equal(0.39894f, k[c, c], 4);
            // Mirror symmetry about the diagonal and half-turn symmetry are each checked on one
            // off-centre cell; a direct neighbour of the centre must weigh more than a diagonal
            // one.
            Assert.Equal(k[0, 1], k[1, 0]);
            Assert.Equal(k[0, 1], k[n - 1, n - 2]);
            Assert.True(k[c, c + 1] > k[c + 1, c + 1]);
        }

        [Fact]
        public void PointFiltersRespondToABrightDotOnly()
        {
            var dot = Flat(9, 9, Color.Black);
            dot.SetPixel(4, 4, Color.White);

            var lap = ImageFilter.Laplacian(dot);
            // The Laplacian peaks at the white dot, clipped to 255, and gives 0 two pixels away.
            Assert.Equal(255, lap.GetPixel(4, 4).R);
            Assert.Equal(0, lap.GetPixel(4, 2).R);

            var table = new float[,] { { 0, 0, 0, 0 }, { 0, 5, 1, 0 }, { 0, 1, 1, 0 }, { 0, 0, 0, 0 } };
            // Max keeps a cell only when it is the largest around it: the 5 at [1, 1] stays, while
            // the 1 at [2, 2] beside it becomes 0.
            var max = ImageFilter.Max(table);
            Assert.Equal(5f, max[1, 1]);
            Assert.Equal(0f, max[2, 2]);

            // With offset 0 the float LoG is negative at a bright dot, both for sigma 1 on 9 by 9
            // and for sigma 1.4 on 15 by 15.
            var log = ImageFilter.LaplacianOfGaussian.CalculateOffsetFloat(dot, 1.0f, 0);
            Assert.True(log[4, 4] < 0);
            var wideDot = Flat(15, 15, Color.Black);
            wideDot.SetPixel(7, 7, Color.White);
            Assert.True(ImageFilter.LaplacianOfGaussian.CalculateOffsetFloat(wideDot, 1.4f, 0)[7, 7] < 0);
            // The kernel sums to 0, so a flat image gives 0 in the float form; CalculateOffset
            // without an explicit offset centres on 128, and Calculate gives 0.
            Assert.Equal(0f, ImageFilter.LaplacianOfGaussian.CalculateOffsetFloat(Flat(9, 9, Gray(80)), 1.0f, 0)[4, 4], 2);
            Assert.Equal(128, ImageFilter.LaplacianOfGaussian.CalculateOffset(Flat(9, 9, Gray(80)), 1.0f)[4, 4]);
            Assert.Equal(0, ImageFilter.LaplacianOfGaussian.Calculate(Flat(9, 9, Gray(80)))[4, 4]);
            // Atomics.MatrixMath is written out because the MatrixMath alias points at the
            // Performance class.
            Assert.Equal(0f, IxviDor.Atomics.MatrixMath.Sum(ImageFilter.LaplacianOfGaussian.CalculateKernelFloat(1.4f)), 4);
            // -0.3183 is -1 / pi, which the textbook LoG formula gives at r = 0 with sigma 1.
            Assert.Equal(-0.3183f, ImageFilter.LaplacianOfGaussian.LoGResponce(0, 0, 1), 3);

            var bigDot = Flat(20, 20, Color.Black);
            using (var g = Graphics.FromImage(bigDot))
                g.FillRectangle(Brushes.White, 8, 8, 4, 4);
            // A 4 by 4 white block covering 8 to 11 must give a positive DoG inside it and 0 in
            // the far black corner.
            var dog = ImageFilter.DifferenceOfGaussians.Calculate(bigDot, 2);
            Assert.True(dog[9, 9] > 0);
            Assert.Equal(0, dog[1, 1]);
        }

        [Fact]
        public void LaplacianOfGaussianRejectsANonPositiveSigma()
        {
            var img = Flat(5, 5, Color.Black);
            // Each of the three entry points rejects a sigma of 0 or below.
            Assert.Throws<Exception>(() => ImageFilter.LaplacianOfGaussian.Calculate(img, 0));
            Assert.Throws<Exception>(() => ImageFilter.LaplacianOfGaussian.CalculateOffset(img, -1));
            Assert.Throws<Exception>(() => ImageFilter.LaplacianOfGaussian.CalculateOffsetFloat(img, 0, 0));
        }

        [Fact]
        public void BinarizeAndColourSelectionWorkOnEveryPixelOfEveryRow()
        {
            var bmp = Flat(4, 2, Gray(100));
            bmp.SetPixel(1, 0, Gray(200));
            // 200 lies above the threshold 150 and becomes 255, while 100 becomes 0.
            var bin = ImageFilter.Binarize(bmp, 150);
            Assert.Equal(255, bin.GetPixel(1, 0).R);
            Assert.Equal(0, bin.GetPixel(0, 0).G);

            // 5 pixels make 15 bytes a row, padded to 16.
            var strip = Flat(5, 3, Gray(200));
            Color red = Color.FromArgb(255, 0, 0), blue = Color.FromArgb(0, 0, 255);
            strip.SetPixel(0, 0, red);
            strip.SetPixel(1, 0, Color.FromArgb(0, 255, 0));
            strip.SetPixel(2, 0, blue);
            strip.SetPixel(3, 0, Color.White);
            var keep = (Bitmap)strip.Clone();
            // LeaveColors keeps pixels matching a listed colour and blackens the rest, so red
            // stays while blue and white go; rows 1 and 2, whose last pixel ends just before the
            // padding byte, must keep 200 throughout.
            ImageFilter.LeaveColors(keep, new List<Color> { red, Gray(200) });
            Assert.Equal(red.ToArgb(), keep.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), keep.GetPixel(2, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), keep.GetPixel(3, 0).ToArgb());
            for (int y = 1; y < 3; y++)
                for (int x = 0; x < 5; x++)
                    Assert.Equal(200, keep.GetPixel(x, y).B);

            // ExcludeColors does the reverse: listed red turns black, while blue and the gray in
            // the last pixel of the last row are kept.
            ImageFilter.ExcludeColors(strip, new List<Color> { red });
            Assert.Equal(Color.Black.ToArgb(), strip.GetPixel(0, 0).ToArgb());
            Assert.Equal(blue.ToArgb(), strip.GetPixel(2, 0).ToArgb());
            Assert.Equal(200, strip.GetPixel(4, 2).G);
        }

        [Fact]
        public void EdgeDetectorsMarkAStepAndLeaveFlatAreasBlack()
        {
            var step = TwoRegions(10, 6, Color.Black, Color.White, Color.White);
            var sobel = (Bitmap)step.Clone();
            // Sobel works in place on the clone and returns 0 here.
            Assert.Equal(0, ImageFilter.EdgeDetector.Sobel(sobel, 10f));
            // |3 * 255 - 0| / 3 + 0.5 = 255.5
            Assert.Equal(255, sobel.GetPixel(5, 3).R);
            // (2, 3) sits in flat black and (5, 0) on the top row, and both must stay 0.
            Assert.Equal(0, sobel.GetPixel(2, 3).R);
            Assert.Equal(0, sobel.GetPixel(5, 0).R);

            var mod = (Bitmap)TwoRegions(10, 6, Gray(100), Gray(200), Gray(200)).Clone();
            var info = new EdgeInfo();
            // SobelMod sorts each of the 8 * 4 = 32 interior pixels of the 10 by 6 image as weak,
            // medium or strong, and 2 * 4 of them, two columns by four rows, are strong.
            Assert.Equal(1, ImageFilter.EdgeDetector.SobelMod(mod, ref info));
            Assert.Equal(8 * 4, info.WeakEdgeCount + info.MediumEdgeCount + info.StrongEdgeCount);
            Assert.Equal(2 * 4, info.StrongEdgeCount);
            // The rate divides by all 10 * 6 = 60 pixels, not by the 32 interior ones.
            Assert.Equal(info.StrongEdgeCount / 60f, info.StrongEdgeRate, 5);
            // info is reused by ref, and the counts are replaced rather than added to: the flat
            // black 5 by 4 image gives 3 * 2 = 6 weak interior pixels and no strong ones.
            Assert.Equal(1, ImageFilter.EdgeDetector.SobelMod(Flat(5, 4, Color.Black), ref info));
            Assert.Equal(new[] { 6, 0 }, new[] { info.WeakEdgeCount, info.StrongEdgeCount });

            var dot = Flat(5, 5, Color.Black);
            dot.SetPixel(2, 2, Gray(20));
            // Phaeco returns 1 and rewrites the image in place: the dim dot of 20 becomes 160 and
            // its black neighbour stays 0.
            Assert.Equal(1, ImageFilter.EdgeDetector.Phaeco(dot, 0));
            Assert.Equal(160, dot.GetPixel(2, 2).R);
            Assert.Equal(0, dot.GetPixel(1, 2).R);
        }

        [Fact]
        public void SobelGivesTheSameEdgesOnEightBitAndTwentyFourBitImages()
        {
            // The same step, gray 200 from column 5, is built as 24-bit RGB and as 8-bit indexed.
            var rgb = TwoRegions(10, 6, Color.Black, Gray(200), Gray(200));
            var indexed = new Bitmap(10, 6, PixelFormat.Format8bppIndexed);
            // Palette returns a copy, so the gray ramp written into its entries takes effect only
            // when it is assigned back.
            var palette = indexed.Palette;
            for (int i = 0; i < 256; i++)
                palette.Entries[i] = Gray(i);
            indexed.Palette = palette;
            var rows = Filled<byte>(6, 10, 0);
            for (int y = 0; y < 6; y++)
                for (int x = 5; x < 10; x++)
                    rows[y, x] = 200;
            WriteIndices(indexed, rows);

            ImageFilter.EdgeDetector.Sobel(rgb, 10f);
            ImageFilter.EdgeDetector.Sobel(indexed, 10f);
            var result = ReadIndices(indexed);
            // Index 200 at the step fits |3 * 200 - 0| / 3 + 0.5 = 200.5 cut to 200.
            Assert.Equal(200, result[3, 5]);
            // Every index in the 8-bit result must equal the R value of the matching RGB pixel.
            for (int y = 0; y < 6; y++)
                for (int x = 0; x < 10; x++)
                    Assert.Equal(rgb.GetPixel(x, y).R, result[y, x]);
        }

        /// <summary>
        /// Writes one palette index per pixel, stepping rows by Stride because a locked row can be
        /// longer than the width; UnlockBits copies the bytes back into the bitmap.
        /// </summary>
        private static void WriteIndices(Bitmap bmp, byte[,] rows)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    System.Runtime.InteropServices.Marshal.WriteByte(data.Scan0, y * data.Stride + x, rows[y, x]);
            bmp.UnlockBits(data);
        }

        /// <summary>
        /// Reads the indices back the same way under a read-only lock, as a [row, column] table.
        /// </summary>
        private static byte[,] ReadIndices(Bitmap bmp)
        {
            var rows = new byte[bmp.Height, bmp.Width];
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    rows[y, x] = System.Runtime.InteropServices.Marshal.ReadByte(data.Scan0, y * data.Stride + x);
            bmp.UnlockBits(data);
            return rows;
        }

        [Fact]
        public void SobelRejectsAnUnsupportedPixelFormat()
        {
            // Sobel accepts the 24-bit and 8-bit formats above but must throw for 32-bit RGB.
            Assert.Throws<Exception>(() => ImageFilter.EdgeDetector.Sobel(new Bitmap(4, 4, PixelFormat.Format32bppRgb), 0));
        }

        [Fact]
        public void GaborMasksFollowTheCarrierAndEnvelope()
        {
            var env = new GaussianEnvelopeParameters { Magnitude = 2, ScaleXSqr = 0.01f, ScaleYSqr = 0.01f };
            // Size(5, 3) is 5 wide and 3 high, so the mask has 3 rows of 5 and its centre at [1,
            // 2], where carrier and envelope both peak at the magnitude 2.
            var mask = ImageFilter.GaborFilter.CreateFilterMask(new Size(5, 3), 0.25f, 0, 0, env);
            Assert.Equal(2f, mask[1, 2], 5);
            // One pixel right is a quarter period: cos(pi / 2) = 0.
            Assert.Equal(0f, mask[1, 3], 5);
            // Two pixels right is half a period, cos(pi) = -1, and the envelope there is exp(-pi *
            // 0.01 * 2^2) = exp(-pi * 0.04).
            Assert.Equal(-2 * Math.Exp(-Math.PI * 0.04), mask[1, 4], 5);

            // The scale-free form puts the edge cells at coordinate 1, so in 3 by 3 the right
            // neighbour sits at x = 1, and frequency 0.5 gives cos(pi) = -1 with envelope exp(-pi
            // * 0.01).
            var free = ImageFilter.GaborFilter.CreateFilterMaskScaleFree(new Size(3, 3), 0.5f, 0, 0, env);
            Assert.Equal(2f, free[1, 1], 5);
            Assert.Equal(-2 * Math.Exp(-Math.PI * 0.01), free[1, 2], 4);

            // Stepping by 1/3 in float overshoots 1 unless the loops allow for it.
            var seven = ImageFilter.GaborFilter.CreateFilterMaskScaleFree(new Size(7, 7), 0, 0, 0, env);
            for (int i = 0; i < 7; i++)
            {
                Assert.NotEqual(0f, seven[0, i]);
                Assert.NotEqual(0f, seven[i, 6]);
            }
        }

        [Fact]
        public void GaborMasksRejectEvenAndTooSmallSizes()
        {
            var env = new GaussianEnvelopeParameters { Magnitude = 1 };
            // Width 4 is even, 1 by 1 is too small for the scale-free form, and the 8-line masks
            // need an odd size.
            Assert.Throws<Exception>(() => ImageFilter.GaborFilter.CreateFilterMask(new Size(4, 5), 0, 0, 0, env));
            Assert.Throws<Exception>(() => ImageFilter.GaborFilter.CreateFilterMaskScaleFree(new Size(1, 1), 0, 0, 0, env));
            Assert.Throws<Exception>(() => ImageAnalysis.EdgeOrientationMaskGenerator.CreateGaborMasks8Lines(4));
        }

        [Fact]
        public void EdgeOrientationMasksRespondMostToTheirOwnLine()
        {
            // Eight masks of 7 by 7; each line pattern is scored against all of them.
            var masks = ImageAnalysis.EdgeOrientationMaskGenerator.CreateGaborMasks8Lines(7);
            Assert.Equal(8, masks.Count);
            Assert.Equal(7, masks[0].GetLength(0));
            // A horizontal line through the centre, and a vertical one.
            var horizontal = new float[7, 7];
            var vertical = new float[7, 7];
            for (int i = 0; i < 7; i++)
            {
                horizontal[3, i] = 1;
                vertical[i, 3] = 1;
            }
            // The horizontal line must answer best to mask 0 and the vertical one to mask 4.
            Assert.Equal(0, IndexOfBestResponse(masks, horizontal));
            Assert.Equal(4, IndexOfBestResponse(masks, vertical));
            // With size 1 each mask is a single cell.
            Assert.Single(ImageAnalysis.EdgeOrientationMaskGenerator.CreateGaborMasks8Lines(1)[3]);
        }

        /// <summary>
        /// Takes each mask's dot product with a 7 by 7 image; the strict &gt; keeps the first index
        /// on a tie, and -1 is returned when no mask scores above float.MinValue, as with an empty
        /// list.
        /// </summary>
        private static int IndexOfBestResponse(List<float[,]> masks, float[,] image)
        {
            int best = -1;
            float bestValue = float.MinValue;
            for (int k = 0; k < masks.Count; k++)
            {
                float response = 0;
                for (int i = 0; i < 7; i++)
                    for (int j = 0; j < 7; j++)
                        response += masks[k][i, j] * image[i, j];
                if (response > bestValue)
                {
                    bestValue = response;
                    best = k;
                }
            }
            return best;
        }

        [Fact]
        public void PointDetectorsFindTheBrightDots()
        {
            // Two 3 by 3 white squares, x and y 5 to 7 and x 16 to 18 with y 14 to 16, centred on
            // (6, 6) and (17, 15).
            var img = Flat(24, 24, Color.Black);
            using (var g = Graphics.FromImage(img))
            {
                g.FillRectangle(Brushes.White, 5, 5, 3, 3);
                g.FillRectangle(Brushes.White, 16, 14, 3, 3);
            }
            Assert.True(ImageAnalysis.POINT_DETECTORS.Length >= 2);
            foreach (var name in new[] { ImageAnalysis.LOG_EXTREMA, ImageAnalysis.DOG_MAXIMA })
            {
                // Each detector must report only points near the two centres and at least one near
                // each.
                var points = ImageAnalysis.GetImagePoints(img, name, new Random(1));
                Assert.NotEmpty(points);
                Assert.All(points, p => Assert.True(Near(p, 6, 6) || Near(p, 17, 15), name + " " + p));
                Assert.Contains(points, p => Near(p, 6, 6));
                Assert.Contains(points, p => Near(p, 17, 15));
            }
            var random = ImageAnalysis.GetImagePoints(img, ImageAnalysis.RANDOM_POINTS, new Random(1));
            // The 576 pixels give bounds 576 / 20 = 28 and 576 / 5 = 115 in integer division; the
            // same seed must give the same points in the same order.
            Assert.InRange(random.Count, 24 * 24 / 20, 24 * 24 / 5);
            Assert.Equal(random, ImageAnalysis.GetImagePoints(img, ImageAnalysis.RANDOM_POINTS, new Random(1)));
        }

        /// <summary>
        /// True when p lies within one pixel of (x, y) along both axes, diagonals included.
        /// </summary>
        private static bool Near(Point p, float x, float y)
        {
            return Math.Abs(p.X - x) <= 1 && Math.Abs(p.Y - y) <= 1;
        }

        [Fact]
        public void PointDetectorsFindNothingOnAFlatImageAndRejectUnknownNames()
        {
            var flat = Flat(12, 12, Gray(77));
            // A flat image has no extrema, so both detectors return an empty list, and a name that
            // is not a known detector throws.
            Assert.Empty(ImageAnalysis.GetImagePoints(flat, ImageAnalysis.LOG_EXTREMA, new Random(1)));
            Assert.Empty(ImageAnalysis.GetImagePoints(flat, ImageAnalysis.DOG_MAXIMA, new Random(1)));
            Assert.Throws<Exception>(() => ImageAnalysis.GetImagePoints(flat, "Corners", new Random(1)));
        }
        #endregion

        #region Job 6: convolve and mark
        [Fact]
        public void ConvolutionsApplyTheKernelAndClampToBytes()
        {
            var data = new byte[,] { { 10, 20, 30 }, { 40, 50, 60 }, { 70, 80, 90 } };
            var shiftLeft = new int[,] { { 0, 0, 0 }, { 0, 0, 2 }, { 0, 0, 0 } };
            // Not flipped: each pixel takes twice its right neighbour; the last column has none.
            Assert.Equal(new byte[,] { { 40, 60, 0 }, { 100, 120, 0 }, { 160, 180, 0 } }, Generic.Convolve(data, shiftLeft));
            // 9 * 90 = 810 clamps to 255 and -1 * 10 clamps to 0.
            Assert.Equal(255, Generic.Convolve(data, new int[,] { { 9 } })[2, 2]);
            Assert.Equal(0, Generic.Convolve(data, new int[,] { { -1 } })[0, 0]);

            var box = new float[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    box[i, j] = 1 / 9f;
            var boxed = Generic.Convolve(data, box);
            Assert.Equal(50, boxed[1, 1]);
            // The corner sums only four pixels: (10 + 20 + 40 + 50) / 9 = 13.3.
            Assert.Equal(13, boxed[0, 0]);

            // The offset is added after the kernel: 128 - 10 = 118 and 128 - 90 = 38.
            var offset = Generic.ConvolveOffset(data, new float[,] { { -1 } }, 128);
            Assert.Equal(118, offset[0, 0]);
            Assert.Equal(38, offset[2, 2]);
            // The float-table overload does not clamp, so 300 + 128 stays 428.
            var offsetFloat = Generic.ConvolveOffset(Filled<float>(2, 2, 300), new float[,] { { 1 } }, 128);
            Assert.Equal(428f, offsetFloat[1, 1]);

            // The padded form repeats the edge, so a flat table stays flat everywhere.
            var cross = new float[,] { { 0, 0.25f, 0 }, { 0.25f, 0, 0.25f }, { 0, 0.25f, 0 } };
            Assert.Equal(Filled<float>(4, 5, 90), Generic.ConvolveEx(Filled<float>(4, 5, 90), cross));
            // ConvolveEx returns floats yet still clamps 300 to 255.
            Assert.Equal(255f, Generic.ConvolveEx(Filled<float>(2, 2, 300), new float[,] { { 1 } })[0, 0]);
        }

        [Fact]
        public void ConvolutionsRejectNonSquareKernels()
        {
            var bytes = new byte[3, 3];
            // Every overload checks that the kernel is square, whatever the data type.
            Assert.Throws<Exception>(() => Generic.Convolve(bytes, new int[1, 3]));
            Assert.Throws<Exception>(() => Generic.Convolve(bytes, new float[3, 1]));
            Assert.Throws<Exception>(() => Generic.ConvolveEx(new float[3, 3], new float[1, 3]));
            Assert.Throws<Exception>(() => Generic.ConvolveOffset(bytes, new float[1, 3], 0));
            Assert.Throws<Exception>(() => Generic.ConvolveOffset(new float[3, 3], new float[1, 3], 0));
        }

        [Fact]
        public void MarkersAndPointsTakeCellsAboveTheThreshold()
        {
            var table = new float[,] { { 0, 3 }, { 2, 1 } };
            // Only cells strictly above the threshold count, so the 1 at [1, 1] is left out;
            // points are (column, row), taken row by row, so the 3 at [0, 1] gives (1, 0) first.
            Assert.Equal(new List<Point> { new Point(1, 0), new Point(0, 1) }, Generic.GetPoints(table, 1));
            // GetMarkers yields the same points in the same order, each with the given radius 2.
            var markers = Generic.GetMarkers(table, 1, 2);
            Assert.Equal(2, markers.Count);
            Assert.Equal(new Point(0, 1), markers[1].point);
            Assert.Equal(2, markers[1].radius);

            var img = Flat(20, 20, Color.Black);
            // SetMarkers draws on a new bitmap: the green outline lies three pixels from (10, 10),
            // while the centre and the original img stay black.
            var marked = Generic.SetMarkers(img, new List<CircleMarker> { new CircleMarker(10, 10, 3) });
            // The circle of radius 3 is centred on (10, 10).
            Assert.Equal(Color.Green.ToArgb(), marked.GetPixel(7, 10).ToArgb());
            Assert.Equal(Color.Green.ToArgb(), marked.GetPixel(13, 10).ToArgb());
            Assert.Equal(Color.Green.ToArgb(), marked.GetPixel(10, 7).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), marked.GetPixel(10, 10).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), img.GetPixel(7, 10).ToArgb());

            // Rows 2 and 3 are filled across the full width but row 4 is not, so the end row is
            // exclusive.
            Generic.FillRows(img, Color.Red, 2, 4);
            Assert.Equal(Color.Red.ToArgb(), img.GetPixel(19, 3).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), img.GetPixel(0, 4).ToArgb());

            // Only the extension counts, in any case; dots in folder names and a name that merely
            // starts with bmp do not.
            Assert.True(Generic.IsImageFile("photo.tiff"));
            Assert.True(Generic.IsImageFile("C:\\a.b\\scan.Jpg"));
            Assert.False(Generic.IsImageFile("notes.txt"));
            Assert.False(Generic.IsImageFile("bmp.txt"));
            Assert.Equal(0, Generic.ValidateIntensityValue(-7));
            Assert.Equal(255, Generic.ValidateIntensityValue(300));
        }
        #endregion

        #region Job 7: morphology
        [Fact]
        public void MorphologyGrowsAndShrinksBlackAndOrTakesTheMaximum()
        {
            var table = Filled<byte>(7, 7, 255);
            table[3, 3] = 0;
            // With (255, 0) Dilate grows the 0 region one cell in all eight directions, so the
            // diagonal [2, 2] turns 0 while [1, 3], two cells away, stays 255.
            var dilated = ImageMaths.Dilate(table, 255, 0);
            Assert.Equal(0, dilated[2, 2]);
            Assert.Equal(0, dilated[4, 3]);
            Assert.Equal(255, dilated[1, 3]);

            // Eroding the 3 by 3 black square shrinks it back to its centre.
            var eroded = ImageMaths.Erode(dilated, 255, 0);
            Assert.Equal(0, eroded[3, 3]);
            Assert.Equal(255, eroded[2, 2]);
            // An all-black table erodes to white at the corner, so cells outside the table count
            // as background.
            Assert.Equal(255, ImageMaths.Erode(Filled<byte>(3, 3, 0), 255, 0)[0, 0]);

            var block = Filled<byte>(9, 9, 200);
            for (int i = 2; i < 7; i++)
                for (int j = 2; j < 7; j++)
                    block[i, j] = 50;
            // Here 50 is the region and 200 the background: the 5 by 5 block at rows and columns 2
            // to 6 loses its outer ring and keeps 3 to 5.
            var shrunk = ImageMaths.Erode(block, 200, 50);
            Assert.Equal(50, shrunk[3, 3]);
            Assert.Equal(50, shrunk[5, 5]);
            Assert.Equal(200, shrunk[2, 2]);

            var img = Flat(7, 7, Color.White);
            img.SetPixel(3, 3, Color.Black);
            // The bitmap overloads act the same way, checked through R.
            Assert.Equal(0, ImageMaths.Dilate(img, 255, 0).GetPixel(4, 4).R);
            Assert.Equal(255, ImageMaths.Erode(img, 255, 0).GetPixel(3, 3).R);

            var a = Flat(3, 2, Gray(10));
            var b = Flat(3, 2, Gray(50));
            a.SetPixel(0, 0, Gray(90));
            // LogicalOR takes the larger level per pixel, max(90, 50) = 90 and max(10, 50) = 50,
            // into a new bitmap, leaving a unchanged.
            var or = ImageMaths.LogicalOR(a, b);
            Assert.Equal(90, or.GetPixel(0, 0).R);
            Assert.Equal(50, or.GetPixel(2, 1).R);
            Assert.Equal(10, a.GetPixel(2, 1).R);
        }
        #endregion

        #region Job 8: local statistics
        [Fact]
        public void LocalStatsGiveMeanVarianceAndEntropyOfEachNeighbourhood()
        {
            var data = new byte[,] { { 0, 2, 0, 2 }, { 2, 0, 2, 0 }, { 0, 2, 0, 2 } };
            // Radius 1 gives a 3 by 3 window, cut to 2 by 2 at the corner, and the mean uses only
            // cells inside the table.
            var mean = MatrixMath.CalculateLocalStats(data, 1, new MeanCalculator());
            // (0 + 2 + 2 + 0) / 4 in the corner; 4 twos of 9 around (1, 1).
            Assert.Equal(1f, mean[0, 0], 5);
            Assert.Equal(8 / 9f, mean[1, 1], 5);
            var variance = MatrixMath.CalculateLocalStats(data, 1, new VarianceCalculator());
            // The corner values 0, 2, 2, 0 each lie 1 from their mean 1, so a variance of 1
            // divides by the count 4.
            Assert.Equal(1f, variance[0, 0], 5);
            var entropy = MatrixMath.CalculateLocalStats(data, 1, new EntropyCalculator());
            // Half zeros and half twos give ln 2, so entropy here uses the natural logarithm, and
            // a single repeated value gives 0.
            Assert.Equal((float)Math.Log(2), entropy[0, 0], 5);
            Assert.Equal(0f, MatrixMath.CalculateLocalStats(Filled<byte>(3, 3, 9), 1, new EntropyCalculator())[1, 1]);
            // The constant must match the entropy of 256 equal counts.
            Assert.Equal(IxviDor.Molecules.Image.Const.MAX_GRAYSCALE_ENTROPY, NativeMath.Entropy(System.Linq.Enumerable.Repeat(1, 256)), 4);
        }

        [Fact]
        public void LocalStatsAtMaskedPointsEqualThoseOfEveryPixel()
        {
            var data = new byte[,] { { 1, 5, 9, 4 }, { 7, 3, 8, 2 }, { 6, 0, 5, 1 } };
            // Only [0, 3] and [2, 1] are marked; the masked call must match the full result there
            // and leave unmarked cells such as [1, 1] at 0.
            var mask = new float[3, 4];
            mask[0, 3] = 1;
            mask[2, 1] = 1;
            foreach (IStatsProcessor proc in new IStatsProcessor[] { new MeanCalculator(), new VarianceCalculator(), new EntropyCalculator() })
            {
                var all = MatrixMath.CalculateLocalStats(data, 1, proc);
                var some = MatrixMath.CalculateLocalStats(data, mask, 1, proc.Clone());
                Assert.Equal(all[0, 3], some[0, 3]);
                Assert.Equal(all[2, 1], some[2, 1]);
                Assert.Equal(0f, some[1, 1]);
            }
        }

        [Fact]
        public void NormalizeAndIndexOfMinWorkOnFloatTables()
        {
            var m = new float[,] { { 2, 4 }, { 6, 1 } };
            // The minimum 1 lies at [1, 1], and when all values are equal the first cell wins.
            Assert.Equal(new Point(1, 1), MatrixMath.IndexOfMin(m));
            Assert.Equal(new Point(0, 0), MatrixMath.IndexOfMin(new float[,] { { 0, 0 }, { 0, 0 } }));
            // NormalizeSelf rescales in place from min 1 to max 6: (2 - 1) / 5 = 0.2, (4 - 1) / 5
            // = 0.6, 6 goes to 1 and 1 to 0.
            MatrixMath.NormalizeSelf(m);
            Assert.Equal(new float[,] { { 0.2f, 0.6f }, { 1, 0 } }, m);
        }

        [Fact]
        public void PerformanceConvolutionSpreadsEachCellByTheKernel()
        {
            var delta = new float[3, 3];
            delta[1, 1] = 2;
            var kernel = new float[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } };
            // Spreading the single centre 2 by the kernel gives the kernel times 2 the right way
            // round, whereas a sliding correlation would turn it 180 degrees, making [0, 0] 18
            // instead of 2; the namespaces are written out because the aliases point elsewhere.
            Assert.Equal(IxviDor.Atomics.MatrixMath.Mul(kernel, 2), IxviDor.Performance.ImageMaths.Convolve(delta, kernel));
            // Generic.Convolve on a float table must give that same spread result.
            Assert.Equal(IxviDor.Performance.ImageMaths.Convolve(delta, kernel), Generic.Convolve(delta, kernel));
        }
        #endregion
    }

}
