/*
 * Pixel-wise operations on bitmaps. LogicalOR merges two images by taking the larger byte of each
 * colour channel. Dilate and Erode treat one grey level as black and another as white and apply a
 * 3x3 rule on a grayscale table; their Bitmap overloads convert to and from that table.
 */
using System;
using System.Drawing;

namespace IxviDor.Molecules.Image
{
    public class ImageMaths
    {
        #region Logical ops
        /// <summary>
        /// Both bitmaps are locked as 24bpp RGB with src1's rectangle, so src2 must be at least as
        /// large as src1. Each byte becomes the larger of the two, channel by channel: pixels (10,
        /// 200, 30) and (50, 100, 30) give (50, 200, 30). For black-and-white images white
        /// therefore wins, as in a logical OR.
        /// </summary>
        public static Bitmap LogicalOR(Bitmap src1, Bitmap src2)
        {
            Bitmap res = new Bitmap(src1);
            System.Drawing.Rectangle rect = new Rectangle(0, 0, src1.Size.Width, src1.Size.Height);
            System.Drawing.Imaging.BitmapData bData1 = res.LockBits(rect,
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            System.Drawing.Imaging.BitmapData bData2 = src2.LockBits(rect,
                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Both buffers are sized from bData1's stride. Rows are padded to 4 bytes, so a width
            // of 10 gives 30 bytes padded to 32. A wider src2 has longer rows, so its rows are
            // copied one by one from its own stride.
            int bLength = res.Height * bData1.Stride;
            byte[] bytes1 = new byte[bLength];
            byte[] bytes2 = new byte[bLength];

            System.Runtime.InteropServices.Marshal.Copy(bData1.Scan0, bytes1, 0, bLength);
            for (int y = 0; y < res.Height; y++)
                System.Runtime.InteropServices.Marshal.Copy(bData2.Scan0 + y * bData2.Stride, bytes2, y * bData1.Stride, bData1.Stride);

            for (int i = 0; i < bLength; i++)
            {
                bytes1[i] = Math.Max(bytes1[i], bytes2[i]);
            }

            // The merged bytes are written back into res before both locks are released. src1 and
            // src2 themselves are not changed.
            System.Runtime.InteropServices.Marshal.Copy(bytes1, 0, bData1.Scan0, bLength);
            res.UnlockBits(bData1);
            src2.UnlockBits(bData2);

            return res;
        }
        #endregion
        #region Morphological ops
        /// <summary>
        /// The grayscale values of src are compared with whiteLvl and blackLvl exactly, so only
        /// pixels of exactly blackLvl count as black.
        /// </summary>
        public static Bitmap Dilate(Bitmap src, byte whiteLvl, byte blackLvl)
        {
            byte[,] inData = ImageConversion.ConvertToGrayscaleTable(src);
            byte[,] outData = Dilate(inData, whiteLvl, blackLvl);
            return ImageConversion.CreateBmpFromGrayscaleTable(outData);
        }

        #region Dilate under table-bitmap duality.
        /// <summary>
        /// Grows black regions: an inner pixel becomes blackLvl if it or any of its eight
        /// neighbours equals blackLvl, otherwise whiteLvl. A single black pixel at (2, 2) of a 5x5
        /// table turns the 3x3 block (1..3, 1..3) black. Grey values that match neither level
        /// become whiteLvl.
        /// </summary>
        public static byte[,] Dilate(byte[,] table, byte whiteLvl, byte blackLvl)
        {
            int width = table.GetLength(1);
            int height = table.GetLength(0);
            byte[,] outData = new byte[height, width];

            for (int i = 1; i < height - 1; i++)
            {
                outData[i, 0] = whiteLvl;
                for (int j = 1; j < width - 1; j++)
                {
                    if (table[i - 1, j - 1] == blackLvl || table[i - 1, j] == blackLvl ||
                        table[i - 1, j + 1] == blackLvl || table[i, j - 1] == blackLvl ||
                        table[i, j] == blackLvl || table[i, j + 1] == blackLvl ||
                        table[i + 1, j - 1] == blackLvl || table[i + 1, j] == blackLvl ||
                        table[i + 1, j + 1] == blackLvl)
                    {
                        outData[i, j] = blackLvl;
                    }
                    else
                    {
                        outData[i, j] = whiteLvl;
                    }
                }
                outData[i, width - 1] = whiteLvl;
            }

            // The one-pixel frame is always set to whiteLvl, so black never reaches the image
            // edge, whatever the input held there.
            for (int i = 0; i < width; i++)
            {
                outData[0, i] = whiteLvl;
                outData[height - 1, i] = whiteLvl;
            }

            for (int i = 1; i < height - 1; i++)
            {
                outData[i, 0] = whiteLvl;
                outData[i, width - 1] = whiteLvl;
            }

            return outData;
        }
        #endregion

        /// <summary>
        /// Bitmap wrapper for the table Erode below, with the same exact comparison against
        /// blackLvl.
        /// </summary>
        public static Bitmap Erode(Bitmap src, byte whiteLvl, byte blackLvl)
        {
            byte[,] inData = ImageConversion.ConvertToGrayscaleTable(src);
            byte[,] outData = Erode(inData, whiteLvl, blackLvl);
            return ImageConversion.CreateBmpFromGrayscaleTable(outData);
        }

        #region Erode under table-bitmap duality.
        /// <summary>
        /// A pixel becomes blackLvl only if it and all eight neighbours equal blackLvl exactly.
        /// Everything else, including the frame, becomes whiteLvl.
        /// </summary>
        public static byte[,] Erode(byte[,] table, byte whiteLvl, byte blackLvl)
        {
            int width = table.GetLength(1);
            int height = table.GetLength(0);
            byte[,] outData = new byte[height, width];

            // A single black pixel, or a line one pixel thick, has a white neighbour and vanishes;
            // a 3x3 black block shrinks to its centre pixel.
            for (int i = 1; i < height - 1; i++)
            {
                for (int j = 1; j < width - 1; j++)
                {
                    if (table[i, j] == blackLvl &&
                        table[i - 1, j - 1] == blackLvl &&
                        table[i - 1, j] == blackLvl &&
                        table[i - 1, j + 1] == blackLvl &&
                        table[i, j - 1] == blackLvl &&
                        table[i, j + 1] == blackLvl &&
                        table[i + 1, j - 1] == blackLvl &&
                        table[i + 1, j] == blackLvl &&
                        table[i + 1, j + 1] == blackLvl)
                        outData[i, j] = blackLvl;
                    else
                        outData[i, j] = whiteLvl;
                }
            }

            // As in Dilate, the frame is forced to whiteLvl after the inner pass.
            for (int i = 0; i < width; i++)
            {
                outData[0, i] = whiteLvl;
                outData[height - 1, i] = whiteLvl;
            }

            for (int i = 1; i < height - 1; i++)
            {
                outData[i, 0] = whiteLvl;
                outData[i, width - 1] = whiteLvl;
            }

            return outData;
        }
        #endregion
        #endregion
    }
}
