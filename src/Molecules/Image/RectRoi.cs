/*
 * Models an axis-aligned rectangle by two opposite corners that may lie in any order. Its methods
 * normalise them into a rectangle whenever a left, top, width or height is needed. It provides
 * perimeter and area, scaling, translation and resizing, and hit tests for edges and handles.
 * CalculateStats copies the covered pixels, clipped to the image, into a typed buffer for
 * VectorMath.CalculateStats. CircleRoi uses this class's hit tests for its own handles.
 */
using System;
using System.Drawing;

namespace IxviDor.Molecules.Image
{
	public class RectRoi : RegionOfInterest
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
				// The perimeter is 2·(width + height): corners (0,0) and (30,10) give 80.
				float p = Math.Abs (Corner1.X - Corner2.X) * 2 + Math.Abs (Corner1.Y - Corner2.Y) * 2; 
				return p;
			}
		}

		public override float Square {
			get {
				float s = Math.Abs (Corner1.X - Corner2.X) * Math.Abs (Corner1.Y - Corner2.Y);
				return s;
			}
		}

		public RectRoi ()
		{
		}

		public RectRoi (RectRoi roi)
		{
			Corner1 = new PointF (roi.Corner1.X, roi.Corner1.Y);
			Corner2 = new PointF (roi.Corner2.X, roi.Corner2.Y);
		}

		public override RegionOfInterest Clone() {
			return new RectRoi (this);
		}

		public override void Scale (float factor)
		{
			// Scaling multiplies the coordinates about the origin (0,0), not about the rectangle's
			// centre.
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
		
		public override void Resize (PointF diff, IxviDor.Atomics.BoundingRectPoint dir, float eps)
		{
			RectangleF r = new Rectangle ();
			r.X = Corner1.X < Corner2.X ? Corner1.X : Corner2.X;
			r.Y = Corner1.Y < Corner2.Y ? Corner1.Y : Corner2.Y;
			r.Width = Math.Abs (Corner1.X - Corner2.X);
			r.Height = Math.Abs (Corner1.Y - Corner2.Y);
			
			Resize (ref r, diff, dir);
			
			// Corners ordered top-left to bottom-right are kept that way. Any other arrangement is
			// stored as bottom-left and top-right.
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

		public override bool IsBorderPoint (PointF point, float eps)
		{
			RectangleF r = new Rectangle ();
			r.X = Corner1.X < Corner2.X ? Corner1.X : Corner2.X;
			r.Y = Corner1.Y < Corner2.Y ? Corner1.Y : Corner2.Y;
			r.Width = Math.Abs (Corner1.X - Corner2.X);
			r.Height = Math.Abs (Corner1.Y - Corner2.Y);
			
			float distX1 = Math.Abs (point.X - Corner1.X);
			float distX2 = Math.Abs (point.X - Corner2.X);
			float distY1 = Math.Abs (point.Y - Corner1.Y);
			float distY2 = Math.Abs (point.Y - Corner2.Y);
			// A point is on the border if it is less than eps from a vertical edge and within the
			// eps-widened height. It also counts if it is less than eps from a horizontal edge and
			// within the eps-widened width.
			if (((distX1 < eps || distX2 < eps) && (point.Y >= r.Y - eps && point.Y <= r.Bottom + eps)) || ((distY1 < eps || distY2 < eps) && (point.X >= r.X - eps && point.X <= r.Right + eps))) {
				return true;
			} else
				return false;
		}

		public override IxviDor.Atomics.BoundingRectPoint CheckRoiNodeSelection (PointF point, float eps)
		{
			IxviDor.Atomics.BoundingRectPoint brp = IxviDor.Atomics.BoundingRectPoint.None;
			RectangleF r = new Rectangle ();
			r.X = Corner1.X < Corner2.X ? Corner1.X : Corner2.X;
			r.Y = Corner1.Y < Corner2.Y ? Corner1.Y : Corner2.Y;
			r.Width = Math.Abs (Corner1.X - Corner2.X);
			r.Height = Math.Abs (Corner1.Y - Corner2.Y);
			
			float distX1 = Math.Abs (point.X - Corner1.X);
			float distX2 = Math.Abs (point.X - Corner2.X);
			float distY1 = Math.Abs (point.Y - Corner1.Y);
			float distY2 = Math.Abs (point.Y - Corner2.Y);
			bool isHor = false;
			bool isVer = false;

			// isVer marks nearness to the left or right edge, and isHor marks nearness to the top
			// or bottom edge.
			if (((distX1 < eps || distX2 < eps) && (point.Y >= r.Y - eps && point.Y <= r.Bottom + eps))) {
				isVer = true;
			}
			if (((distY1 < eps || distY2 < eps) && (point.X >= r.X - eps && point.X <= r.Right + eps))) {
				isHor = true;
			}

			float cX = r.X + r.Width * 0.5f;
			float cY = r.Y + r.Height * 0.5f;

			// Being near both edge types means a corner, chosen by the point's quadrant about the
			// centre. For a box from (0,0) to (100,50) with eps 4, the point (98,49) gives
			// BottomRight.
			if (isHor && isVer) {
				if (point.X <= cX) {
					brp = point.Y <= cY ? IxviDor.Atomics.BoundingRectPoint.TopLeft : IxviDor.Atomics.BoundingRectPoint.BottomLeft;
				} else {
					brp = point.Y <= cY ? IxviDor.Atomics.BoundingRectPoint.TopRight : IxviDor.Atomics.BoundingRectPoint.BottomRight;
				}
			} else if (isHor) {
				float ax = Math.Abs (point.X - cX);
				if (ax < eps) {
					brp = point.Y <= cY ? IxviDor.Atomics.BoundingRectPoint.Top : IxviDor.Atomics.BoundingRectPoint.Bottom;
				}
			} else if (isVer) {
				float ax = Math.Abs (point.Y - cY);
				if (ax < eps) {
					brp = point.X <= cX ? IxviDor.Atomics.BoundingRectPoint.Left : IxviDor.Atomics.BoundingRectPoint.Right;
				}
			}

			return brp;
		}

		public override IxviDor.Atomics.Stats CalculateStats (System.Collections.IList pixels, Size size, float scale, float eps) {
			// Dividing by scale maps display coordinates to image pixels before the bounds are
			// taken.
			PointF fromPoint = new PointF (Math.Min (Corner1.X, Corner2.X) / scale, Math.Min (Corner1.Y, Corner2.Y) / scale);
			PointF toPoint = new PointF (Math.Max (Corner1.X, Corner2.X) / scale, Math.Max (Corner1.Y, Corner2.Y) / scale);

			IxviDor.Atomics.Stats stats;
			// Buffer size counts rows and columns inclusively: a box from (2,2) to (5,4) gives
			// (2+1)*(3+1) = 12 pixels. Only the values read go into the stats.
			int size1 = ((int)(toPoint.Y - fromPoint.Y + 0.5) + 1) * ((int)(toPoint.X - fromPoint.X + 0.5) + 1);

			// Clamping happens after size1 is computed, so the buffer may be larger than the
			// pixels actually read.
			fromPoint.Y = Math.Max (fromPoint.Y, 0);
			fromPoint.X = Math.Max (fromPoint.X, 0);
			if (pixels[0] is ushort) {
				ushort[] upx = new ushort[size1];
				int j = 0;
				// Rows and columns start at the rounded lower bound, and the loops also stop at
				// the image edges.
				for (int y = (int)(fromPoint.Y + 0.5); y <= toPoint.Y && y < size.Height; y++) {
					int py = y * size.Width;
					for (int x = (int)(fromPoint.X + 0.5); x <= toPoint.X && x < size.Width && j < size1; x++, j++) {
						upx[j] = (ushort)pixels[py + x];
					}
				}
				// The buffer is trimmed to the j values actually copied, so unused slots never
				// reach the stats.
				Array.Resize (ref upx, j);
				stats = IxviDor.Atomics.VectorMath.CalculateStats (upx);
			} else if (pixels[0] is byte) {
				byte[] bpx = new byte[size1];
				int j = 0;
				for (int y = (int)(fromPoint.Y + 0.5); y <= toPoint.Y && y < size.Height; y++) {
					int py = y * size.Width;
					for (int x = (int)(fromPoint.X + 0.5); x <= toPoint.X && x < size.Width && j < size1; x++, j++) {
						bpx[j] = (byte)pixels[py + x];
					}
				}
				Array.Resize (ref bpx, j);
				stats = IxviDor.Atomics.VectorMath.CalculateStats (bpx);
			} else if (pixels[0] is int) {
				int[] ipx = new int[size1];
				int j = 0;
				for (int y = (int)(fromPoint.Y + 0.5); y <= toPoint.Y && y < size.Height; y++) {
					int py = y * size.Width;
					for (int x = (int)(fromPoint.X + 0.5); x <= toPoint.X && x < size.Width && j < size1; x++, j++) {
						ipx[j] = (int)pixels[py + x];
					}
				}
				Array.Resize (ref ipx, j);
				stats = IxviDor.Atomics.VectorMath.CalculateStats (ipx);		
			} else
				throw new System.Exception ("[CircleRoi.CalculateActivity] exception: Unsupported data type.");
			
			return stats;
		}
	}
}
