/*
 * Image filters for System.Drawing bitmaps and for 2D float or byte tables indexed [row, column]:
 * Gaussian smoothing, a Laplacian, local-maximum suppression, thresholding and colour masking,
 * plus nested classes for difference-of-Gaussians, Laplacian-of-Gaussian, edge detection and Gabor
 * masks. Methods that touch bitmap pixels directly follow the same steps. They lock the bits as
 * 24-bit (or 8-bit indexed) data, copy them into a managed byte array and walk it row by row using
 * the stride. They then copy the array back before UnlockBits, which is the only way changes reach
 * the image. Gaussian smoothing is chosen by overload: an int argument runs the ring-weighted
 * mean, while a float argument builds a full kernel and hands it to Generic.Convolve.
 * GaussianBlur, Binarize and the table methods return new data, whereas LeaveColors, ExcludeColors
 * and the EdgeDetector methods overwrite the bitmap they are given; every method is static and no
 * state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using MathNet.Numerics;
using MathNet.Numerics.Distributions;

using IxviDor.Atomics;

namespace IxviDor.Molecules.Image
{
    /// <summary>
    /// Holds only static members, so it is used without an instance; the nested classes further
    /// down are grouped inside it but share no fields with it.
    /// </summary>
    public class ImageFilter
    {
        /// <summary>
        /// Returns a blurred copy and leaves the input bitmap unchanged. Each of the three channels
        /// is smoothed on its own, and the kernel size grows with sigma, so a larger sigma costs
        /// more time per pixel.
        /// </summary>
        public static Bitmap GaussianBlur(Bitmap image, float sigma)
        {
            Bitmap result = new Bitmap(image);
            
            // Indices 0, 1 and 2 select the byte within each 24-bit pixel; they are read from the
            // source image, which at this point holds the same pixels as result.
            float[,] BlueChannel = ImageConversion.ConvertTo2DTableFloat(image, 0);
            float[,] GreenChannel = ImageConversion.ConvertTo2DTableFloat(image, 1);
            float[,] RedChannel = ImageConversion.ConvertTo2DTableFloat(image, 2);

            // sigma is a float, so overload resolution picks the kernel-based
            // CalculateGaussianMeans, not the int ring-weighted one.
            float[,] NewBlueChannel = CalculateGaussianMeans(BlueChannel, sigma);
            float[,] NewGreenChannel = CalculateGaussianMeans(GreenChannel, sigma);
            float[,] NewRedChannel = CalculateGaussianMeans(RedChannel, sigma);

            Rectangle rect = new Rectangle(0, 0, result.Size.Width, result.Size.Height);
            // Locking as Format24bppRgb gives three bytes per pixel in the buffer whatever the
            // bitmap's own format, which the index arithmetic below depends on.
            BitmapData imageData = result.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // Rows can be padded, so the stride may exceed width times three; the buffer size
            // therefore uses the stride.
            int bytes = result.Height * imageData.Stride;
            byte[] allBytes = new byte[bytes];

            System.Runtime.InteropServices.Marshal.Copy(imageData.Scan0, allBytes, 0, bytes);

            int widthResult = rect.Width;
            int heightResult = rect.Height;
            // The padding at the end of each row; adding it after the inner loop moves
            // positionResult to the first byte of the next row. A 10-pixel-wide image with a
            // stride of 32 gives 32 - 30 = 2.
            int offsetResult = imageData.Stride - widthResult * 3;
            int positionResult = 0;

            for (int i = 0; i < heightResult; i++)
            {
                for (int j = 0; j < widthResult; j++, positionResult += 3)
                {
                    // The int cast truncates the float mean toward zero before
                    // ValidateIntensityValue sees it, so 127.9 becomes 127.
                    byte valueBlue = Generic.ValidateIntensityValue((int)NewBlueChannel[i, j]);
                    byte valueGreen = Generic.ValidateIntensityValue((int)NewGreenChannel[i, j]);
                    byte valueRed = Generic.ValidateIntensityValue((int)NewRedChannel[i, j]);
                    
                    // Each channel goes back to the byte it was read from: blue, green, red.
                    allBytes[positionResult] = valueBlue;
                    allBytes[positionResult + 1] = valueGreen;
                    allBytes[positionResult + 2] = valueRed;
                }
                positionResult += offsetResult;
            }

            // The buffer has to go back while the bits are still locked; padding bytes were never
            // touched, so they are written back exactly as they were read.
            System.Runtime.InteropServices.Marshal.Copy(allBytes, 0, imageData.Scan0, bytes);
            result.UnlockBits(imageData);

            return result;
        }

        /// <summary>
        /// Smooths only channel index 0 of the bitmap, the index GaussianBlur treats as blue, and
        /// returns the float means without writing any image.
        /// </summary>
        public static float[,] CalculateGaussianMeans(Bitmap image, int radius)
        {
            byte[,] table = ImageConversion.ConvertTo2DTable(image, 0);

            float[,] result = CalculateGaussianMeans(table, radius);

            return result;
        }

        /// <summary>
        /// Widens the bytes to floats and forwards them; because radius is an int, the call stays
        /// on the ring-weighted overload.
        /// </summary>
        public static float[,] CalculateGaussianMeans(byte[,] table, int radius)
        {
            int height = table.GetLength(0);
            int width = table.GetLength(1);

            float[,] floatTable = new float[height, width];

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    floatTable[i, j] = table[i, j];
                }
            }

            float[,] result = CalculateGaussianMeans(floatTable, radius);

            return result;
        }

        /// <summary>
        /// Ring-weighted Gaussian mean. radius serves both as the standard deviation and as the
        /// window half-width. Every cell on the square ring at Chebyshev distance r from the centre
        /// gets the same weight, the normal density at r. Interior pixels use a ring walk, and the
        /// four border strips use a clipped window. When the table is at least twice the radius in
        /// each direction, each result cell is written by exactly one of the five loop blocks.
        /// </summary>
        public static float[,] CalculateGaussianMeans(float[,] table, int radius)
        {
            // Length is the total element count, so a table with zero rows or zero columns throws
            // here.
            if (table.Length <= 0)
            {
                throw new Exception("[CalculateGaussianMeans] error: Empty input 2d array.");
            }

            int height = table.GetLength(0);
            int width = table.GetLength(1);

            float[,] result = new float[height, width];

            // MathNet's NormalDistribution takes a mean and a standard deviation, so radius is the
            // sigma of the bell and data[r] below is its density at distance r.
            NormalDistribution dist = new NormalDistribution(0, radius);

            // generating distribution array with distribution coefficients
            float[] data = new float[radius + 1];
            float sum = 0.0f;

            // sum accumulates the weight of the whole window: the centre once, and each ring r
            // multiplied by its 8r cells. A square ring at distance r has 2r+1 cells on its top
            // row, 2r+1 on its bottom row and 2r-1 on each side.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (float)dist.ProbabilityDensity(i);

                if (i != 0) 
                {
                    sum += data[i] * 8.0f * i;
                }    
                else 
                {
                    sum += data[i];
                }
            }

            // When the raw weights total more than one, sum becomes its reciprocal, the factor
            // applied to every result. For radius 1: 0.3989 + 8 x 0.2420 = 2.335, so sum becomes
            // 0.4283. The centre then weighs 0.171 and each neighbour 0.104, together adding to 1.
            if (sum > 1) sum = 1 / sum;

            // The first row and column whose full window would run off the table, so the interior
            // loop below needs no bounds checks.
            int height_middle = height - radius;
            int width_middle = width - radius;

            for (int i = radius; i < height_middle; i++)
            {
                for (int j = radius; j < width_middle; j++)
                {
                    // The centre pixel contributes once with data[0]; each ring then adds its
                    // plain sum multiplied by data[r].
                    float pixval = table[i, j] * data[0];
                    for (int r = 1; r <= radius; r++)
                    {
                        int up = i - r;
                        int down = i + r;
                        int left = j - r;
                        int right = j + r;

                        // The four loops visit each ring cell once, 8r cells in all. They take the
                        // top row left to right inclusive (2r+1), the right column below it down
                        // to the corner (2r), the bottom row up to but not including that corner
                        // (2r), and the left column strictly between the two rows (2r-1).
                        float val = 0;
                        for (int k = left; k <= right; k++) val += table[up, k];
                        for (int k = up + 1; k <= down; k++) val += table[k, right];
                        for (int k = left; k < right; k++) val += table[down, k];
                        for (int k = up + 1; k < down; k++) val += table[k, left];
                        pixval += val * data[r];
                    }

                    // Scaling once here keeps one multiply per pixel instead of one per weight.
                    result[i, j] = pixval * sum;
                }
            }

            // Top strip: every column of the first radius rows. The window is clipped to the
            // table, and each cell's weight is data at its Chebyshev distance max(|dy|, |dx|), the
            // same ring index the interior uses. Cells outside the table are left out of the sum,
            // and the same sum factor is applied.
            for (int i = 0; i < radius; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int up = i - radius;
                    int down = i + radius;
                    int left = j - radius;
                    int right = j + radius;

                    // Clipping keeps every index inside the table; for i = 0 and radius 2, up is
                    // -2 and becomes 0, so the window covers rows 0 to 2 only.
                    if (up < 0) up = 0;
                    if (down >= height) down = height - 1;
                    if (left < 0) left = 0;
                    if (right >= width) right = width - 1;

                    float pixval = 0;

                    for (int w = up; w <= down; w++)
                    {
                        for (int k = left; k <= right; k++)
                        {
                            int rv = Math.Abs(w - i);
                            int rh = Math.Abs(k - j);
                            // r cannot exceed radius because the clipped window lies within radius
                            // of the centre on both axes, so data[r] stays in range.
                            int r = (rv > rh) ? rv : rh;
                            pixval += table[w, k] * data[r];
                        }
                    }

                    result[i, j] = pixval * sum;
                }
            }

            // Right strip: the last radius columns of every row from radius to the bottom,
            // bottom-right corner included, which lets the next block stop at width_middle.
            for (int i = radius; i < height; i++)
            {
                for (int j = width_middle; j < width; j++)
                {
                    int up = i - radius;
                    int down = i + radius;
                    int left = j - radius;
                    int right = j + radius;

                    if (up < 0) up = 0;
                    if (down >= height) down = height - 1;
                    if (left < 0) left = 0;
                    if (right >= width) right = width - 1;

                    float pixval = 0;

                    for (int w = up; w <= down; w++)
                    {
                        for (int k = left; k <= right; k++)
                        {
                            int rv = Math.Abs(w - i);
                            int rh = Math.Abs(k - j);
                            int r = (rv > rh) ? rv : rh;
                            pixval += table[w, k] * data[r];
                        }
                    }

                    result[i, j] = pixval * sum;
                }
            }

            // Bottom strip: the last radius rows, left of the columns the right strip has already
            // filled.
            for (int i = height_middle; i < height; i++)
            {
                for (int j = 0; j < width_middle; j++)
                {
                    int up = i - radius;
                    int down = i + radius;
                    int left = j - radius;
                    int right = j + radius;

                    if (up < 0) up = 0;
                    if (down >= height) down = height - 1;
                    if (left < 0) left = 0;
                    if (right >= width) right = width - 1;

                    float pixval = 0;

                    for (int w = up; w <= down; w++)
                    {
                        for (int k = left; k <= right; k++)
                        {
                            int rv = Math.Abs(w - i);
                            int rh = Math.Abs(k - j);
                            int r = (rv > rh) ? rv : rh;
                            pixval += table[w, k] * data[r];
                        }
                    }

                    result[i, j] = pixval * sum;
                }
            }

            // Left strip: the first radius columns of the rows between the top and bottom strips,
            // which completes the border.
            for (int i = radius; i < height_middle; i++)
            {
                for (int j = 0; j < radius; j++)
                {
                    int up = i - radius;
                    int down = i + radius;
                    int left = j - radius;
                    int right = j + radius;

                    if (up < 0) up = 0;
                    if (down >= height) down = height - 1;
                    if (left < 0) left = 0;
                    if (right >= width) right = width - 1;

                    float pixval = 0;

                    for (int w = up; w <= down; w++)
                    {
                        for (int k = left; k <= right; k++)
                        {
                            int rv = Math.Abs(w - i);
                            int rh = Math.Abs(k - j);
                            int r = (rv > rh) ? rv : rh;
                            pixval += table[w, k] * data[r];
                        }
                    }

                    result[i, j] = pixval * sum;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the kernel, divides every weight by the kernel total so the weights add up to
        /// one, and convolves with Generic.Convolve.
        /// </summary>
        public static float[,] CalculateGaussianMeansEx(float[,] table, float sigma)
        {
            if (table.Length <= 0)
            {
                throw new Exception("[CalculateGaussianMeans] error: Empty input 2d array.");
            }

            float[,] kernel = ImageFilter.CalculateGaussianKernelFloat(sigma);
            // The raw kernel holds 1D normal densities of each cell's distance, which do not add
            // up to one over a 2D grid, so this total is needed before use.
            float sum = MatrixMath.Sum(kernel);
            kernel = MatrixMath.Mul(kernel, 1.0f / sum);

            float[,] result = Generic.Convolve(table, kernel);

            return result;
        }

        /// <summary>
        /// Used by GaussianBlur. It repeats the steps of CalculateGaussianMeansEx, so a change to
        /// one is not seen by callers of the other.
        /// </summary>
        public static float[,] CalculateGaussianMeans(float[,] table, float sigma)
        {
            if (table.Length <= 0)
            {
                throw new Exception("[CalculateGaussianMeans] error: Empty input 2d array.");
            }

            float[,] kernel = ImageFilter.CalculateGaussianKernelFloat(sigma);
            float sum = MatrixMath.Sum(kernel);
            kernel = MatrixMath.Mul(kernel, 1.0f / sum);

            float[,] result = Generic.Convolve(table, kernel);

            return result;
        }

        /// <summary>
        /// Builds a square kernel whose cells hold the 1D normal density at the cell's Euclidean
        /// distance from the centre. It is not normalised, so callers scale it. The half-width is
        /// found by stepping outward one pixel at a time until the density falls to 0.001 or below,
        /// and that last small value stays in the kernel.
        /// </summary>
        public static float[,] CalculateGaussianKernelFloat(float sigma)
        {
            List<float> tempList = new List<float>();

            //first calculate kernel size
            float distance = 1;
            NormalDistribution dist = new NormalDistribution(0, sigma);

            // The do-while adds at least one value, so the kernel is at least 3 x 3. For sigma 1
            // the densities at 1, 2, 3 and 4 are 0.242, 0.054, 0.0044 and 0.00013. The fourth ends
            // the loop, giving a radius of 4 and a 9 x 9 kernel.
            do
            {
                tempList.Add((float)dist.ProbabilityDensity(distance));
                distance++;
            }
            while (Math.Abs(tempList[tempList.Count - 1]) > 0.001f);

            // now we know how big is kernel (tempList.Count)
            int tableRadiusSize = tempList.Count;

            //kernel tableRadiusSize
            int tableSize = tableRadiusSize * 2 + 1;

            float[,] kernel = new float[tableSize, tableSize];

            // The centre is written separately because the loops below only reach cells with a
            // non-zero offset.
            kernel[tableRadiusSize, tableRadiusSize] = (float)dist.ProbabilityDensity(0);

            // second calculate kernel values
            int j;

            // i and j cover one triangle (j >= i) of the upper-left quadrant, and each value is
            // copied to its eight mirror images under flips and the diagonal swap. Only one eighth
            // of the distances are therefore computed. relativeX and relativeY are offsets from
            // the centre, running from tableRadiusSize down to 1.
            for (int i = 0; i < tableRadiusSize; i++)
            {
                for (j = i; j < tableRadiusSize; ++j)
                {
                    float relativeX = tableRadiusSize - i;
                    float relativeY = tableRadiusSize - j;

                    float relativeSqrt = (float)Math.Sqrt(relativeX * relativeX + relativeY * relativeY);

                    float retVal = (float)dist.ProbabilityDensity(relativeSqrt);

                    kernel[i, j] = retVal;
                    kernel[j, i] = retVal;
                    kernel[i, tableSize - j - 1] = retVal;
                    kernel[tableSize - j - 1, i] = retVal;
                    kernel[j, tableSize - i - 1] = retVal;
                    kernel[tableSize - i - 1, j] = retVal;
                    kernel[tableSize - i - 1, tableSize - j - 1] = retVal;
                    kernel[tableSize - j - 1, tableSize - i - 1] = retVal;
                }

                // The triangle loop never reaches the centre row or column, so the four axis cells
                // at distance tableRadiusSize - i are filled here; for i = 0 these are the
                // midpoints of the outer edges.
                float retVal2 = (float)dist.ProbabilityDensity(tableRadiusSize - i);

                kernel[tableRadiusSize, i] = retVal2;
                kernel[i, tableRadiusSize] = retVal2;
                kernel[tableSize - i - 1, tableRadiusSize] = retVal2;
                kernel[tableRadiusSize, tableSize - i - 1] = retVal2;
            }

            return kernel;
        }

        /// <summary>
        /// Converts to grayscale, convolves with a fixed 5 x 5 integer kernel and returns a new
        /// grayscale bitmap; the input is not changed.
        /// </summary>
        public static Bitmap Laplacian(Bitmap image)
        {

            byte[,] table = ImageConversion.ConvertToGrayscaleTable(image);

            // The weights add up to zero (16 + 4 x 1 - 20 x 1), so a flat area gives a weighted
            // sum of zero and only changes in intensity produce a response.
            int[,] kernel = 
            {
                { -1, -1, -1, -1, -1 },
                { -1, -1, 1, -1, -1 },
                { -1, 1, 16, 1, -1 },
                { -1, -1, 1, -1, -1 },
                { -1, -1, -1, -1, -1 }
            };

            byte[,] TableResult = Generic.Convolve(table, kernel);

            return ImageConversion.CreateBmpFromGrayscaleTable(TableResult);
        }

        /// <summary>
        /// Keeps a value only where it is strictly greater than all eight neighbours, and writes
        /// zero elsewhere. A tie with any neighbour counts as not a maximum, so a plateau of equal
        /// values is removed entirely. The outer one-cell frame is never visited and stays at the
        /// array default of zero.
        /// </summary>
        public static float[,] Max(float[,] table)
        {
            int height = table.GetLength(0);
            int width = table.GetLength(1);

            float[,] result = new float[height, width];

            for (int i = 1; i < height - 1; i++)
            {
                for (int j = 1; j < width - 1; j++)
                {
                    float currentValue = table[i, j];

                    // Each comparison is reached only if the previous one passed, so a pixel is
                    // rejected at the first neighbour that is not smaller than it.
                    if (currentValue > table[i - 1, j - 1])
                    {
                        if (currentValue > table[i - 1, j])
                        {
                            if (currentValue > table[i - 1, j + 1])
                            {
                                if (currentValue > table[i, j - 1])
                                {
                                    if (currentValue > table[i, j + 1])
                                    {
                                        if (currentValue > table[i + 1, j - 1])
                                        {
                                            if (currentValue > table[i + 1, j])
                                            {
                                                if (currentValue > table[i + 1, j + 1])
                                                {
                                                    result[i, j] = currentValue;
                                                    continue;
                                                }
                                                else result[i, j] = 0;
                                            }
                                            else result[i, j] = 0;
                                        }
                                        else result[i, j] = 0;
                                    }
                                    else result[i, j] = 0;
                                }
                                else result[i, j] = 0;
                            }
                            else result[i, j] = 0;
                        }
                        else result[i, j] = 0;
                    }
                    else result[i, j] = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a thresholded copy. Each byte is compared to argT on its own, so the three
        /// channels of a pixel are treated independently. Blue 200, green 50 and red 50 with argT
        /// 100 therefore become pure blue. The loop runs over the whole buffer, row padding
        /// included.
        /// </summary>
        public static Bitmap Binarize(Bitmap src, float argT)
        {
            Bitmap dst = new Bitmap(src);

            Rectangle rect = new Rectangle(0, 0, dst.Size.Width, dst.Size.Height);
            BitmapData data = dst.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            int bytes = dst.Height * data.Stride;
            byte[] buffer = new byte[bytes];

            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, bytes);

            for (int i = 0; i < bytes; ++i)
            {
                // A byte equal to argT becomes 0; only strictly greater values become 255.
                buffer[i] = buffer[i] > argT ? (byte)255 : (byte)0;
            }

            System.Runtime.InteropServices.Marshal.Copy(buffer, 0, data.Scan0, bytes);
            dst.UnlockBits(data);

            return dst;
        }

        /// <summary>
        /// This changes the image in place and blacks out every pixel not listed in colors.
        /// </summary>
        public static void LeaveColors(Bitmap image, List<Color> colors)
        {
            Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
            BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            int bytes = image.Height * data.Stride;
            byte[] buffer = new byte[bytes];

            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, bytes);

            // Only the width x 3 pixel bytes of each row are scanned, starting at y * Stride, so
            // row padding is never read as a pixel.
            for (int y = 0; y < image.Height; y++)
            for (int i = y * data.Stride; i < y * data.Stride + image.Width * 3; i += 3)
            {
                // The bytes sit in blue, green, red order, so they are passed to FromArgb
                // reversed, giving an opaque colour. Contains relies on Color equality, so list
                // entries built another way, such as a named colour, may not match even with the
                // same RGB values. Each check is a linear scan of the list.
                if (!colors.Contains(Color.FromArgb(buffer[i + 2], buffer[i + 1], buffer[i])))
                {
                    buffer[i + 2] = buffer[i + 1] = buffer[i] = 0;
                }
            }

            System.Runtime.InteropServices.Marshal.Copy(buffer, 0, data.Scan0, bytes);
            image.UnlockBits(data);
        }


        /// <summary>
        /// The inverse of LeaveColors: listed colours are set to black in place, everything else is
        /// kept.
        /// </summary>
        public static void ExcludeColors(Bitmap image, List<Color> colors)
        {
            Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
            BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            int bytes = image.Height * data.Stride;
            byte[] buffer = new byte[bytes];

            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, bytes);

            for (int y = 0; y < image.Height; y++)
            for (int i = y * data.Stride; i < y * data.Stride + image.Width * 3; i += 3)
            {
                // Same byte reordering and the same matching rule as LeaveColors; only the test is
                // inverted.
                Color temporaryColor = Color.FromArgb(buffer[i + 2], buffer[i + 1], buffer[i]);
                
                if (colors.Contains(temporaryColor))
                {
                    buffer[i + 2] = buffer[i + 1] = buffer[i] = 0;
                }
            }

            System.Runtime.InteropServices.Marshal.Copy(buffer, 0, data.Scan0, bytes);
            image.UnlockBits(data);
        }

/* ------------------------------------------------------------------------------------------------------------------
                                                 SUBCLASSES                                                          
 ------------------------------------------------------------------------------------------------------------------ */
        public class DifferenceOfGaussians
        {
            /// <summary>
            /// Returns the grayscale difference between a Gaussian mean at radius and one at about
            /// 1.6 times radius, rounded. Radius 2 gives 3.2 + 0.5 = 3.7, truncated to 3. Both
            /// means go through the byte-table overload, so they use the int ring-weighted version
            /// with the radius as sigma.
            /// </summary>
            public static byte[,] Calculate(Bitmap img, int radius)
            {
                // The conversion works on a copy that is disposed straight after, so img itself is
                // only read for its size below.
                Bitmap temp = new Bitmap(img);
                byte[,] buffer = ImageConversion.ConvertToGrayscaleTable(temp);
                temp.Dispose();
                float[,] bufferSmooth1 = ImageFilter.CalculateGaussianMeans(buffer, radius);
                float[,] bufferSmooth2 = ImageFilter.CalculateGaussianMeans(buffer, (int)((radius * 1.6) + 0.5));

                int width = img.Width;
                int height = img.Height;
                byte[,] residue = new byte[height, width];

                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++)
                    {
                        // The narrower mean minus the wider one is truncated to int before
                        // ValidateIntensityValue turns it into a byte.
                        int val = (int)(bufferSmooth1[i, j] - bufferSmooth2[i, j]);
                        residue[i, j] = Generic.ValidateIntensityValue(val);
                    }
                }
                return residue;
            }
        }

        public class LaplacianOfGaussian
        {
            /// <summary>
            /// Uses a default sigma of 1.4.
            /// </summary>
            public static byte[,] Calculate(Bitmap img)
            {
                return Calculate(img, 1.4f);
            }

            /// <summary>
            /// Convolves the grayscale image with the zero-sum kernel from CalculateKernelFloat.
            /// sigma must be positive because it is squared and inverted in LoGResponce and also
            /// sets the kernel size.
            /// </summary>
            public static byte[,] Calculate(Bitmap img, float sigma)
            {
                if (sigma <= 0)
                {
                    throw new Exception("[LaplacianOfGaussian :: Calculate] exception: Wrong sigma value.");
                }
                
                float[,] kernel = CalculateKernelFloat(sigma);
                
                byte[,] inputTable = ImageConversion.ConvertToGrayscaleTable(img);
                
                byte[,] result = Generic.Convolve(inputTable, kernel);
                
                return result;
            }
            
            /// <summary>
            /// Same as Calculate, but calls Generic.ConvolveOffset with a fixed offset of 128
            /// instead of Generic.Convolve.
            /// </summary>
            public static byte[,] CalculateOffset(Bitmap img, float sigma)
            {
                if (sigma <= 0)
                {
                    throw new Exception("[LaplacianOfGaussian :: Calculate] exception: Wrong sigma value.");
                }
                
                float[,] kernel = CalculateKernelFloat(sigma);

                byte[,] inputTable = ImageConversion.ConvertToGrayscaleTable(img);

                byte[,] result = Generic.ConvolveOffset(inputTable, kernel, 128);
                
                return result;
            }

            /// <summary>
            /// Float variant: the grayscale input and the result stay as floats, and the caller
            /// chooses the offset handed to ConvolveOffset.
            /// </summary>
            public static float[,] CalculateOffsetFloat(Bitmap img, float sigma, byte offset)
            {
                if (sigma <= 0)
                {
                    throw new Exception("[LaplacianOfGaussian :: Calculate] exception: Wrong sigma value.");
                }
                
                float[,] kernel = CalculateKernelFloat(sigma);

                float[,] inputTable = ImageConversion.ConvertToGrayscaleTableFloat(img);

                float[,] result = Generic.ConvolveOffset(inputTable, kernel, offset);
                
                return result;
            }

            /// <summary>
            /// Builds a Laplacian-of-Gaussian kernel with the same octant mirroring as
            /// CalculateGaussianKernelFloat, then forces the weights to add up to zero. The radius
            /// runs past the peak of the positive lobe at 2 sigma, to where the response is 0.001.
            /// </summary>
            public static float[,] CalculateKernelFloat(float sigma)
            {
                //  
                //  we calculate convolution matrix
                //
                List<float> tempList = new List<float>();

                //first calculate kernel radius
                float distance = 1;

                // Each pass adds the response at (distance, 0). For sigma 1.4 the 2 sigma test
                // alone keeps the loop going through distance 2, since 2 x 1.4 = 2.8. The
                // responses at 3 and 4 are about 0.0108 and 0.0043, and at 5 about 0.00076, so the
                // radius is 5 and the kernel 11 x 11.
                do
                {
                    tempList.Add(LoGResponce(distance, 0, sigma));
                    distance++;
                }
                while (Math.Abs(tempList[tempList.Count - 1]) > 0.001f || distance - 1 < 2 * sigma);
                
                // now we know how big is kernel (tempList.Count)
                int tableRadiusSize = tempList.Count;
                
                //kernel tableRadiusSize
                int tableSize = tableRadiusSize * 2 + 1;
                float[,] kernel = new float[tableSize, tableSize];

                // The centre is set apart as in CalculateGaussianKernelFloat, and it is adjusted
                // again at the end.
                kernel[tableRadiusSize, tableRadiusSize] = LoGResponce(0, 0, sigma);

                // second calculate kernel values
                int y;
                // Same triangle walk and eightfold mirroring as CalculateGaussianKernelFloat,
                // using the LoG response of the offset pair. That response depends only on x*x +
                // y*y, so every mirrored cell gets the right value.
                for (int x = 0; x < tableRadiusSize; x++)
                {
                    for (y = x; y < tableRadiusSize; ++y)
                    {
                        float retVal = LoGResponce(tableRadiusSize - x, tableRadiusSize - y, sigma);

                        kernel[x, y] = retVal;
                        kernel[y, x] = retVal;
                        kernel[x, tableSize - y - 1] = retVal;
                        kernel[tableSize - y - 1, x] = retVal;
                        kernel[y, tableSize - x - 1] = retVal;
                        kernel[tableSize - x - 1, y] = retVal;
                        kernel[tableSize - x - 1, tableSize - y - 1] = retVal;
                        kernel[tableSize - y - 1, tableSize - x - 1] = retVal;
                    }

                    // The centre row and column are filled here with the response at distance
                    // tableRadiusSize - x on the axis.
                    float retVal2 = LoGResponce(tableRadiusSize - x, 0, sigma);
                    kernel[tableRadiusSize, x] = retVal2;
                    kernel[x, tableRadiusSize] = retVal2;
                    kernel[tableSize - x - 1, tableRadiusSize] = retVal2;
                    kernel[tableRadiusSize, tableSize - x - 1] = retVal2;
                }

                // Subtracting the total from the centre makes the weights add up to zero within
                // float rounding, so a uniform region gives zero response however the cut-off
                // tails added up.
                float sum = MatrixMath.Sum(kernel);
                kernel[tableRadiusSize, tableRadiusSize] -= sum; 
                
                return kernel;
            }

            /// <summary>
            /// Returns -(1 / (pi sigma^4)) (1 - r^2 / (2 sigma^2)) exp(-r^2 / (2 sigma^2)) with r^2
            /// = x^2 + y^2. It is negative inside r = sqrt(2) sigma, zero there and positive
            /// outside. At the centre it is -1 / (pi sigma^4), about -0.0829 for sigma 1.4.
            /// </summary>
            public static float LoGResponce(float x, float y, float sigma)
            {
                float sqrSigma = sigma * sigma;
                float invSigmaSqr = 1.0f / (sqrSigma);
                
                float ksi = x * x + y * y;
                float halfKsi = 0.5f * ksi * invSigmaSqr;
                
                float responce = -invSigmaSqr * invSigmaSqr / ((float)Math.PI);
                responce *= (1 - halfKsi);
                responce *= (float)Math.Exp(-halfKsi);
                
                return responce;
            }
        }

        public class EdgeDetector
        {
            /// <summary>
            /// Picks an implementation by pixel format and returns 0 for every handled format,
            /// whatever the chosen method returns; any other format throws. The image is
            /// overwritten.
            /// </summary>
            public static int Sobel(Bitmap image, float argT)
            {
                // select edge detection method
                switch (image.PixelFormat)
                {
                    case PixelFormat.Format24bppRgb:
                        Sobel24bit(image, argT);
                        break;

                    // A 32-bit ARGB image takes the 24-bit path, which locks it as Format24bppRgb,
                    // so its pixels are handled in that format while locked.
                    case PixelFormat.Format32bppArgb:
                        Sobel24bit(image, argT);
                        break;

                    case PixelFormat.Format8bppIndexed:
                        Sobel8bit(image, argT);
                        break;

                    default:
                        throw new Exception("EdgeDetector::Sobel: Unsupported pixel format (" + image.PixelFormat + ").");
                }

                return 0;
            }

            /// <summary>
            /// Edge strength from four directional differences. For each inner pixel it compares
            /// two opposite three-pixel groups along each diagonal, across the columns and across
            /// the rows, and keeps the largest absolute difference. Only the first byte of each
            /// pixel (blue) is read, and the result goes to all three bytes. Returns 1 when done
            /// and 0 for a null image.
            /// </summary>
            public static int Sobel24bit(Bitmap image, float argT)
            {
                if (image != null)
                {
                    int width = image.Width;
                    int height = image.Height;

                    float[] values = new float[2];

                    // lock source bitmap data
                    Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
                    BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

                    int bytes = image.Height * data.Stride;
                    byte[] buffer = new byte[bytes];

                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, bytes);

                    // Results go to a separate zeroed buffer so every pixel reads its original
                    // neighbours rather than already-filtered values; the first and last rows are
                    // never written and stay black.
                    byte[] resultBuffer = new byte[bytes];
                    
                    int offset = data.Stride - width * 3;
                    int stride = data.Stride;
                    // Starts at the first byte of row 1, because row 0 is skipped.
                    int position = data.Stride;

                    for (int i = 1; i < height - 1; i++)
                    {
                        // The first and last pixels of a row have no full neighbourhood and are
                        // set to black.
                        resultBuffer[position] = resultBuffer[position + 1] = resultBuffer[position + 2] = 0;
                        position += 3;

                        int middle = i * stride;
                        int up = middle - stride;
                        int down = middle + stride;

                        for (int j = 1; j < width - 1; j++, position += 3)
                        {
                            int middleIndex = j * 3;
                            int leftIndex = middleIndex - 3;
                            int rightIndex = middleIndex + 3;

                            // First pair: the upper-right corner group (up, up-right, right)
                            // against the lower-left group (down, down-left, left).
                            int gx = buffer[up + middleIndex] + buffer[up + rightIndex] + buffer[middle + rightIndex];
                            int gy = buffer[down + middleIndex] + buffer[down + leftIndex] + buffer[middle + leftIndex];
                            values[0] = Math.Abs(gx - gy);

                            // Second pair: the left column against the right column.
                            gx = buffer[up + leftIndex] + buffer[middle + leftIndex] + buffer[down + leftIndex];
                            gy = buffer[down + rightIndex] + buffer[middle + rightIndex] + buffer[up + rightIndex];
                            values[1] = Math.Abs(gx - gy);
                            if (values[1] > values[0])
                            {
                                values[0] = values[1];
                            }

                            // Third pair: the upper-left corner group against the lower-right one.
                            gx = buffer[up + leftIndex] + buffer[up + middleIndex] + buffer[middle + leftIndex];
                            gy = buffer[down + rightIndex] + buffer[down + middleIndex] + buffer[middle + rightIndex];
                            values[1] = Math.Abs(gx - gy);
                            if (values[1] > values[0])
                            {
                                values[0] = values[1];
                            }

                            // Fourth pair: the top row against the bottom row.
                            gx = buffer[up + leftIndex] + buffer[up + middleIndex] + buffer[up + rightIndex];
                            gy = buffer[down + rightIndex] + buffer[down + middleIndex] + buffer[down + leftIndex];
                            values[1] = Math.Abs(gx - gy);
                            if (values[1] > values[0])
                            {
                                values[0] = values[1];
                            }

                            // do some strange kinda averaging
                            values[0] = values[0] / 3.0f + 0.5f;

                            // do thresholding
                            byte color;
                            // The largest difference is between two three-pixel sums, at most 765,
                            // so dividing by 3 yields a mean difference up to 255, and the added
                            // 0.5 makes the byte cast round. Top row 200, middle 100 and bottom 0
                            // give a row difference of 600, the largest. The value is then 200.5,
                            // and the byte is 200 if argT is 200.5 or less.
                            if (values[0] < argT)
                            {
                                color = 0;
                            }
                            else
                            {
                                color = (byte)(values[0]);
                            }

                            resultBuffer[position] = resultBuffer[position + 1] = resultBuffer[position + 2] = color;
                        }

                        resultBuffer[position] = resultBuffer[position + 1] = resultBuffer[position + 2] = 0;
                        position += 3;
                        // Skipping the padding puts position on the first byte of the next row.
                        position += offset;
                    }

                    System.Runtime.InteropServices.Marshal.Copy(resultBuffer, 0, data.Scan0, bytes);
                    image.UnlockBits(data);

                    return 1;
                    }

                return 0;
            }

            /// <summary>
            /// Same four-direction edge measure as Sobel24bit with one byte per pixel; it works on
            /// the raw index bytes and leaves the palette as it is.
            /// </summary>
            public static int Sobel8bit(Bitmap image, float argT)
            {
                if (image != null)
                {
                    int width = image.Width;
                    int height = image.Height;
                    
                    float[] values = new float[2];

                    // lock source bitmap data
                    Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
                    BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format8bppIndexed);

                    int bytes = image.Height * data.Stride;
                    byte[] buffer = new byte[bytes];
                    byte[] resultBuffer = new byte[bytes];
                    
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, bytes);

                    int offset = data.Stride - width;
                    int stride = data.Stride;
                    // width + offset equals the stride, which is the start of row 1.
                    int position = width + offset;

                    for (int i = 1; i < height - 1; i++)
                    {
                        resultBuffer[position] = 0;
                        position++;

                        int middle = i * stride;
                        int up = (i - 1) * stride;
                        int down = (i + 1) * stride;

                        for (int j = 1; j < width - 1; j++, position++)
                        {
                            int middleIndex = j;
                            int leftIndex = j - 1;
                            int rightIndex = j + 1;

                            int gx = buffer[up + middleIndex] + buffer[up + rightIndex] + buffer[middle + rightIndex];
                            int gy = buffer[down + middleIndex] + buffer[down + leftIndex] + buffer[middle + leftIndex];
                            values[0] = Math.Abs(gx - gy);

                            gx = buffer[up + leftIndex] + buffer[middle + leftIndex] + buffer[down + leftIndex];
                            gy = buffer[down + rightIndex] + buffer[middle + rightIndex] + buffer[up + rightIndex];
                            values[1] = Math.Abs(gx - gy);
                            if (values[1] > values[0])
                            {
                                values[0] = values[1];
                            }

                            gx = buffer[up + leftIndex] + buffer[up + middleIndex] + buffer[middle + leftIndex];
                            gy = buffer[down + rightIndex] + buffer[down + middleIndex] + buffer[middle + rightIndex];
                            values[1] = Math.Abs(gx - gy);
                            if (values[1] > values[0])
                            {
                                values[0] = values[1];
                            }

                            gx = buffer[up + leftIndex] + buffer[up + middleIndex] + buffer[up + rightIndex];
                            gy = buffer[down + rightIndex] + buffer[down + middleIndex] + buffer[down + leftIndex];
                            values[1] = Math.Abs(gx - gy);
                            if (values[1] > values[0])
                            {
                                values[0] = values[1];
                            }

                            // do some strange kinda averaging
                            values[0] = values[0] / 3.0f + 0.5f;

                            // do thresholding
                            byte color;
                            if (values[0] < argT)
                            {
                                color = 0;
                            }
                            else
                            {
                                color = (byte)(values[0]);
                            }
                            resultBuffer[position] = color;
                        }

                        resultBuffer[position] = 0;
                        // Steps past the last pixel and the row padding to the start of the next
                        // row.
                        position += 1 + offset;
                    }

                    System.Runtime.InteropServices.Marshal.Copy(resultBuffer, 0, data.Scan0, bytes);
                    image.UnlockBits(data);

                    return 1;
                }

                return 0;
            }

            /// <summary>
            /// Classifies each inner pixel as a weak, medium or strong edge by how far it differs
            /// from the mean of its eight neighbours. It writes the edge strength of non-weak
            /// pixels, with weak ones black. Through the ref parameter it fills edgeInfo with a
            /// histogram of the written values plus the three counts and rates. With a null image
            /// it returns 0 and leaves edgeInfo untouched.
            /// </summary>
            public static int SobelMod(Bitmap image, ref IxviDor.Molecules.Image.Struct.EdgeInfo edgeInfo)
            {
                if (image != null)
                {
                    int width = image.Width;
                    int height = image.Height;

                    float[] values = new float[2];

                    // lock source bitmap data
                    Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
                    BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

                    int bytes = image.Height * data.Stride;
                    byte[] buffer = new byte[bytes];

                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, bytes);

                    byte[] result = new byte[bytes];

                    int[] edgeFreq = new int[Const.GRAYLEVELS_COUNT];
                    int weak = 0, medium = 0, strong = 0;

                    // edgeInfo is reset before the loop and overwritten with the final counts
                    // afterwards.
                    edgeInfo.EdgeFreq = new int[Const.GRAYLEVELS_COUNT];
                    edgeInfo.WeakEdgeCount = edgeInfo.MediumEdgeCount = edgeInfo.StrongEdgeCount = 0;
                    
                    int offset = data.Stride - width * 3;
                    int stride = data.Stride;

                    int position = data.Stride;

                    for (int i = 1; i < height - 1; i++)
                    {
                        result[position] = result[position + 1] = result[position + 2] = 0;
                        position += 3;

                        int middle = i * stride;
                        int up = middle - stride;
                        int down = middle + stride;

                        for (int j = 1; j < width - 1; j++, position += 3)
                        {
                            int middleIndex = j * 3;
                            int leftIndex = middleIndex - 3;
                            int rightIndex = middleIndex + 3;

                            int sum = buffer[up + leftIndex] + buffer[up + middleIndex] + buffer[up + rightIndex];

                            sum += buffer[middle + leftIndex] + buffer[middle + rightIndex];
                            sum += buffer[down + leftIndex] + buffer[down + middleIndex] + buffer[down + rightIndex];

                            // This is the integer mean of the 8 neighbours. A mean of 0 divides
                            // as 1 below, so a black area is weak and a lone bright pixel strong.
                            sum /= 8;

                            // ratio is the contrast of the centre against its surroundings as a
                            // positive fraction: a centre of 120 over a mean of 100 gives 0.2.
                            float ratio = (float)(buffer[middle + middleIndex] - sum) / Math.Max(sum, 1);
                            if (ratio < 0)
                            {
                                ratio = -ratio;
                            }

                            byte color = 0;

                            float c0 = 1.0f;

                            // c0 raises the weak-edge threshold when the surroundings are dark
                            // (mean below 97) or bright (mean above 159). A mean of 50 gives c0 =
                            // 1.94 and a threshold of 0.0194, so a centre of 51, with ratio 0.02,
                            // is just above it. A mean of 200 gives c0 about 1.27.
                            if (sum < 97f)
                            {
                                c0 = 97f / Math.Max(sum, 1);
                            }
                            else if (sum > 159f)
                            {
                                c0 = sum / 157f;
                            }

                            // Weak pixels skip the direction tests and keep color 0.
                            if (ratio < 0.01f * c0)
                            {
                                weak++;
                            }
                            else
                            {
                                int gx = buffer[up + middleIndex] + buffer[up + rightIndex] + buffer[middle + rightIndex];
                                int gy = buffer[down + middleIndex] + buffer[down + leftIndex] + buffer[middle + leftIndex];
                                values[0] = Math.Abs(gx - gy);

                                gx = buffer[up + leftIndex] + buffer[middle + leftIndex] + buffer[down + leftIndex];
                                gy = buffer[down + rightIndex] + buffer[middle + rightIndex] + buffer[up + rightIndex];
                                values[1] = Math.Abs(gx - gy);
                                if (values[1] > values[0])
                                {
                                    values[0] = values[1];
                                }

                                gx = buffer[up + leftIndex] + buffer[up + middleIndex] + buffer[middle + leftIndex];
                                gy = buffer[down + rightIndex] + buffer[down + middleIndex] + buffer[middle + rightIndex];
                                values[1] = Math.Abs(gx - gy);
                                if (values[1] > values[0])
                                {
                                    values[0] = values[1];
                                }

                                gx = buffer[up + leftIndex] + buffer[up + middleIndex] + buffer[up + rightIndex];
                                gy = buffer[down + rightIndex] + buffer[down + middleIndex] + buffer[down + leftIndex];
                                values[1] = Math.Abs(gx - gy);
                                if (values[1] > values[0])
                                {
                                    values[0] = values[1];
                                }

                                values[0] = values[0] / 3.0f + 0.5f;

                                // do thresholding
                                if (ratio < Const.BRIGHTNESS_RATE_EXPMUL)
                                {
                                    // Medium and strong differ only in which counter grows; both
                                    // write the same direction-based value, and the split is at
                                    // Const.BRIGHTNESS_RATE_EXPMUL.
                                    color = (byte)values[0];
                                    medium++;
                                }
                                else
                                {
                                    color = (byte)values[0];
                                    strong++;
                                }
                            }

                            // Every inner pixel is counted, weak ones in bin 0, so the histogram
                            // totals (width - 2) x (height - 2), the same as weak + medium +
                            // strong.
                            edgeFreq[color]++;

                            result[position] = result[position + 1] = result[position + 2] = color;
                        }

                        result[position] = result[position + 1] = result[position + 2] = 0;
                        position += 3;
                        position += offset;
                    }

                    edgeInfo.EdgeFreq = edgeFreq;
                    edgeInfo.WeakEdgeCount = weak;
                    edgeInfo.MediumEdgeCount = medium;
                    edgeInfo.StrongEdgeCount = strong;

                    System.Runtime.InteropServices.Marshal.Copy(result, 0, data.Scan0, bytes);
                    image.UnlockBits(data);

                    // The rates divide by the full pixel count, border included, while only inner
                    // pixels are counted. For a 10 x 10 image the 64 inner pixels give rates that
                    // add up to 0.64.
                    float div = 1.0f / (width * height);

                    edgeInfo.WeakEdgeRate = edgeInfo.WeakEdgeCount * div;
                    edgeInfo.MediumEdgeRate = edgeInfo.MediumEdgeCount * div;
                    edgeInfo.StrongEdgeRate = edgeInfo.StrongEdgeCount * div;
                
                    return 1;
                }

                return 0;
            }

            /// <summary>
            /// Applies a 3 x 3 Laplacian to the blue byte of each inner pixel: eight times the
            /// centre minus the eight neighbours, clamped to 0..255 and written to all three bytes.
            /// A centre of 100 with all neighbours at 90 gives 800 - 720 = 80, and a pixel darker
            /// than its surroundings goes to 0. The border is black, the image is overwritten, and
            /// the method returns 1, or 0 for a null image.
            /// </summary>
            public static int Phaeco(Bitmap image, float argT)
            {
                if (image != null)
                {
                    int width = image.Width;
                    int height = image.Height;

                    // lock source bitmap data
                    Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
                    BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

                    int bytes = image.Height * data.Stride;
                    byte[] buffer = new byte[bytes];

                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0, buffer, 0, bytes);

                    byte[] result = new byte[bytes];

                    int offset = data.Stride - width * 3;
                    int stride = data.Stride;
                    int position = data.Stride;

                    for (int i = 1; i < height - 1; i++)
                    {
                        result[position] = result[position + 1] = result[position + 2] = 0;
                        position += 3;

                        int middle = i * stride;
                        int up = middle - stride;
                        int down = middle + stride;

                        for (int j = 1; j < width - 1; j++, position += 3)
                        {
                            int middleIndex = j * 3;
                            int leftIndex = middleIndex - 3;
                            int rightIndex = middleIndex + 3;

                            int sum = buffer[up + leftIndex] + buffer[up + middleIndex] + buffer[up + rightIndex];

                            sum += buffer[middle + leftIndex] + buffer[middle + middleIndex] * -8 + buffer[middle + rightIndex];

                            sum += buffer[down + leftIndex] + buffer[down + middleIndex] + buffer[down + rightIndex];

                            // Negating turns neighbours minus 8 x centre into 8 x centre minus
                            // neighbours, so bright spots come out positive.
                            sum = -sum;

                            if (sum < 0)
                            {
                                sum = 0;
                            }
                            else if (sum > 255)
                            {
                                sum = 255;
                            }

                            byte color = (byte)sum;

                            result[position] = result[position + 1] = result[position + 2] = color;
                        }

                        result[position] = result[position + 1] = result[position + 2] = 0;
                        position += 3;
                        position += offset;
                    }

                    System.Runtime.InteropServices.Marshal.Copy(result, 0, data.Scan0, bytes);
                    image.UnlockBits(data);

                    return 1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Builds Gabor masks as float tables for the caller to apply; nothing is convolved here.
        /// </summary>
        public class GaborFilter
        {
            /// <summary>
            /// Builds a real Gabor mask, the cosine part of the carrier times the Gaussian
            /// envelope, sampled at pixel offsets from the centre. Both sizes must be odd so that a
            /// centre pixel exists. hFreq and vFreq are in cycles per pixel here.
            /// </summary>
            public static float[,] CreateFilterMask(Size maskSize, float hFreq, float vFreq, float phase, GaussianEnvelopeParameters geParams)
            {
                if (maskSize.Height % 2 == 0 || maskSize.Width % 2 == 0)
                {
                    throw new Exception("[GaborFilter.CreateFilterMask]: Invalid mask size: dimensions should be odd.");
                }

                float[,] result = new float[maskSize.Height, maskSize.Width];

                int halfW = maskSize.Width / 2;
                int halfH = maskSize.Height / 2;

                // Iterate over the mask area
                for (int y = 0; y < maskSize.Height; y++)
                {
                    // Y grows upward: row 0 is at Y = halfH and the last row at -halfH, while X
                    // runs from -halfW on the left to halfW on the right. For a 3 x 3 mask the
                    // top-left cell is (-1, 1).
                    float Y = halfH - y;
                    for (int x = 0; x < maskSize.Width; x++)
                    {
                        float X = x - halfW;
                        // Create a point in the center based coordinates
                        PointF point = new PointF(X, Y);

                        // Calculate values in the point
                        Complex carrier = CalculateCarrier(point, hFreq, vFreq, phase);
                        float envelope = CalculateEnvelope(point, geParams);
                        
                        // Add filter value to the filter mask matrix
                        result[y, x] = (float)(carrier.Real * envelope);
                    }
                }

                return result;
            }

            /// <summary>
            /// Like CreateFilterMask, but samples the plane from -1 to 1 on each axis whatever the
            /// mask size, so the same frequencies and envelope give the same shape at any
            /// resolution. The span is 2 units, so hFreq 1 gives two full cycles across the width.
            /// </summary>
            public static float[,] CreateFilterMaskScaleFree(Size maskSize, float hFreq, float vFreq, float phase, GaussianEnvelopeParameters geParams)
            {
                if (maskSize.Height % 2 == 0 || maskSize.Width % 2 == 0)
                {
                    throw new Exception("[GaborFilter.CreateFilterMask]: Invalid mask size: dimensions should be odd.");
                }

                // A size of 1 or less can still pass the odd-size test, and a width or height of 1
                // would make the step below a division by zero.
                if (maskSize.Height <= 1 || maskSize.Width <= 1)
                {
                    throw new Exception("[GaborFilter.CreateFilterMask]: Invalid mask size: The mask is too small.");
                }

                float[,] result = new float[maskSize.Height, maskSize.Width];

                // in order to "normalize" the plane so that
                // the filter will operate independently on mask size
                // we  create a "pixel" in the same position in the "scale-free"-plane

                // equivalent of 1st for-loop
                // maximum U and V values ranging from -1 to 1 
                // are determined by mask mathematical constraints
                float stepU = 2.0f / (maskSize.Width - 1);
                // For width 5, stepU is 0.5, so U takes -1, -0.5, 0, 0.5 and 1, and x = (U + 1) x
                // 2 gives columns 0 to 4.
                float invStepU = 1.0f / stepU;
                float stepV = 2.0f / (maskSize.Height - 1);
                float invStepV = 1.0f / stepV;

                // The half-step margin on the bound keeps the last sample at 1 even when float
                // accumulation leaves V slightly above it; the inner loop uses the same margin for
                // U.
                for (float V = -1; V <= 1 + stepV / 2; V += stepV)
                {
                    // calculation of the value in the "pixel outer" loop
                    float y = (maskSize.Height - (V + 1.0f) * invStepV - 1); // equals to [0, ..., maskSize.Height]
                    
                    // equivalent of 2nd for-loop
                    // iterate over the existing plane  
                    // that ranges from -1 to 1
                    for (float U = -1; U <= 1 + stepU / 2; U += stepU)
                    {
                        // get x in normal coords equivalent of "U"
                        float x = (U + 1) * invStepU;
                        
                        // Create a point in the center based coordinates
                        PointF point = new PointF(U, V);

                        // Calculate values in the point
                        Complex carrier = CalculateCarrier(point, hFreq, vFreq, phase);
                        // The store below adds 0.5 to x and y before the cast, which maps each
                        // sample to its nearest index despite the drift from adding the step
                        // repeatedly. V = -1 lands on the bottom row and V = 1 on row 0.
                        float envelope = CalculateEnvelope(point, geParams);

                        // Add filter value to the filter mask matrix
                        result[(int)(y + 0.5f), (int)(x + 0.5f)] = (float)(carrier.Real * envelope);
                    }
                }

                return result;
            }

            /// <summary>
            /// Returns the unit phasor at angle 2 pi (hFreq x + vFreq y) + phase, with the cosine
            /// in Real and the sine in Imag; the mask builders use only Real.
            /// </summary>
            public static Complex CalculateCarrier(PointF point, float hFreq, float vFreq, float phase)
            {
                Complex result = new Complex();

                float temp = (float)((2.0 * Math.PI) * (hFreq * point.X + vFreq * point.Y) + phase);

                result.Real = Math.Cos(temp);
                result.Imag = Math.Sin(temp);

                return result;
            }

            /// <summary>
            /// Shifted, rotated Gaussian: the point is moved so geParams.Center is the origin,
            /// rotated by geParams.Angle in radians, then weighted by Magnitude x exp(-pi
            /// (ScaleXSqr X^2 + ScaleYSqr Y^2)). At the centre it returns Magnitude. One unit along
            /// the rotated X axis with ScaleXSqr 1 gives Magnitude x exp(-pi), about 0.043 times
            /// Magnitude.
            /// </summary>
            public static float CalculateEnvelope(PointF point, GaussianEnvelopeParameters geParams)
            {
                // Values sine and cosine for rotating angle
                float sin = (float)Math.Sin(geParams.Angle);
                float cos = (float)Math.Cos(geParams.Angle);

                // calculating coordinates x' and y'
                float tempX = point.X - geParams.Center.X;
                float tempY = point.Y - geParams.Center.Y;
                
                // Rotating the offset by minus Angle is the same as turning the envelope by Angle.
                float X = tempX * cos + tempY * sin;
                float Y = -tempX * sin + tempY * cos;

                float temp = (geParams.ScaleXSqr * X * X + geParams.ScaleYSqr * Y * Y);
                
                float result = (float)(geParams.Magnitude * Math.Exp(-Math.PI * temp));

                return result;
            }
        }
    }
}
