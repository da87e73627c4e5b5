/*
 * Models an ellipse by two opposite corners of its bounding box. Perimeter and area come from the
 * half-axes, and edits scale, translate or resize those corners. Hit tests either check the
 * ellipse border or pass the corners to a temporary RectRoi, so handles sit on the bounding box.
 * CalculateStats scans the region row by row in image coordinates and collects the pixel values
 * between each row's border hits.
 */
using System;
using System.Drawing;

namespace IxviDor.Molecules.Image
{
	public class CircleRoi : RegionOfInterest
	{
		private PointF corner1;
		public PointF Corner1 {
			get { return corner1; }
			set { corner1 = value; }
		}

		private PointF corner2;
		public PointF Corner2
		{
			get { return corner2; }
			set { corner2 = value; }
		}

		public override float Perimeter {
			get {
				// Math.Log(2, π/2) gives an exponent s of about 1.535. The result 4(rX^s +
				// rY^s)^(1/s) is 2πr exactly when rX = rY = r, because 2^(1/s) = π/2, and it is
				// 4·rX when rY is 0.
				float pow = (float)Math.Log (2, Math.PI / 2);
				float rX = (float)(Math.Abs(Corner1.X - Corner2.X) * 0.5);
				float rY =  (float)(Math.Abs (Corner1.Y - Corner2.Y) * 0.5);
				float p = (float)(Math.Pow (rX, pow) + Math.Pow (rY, pow));
				p = (float)(Math.Pow (p, 1.0 / pow));
				return p * 4;
			}
		}

		public override float Square {
			get {
				float rX = (float)(Math.Abs (Corner1.X - Corner2.X) * 0.5);
				float rY =  (float)(Math.Abs (Corner1.Y - Corner2.Y) * 0.5);
				// This is the ellipse area π·rX·rY. Corners (0,0) and (20,10) give π·10·5, about
				// 157.1.
				return (float)(Math.PI * rX * rY);
			}
		}

		public CircleRoi ()
		{
		}

		public CircleRoi (CircleRoi roi)
		{
			Corner1 = new PointF (roi.Corner1.X, roi.Corner1.Y);
			Corner2 = new PointF (roi.Corner2.X, roi.Corner2.Y);
		}

		public override RegionOfInterest Clone() {
			return new CircleRoi (this);
		}

		public override void Resize (PointF diff, IxviDor.Atomics.BoundingRectPoint dir, float eps)
		{
			RectangleF r = new Rectangle ();
			r.X = Corner1.X < Corner2.X ? Corner1.X : Corner2.X;
			r.Y = Corner1.Y < Corner2.Y ? Corner1.Y : Corner2.Y;
			r.Width = Math.Abs (Corner1.X - Corner2.X);
			r.Height = Math.Abs (Corner1.Y - Corner2.Y);
			
			// The inherited Resize overload adjusts the normalised rectangle r from diff and dir.
			Resize (ref r, diff, dir);
			
			// Corners ordered top-left to bottom-right are kept that way. Any other arrangement,
			// including equal coordinates, is stored as bottom-left and top-right.
			if (Corner1.X < Corner2.X && Corner1.Y < Corner2.Y) {
				PointF c1 = new PointF (r.X, r.Y);
				PointF c2 = new PointF (r.Right, r.Bottom);
				Corner1 = c1;
				Corner2 = c2;
			} else {
				PointF c1 = new PointF (r.X, r.Bottom);
				PointF c2 = new PointF (r.Right, r.Y);
				Corner1 = c1;
				Corner2 = c2;
			}
		}
		
		public override void Scale (float factor)
		{
			PointF c1 = new PointF (Corner1.X * factor, Corner1.Y * factor);
			Corner1 = c1;
			PointF c2 = new PointF (Corner2.X * factor, Corner2.Y * factor);
			Corner2 = c2;
		}

		public override void Translate (PointF vector)
		{
			PointF c1 = new PointF (Corner1.X + vector.X, Corner1.Y + vector.Y);
			Corner1 = c1;
			PointF c2 = new PointF (Corner2.X + vector.X, Corner2.Y + vector.Y);
			Corner2 = c2;
		}

		public override bool IsBorderPoint (PointF point, float eps)
		{
			RectangleF r = new Rectangle ();
			r.X = Corner1.X < Corner2.X ? Corner1.X : Corner2.X;
			r.Y = Corner1.Y < Corner2.Y ? Corner1.Y : Corner2.Y;
			r.Width = Math.Abs (Corner1.X - Corner2.X);
			r.Height = Math.Abs (Corner1.Y - Corner2.Y);

			// A wider box uses the horizontal ellipse check. Equal width and height uses the
			// vertical one.
			if (r.Width > r.Height) {
				return IxviDor.Atomics.StructMath.CheckEllipseBorderHorizontal (r, point, eps);
			} else 
				return IxviDor.Atomics.StructMath.CheckEllipseBorderVertical (r, point, eps);
		}
		public bool IsBorderPoint (Point point, float eps)
		{
			RectangleF r = new Rectangle ();
			r.X = Corner1.X < Corner2.X ? Corner1.X : Corner2.X;
			r.Y = Corner1.Y < Corner2.Y ? Corner1.Y : Corner2.Y;
			r.Width = Math.Abs (Corner1.X - Corner2.X);
			r.Height = Math.Abs (Corner1.Y - Corner2.Y);
			
			if (r.Width > r.Height) {
				return IxviDor.Atomics.StructMath.CheckEllipseBorderHorizontal (r, point, eps);
			} else 
				return IxviDor.Atomics.StructMath.CheckEllipseBorderVertical (r, point, eps);
		}

