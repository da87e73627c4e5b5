/*
 * Runs self-checks on image analysis code: mask generation, local edge orientation, and two
 * convolution routines that must agree. Each check returns false when an expectation fails. RunAll
 * calls three checks in a fixed order and turns the first failure into an exception. The Gabor
 * routines are not called by RunAll; they write text files and PNG images to the working directory
 * and return true whenever they finish, leaving the judgement to whoever looks at the output. The
 * edge orientation and convolution checks seed their random input from the current millisecond, so
 * a failing run cannot be repeated from the code alone.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using IxviDor.Atomics;
using IxviDor.Molecules.Image.ImageAnalysis;
using IxviDor.Molecules.Image.ImageFilter;
using System.Windows.Forms;
using MathNet.Numerics;
using MathNet.Numerics.Distributions;

namespace IxviDor.Molecules.Image
{
    public class Tests
    {
        public static bool RunAll()
        {
            // Each check must pass before the next one runs, so this method either returns true or
            // throws.
            var success = TestEdgeOrientationMaskGenerator();
            if (!success) throw new Exception("[TestEdgeOrientationMaskGenerator] failed");
            success = TestCalculateLocalEdgeOrientation();
            if (!success) throw new Exception("[TestCalculateLocalEdgeOrientation] failed");
            success = TestConvolution();
            if (!success) throw new Exception("[TestCalculateLocalEdgeOrientation] failed");
            return true;
        }

        public static bool TestEdgeOrientationMaskGenerator()
        {
            // Sizes 1, 5 and 15 must build without throwing, while size 2 must be rejected with an
            // exception. The masks themselves are not inspected.
            var masks = EdgeOrientationMaskGenerator.CreateMasks8Lines(1);
            try
            {
                EdgeOrientationMaskGenerator.CreateMasks8Lines(2);
                // Reaching this line means size 2 was accepted, which fails the check.
                return false;
            }
            catch (Exception)
            {

            }
            masks = EdgeOrientationMaskGenerator.CreateMasks8Lines(5);
            masks = EdgeOrientationMaskGenerator.CreateMasks8Lines(15);
            return true;
        }

        public static bool TestCalculateLocalEdgeOrientation()
        {
            const int size = 256;
            // Seeding from DateTime.Now.Millisecond gives one of only 1000 sequences, and the seed
            // is not recorded.
            var rnd = new Random(DateTime.Now.Millisecond);
            var testData = MatrixMath.Random(size, size, rnd);
            var testImg = ImageConversion.CreateBmpFromGrayscaleTable(testData);
            // Every returned entry must have non-zero values; one all-zero entry fails the check.
            var entries = ImageDescriptionElements.CalculateLocalEdgeOrientation(testImg, 2);
            foreach(var entry in entries)
                if (MatrixMath.IsZero(entry.Values)) return false;

            var testMask = new float[size, size];
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    // About half of the mask cells become 1 and the rest keep the default 0, so
                    // the masked call sees a randomly scattered mask.
                    if (rnd.NextDouble() > 0.5) testMask[y, x] = 1.0f;
                }
            }
            // Uses the same image and parameter 2, now restricted by the mask; again no entry may
            // be all zero.
            entries = ImageDescriptionElements.CalculateLocalEdgeOrientation(testImg, testMask, 2);
            foreach (var entry in entries)
                if (MatrixMath.IsZero(entry.Values)) return false;
            return true;
        }

        public static bool TestConvolution()
        {
            bool expectException = true;
            var rnd = new Random(DateTime.Now.Millisecond);
            var testData = MatrixMath.Random(256, 256, rnd);
            var testM1x1 = MatrixMath.Random(1, 1, rnd);
            var testM10x10 = MatrixMath.Random(10, 10, rnd);
            var testM3x10 = MatrixMath.Random(3, 10, rnd);
            var testM10x3 = MatrixMath.Random(10, 3, rnd);
            var testM101x101 = MatrixMath.Random(101, 101, rnd);
            var testM5x5 = MatrixMath.Random(5, 5, rnd);

            // A 1x1 kernel must give equal results from Convolve and ConvolveEx, and no exception
            // is allowed.
            var convRes = testData.Convolve(testM1x1);
            var convExRes = testData.ConvolveEx(testM1x1);
            if (!MatrixMath.Equals(convRes, convExRes)) return false;

            try
            {
                // The flag is cleared before the calls and set again when they give equal results
                // or throw, as either outcome is accepted.
                expectException = false;
                convRes = testData.Convolve(testM10x10);
                convExRes = testData.ConvolveEx(testM10x10);
                if (!MatrixMath.Equals(convRes, convExRes)) return false;
                expectException = true;
            }
            catch (Exception)
            {
                expectException = true;
            }
            // Both accepted outcomes set the flag, so the rest of the kernels are tested.
            if (!expectException) return expectException;

            // The non-square kernels, 3x10 and 10x3, follow the same rule as 10x10: equal results
            // or an exception.
            try
            {
                expectException = false;
                convRes = testData.Convolve(testM3x10);
                convExRes = testData.ConvolveEx(testM3x10);
                if (!MatrixMath.Equals(convRes, convExRes)) return false;
                expectException = true;
            }
            catch (Exception)
            {
                expectException = true;
            }
            if (!expectException) return expectException;

            try
            {
                expectException = false;
                convRes = testData.Convolve(testM10x3);
                convExRes = testData.ConvolveEx(testM10x3);
                if (!MatrixMath.Equals(convRes, convExRes)) return false;
                expectException = true;
            }
            catch (Exception)
            {
                expectException = true;
            }
            if (!expectException) return expectException;

            // The 101x101 and 5x5 kernels must give equal results without throwing. An all-zero
            // result also fails, because two zero matrices would compare equal and hide a routine
            // that produced nothing.
            convRes = testData.Convolve(testM101x101);
            convExRes = testData.ConvolveEx(testM101x101);
            if (!MatrixMath.Equals(convRes, convExRes)) return false;
            if (MatrixMath.IsZero(convRes) || MatrixMath.IsZero(convExRes))
                return false;

            convRes = testData.Convolve(testM5x5);
            convExRes = testData.ConvolveEx(testM5x5);
            if (!MatrixMath.Equals(convRes, convExRes)) return false;
            if (MatrixMath.IsZero(convRes) || MatrixMath.IsZero(convExRes))
                return false;
            return true;
        }

        public static bool TestGaborFilter()
        {
            // Each block below builds a mask, writes it as text columns with a caption, scales it
            // by 255 after NormalizeSelf, and saves it as a grayscale PNG. The text file therefore
            // holds the values from before normalization.
            var maskSize = new Size(29, 29);
            var freqX = 0.1f;
            var freqY = 0.1f;
            var phase = 0.0f;

            var gaussEnv = new GaussianEnvelopeParameters();
            gaussEnv.Angle = 0.0f;
            gaussEnv.Center = PointF.Empty;
            gaussEnv.Magnitude = 1.0f;
            gaussEnv.ScaleXSqr = 0.01f;
            gaussEnv.ScaleYSqr = 0.01f;

            float[,] mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_00.txt", mask, "29x29 Gabor filter with default parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            Bitmap bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_00.png");

            // Parameters change one at a time: ScaleXSqr goes from 0.01 to 0.1 here and is set
            // back to 0.01 in the next block.
            gaussEnv.ScaleXSqr = 0.1f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_01.txt", mask, "29x29 Gabor filter with increased X frequency for envelope.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_01.png");

            gaussEnv.ScaleYSqr = 0.1f;
            gaussEnv.ScaleXSqr = 0.01f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_02.txt", mask, "29x29 Gabor filter with increased Y frequency for envelope.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_02.png");

            // ScaleYSqr returns to 0.01, and freqY is raised to 1.0 for this block only, then
            // reset to 0.1 after the save.
            gaussEnv.ScaleYSqr = 0.01f;
            freqY = 1.0f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_03.txt", mask, "29x29 Gabor filter with increased Y frequency for carrier.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_03.png");
            freqY = 0.1f;

            freqX = 1.0f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_04.txt", mask, "29x29 Gabor filter with increased X frequency for carrier.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_04.png");
            freqX = 0.1f;

            // phase goes to 10 and then to -10, and is left at 1 rather than 0 for all remaining
            // blocks.
            phase = 10.0f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_05.txt", mask, "29x29 Gabor filter with positive phase shift.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_05.png");

            phase = -10.0f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_06.txt", mask, "29x29 Gabor filter with negative phase shift.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_06.png");

            phase = 1.00f;
            // Angle 2.0 and then -2.5 rotate the envelope; the angle is set back to 0 before the
            // magnitude blocks.
            gaussEnv.Angle = 2.0f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_07.txt", mask, "29x29 Gabor filter with CWW rotated envelope.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_07.png");

            gaussEnv.Angle = -2.5f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_08.txt", mask, "29x29 Gabor filter with CCW rotated envelope.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_08.png");

            gaussEnv.Angle = 0.0f;
            // The magnitude goes to 10 and then to 0.2, and each result is saved the same way as
            // the earlier blocks.
            gaussEnv.Magnitude = 10.0f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_09.txt", mask, "29x29 Gabor filter with increased magnitude.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_09.png");

            gaussEnv.Magnitude = 0.2f;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_10.txt", mask, "29x29 Gabor filter with decreased magnitude.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_10.png");

            // An unseeded Random picks the second NormalDistribution argument, a whole number from
            // 0 to 9, and the distribution then supplies every parameter below.
            var rnd = new Random();
            var rndSource = new NormalDistribution(0, rnd.Next(10));
            // The frequencies and envelope scales go through Math.Abs so they are never negative;
            // phase, angle, center and magnitude may be negative.
            freqY = (float)Math.Abs(rndSource.NextDouble());
            freqX = (float)Math.Abs(rndSource.NextDouble());
            phase = (float)rndSource.NextDouble();

            gaussEnv.Angle = (float)rndSource.NextDouble();
            gaussEnv.Center.X = (float)rndSource.NextDouble();
            gaussEnv.Center.Y = (float)rndSource.NextDouble();
            gaussEnv.Magnitude = (float)rndSource.NextDouble();
            gaussEnv.ScaleXSqr = (float)Math.Abs(rndSource.NextDouble());
            gaussEnv.ScaleYSqr = (float)Math.Abs(rndSource.NextDouble());
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_11.txt", mask, "29x29 Gabor filter with random parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_11.png");

            // The same random parameters are reused at 199x199 and then at 3x3, so these three
            // outputs differ only in mask size.
            maskSize.Height = 199; maskSize.Width = 199;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_12.txt", mask, "199x199 Gabor filter with random parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_12.png");

            maskSize.Height = 3; maskSize.Width = 3;
            mask = GaborFilter.CreateFilterMask(maskSize, freqY, freqX, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_13.txt", mask, "3x3 Gabor filter with random parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_13.png");
            return true;
        }

        public static bool TestGaborFilterScaleFree()
        {
            // Uses the scale-free mask builder with both frequencies equal to freq and unit
            // envelope scales, and varies only the mask size.
            var maskSize = new Size(29, 29);
            var freq = 1.0f;
            var phase = 0.0f;

            var gaussEnv = new GaussianEnvelopeParameters();
            gaussEnv.Angle = 0.0f;
            gaussEnv.Center = PointF.Empty;
            gaussEnv.Magnitude = 1.0f;
            gaussEnv.ScaleXSqr = 1.0f;
            gaussEnv.ScaleYSqr = 1.0f;

            float[,] mask = GaborFilter.CreateFilterMaskScaleFree(maskSize, freq, freq, phase, gaussEnv);
            // These file names match the first five files of TestGaborFilter, so running both
            // overwrites one set with the other.
            FileIO.WriteColumns("gabor_30_00.txt", mask, "29x29 Gabor filter with default parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            Bitmap bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_00.png");

            maskSize = new Size(289, 289); 
            mask = GaborFilter.CreateFilterMaskScaleFree(maskSize, freq, freq, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_01.txt", mask, "289x289 Gabor filter with default parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_01.png");

            // A 2899x2899 mask holds 8,404,201 values, and each one is written to the text file
            // and drawn into the image.
            maskSize = new Size(2899, 2899); 
            mask = GaborFilter.CreateFilterMaskScaleFree(maskSize, freq, freq, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_02.txt", mask, "2899x2899 Gabor filter with default parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_02.png");

            maskSize = new Size(11, 11); 
            mask = GaborFilter.CreateFilterMaskScaleFree(maskSize, freq, freq, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_03.txt", mask, "11x11 Gabor filter with default parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_03.png");

            maskSize = new Size(3, 3);
            mask = GaborFilter.CreateFilterMaskScaleFree(maskSize, freq, freq, phase, gaussEnv);
            FileIO.WriteColumns("gabor_30_04.txt", mask, "3x3 Gabor filter with default parameters.");
            MatrixMath.NormalizeSelf(ref mask);
            mask = MatrixMath.Mul(mask, 255.0f);
            bufferImage = ImageConversion.CreateBmpFromGrayscaleTable(mask);
            bufferImage.Save("gabor_30_04.png");
            return true;
        }

        public static bool TestCreateGaborMasks8Lines()
        {
            var size = 5;
            // Each set of masks is saved as bitmaps with a label naming its size; 1025 gives the
            // largest set.
            var masks = EdgeOrientationMaskGenerator.CreateGaborMasks8Lines(size);
            masks.SaveTablesAsBitmaps("size5");
            size = 15;
            masks = EdgeOrientationMaskGenerator.CreateGaborMasks8Lines(size);
            masks.SaveTablesAsBitmaps("size15");
            size = 1025;
            masks = EdgeOrientationMaskGenerator.CreateGaborMasks8Lines(size);
            masks.SaveTablesAsBitmaps("size1025");
            return true;
        }
    }
}
