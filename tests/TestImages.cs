using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxviDor.Tests
{
    /// <summary>
    /// Images and folders that the tests make for themselves.
    /// </summary>
    public static class TestImages
    {
        /// <summary>
        /// A 24bpp image filled with one colour.
        /// </summary>
        public static Bitmap Flat(int width, int height, Color color)
        {
            var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp))
                g.Clear(color);
            return bmp;
        }

        /// <summary>
        /// Left half flat at left, right half a checkerboard of the two colours a and b.
        /// </summary>
        public static Bitmap TwoRegions(int width, int height, Color left, Color a, Color b)
        {
            var bmp = Flat(width, height, left);
            for (int y = 0; y < height; y++)
                for (int x = width / 2; x < width; x++)
                    bmp.SetPixel(x, y, (x + y) % 2 == 0 ? a : b);
            return bmp;
        }

        public static Bitmap GrayTwoRegions(int width, int height)
        {
            return TwoRegions(width, height, Gray(60), Gray(140), Gray(220));
        }

        public static Color Gray(int v)
        {
            return Color.FromArgb(v, v, v);
        }

        /// <summary>
        /// A rows x cols table holding value in every cell.
        /// </summary>
        public static T[,] Filled<T>(int rows, int cols, T value)
        {
            var t = new T[rows, cols];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    t[i, j] = value;
            return t;
        }

        /// <summary>
        /// A new empty folder under the system's temporary folder.
        /// </summary>
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ixvidor-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
