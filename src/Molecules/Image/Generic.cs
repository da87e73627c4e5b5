/*
 * Static image helpers working on 2D tables indexed [row, column] and on bitmaps. Most convolution
 * overloads clip the kernel window at the image edge and sum the products, then clamp the result
 * to 0..255, add an offset, or return it raw. ConvolveEx pads the table first, and the float-table
 * Convolve hands off to the Performance library. GetMarkers and GetPoints turn a thresholded table
 * into points, with X as the column and Y as the row, and SetMarkers draws such markers onto a
 * copy of a bitmap. The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using IxviDor.Atomics;
using IxviDor.Molecules.Image.Struct;

namespace IxviDor.Molecules.Image
{
    public class Generic
    {
        #region Predicate methods
        public static bool IsImageFile(string filename)
        {
            // Takes the text after the last dot. With no dot, LastIndexOf gives -1, so the whole
            // name is used: "photo.jpg" becomes "JPG" and "README" stays "README". Because of the
            // upper-casing, Const.ImageExtensions must hold upper-case entries without the dot for
            // a match.
            string ext = filename.Substring(filename.LastIndexOf('.') + 1);
            ext = ext.ToUpper();
            if (Array.IndexOf(Const.ImageExtensions, ext) >= 0)
                return true;
            return false;
        }
        #endregion
        /// <summary>
        /// Clamps to the byte range: -5 becomes 0, 300 becomes 255, and 128 is unchanged.
        /// </summary>
        public static byte ValidateIntensityValue(int value)
        {
            if (value < 0)
                value = 0;
            else if (value > 255)
                value = 255;
            return (byte)value;
        }
        #region Convolution
        /// <summary>
        /// Perform image convolution with an integer-valued kernel. Output elements 
        /// are limited by [0..255] interval. Using integer values as pixel brightness
        /// increases calculation speed, but requires casting output elements from int
        /// to byte elements, which decreases accuracy.
        /// </summary>
        /// <param name="data">2D byte array containing image intensity information</param>
        /// <param name="kernel">2D integer array representing convoluation kernel</param>
        /// <returns>Result of convolution</returns>
        public static byte[,] Convolve(byte[,] data, int[,] kernel)
        {
            // The kernel must be square, and its side must be odd. The window spans kernelRadius =
            // side / 2 on each side of the pixel, so a side of 3 gives offsets -1..1, mapped to
            // kernel indices 0..2. An even side such as 4 would reach index 4 and run past the
            // kernel.
            int kernelSize = kernel.GetLength(0);
            int kernelSizeCheck = kernel.GetLength(1);
            if (kernelSize != kernelSizeCheck) throw new Exception("[Generic :: Convolve] exception: Can't convolve with a non-square kernel.");
            byte[,] outData = new byte[data.GetLength(0), data.GetLength(1)];
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);
            int kernelRadius = kernel.GetLength(0) / 2;
            int kernelWind;
            int prod;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    // The window is clipped to the image instead of padded, so neighbours outside
                    // the image contribute nothing. At pixel (0, 0) with radius 1, only rows 0..1
                    // and columns 0..1 are summed, against kernel entries [1..2, 1..2].
                    int colminus = Math.Max(j - kernelRadius, 0);
                    int colplus = Math.Min(j + kernelRadius, cols - 1);
                    int rowminus = Math.Max(i - kernelRadius, 0);
                    int rowplus = Math.Min(i + kernelRadius, rows - 1);
                    prod = 0;
                    for (int m = rowminus; m <= rowplus; m++)
                        for (int n = colminus; n <= colplus; n++)
                        {
                            // The kernel index (m - i + r, n - j + r) puts kernel[0, 0] over the
                            // upper-left neighbour, so the kernel is applied without flipping.
                            kernelWind = n - j + kernelRadius;
                            int kernelWindD = m - i + kernelRadius;
                            prod += data[m, n] * kernel[kernelWindD, kernelWind];
                        }
                    // The integer sum is clamped, not scaled, so a sum of 400 is stored as 255 and
                    // -20 as 0.
                    outData[i, j] = ValidateIntensityValue(prod);
                }
            return outData;
        }
        /// <summary>
        /// Perform image convolution with a float-valued kernel. Output elements 
        /// are limited by [0..255] interval. Using float values as pixel brightness
        /// increases calculation accuracy (because float kernel values are more 
        /// precise than integer kernel values), but decreases calculation speed,
        /// because floating-point operations are much slower.
        /// </summary>
        /// <param name="data">2D byte array containing image intensity information</param>
        /// <param name="kernel">2D float array representing convoluation kernel</param>
        /// <returns>Result of convolution</returns>
        public static byte[,] Convolve(byte[,] data, float[,] kernel)
        {
            // Same window clipping and kernel indexing as the integer overload, but with a float
            // accumulator.
            int kernelSize = kernel.GetLength(0);
            int kernelSizeCheck = kernel.GetLength(1);
            if (kernelSize != kernelSizeCheck) throw new Exception("[Generic :: Convolve] exception: Can't convolve with a non-square kernel.");
            byte[,] outData = new byte[data.GetLength(0), data.GetLength(1)];
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);
            int kernelRadius = kernel.GetLength(0) / 2;
            int kernelWind;
            float prod;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    int colminus = Math.Max(j - kernelRadius, 0);
                    int colplus = Math.Min(j + kernelRadius, cols - 1);
                    int rowminus = Math.Max(i - kernelRadius, 0);
                    int rowplus = Math.Min(i + kernelRadius, rows - 1);
                    prod = 0f;
                    for (int m = rowminus; m <= rowplus; m++)
                        for (int n = colminus; n <= colplus; n++)
                        {
                            kernelWind = n - j + kernelRadius;
                            int kernelWindD = m - i + kernelRadius;
                            prod += data[m, n] * kernel[kernelWindD, kernelWind];
                        }
                    // The cast truncates toward zero before clamping, so 12.9 becomes 12 and -0.7
                    // becomes 0.
                    outData[i, j] = ValidateIntensityValue((int)prod);
                }
            return outData;
        }
        /// <summary>
        /// Unlike the other overloads, this one pads the table with CreateBorders instead of
        /// clipping the window, so every pixel gets a full window; what the border cells hold is up
        /// to CreateBorders. The output keeps the input size, and its values are clamped whole
        /// numbers in 0..255 stored as floats.
        /// </summary>
        public static float[,] ConvolveEx(float[,] table, float[,] kernel)
        {
            int kernelSize = kernel.GetLength(0);
            int kernelSizeCheck = kernel.GetLength(1);
            if (kernelSize != kernelSizeCheck) throw new Exception("[Generic :: Convolve] exception: Can't convolve with a non-square kernel.");
            int kernelRadius = kernel.GetLength(0) / 2;
            int rows = table.GetLength(0);
            int cols = table.GetLength(1);

            float[,] tableBorders = IxviDor.Atomics.MatrixMath.CreateBorders(table, kernelRadius, kernelRadius);
            float[,] res = new float[rows, cols];

            // m and n walk the bordered table from kernelRadius to rows + kernelRadius - 1 (and
            // likewise for columns). This assumes CreateBorders adds kernelRadius rows and columns
            // on every side. Each result is written back at [m - kernelRadius, n - kernelRadius].
            for (int m = kernelRadius; m < rows + kernelRadius; m++)
                for (int n = kernelRadius; n < cols + kernelRadius; n++)
                {
                    int colLeft = n - kernelRadius;
                    int colRight = n + kernelRadius;
                    int rowTop = m - kernelRadius;
                    int rowBottom = m + kernelRadius;

                    float sum = 0f;
                    for (int i = rowTop; i <= rowBottom; i++)
                    {
                        int iP = 0;
                        for (int j = colLeft; j <= colRight; j++, iP++)
                        {
                            // i - rowTop and iP both run 0..side-1, walking the kernel in step
                            // with the window.
                            sum += tableBorders[i, j] * kernel[i - rowTop, iP];
                        }
                    }
                    res[m - kernelRadius, n - kernelRadius] = ValidateIntensityValue((int)sum);
                }
            return res;
        }
        #endregion
        #region Convolution, CUDAfied
        /// <summary>
        /// Passes the table and kernel straight to Performance.ImageMaths.Convolve, with no
        /// square-kernel check or clamping of its own.
        /// </summary>
        public static float[,] Convolve(float[,] table, float[,] kernel)
        {
            float[,] res = IxviDor.Performance.ImageMaths.Convolve(table, kernel);
            return res;
        }
        #endregion
        #region ConvolveOffset
        /// <summary>
        /// Performs convolution with a float-valued kernel and adds the given offset
        /// to every output element. Output elements are limited by [0..255] interval.
        /// </summary>
        /// <param name="img">2D byte array containing image intensity information</param>
        /// <param name="kernel">2D float array, representing convolution kernel</param>
        /// <returns>Byte array, representing result of convolution.</returns>
        public static byte[,] ConvolveOffset(byte[,] img, float[,] kernel, byte offset)
        {
            // Same clipped window as Convolve. The offset is added after the float sum is
            // truncated and before clamping. With offset 128, a response of -40.6 becomes -40 +
            // 128 = 88; a response of 250.6 with offset 10 becomes 260 and is clamped to 255.
            int kernelSize = kernel.GetLength(0);
            int kernelSizeCheck = kernel.GetLength(1);
            if (kernelSize != kernelSizeCheck) throw new Exception("[Generic :: Convolve] exception: Can't convolve with a non-square kernel.");

            byte[,] outData = new byte[img.GetLength(0), img.GetLength(1)];

            int rows = img.GetLength(0);
            int cols = img.GetLength(1);
            int kernelRadius = kernel.GetLength(0) / 2;
            int kernelWind;
            float prod;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    int colminus = Math.Max(j - kernelRadius, 0);
                    int colplus = Math.Min(j + kernelRadius, cols - 1);
                    int rowminus = Math.Max(i - kernelRadius, 0);
                    int rowplus = Math.Min(i + kernelRadius, rows - 1);
                    prod = 0f;
                    for (int m = rowminus; m <= rowplus; m++)
                        for (int n = colminus; n <= colplus; n++)
                        {
                            kernelWind = n - j + kernelRadius;
                            int kernelWindD = m - i + kernelRadius;
                            prod += img[m, n] * kernel[kernelWindD, kernelWind];
                        }
                    outData[i, j] = ValidateIntensityValue((int)prod + offset);
                }
            return outData;
        }
        /// <summary>
        /// Float variant: the sum is neither truncated nor clamped, so results may be negative or
        /// exceed 255. For example, a sum of -40.5 with offset 128 gives 87.5.
        /// </summary>
        public static float[,] ConvolveOffset(float[,] img, float[,] kernel, byte offset)
        {
            int kernelSize = kernel.GetLength(0);
            int kernelSizeCheck = kernel.GetLength(1);
            if (kernelSize != kernelSizeCheck)
                throw new Exception("[Generic :: Convolve] exception: Can't convolve with a non-square kernel.");

            float[,] res = new float[img.GetLength(0), img.GetLength(1)];

            int rows = img.GetLength(0);
            int cols = img.GetLength(1);
            int kernelRadius = kernel.GetLength(0) / 2;
            int kernelWind;
            float prod;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    int colminus = Math.Max(j - kernelRadius, 0);
                    int colplus = Math.Min(j + kernelRadius, cols - 1);
                    int rowminus = Math.Max(i - kernelRadius, 0);
                    int rowplus = Math.Min(i + kernelRadius, rows - 1);
                    prod = 0f;
                    for (int m = rowminus; m <= rowplus; m++)
                        for (int n = colminus; n <= colplus; n++)
                        {
                            kernelWind = n - j + kernelRadius;
                            int kernelWindD = m - i + kernelRadius;
                            prod += img[m, n] * kernel[kernelWindD, kernelWind];
                        }
                    res[i, j] = prod + offset;
                }
            return res;
        }
        #endregion
        #region Markers
        /// <summary>
        /// Returns bitmap with green circle markers.
        /// </summary>
        /// <param name="img">Source image. Not changed by this method.</param>
        /// <param name="markers">List of circle markers to be drawn.</param>
        /// <returns>Bitmap with green circle markers</returns>
        public static Bitmap SetMarkers(Bitmap img, List<CircleMarker> markers)
        {
            // The Graphics and pen created here are disposed before the copy is returned; the
            // caller owns the returned bitmap.
            Bitmap retImg = new Bitmap(img);
            Graphics g = System.Drawing.Graphics.FromImage(retImg);
            Pen greenPen = new Pen(Color.Green, 1);
            foreach (CircleMarker marker in markers)
            {
                // DrawEllipse takes a bounding box, so the box starts one radius before marker.point
                // and the circle is centred on it.
                int diam = marker.radius * 2;
                g.DrawEllipse(greenPen, marker.point.X - marker.radius, marker.point.Y - marker.radius, diam, diam);
            }
            greenPen.Dispose();
            g.Dispose();
            return retImg;
        }
        /// <summary>
        /// Each cell strictly above t yields one marker of the given radius, in row-major order,
        /// and a cell equal to t is skipped. table[i, j] becomes Point(j, i), so X is the column
        /// and Y the row, matching bitmap coordinates.
        /// </summary>
        public static List<CircleMarker> GetMarkers(float[,] table, float t, int radius)
        {
            int width = table.GetLength(1);
            int height = table.GetLength(0);
            List<CircleMarker> list = new List<CircleMarker>();
            for (int i = 0; i < height; i++)
                for (int j = 0; j < width; j++)
                {
                    if (table[i, j] > t)
                    {
                        CircleMarker marker = new CircleMarker();
                        marker.point = new Point(j, i);
                        marker.radius = radius;
                        list.Add(marker);
                    }
                }
            return list;
        }
        /// <summary>
        /// Same scan and threshold rule as GetMarkers, but returns bare points in row-major order,
        /// with X as the column.
        /// </summary>
        public static List<Point> GetPoints(float[,] table, float t)
        {
            int width = table.GetLength(1);
            int height = table.GetLength(0);
            List<Point> list = new List<Point>();
            for (int i = 0; i < height; i++)
                for (int j = 0; j < width; j++)
                {
                    if (table[i, j] > t)
                    {
                        list.Add(new Point(j, i));
                    }
                }
            return list;
        }
        #endregion
        #region Image adjustment
        /// <summary>
        /// Paints rows start through finish - 1 across the full width of img, changing it in place;
        /// a finish at or below start paints nothing. SetPixel is called once per pixel, so the
        /// rows must lie inside the bitmap.
        /// </summary>
        public static void FillRows(Bitmap img, Color color, int start, int finish)
        {
            int width = img.Width;
            for (int i = start; i < finish; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    img.SetPixel(j, i, color);
                }
            }
        }
        #endregion
    }
}
