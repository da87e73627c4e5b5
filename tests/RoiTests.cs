/*
 * Tests check the region models (Mol: rectangle, ellipse and point-list polygon) and their drawing
 * wrappers (Comp) on small synthetic images. Helpers build rectangles from two corners in any
 * order, normalize corners into bounds, fill a box in a byte image, make an image whose pixels
 * hold their row number, and parse the tab-separated stats string. The geometry tests cover
 * perimeter, area, scaling, translation, handle hit-testing and dragging, border tests, and pixel
 * statistics, including clipping at the image edge and a factor that divides region coordinates
 * into pixel coordinates. The drawing tests paint onto plain bitmaps and read single pixels back
 * to check colours, the cursor-following corner, and that regions with an unset corner draw
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxviDor.Atomics;
using Xunit;
using static IxviDor.Tests.TestImages;
using Comp = IxviDor.Compounds.Image;
using Mol = IxviDor.Molecules.Image;

namespace IxviDor.Tests
{
    /// <summary>
    /// Jobs 9 and 10: region geometry, handles and statistics, and drawing regions.
    /// </summary>
    public class RoiTests
    {
        private static Mol.RectRoi Rect(float x1, float y1, float x2, float y2)
        {
            return new Mol.RectRoi { Corner1 = new PointF(x1, y1), Corner2 = new PointF(x2, y2) };
        }

        private static RectangleF Bounds(PointF c1, PointF c2)
        {
            // Bounds orders the corners, so assertions hold whichever corner a drag or flip has
            // moved.
            return RectangleF.FromLTRB(Math.Min(c1.X, c2.X), Math.Min(c1.Y, c2.Y), Math.Max(c1.X, c2.X), Math.Max(c1.Y, c2.Y));
        }

        /// <summary>
        /// A width x height byte list, row-major, holding inside in the box and 0 elsewhere.
        /// </summary>
        private static byte[] Pixels(int width, int height, Rectangle box, byte inside)
        {
            // Rectangle's Right and Bottom are exclusive, so FromLTRB(7, 3, 34, 22) fills columns
            // 7 to 33 and rows 3 to 21.
            var px = new byte[width * height];
            for (int y = box.Top; y < box.Bottom; y++)
                for (int x = box.Left; x < box.Right; x++)
                    px[y * width + x] = inside;
            return px;
        }

        /// <summary>
        /// A 160 x 120 byte list, row-major, in which each pixel holds its row number.
        /// </summary>
        private static byte[] RowNumbers()
        {
            var px = new byte[160 * 120];
            // Row numbers 0 to 119 fit in a byte. The minimum and maximum of the stats then name
            // the first and last rows a region read.
            for (int i = 0; i < px.Length; i++)
                px[i] = (byte)(i / 160);
            return px;
        }

        /// <summary>
        /// Count, mean, standard deviation, minimum and maximum, read back from the stats string.
        /// </summary>
        private static float[] Figures(Stats stats)
        {
            // Parsing with the invariant culture keeps the decimal point independent of the
            // machine's locale.
            return Array.ConvertAll(stats.GetStatsString().Split('\t'), f => float.Parse(f, System.Globalization.CultureInfo.InvariantCulture));
        }

        #region Job 9: region geometry
        [Fact]
        public void RectangleMeasuresMovesAndAveragesItsPixels()
        {
            // The corners are given in reverse order. The box is 40 x 20, so the perimeter is 120
            // and the area is 800.
            var r = Rect(50, 30, 10, 10);
            Assert.Equal(120f, r.Perimeter);
            Assert.Equal(800f, r.Square);
            r.Scale(0.5f);
            r.Translate(new PointF(1, 2));
            // Scaling by 0.5 gives corners (25, 15) and (5, 5), and the shift (1, 2) then gives
            // (26, 17) and (6, 7).
            Assert.Equal(RectangleF.FromLTRB(6, 7, 26, 17), Bounds(r.Corner1, r.Corner2));
            var clone = (Mol.RectRoi)r.Clone();
            clone.Translate(new PointF(1, 1));
            // Moving the clone leaves r's corner unchanged, so the clone does not share its
            // points.
            Assert.Equal(new PointF(26, 17), r.Corner1);

            // Pixel (x, y) holds x + 10 y: rows 2 to 4 and columns 2 to 5 average 3.5 + 30.
            var bytes = new byte[8 * 6];
            var shorts = new ushort[8 * 6];
            var ints = new int[8 * 6];
            for (int i = 0; i < bytes.Length; i++)
                ints[i] = shorts[i] = bytes[i] = (byte)(i % 8 + 10 * (i / 8));
            var box = Rect(4, 8, 10, 4);
            // The scale argument 2 halves the corners from (4, 8) and (10, 4) to (2, 4) and (5,
            // 2), and both end rows and columns are included.
            Assert.Equal(33.5f, box.CalculateStats(bytes, new Size(8, 6), 2, 1).Mean, 4);
            Assert.Equal(33.5f, box.CalculateStats(shorts, new Size(8, 6), 2, 1).Mean, 4);
            Assert.Equal(33.5f, box.CalculateStats(ints, new Size(8, 6), 2, 1).Mean, 4);
            // Float pixels are rejected with exactly Exception.
            Assert.Throws<Exception>(() => box.CalculateStats(new float[48], new Size(8, 6), 1, 1));
        }

        [Fact]
        public void RectangleStatsTakeOnlyThePixelsReadInsideTheImage()
        {
            var size = new Size(160, 120);
            var bytes = new byte[160 * 120];
            var ints = new int[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
                ints[i] = bytes[i] = 200;
            // The corners -5 to 4 are clipped to pixels 0 to 4, giving 5 x 5 = 25 pixels, all 200,
            // with deviation 0.
            Assert.Equal(new[] { 25f, 200, 0, 200, 200 }, Figures(Rect(-5, -5, 4, 4).CalculateStats(bytes, size, 1, 1)));
            Assert.Equal(new[] { 25f, 200, 0, 200, 200 }, Figures(Rect(-5, -5, 4, 4).CalculateStats(ints, size, 1, 1)));
            // At scale 2 the corners become 20.5 to 29.5 and 10.5 to 19.5, which gives 9 whole
            // pixels on each axis, or 81.
            Assert.Equal(new[] { 81f, 200, 0, 200, 200 }, Figures(Rect(41, 21, 59, 39).CalculateStats(bytes, size, 2, 1)));
            // 10.6 to 20.4 covers pixels 11 to 20, which is 10 per axis, or 100.
            Assert.Equal(new[] { 100f, 200, 0, 200, 200 }, Figures(Rect(10.6f, 10.6f, 20.4f, 20.4f).CalculateStats(bytes, size, 1, 1)));
            // Only columns 155 to 159 lie inside the 160-pixel-wide image, giving 5 columns x 10
            // rows = 50.
            Assert.Equal(new[] { 50f, 200, 0, 200, 200 }, Figures(Rect(155, 10, 164, 19).CalculateStats(bytes, size, 1, 1)));
        }

        [Fact]
        public void RectangleBorderPointsLieWithinEpsOfAnEdge()
        {
            var r = Rect(10, 10, 50, 30);
            // Eps is 2. (30, 11) is 1 from the top edge and (49, 25) is 1 from the right edge. (9,
            // 9) lies just outside a corner but still counts, while the centre and a point 3 below
            // the bottom do not.
            Assert.True(r.IsBorderPoint(new PointF(30, 11), 2));
            Assert.True(r.IsBorderPoint(new PointF(49, 25), 2));
            Assert.True(r.IsBorderPoint(new PointF(9, 9), 2));
            Assert.False(r.IsBorderPoint(new PointF(30, 20), 2));
            Assert.False(r.IsBorderPoint(new PointF(30, 33), 2));
        }

        public static IEnumerable<object[]> Handles()
        {
            // Handle, a point on it, the drag, and the bounds of (10, 10)-(50, 30) after the drag.
            yield return new object[] { BoundingRectPoint.TopLeft, 11, 9, 2, 3, 12, 13, 50, 30 };
            yield return new object[] { BoundingRectPoint.TopRight, 49, 11, 2, 3, 10, 13, 52, 30 };
            yield return new object[] { BoundingRectPoint.BottomLeft, 10, 31, 2, 3, 12, 10, 50, 33 };
            yield return new object[] { BoundingRectPoint.BottomRight, 51, 29, 2, 3, 10, 10, 52, 33 };
            // A side handle dragged on a slant moves its own edge only.
            yield return new object[] { BoundingRectPoint.Top, 30, 10, 3, -4, 10, 6, 50, 30 };
            yield return new object[] { BoundingRectPoint.Bottom, 31, 30, -2, 4, 10, 10, 50, 34 };
            yield return new object[] { BoundingRectPoint.Left, 10, 21, -4, 5, 6, 10, 50, 30 };
            yield return new object[] { BoundingRectPoint.Right, 50, 20, 4, -3, 10, 10, 54, 30 };
        }

        [Theory]
        [MemberData(nameof(Handles))]
        public void EachHandleIsFoundAndDraggingItMovesItsEdges(BoundingRectPoint handle, float x, float y, float dx, float dy,
            float left, float top, float right, float bottom)
        {
            var expected = RectangleF.FromLTRB(left, top, right, bottom);
            var rect = Rect(10, 10, 50, 30);
            // Each test point lies within the tolerance of 3 of its handle. The ellipse has its
            // corners swapped, so a handle is found by position, not by which corner field holds
            // it.
            Assert.Equal(handle, rect.CheckRoiNodeSelection(new PointF(x, y), 3));
            rect.Resize(new PointF(dx, dy), handle, 3);
            Assert.Equal(expected, Bounds(rect.Corner1, rect.Corner2));

            var ellipse = new Mol.CircleRoi { Corner1 = new PointF(50, 10), Corner2 = new PointF(10, 30) };
            Assert.Equal(handle, ellipse.CheckRoiNodeSelection(new PointF(x, y), 3));
            ellipse.Resize(new PointF(dx, dy), handle, 3);
            Assert.Equal(expected, Bounds(ellipse.Corner1, ellipse.Corner2));
        }

        [Fact]
        public void PointsAwayFromTheHandlesSelectNone()
        {
            var rect = Rect(10, 10, 50, 30);
            // (20, 10) lies on the top edge but is 10 from its middle and from the corners, and
            // the centre is not a handle.
            Assert.Equal(BoundingRectPoint.None, rect.CheckRoiNodeSelection(new PointF(20, 10), 3));
            Assert.Equal(BoundingRectPoint.None, rect.CheckRoiNodeSelection(new PointF(30, 20), 3));
            Assert.Equal(BoundingRectPoint.None, new Mol.CircleRoi { Corner1 = new PointF(10, 10), Corner2 = new PointF(50, 30) }
                .CheckRoiNodeSelection(new PointF(70, 70), 3));
        }

        [Fact]
        public void EllipseMeasuresItsBorderAndAveragesTheBytesOrShortsInside()
        {
            var wide = new Mol.CircleRoi { Corner1 = new PointF(10, 6), Corner2 = new PointF(30, 18) };
            // The semi-axes are 10 and 6, so the area is pi * 10 * 6.
            Assert.Equal(Math.PI * 60, wide.Square, 3);
            var circle = new Mol.CircleRoi { Corner1 = new PointF(0, 0), Corner2 = new PointF(10, 10) };
            Assert.Equal(2 * Math.PI * 5, circle.Perimeter, 0);

            var px = Pixels(40, 24, Rectangle.FromLTRB(7, 3, 34, 22), 100);
            // The one dark pixel at the centre of the ellipse pulls the mean just below 100. Since
            // the mean stays near 100, no zero pixel from outside the box was read.
            px[12 * 40 + 20] = 40;
            var stats = wide.CalculateStats(px, new Size(40, 24), 1, 2);
            Assert.InRange(stats.Mean, 99f, 99.95f);
            var scaled = new Mol.CircleRoi { Corner1 = new PointF(20, 12), Corner2 = new PointF(60, 36) };
            // Doubled corners at scale 2 reach the same pixels and so give the same mean.
            Assert.Equal(stats.Mean, scaled.CalculateStats(px, new Size(40, 24), 2, 2).Mean);
            // A transposed image and ellipse check the tall case and ushort pixels.
            var shorts = Array.ConvertAll(Pixels(24, 40, Rectangle.FromLTRB(3, 7, 22, 34), 100), b => (ushort)b);
            var tall = new Mol.CircleRoi { Corner1 = new PointF(6, 10), Corner2 = new PointF(18, 30) };
            Assert.Equal(100f, tall.CalculateStats(shorts, new Size(24, 40), 1, 2).Mean);
            // The unset first corner leaves the ellipse spanning (0, 0) to (5, 5), all in the zero
            // area outside the box.
            Assert.Equal(0f, new Mol.CircleRoi { Corner2 = new PointF(5, 5) }.CalculateStats(px, new Size(40, 24), 1, 2).Mean);

            var rows = Figures(new Mol.CircleRoi { Corner1 = new PointF(60, 10), Corner2 = new PointF(100, 50) }
                .CalculateStats(RowNumbers(), new Size(160, 120), 1, 1));
            // The circle's centre row is 30 and its radius is 20, so it reads rows 10 to 50, and
            // their mean is 30 by symmetry.
            Assert.Equal(new[] { 30f, 10, 50 }, new[] { rows[1], rows[3], rows[4] });
            // An ellipse with no width has no border to cross, so no row reads a pixel.
            Assert.Equal(0f, Figures(new Mol.CircleRoi { Corner1 = new PointF(50, 10), Corner2 = new PointF(50, 30) }
                .CalculateStats(RowNumbers(), new Size(160, 120), 1, 1))[0]);
        }

        [Fact]
        public void EllipseBorderPointsLieOnTheCurveForWideAndTallEllipses()
        {
            var wide = new Mol.CircleRoi { Corner1 = new PointF(0, 0), Corner2 = new PointF(40, 20) };
            var tall = new Mol.CircleRoi { Corner1 = new PointF(0, 0), Corner2 = new PointF(20, 40) };
            // Points on the curve at 0, 45 and 90 degrees, and points inside and outside it.
            foreach (var t in new[] { 0, Math.PI / 4, Math.PI / 2 })
            {
                // Points from the parametric curve, with the centre plus the semi-axes times cos
                // and sin, are border points for both shapes at eps 1.
                Assert.True(wide.IsBorderPoint(new PointF(20 + 20 * (float)Math.Cos(t), 10 + 10 * (float)Math.Sin(t)), 1));
                Assert.True(tall.IsBorderPoint(new PointF(10 + 10 * (float)Math.Cos(t), 20 + 20 * (float)Math.Sin(t)), 1));
            }
            // The whole-number point (20, 1) is 1 below the top of the curve at (20, 0), within
            // eps 1.5.
            Assert.True(wide.IsBorderPoint(new Point(20, 1), 1.5f));
            Assert.False(wide.IsBorderPoint(new PointF(20, 10), 1));
            // (20, 4) is 4 inside the top of the curve, and (0, 0) is a bounding-box corner well
            // off the curve.
            Assert.False(wide.IsBorderPoint(new PointF(20, 4), 1));
            Assert.False(wide.IsBorderPoint(new PointF(0, 0), 1));
            Assert.False(tall.IsBorderPoint(new PointF(10, 3), 1));
            Assert.False(tall.IsBorderPoint(new PointF(16, 20), 1));
            // That same corner does count as a point of the bounding rectangle.
            Assert.True(tall.IsBoundingRectPoint(new PointF(0, 0), 1));
        }

        [Fact]
        public void PolygonMeasuresSelectsDragsFlipsAndAveragesItsPixels()
        {
            var poly = new Mol.FlexibleRoi();
            poly.Points.AddRange(new[] { new PointF(2, 2), new PointF(8, 2), new PointF(8, 6) });
            // The legs are 6 and 4 and the closing edge is sqrt(36 + 16). The edge back to the
            // first point is counted even while the region is open.
            Assert.Equal(6 + 4 + (float)Math.Sqrt(52), poly.Perimeter, 4);
            // Half of 6 x 4 is 12.
            Assert.Equal(12f, poly.Square);
            Assert.False(poly.IsClosed);
            poly.CloseRegion();
            Assert.True(poly.IsClosed);
            Assert.True(((Mol.FlexibleRoi)poly.Clone()).IsClosed);

            Assert.True(poly.IsBorderPoint(new PointF(5, 2.5f), 1));
            // The edge from (8, 6) back to (2, 2) runs at a slope of 4/6, so at x = 5 it passes y
            // = 4.
            Assert.True(poly.IsBorderPoint(new PointF(5, 4), 1));
            // (7, 3.5) lies exactly 1 from the edge x = 8 and still fails at eps 1.
            Assert.False(poly.IsBorderPoint(new PointF(7, 3.5f), 1));

            Assert.Equal(BoundingRectPoint.Undefined, poly.CheckRoiNodeSelection(new PointF(5, 5), 1));
            // (8.5, 6.5) lies within 1 of the vertex (8, 6), which CheckRoiNodeSelection then
            // picks.
            Assert.Equal(BoundingRectPoint.CenterCenter, poly.CheckRoiNodeSelection(new PointF(8.5f, 6.5f), 1));
            poly.Resize(new PointF(2, 1), BoundingRectPoint.None, 1);
            poly.Resize(new PointF(0, 1), BoundingRectPoint.None, 1);
            // Both drags move the picked vertex, (8, 6) + (2, 1) + (0, 1), so the pick holds
            // across calls.
            Assert.Equal(new PointF(10, 8), poly.Points[2]);

            poly.Flip(Orientation.Horizontal);
            // The bounds run from x = 2 to 10, so a horizontal flip maps x to 12 - x.
            Assert.Equal(new List<PointF> { new PointF(10, 2), new PointF(4, 2), new PointF(2, 8) }, poly.Points);
            poly.Flip(Orientation.Vertical);
            // The bounds run from y = 2 to 8, so a vertical flip maps y to 10 - y.
            Assert.Equal(new List<PointF> { new PointF(10, 8), new PointF(4, 8), new PointF(2, 2) }, poly.Points);
            poly.Resize(new PointF(5, 5), BoundingRectPoint.None, 1);
            Assert.Equal(new PointF(2, 2), poly.Points[2]);

            poly.Translate(new PointF(1, 1));
            poly.Scale(2);
            // (10, 8) shifted by (1, 1) and then doubled gives (22, 18).
            Assert.Equal(new PointF(22, 18), poly.Points[0]);

            var square = new Mol.FlexibleRoi();
            square.Points.AddRange(new[] { new PointF(10, 10), new PointF(30, 10), new PointF(30, 24), new PointF(10, 24) });
            var px = Pixels(20, 16, Rectangle.FromLTRB(5, 5, 16, 13), 100);
            // At scale 2 the square covers 5 to 15 by 5 to 12, inside the filled box, so no zero
            // pixel is read.
            Assert.Equal(100f, square.CalculateStats(px, new Size(20, 16), 2, 1).Mean);
            Assert.Equal(100f, square.CalculateStats(Array.ConvertAll(px, b => (ushort)b), new Size(20, 16), 2, 1).Mean);
        }

        [Fact]
        public void PolygonStatsTakeEveryRowOfThePolygonAndNoRowPastTheImage()
        {
            var size = new Size(160, 120);
            var square = new Mol.FlexibleRoi();
            square.Points.AddRange(new[] { new PointF(10, 10), new PointF(30, 10), new PointF(30, 30), new PointF(10, 30) });
            // 21 rows x 21 columns = 441 pixels, with rows 10 to 30 and mean 20. The deviation at
            // index 2 is left out.
            Assert.Equal(new[] { 441f, 20, 10, 30 }, Figures(square.CalculateStats(RowNumbers(), size, 1, 1)).Where((f, i) => i != 2));

            var triangle = new Mol.FlexibleRoi();
            triangle.Points.AddRange(new[] { new PointF(20, 60), new PointF(80, 60), new PointF(20, 110) });
            // The maximum of 110 shows the row of the lowest vertex is read.
            Assert.Equal(110f, Figures(triangle.CalculateStats(RowNumbers(), size, 1, 1))[4]);

            var bottom = new Mol.FlexibleRoi();
            bottom.Points.AddRange(new[] { new PointF(10, 100), new PointF(30, 100), new PointF(30, 119), new PointF(10, 119) });
            // Row 119 is the last row of the 120-row image, and it is read.
            Assert.Equal(119f, Figures(bottom.CalculateStats(RowNumbers(), size, 1, 1))[4]);
            // Row 120 lies below the image: the rows above it are read, and nothing else.
            var below = new Mol.FlexibleRoi();
            below.Points.AddRange(new[] { new PointF(10, 100), new PointF(30, 100), new PointF(30, 120), new PointF(10, 120) });
            // 20 rows (100 to 119) x 21 columns = 420 pixels.
            Assert.Equal(new[] { 420f, 100, 119 }, Figures(below.CalculateStats(RowNumbers(), size, 1, 1)).Where((f, i) => i == 0 || i > 2));
        }
        #endregion

        #region Job 10: draw regions of interest
        private static Bitmap Canvas()
        {
            // A white 80 x 60 canvas on which drawn colours stand out.
            return Flat(80, 60, Color.White);
        }

        [Fact]
        public void RectangleDrawsItsFrameInTheStateColourAndFollowsTheCursor()
        {
            var mol = Rect(10, 10, 50, 40);
            // The second colour is used while the region is unselected and the first once it is
            // selected.
            var roi = new Comp.RectRoi(mol, Color.Red, Color.Blue);
            var bmp = Canvas();
            using (var g = Graphics.FromImage(bmp))
                roi.Draw(g);
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(10, 15).ToArgb());
            // (20, 14) is inside the frame and stays white, so the rectangle is not filled.
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(20, 14).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(60, 15).ToArgb());

            var copy = (Comp.RectRoi)roi.Clone();
            roi.Select();
            bmp = Canvas();
            using (var g = Graphics.FromImage(bmp))
                roi.Draw(g, new Point(60, 50));
            // Drawing with a cursor point moves Corner2 to the cursor, which shifts the right edge
            // to x = 60.
            Assert.Equal(new PointF(60, 50), mol.Corner2);
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(60, 15).ToArgb());
            // The handle box around the top-left corner.
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(7, 12).ToArgb());
            Assert.Equal(new PointF(50, 40), ((Mol.RectRoi)copy.Roi).Corner2);

            // A region with a corner still unset draws nothing, not even its name.
            foreach (var unset in new[] { new Mol.RectRoi(), new Mol.RectRoi { Corner1 = new PointF(30, 30) } })
            {
                bmp = Canvas();
                using (var g = Graphics.FromImage(bmp))
                    new Comp.RectRoi(unset, Color.Red, Color.Blue).Draw(g);
                for (int y = 0; y < 60; y++)
                    for (int x = 0; x < 80; x++)
                        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(x, y).ToArgb());
            }
        }

        [Fact]
        public void EllipseDrawsOnItsCurveAndNothingWhileACornerIsUnset()
        {
            var mol = new Mol.CircleRoi { Corner1 = new PointF(10, 10), Corner2 = new PointF(50, 40) };
            var roi = new Comp.CircleRoi(mol, Color.Red, Color.Blue);
            var bmp = Canvas();
            using (var g = Graphics.FromImage(bmp))
                roi.Draw(g);
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(10, 25).ToArgb());
            // (11, 11) lies inside the bounding box but off the curve, so no box is drawn while
            // the ellipse is unselected.
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(11, 11).ToArgb());

            roi.Select();
            bmp = Canvas();
            using (var g = Graphics.FromImage(bmp))
                roi.Draw(g, new Point(70, 40));
            // With Corner2 at the cursor, the rightmost point of the ellipse is (70, 25).
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(70, 25).ToArgb());
            // The handle box around the top-left corner of the bounding box.
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(7, 10).ToArgb());

            var unset = new Comp.CircleRoi(new Mol.CircleRoi { Corner2 = new PointF(5, 5) }, Color.Red, Color.Blue);
            bmp = Canvas();
            using (var g = Graphics.FromImage(bmp))
                unset.Draw(g);
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void PolygonDrawsItsEdgesAndAPreviewLineToTheCursor()
        {
            var mol = new Mol.FlexibleRoi();
            mol.Points.AddRange(new[] { new PointF(10, 10), new PointF(50, 10), new PointF(50, 40) });
            var roi = new Comp.FlexibleRoi(mol, Color.Red, Color.Blue);
            var bmp = Canvas();
            using (var g = Graphics.FromImage(bmp))
                roi.Draw(g, new Point(10, 40));
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(30, 10).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(50, 25).ToArgb());
            // While the region is open, a line runs from the last point (50, 40) to the cursor
            // (10, 40).
            Assert.NotEqual(Color.White.ToArgb(), bmp.GetPixel(30, 40).ToArgb());
            // The closing edge from (10, 10) to (50, 40) passes (14, 13). It is white here because
            // the open polygon draws no closing edge.
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(14, 13).ToArgb());

            mol.CloseRegion();
            roi.Select();
            var copy = (Comp.FlexibleRoi)roi.Clone();
            bmp = Canvas();
            using (var g = Graphics.FromImage(bmp))
                roi.Draw(g, new Point(10, 40));
            // The closing edge from the last point back to the first, and no preview line.
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(14, 13).ToArgb());
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(30, 40).ToArgb());
            Assert.Equal(3, ((Mol.FlexibleRoi)copy.Roi).Points.Count);

            // The vertex picked on the model gets a white ring.
            mol.CheckRoiNodeSelection(new PointF(51, 41), 2);
            bmp = Flat(80, 60, Color.Black);
            using (var g = Graphics.FromImage(bmp))
                roi.Draw(g);
            Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(53, 40).ToArgb());
        }
        #endregion
    }
}