		public bool IsBoundingRectPoint (PointF point, float eps)
		{
			// A rectangle model with the same corners answers the test, so hits count on the
			// bounding box, not the ellipse.
			RectRoi r = new RectRoi ();
			r.Corner1 = Corner1;
			r.Corner2 = Corner2;
			return r.IsBorderPoint (point, eps);
		}
		
		public override IxviDor.Atomics.BoundingRectPoint CheckRoiNodeSelection (PointF point, float eps)
		{
			RectRoi r = new RectRoi ();
			r.Corner1 = Corner1;
			r.Corner2 = Corner2;
			return r.CheckRoiNodeSelection (point, eps);
		}
		
		public override IxviDor.Atomics.Stats CalculateStats (System.Collections.IList pixels, Size size, float scale, float eps) {
			// A corner at (0,0) counts as unset and yields empty Stats.
			if (Corner1 == PointF.Empty || Corner2 == PointF.Empty) {
				return new IxviDor.Atomics.Stats ();
			}
			
			// Dividing by scale converts display coordinates to image pixels: with scale 2, a
			// corner at (100,40) becomes (50,20).
			CircleRoi scaledRoi = new CircleRoi ();
			scaledRoi.Corner1 = new PointF (Corner1.X / scale, Corner1.Y / scale);
			scaledRoi.Corner2 = new PointF (Corner2.X / scale, Corner2.Y / scale);
			
			float fromY = scaledRoi.Corner1.Y > scaledRoi.Corner2.Y ? scaledRoi.Corner2.Y : scaledRoi.Corner1.Y;
			float toY = scaledRoi.Corner1.Y > scaledRoi.Corner2.Y ? scaledRoi.Corner1.Y : scaledRoi.Corner2.Y;
			float fromX = scaledRoi.Corner1.X > scaledRoi.Corner2.X ? scaledRoi.Corner2.X : scaledRoi.Corner1.X;
			float toX = scaledRoi.Corner1.X > scaledRoi.Corner2.X ? scaledRoi.Corner1.X : scaledRoi.Corner2.X;
			
			System.Collections.Generic.List<IxviDor.Atomics.Line> lines = new System.Collections.Generic.List<IxviDor.Atomics.Line> ();
			// Scans each row of the box and takes the first border hit as the row start; a later
			// hit more than eps to the right ends the row. A row with no hit adds no line, and a
			// row with one hit has zero length.
			for (int y = (int)fromY; y <= toY; y++) {
				IxviDor.Atomics.Line line = new IxviDor.Atomics.Line ();
				for (int x = (int)fromX; x <= toX; x++) {
					PointF p = new PointF (x, y);
					// The border test always uses a tolerance of 1 pixel. The eps argument is used
					// only for the run length below.
					if (scaledRoi.IsBorderPoint (p, 1.0f)) {
						if (line.Begin == PointF.Empty) {
							line.Begin = new PointF (x, y);
							line.End = line.Begin;
						} else if (x - line.Begin.X > eps) {
							line.End = new PointF (x, y);
							break;
						}
					}
				}
				if (line.Begin != PointF.Empty)
					lines.Add (line);
			}
			
			int arraySize = 0;
			foreach (IxviDor.Atomics.Line line in lines) {
				// Each row adds its run counted inclusively, as the copy loop below takes it.
				arraySize += (int)(line.End.X - line.Begin.X + 0.5) + 1;
			}
			
			IxviDor.Atomics.Stats stats;
			// The type of the first element chooses the buffer type. Only byte and ushort pixels
			// are supported, and any other type throws.
			if (pixels[0] is byte) {
				byte[] bpx = new byte[arraySize];
				int j = 0;
				foreach (IxviDor.Atomics.Line line in lines) {
					// py is the offset of the row's start in the row-major pixel list, using the
					// rounded row index times the image width.
					int py = (int)(line.Begin.Y + 0.5) * size.Width;
					int px = (int)(line.Begin.X + 0.5);
					for (; px <= line.End.X && j < arraySize; px++, j++) {
						bpx[j] = (byte)pixels[py + px];
					}
				}
				stats = IxviDor.Atomics.VectorMath.CalculateStats (bpx);
			} else if (pixels[0] is ushort) {
				ushort[] upx = new ushort[arraySize];
				int j = 0;
				foreach (IxviDor.Atomics.Line line in lines) {
					int py = (int)(line.Begin.Y + 0.5) * size.Width;
					int px = (int)(line.Begin.X + 0.5);
					for (; px <= line.End.X && j < arraySize; px++, j++) {
						upx[j] = (ushort)pixels[py + px];
					}
				}
				stats = IxviDor.Atomics.VectorMath.CalculateStats (upx);
			} else
				throw new System.Exception ("[CircleRoi.CalculateActivity] exception: Unsupported data type.");

			return stats;
		}
	}
}
