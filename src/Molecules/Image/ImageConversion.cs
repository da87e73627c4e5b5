/*
 * Converts System.Drawing bitmaps into gray, hue, saturation, value or single-channel forms,
 * either as new bitmaps or as row-major byte or float tables indexed [row, column], and turns such
 * tables back into gray bitmaps. Every method locks the pixels as 24-bit BGR, copies the locked
 * bytes into a managed array with Marshal.Copy, walks it row by row, skipping the stride padding
 * at the end of each row, and then unlocks. Methods that return or change a bitmap copy the edited
 * array back before unlocking. CreateBmpFromGrayscaleTableNorm and SaveTablesAsBitmaps build on
 * the float table-to-bitmap path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using IxviDor.Atomics;

namespace IxviDor.Molecules.Image
{
    /// <summary>
    /// Stateless helpers; each static method locks and unlocks its own bitmap, so calls need no
    /// particular order.
    /// </summary>
    public class ImageConversion
    {

        /// <summary>
        /// Rewrites the given bitmap in place so each pixel's three channels hold the same weighted
        /// gray value; a null image is ignored and any exception is shown in a message box instead
        /// of being thrown.
        /// </summary>
        public static void ConvertToGrayscale(Bitmap image)
        {
            try
            {
                if (image != null)
                {
                    // gray scale conversion

                    Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
                    // Locking as Format24bppRgb gives three bytes per pixel in blue, green, red
                    // order whatever the bitmap's own format, and ReadWrite lets the edited bytes
                    // reach the bitmap on unlock.
                    BitmapData bitmapData = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

                    // calculate memory length
                    int len = image.Height * bitmapData.Stride;
                    // Stride is rounded up to a four-byte boundary, so a 5-pixel-wide row uses 15
                    // bytes of a 16-byte stride and leaves 1 padding byte.
                    int padding = bitmapData.Stride - image.Width * 3;

                    byte[] data = new byte[len];
                    // Covers the whole buffer, padding included, so the copy back writes exactly
                    // the same span.
                    Marshal.Copy(bitmapData.Scan0, data, 0, len);

                    int gray;
                    int width = image.Width;

                    // The index advances only inside the loop body: 3 bytes per pixel across one
                    // row, then the padding, so each pass of the outer loop handles one row.
                    for (int i = 0; i < data.Length; )
                    {
                        for (int j = 0; j < width; j++, i += 3)
                        {
                            // Bytes are read as blue, green, red, so each coefficient is applied
                            // to the channel matching its name.
                            gray = (int)(data[i] * Const.GRAYSCALE_B_COEFF
                            + data[i + 1] * Const.GRAYSCALE_G_COEFF
                            + data[i + 2] * Const.GRAYSCALE_R_COEFF);

                            data[i + 2] = data[i + 1] = data[i] = (byte)gray;
                        }

                        // Skips the row's padding so the next row starts at the next stride
                        // boundary.
                        i += padding;
                    }

                    // The edits live in the managed copy until this copy back; UnlockBits then
                    // commits them to the bitmap.
                    Marshal.Copy(data, 0, bitmapData.Scan0, len);

                    image.UnlockBits(bitmapData);
                }
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Returns a [height, width] table of weighted gray values without changing the image; if
        /// anything fails after allocation, the message is shown and the partly filled or all-zero
        /// table is still returned.
        /// </summary>
        public static byte[,] ConvertToGrayscaleTable(Bitmap image)
        {
            byte[,] ret = new byte[image.Height, image.Width];

            try
            {
                int Width = image.Width;
                int Height = image.Height;
                // gray scale conversion

                Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
                // ReadOnly is enough because only the table is written.
                BitmapData bitmapData = image.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                // calculate memory length
                int len = image.Height * bitmapData.Stride;
                int padding = bitmapData.Stride - image.Width * 3;

                byte[] data = new byte[len];
                Marshal.Copy(bitmapData.Scan0, data, 0, len);

                int idat = 0;

                for (int i = 0; i < Height; i++)
                {

                    for (int j = 0 ; j < Width; j++)
                    {
                        byte grayTone = (byte)(data[idat] * Const.GRAYSCALE_B_COEFF
                            + data[idat + 1] * Const.GRAYSCALE_G_COEFF
                            + data[idat + 2] * Const.GRAYSCALE_R_COEFF);

                        ret[i, j] = grayTone;
                        idat += 3;
                    }

                    // idat tracks the byte offset separately from the row and column counters, so
                    // the padding must be added here to keep it aligned with row i + 1.
                    idat += padding;
                }

                image.UnlockBits(bitmapData);
            }
            catch (Exception ex)
            {
                // A null image throws before the try when the table is allocated, so it is not
                // caught here.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Same walk as ConvertToGrayscaleTable but keeps the fractional weighted sum as a float
        /// instead of truncating it to a byte.
        /// </summary>
        public static float[,] ConvertToGrayscaleTableFloat(Bitmap image)
        {
            float[,] ret = new float[image.Height, image.Width];

            try
            {
                int Width = image.Width;
                int Height = image.Height;
                // gray scale conversion

                Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
                BitmapData bitmapData = image.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                // calculate memory length
                int len = image.Height * bitmapData.Stride;
                int padding = bitmapData.Stride - image.Width * 3;

                byte[] data = new byte[len];
                Marshal.Copy(bitmapData.Scan0, data, 0, len);

                int idat = 0;

                for (int i = 0; i < Height; i++)
                {

                    for (int j = 0; j < Width; j++)
                    {
                        // No cast here, so the value keeps its fraction.
                        float grayTone = data[idat] * Const.GRAYSCALE_B_COEFF
                            + data[idat + 1] * Const.GRAYSCALE_G_COEFF
                            + data[idat + 2] * Const.GRAYSCALE_R_COEFF;

                        ret[i, j] = grayTone;
                        idat += 3;
                    }

                    idat += padding;
                }

                image.UnlockBits(bitmapData);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }

            return ret;
        }


        /// <summary>
        /// Returns true only when every pixel has equal blue, green and red bytes; it reads without
        /// changing the image and stops at the first colored pixel.
        /// </summary>
        public static bool IsGrayscale(Bitmap image)
        {

            Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
            BitmapData bitmapData = image.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = image.Height * bitmapData.Stride;

            byte[] data = new byte[len];
            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            bool grayScale = true;

            int rgbLen = bitmapData.Width * 3;
            int padding = bitmapData.Stride - rgbLen;

            // i is the start of a row and lineLen the end of its pixel bytes, so the next row
            // starts at lineLen + padding; the loop ends once i reaches the buffer length.
            for (int i = 0, lineLen; i < len; i = lineLen + padding)
            {
                lineLen = i + rgbLen;

                for (int j = i; j < lineLen; j += 3)
                {
                    // One mismatch is enough; the inner break leaves the row, and the check below
                    // leaves the outer loop.
                    if ((data[j] != data[j + 1]) || (data[j] != data[j + 2]))
                    {
                        grayScale = false;
                        break;
                    }
                }

                if (!grayScale) break;
            }

            image.UnlockBits(bitmapData);
            return grayScale;
        }

        /// <summary>
        /// Returns a new bitmap whose gray level encodes each pixel's hue scaled from 0 to 360
        /// degrees down to 0 to 255; the source image is left unchanged.
        /// </summary>
        public static Bitmap GetHue(Bitmap image)
        {
            // All edits go to this copy, which the caller owns and should dispose.
            Bitmap bitmap = new Bitmap(image);

            Rectangle rect = new Rectangle(0, 0, bitmap.Size.Width, bitmap.Size.Height);
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = bitmap.Height * bitmapData.Stride;
            int padding = bitmapData.Stride - bitmapData.Width * 3;

            byte[] data = new byte[len];

            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int max = 0;
            int min = 255;

            int imageHeight = image.Height;
            int imageWidth = image.Width;
            int idat = 0;

            for (int k = 0; k < imageHeight; k++)
            {


                for (int j = 0; j < imageWidth; j++, idat += 3)
                {
                    int B = data[idat];
                    int G = data[idat + 1];
                    int R = data[idat + 2];


                    max = R > G ? R : G;

                    if (B > max)
                        max = B;

                    min = R < G ? R : G;

                    if (B < min)
                        min = B;

                    // Gray pixels (including black and white) have no defined hue and are written
                    // as 0, which also prevents a division by zero in dif.
                    if (max == min)
                    {
                        data[idat + 2] = data[idat + 1] = data[idat] = 0;
                    }
                    else
                    {
                        int hue = 0;


                        // Degrees per unit of channel difference; each sextant below adds an
                        // offset of 0, 120 or 240 degrees depending on which channel is largest.
                        float dif = 60f / (max - min);

                        if (max == R)
                        {
                            // Example R=255, G=128, B=0: max 255, min 0, dif about 0.2353, so 128
                            // * 0.2353 + 360 = 390.1, modulo 360 gives 30 degrees; adding 360
                            // first keeps negative G - B results positive.
                            hue = (int)(((G - B) * dif + 360.0) % 360.0);
                        }
                        else if (max == G)
                        {
                            hue = (int)(((B - R) * dif + 120.0) % 360.0);
                        }
                        else
                        {
                            hue = (int)(((R - G) * dif + 240.0) % 360.0);
                        }

                        // Scales degrees into a byte: 30 * 255 / 360 = 21.25, stored as 21; the
                        // three channels get the same value so the result looks gray.
                        data[idat + 2] = data[idat + 1] = data[idat] = (byte)(hue * (255.0f / 360.0f));
                    }
                }

                idat += padding;
            }
            Marshal.Copy(data, 0, bitmapData.Scan0, len);
            bitmap.UnlockBits(bitmapData);
            return bitmap;
        }

        /// <summary>
        /// Same hue computation as GetHue, but returns a [height, width] byte table and leaves the
        /// image unchanged.
        /// </summary>
        public static byte[,] GetHueTable(Bitmap image)
        {

            int Height = image.Height;
            int Width = image.Width;
            byte[,] hueTable = new byte[Height, Width];

            Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
            BitmapData bitmapData = image.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = image.Height * bitmapData.Stride;

            byte[] data = new byte[len];

            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int max, min;
            int idat = 0;
            int padding = bitmapData.Stride - bitmapData.Width * 3;

            for (int k = 0; k < Height; k++)
            {


                for (int j = 0; j < Width; j++, idat += 3)
                {
                    int B = data[idat];
                    int G = data[idat + 1];
                    int R = data[idat + 2];


                    max = R > G ? R : G;

                    if (B > max)
                        max = B;

                    min = R < G ? R : G;

                    if (B < min)
                        min = B;

                    // A pixel with all channels equal gets hue 0 here, matching GetHue.
                    if (max == min)
                    {
                        hueTable[k, j] = 0;
                    }
                    else
                    {
                        int hue = 0;

                        // function dif = 60 / (max-min)
                        float dif = 60f / (max - min);

                        if(max == R)
                        {
                            hue = (int)(((G - B) * dif + 360.0) % 360.0);
                        }
                        else if(max == G)
                        {
                            hue = (int)(((B - R) * dif + 120.0) % 360.0);
                        }
                        else
                        {
                            hue = (int)(((R - G) * dif + 240.0) % 360.0);
                        }

                        // Example R=0, G=200, B=100: max is G, dif = 60 / 200 = 0.3, hue = 100 *
                        // 0.3 + 120 = 150 degrees, stored as 150 * 255 / 360 = 106.
                        hueTable[k,j] = (byte)(hue * (255.0f / 360.0f));
                    }
                }

                idat += padding;
            }

            image.UnlockBits(bitmapData);
            return hueTable;
        }






        /// <summary>
        /// Returns a new bitmap whose gray level is each pixel's saturation, (max - min) / max
        /// scaled to 0 to 255; the source stays unchanged.
        /// </summary>
        public static Bitmap GetSaturation(Bitmap image)
        {


            Bitmap bitmap = new Bitmap(image);

            Rectangle rect = new Rectangle(0, 0, bitmap.Size.Width, bitmap.Size.Height);
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = bitmap.Height * bitmapData.Stride;

            byte[] data = new byte[len];

            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int max, min;
            int padding = bitmapData.Stride - bitmapData.Width * 3;

            int imageHeight = image.Height;
            int imageWidth = image.Width;

            int idat = 0;

            for(int k = 0; k < imageHeight; k++)
            {

            
                for (int j = 0; j < imageWidth; j++, idat += 3)
                {
                    int B = data[idat];
                    int G = data[idat + 1];
                    int R = data[idat + 2];


                    max = R > G ? R : G;

                    if (B > max)
                        max = B;

                    min = R < G ? R : G;

                    if (B < min)
                        min = B;


                    // Black (max 0) gives 0 so nothing is divided by zero. Example max 200, min
                    // 50: 255 * 150 / 200 = 191.25, stored as 191; any pixel with equal channels
                    // gives 0.
                    byte sat = max != 0 ? (byte)(((float)(255 * (max - min)) / max)) : (byte)0;

                    data[idat + 2] = data[idat + 1] = data[idat] = sat;
                }

                idat += padding;
            }


            Marshal.Copy(data, 0, bitmapData.Scan0, len);
            bitmap.UnlockBits(bitmapData);
            return bitmap;

        }

        /// <summary>
        /// Table form of GetSaturation with the same formula and rounding, returned as [height,
        /// width] bytes.
        /// </summary>
        public static byte[,] GetSaturationTable(Bitmap image)
        {


            int imageHeight = image.Height;
            int imageWidth = image.Width;

            byte[,] saturationTable = new byte[imageHeight, imageWidth];

            Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
            BitmapData bitmapData = image.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = image.Height * bitmapData.Stride;

            byte[] data = new byte[len];

            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int max, min;
            int padding = bitmapData.Stride - bitmapData.Width * 3;

            int idat = 0;

            for (int k = 0; k < imageHeight; k++)
            {


                for (int j = 0; j < imageWidth; j++)
                {
                    int B = data[idat];
                    int G = data[idat + 1];
                    int R = data[idat + 2];


                    max = R > G ? R : G;

                    if (B > max)
                        max = B;

                    min = R < G ? R : G;

                    if (B < min)
                        min = B;


                    // Same guard as in GetSaturation: max 0 yields 0 instead of dividing by zero.
                    byte sat = max != 0 ? (byte)(((float)(255 * (max - min)) / max)) : (byte)0;

                    saturationTable[k,j] = sat;
                    idat += 3;
                }

                idat += padding;
            }


            image.UnlockBits(bitmapData);
            return saturationTable;

        }

        /// <summary>
        /// Returns a new bitmap where each pixel becomes gray at the level of its largest channel,
        /// the value component; the source stays unchanged.
        /// </summary>
        public static Bitmap GetValue(Bitmap image)
        {
            // create new image
            Bitmap bitmap = new Bitmap(image);

            Rectangle rect = new Rectangle(0, 0, bitmap.Size.Width, bitmap.Size.Height);
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = bitmap.Height * bitmapData.Stride;

            byte[] data = new byte[len];

            // copy image bytes into array

            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int max;
            int padding = bitmapData.Stride - bitmapData.Width * 3;
            int k = 0;

            // Padding is added in the row increment, so k lands on the next row's first byte after
            // each row's last pixel.
            for (int row = 0; row < bitmapData.Height; row++, k += padding)
            {
                for (int col = 0; col < bitmapData.Width; col++, k += 3)
                {
                    // Example B=10, G=80, R=200 gives 200 on all three channels.
                    max = Math.Max(data[k], data[k + 1]);
                    max = Math.Max(max, data[k + 2]);

                    data[k + 2] = data[k + 1] = data[k] = (byte)max;
                }
            }


            Marshal.Copy(data, 0, bitmapData.Scan0, len);
            bitmap.UnlockBits(bitmapData);

            return bitmap;
        }

        /// <summary>
        /// Copies one byte channel into a [height, width] table; with the 24-bit BGR layout,
        /// channel 0 is blue, 1 green and 2 red.
        /// </summary>
        public static byte[,] ConvertTo2DTable(Bitmap image, int channel)
        {
            int Width = image.Width;
            int Height = image.Height;
            byte[,] outTable = new byte[Height, Width];

            Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
            BitmapData bitmapData = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = bitmapData.Height * bitmapData.Stride;

            byte[] data = new byte[len];

            // copy image bytes into array
            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int stride = bitmapData.Stride;
            int pad = stride - Width * 3;
            // ch starts at the channel's offset inside the first pixel and then steps through the
            // buffer one pixel at a time.
            int ch = channel;

            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    outTable[i, j] = data[ch];

                    ch += 3;
                }

                // Adding the padding keeps the offset to that channel within the next row's first
                // pixel.
                ch += pad;
            }

            image.UnlockBits(bitmapData);
            return outTable;
        }

        /// <summary>
        /// Float version of ConvertTo2DTable giving the same channel values widened to float.
        /// </summary>
        public static float[,] ConvertTo2DTableFloat(Bitmap image, int channel)
        {
            int Width = image.Width;
            int Height = image.Height;
            float[,] outTable = new float[Height, Width];

            Rectangle rect = new Rectangle(0, 0, image.Size.Width, image.Size.Height);
            BitmapData bitmapData = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = bitmapData.Height * bitmapData.Stride;

            byte[] data = new byte[len];

            // copy image bytes into array
            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int stride = bitmapData.Stride;
            int ch = channel;

            for (int i = 0; i < Height; i++)
            {
                // Row start is recomputed from the stride, which skips the padding just as adding
                // it after each row would.
                ch = i * stride + channel;

                for (int j = 0; j < Width; j++)
                {
                    outTable[i, j] = data[ch];

                    ch += 3;


                }

            }


            image.UnlockBits(bitmapData);
            return outTable;
        }

        /// <summary>
        /// Builds a new gray bitmap from a [height, width] float table, writing each value into all
        /// three channels; the caller owns the bitmap.
        /// </summary>
        public static Bitmap CreateBmpFromGrayscaleTable(float[,] table)
        {
            int Width = table.GetLength(1);
            int Height = table.GetLength(0);

            // The new bitmap has its default format, and locking it as 24-bit below converts to
            // that layout for the write.
            Bitmap bitmap = new Bitmap(Width, Height);

            Rectangle rect = new Rectangle(0, 0, bitmap.Size.Width, bitmap.Size.Height);
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = bitmapData.Height * bitmapData.Stride;

            byte[] data = new byte[len];

            // copy image bytes into array
            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int padding = bitmapData.Stride - Width * 3;

            int idat = 0;

            for (int k = 0; k < Height; k++)
            {


                for (int j = 0; j < Width; j++, idat += 3)
                {
                    // The byte cast truncates the fraction, so 127.9 becomes 127; values are
                    // expected to lie within 0 to 255 already.
                    data[idat + 2] = data[idat + 1] = data[idat] = (byte)table[k,j];

                    
                }

                idat += padding;
            }

            Marshal.Copy(data, 0, bitmapData.Scan0, len);

            bitmap.UnlockBits(bitmapData);

            return bitmap;
        }

        /// <summary>
        /// Rescales a copy of the table with the two MatrixMath calls, multiplying by 255 last, and
        /// turns the result into a gray bitmap through the float overload.
        /// </summary>
        public static Bitmap CreateBmpFromGrayscaleTableNorm(float[,] table)
        {
            // NormalizeSelf receives this clone, so the caller's table is not the one handed to
            // it.
            float[,] tableOut = (float[,])table.Clone();
            IxviDor.Performance.MatrixMath.NormalizeSelf(tableOut);
            tableOut = MatrixMath.Mul(tableOut, 255.0f);

            return CreateBmpFromGrayscaleTable(tableOut);
        }



        /// <summary>
        /// Byte overload of CreateBmpFromGrayscaleTable: values go straight into the three channels
        /// without any cast or rounding.
        /// </summary>
        public static Bitmap CreateBmpFromGrayscaleTable(byte[,] table)
        {
            int Width = table.GetLength(1);
            int Height = table.GetLength(0);

            Bitmap bitmap = new Bitmap(Width, Height);

            Rectangle rect = new Rectangle(0, 0, bitmap.Size.Width, bitmap.Size.Height);
            BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

            // calculate memory length
            int len = bitmapData.Height * bitmapData.Stride;

            byte[] data = new byte[len];

            // copy image bytes into array
            Marshal.Copy(bitmapData.Scan0, data, 0, len);

            int padding = bitmapData.Stride - Width * 3;

            int idat = 0;

            for (int k = 0; k < Height; k++)
            {


                for (int j = 0; j < Width; j++, idat += 3)
                {
                    // The buffer was filled from the bitmap before this loop, so only pixel bytes
                    // are replaced and padding bytes keep what the copy brought in.
                    data[idat + 2] = data[idat + 1] = data[idat] = table[k, j];


                }

                idat += padding;
            }

            Marshal.Copy(data, 0, bitmapData.Scan0, len);

            bitmap.UnlockBits(bitmapData);

            return bitmap;
        }



        /// <summary>
        /// Writes each table as a normalized gray image, naming files by the prefix and the table's
        /// position in the list.
        /// </summary>
        public static void SaveTablesAsBitmaps(List<float[,]> tables, string filePrefix)
        {
            int idx = 0;

            foreach (var table in tables)
            {
                Bitmap bmp = CreateBmpFromGrayscaleTableNorm(table);

                // With prefix "out" the files are out_0.png, out_1.png and so on; an existing file
                // with the same name is overwritten by Save.
                string file = string.Format("{0}_{1}.png", filePrefix, idx);
                bmp.Save(file);
                bmp.Dispose();
                idx++;
            }
        }


        /// <summary>
        /// Shrinks src so its longer side equals maxSide, keeping the aspect ratio, and never
        /// enlarges. When no shrinking is needed the same instance is returned, so the caller must
        /// not dispose it separately from src.
        /// </summary>
        public static Bitmap ResizeReduceOnly(Bitmap src, int maxSide)
        {
            Bitmap outb;

            if (src.Size.Width > maxSide || src.Size.Height > maxSide)
            {
                // The factor comes from the longer side; a square uses the height, which gives the
                // same factor. Example 1000 x 500 with maxSide 400: factor 2.5, giving 400 x 200.
                float resize = src.Size.Width > src.Size.Height ? ((float)src.Size.Width / maxSide) : ((float)src.Size.Height / maxSide);

                int width = (int)(src.Size.Width / resize);
                int height = (int)(src.Size.Height / resize);

                outb = new Bitmap(src, width, height);
            }
            else
                outb = src;

            return outb;
        }
    }
}
