/*
 * Draws a freehand region as a polyline through the model's points. Each point after the first
 * gets a small circle. A closed region gets a closing segment, and an open one gets a dark blue
 * dot at its start. A "ROI n" label is centred on the points' bounding rectangle, and the selected
 * point is ringed in white. Draw(g, point) adds a dashed segment from the last point to the cursor
 * without changing the model.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;

namespace IxviDor.Compounds.Image
{
	public class FlexibleRoi : RegionOfInterest
	{
		private const int POINT_SIZE = 3;
		private const int START_POINT_RADIUS = 2;

		protected FlexibleRoi ()
		{
		}

		public FlexibleRoi (FlexibleRoi fRoi) : base (fRoi)
		{
		}

		public FlexibleRoi (IxviDor.Molecules.Image.FlexibleRoi fRoi, Color selColor, Color unselColor) : base (selColor, unselColor)
		{
			this.roi = fRoi;
		}

		public override RegionOfInterest Clone() {
			return new FlexibleRoi (this);
		}

		public override void Draw (Graphics g)
		{
			IxviDor.Molecules.Image.FlexibleRoi _roi = (IxviDor.Molecules.Image.FlexibleRoi)roi;
			List<PointF> points = _roi.Points;

			if (points.Count == 0) {
				return;
			}
			Color color = isSelected ? SelectColor : UnselectColor;
			Pen p = new Pen (color, 2);
			// DrawLines needs at least two points, so a single point draws no line.
			if (points.Count > 1)
				g.DrawLines (p, points.ToArray ());
			
			// The loop starts at 1, so the first point is left for the start marker or the closing
			// segment.
			for (int i = 1; i < points.Count; i++) {
				RectangleF r = new Rectangle ();
				// With POINT_SIZE 3, the circle spans 1.5 pixels on each side of the point.
				r.X = points[i].X - POINT_SIZE / 2f;
				r.Y = points[i].Y - POINT_SIZE / 2f;
				r.Width = POINT_SIZE;
				r.Height = POINT_SIZE;
				g.DrawEllipse (p, r);
			}
			if (_roi.IsClosed) {
				g.DrawLine (p, points[0], points[points.Count - 1]);
			} else {
				RectangleF r = new Rectangle ();
				r.X = points[0].X - START_POINT_RADIUS;
				r.Y = points[0].Y - START_POINT_RADIUS;
				r.Width = START_POINT_RADIUS * 2;
				r.Height = START_POINT_RADIUS * 2;
				g.DrawEllipse (Pens.DarkBlue, r);
			}
			
			RectangleF rect = IxviDor.Atomics.StructMath.GetBoundingRectangle (points);
			
			string id = "ROI " + roi.Number;
			var font = new Font ("Arial", 12, FontStyle.Bold);
			SizeF size = g.MeasureString (id, font);
			SolidBrush brush = new SolidBrush(UnselectColor);
			g.DrawString (id, font, brush, rect.X + rect.Width * 0.5f - size.Width * 0.5f, rect.Y + rect.Height * 0.5f - size.Height * 0.5f);
			brush.Dispose ();
			font.Dispose ();

			PointF selectedPoint = _roi.SelectedPoint;
			// The white ring is 6 pixels across, twice POINT_SIZE, and appears only when the
			// region is selected and the model holds a non-empty selected point.
			if (!selectedPoint.IsEmpty && isSelected) {
				Rectangle r = new Rectangle ();
				r.X = (int)(selectedPoint.X - POINT_SIZE);
				r.Y = (int)(selectedPoint.Y - POINT_SIZE);
				r.Width = POINT_SIZE * 2;
				r.Height = POINT_SIZE * 2;
				p.Color = Color.White;
				g.DrawEllipse (p, r);
			}
			p.Dispose ();
		}

		public override void Draw (Graphics g, Point point)
		{
			IxviDor.Molecules.Image.FlexibleRoi _roi = (IxviDor.Molecules.Image.FlexibleRoi)roi;
			List<PointF> points = _roi.Points;
			if (points.Count == 0) {
				return;
			}
			Draw (g);
			if (!_roi.IsClosed) {
				Color color = isSelected ? SelectColor : UnselectColor;
				Pen p = new Pen (color, 1.5f);
				p.DashStyle = DashStyle.Dash;
				// This segment previews the next edge while the region is still open. A closed
				// region gets no preview.
				g.DrawLine (p, points[points.Count - 1], point);
				p.Dispose ();
			}
		}
	}
}
