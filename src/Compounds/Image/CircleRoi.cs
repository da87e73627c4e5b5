/*
 * Draws an ellipse region of interest from the two corner points stored in the shared circle
 * model. It adds a centred "ROI n" label, and while the region is selected it also draws a dotted
 * bounding box with eight square handles. Draw(g, point) moves the model's second corner to the
 * given point before drawing, so repeated calls while dragging reshape the stored region.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace IxviDor.Compounds.Image
{
	public class CircleRoi : RegionOfInterest
	{
		protected CircleRoi ()
		{
		}

		public CircleRoi (CircleRoi cRoi) : base (cRoi)
		{
		}
		
		public CircleRoi (IxviDor.Molecules.Image.CircleRoi cRoi, Color selColor, Color unselColor) : base (selColor, unselColor)
		{
			// Stores the model object itself, not a copy, so changes made through the model are
			// seen by this view.
			this.roi = cRoi;
		}

		public override RegionOfInterest Clone() {
			return new CircleRoi (this);
		}

		public override void Draw (Graphics g)
		{
			IxviDor.Molecules.Image.CircleRoi _roi = (IxviDor.Molecules.Image.CircleRoi)roi;
			PointF corner1 = _roi.Corner1;
			PointF corner2 = _roi.Corner2;
			// A corner equal to PointF.Empty, the point (0,0), counts as not yet placed, and
			// nothing is drawn.
			if (corner1 == PointF.Empty || corner2 == PointF.Empty)
				return;

			Color color = isSelected ? SelectColor : UnselectColor;
			Pen p = new Pen (color, 2);
			RectangleF rect = new Rectangle ();
			// Normalises the corners whichever way they were dragged: (50,80) and (10,20) give X
			// 10, Y 20, width 40 and height 60.
			rect.X = corner1.X < corner2.X ? corner1.X : corner2.X;
			rect.Y = corner1.Y < corner2.Y ? corner1.Y : corner2.Y;
			rect.Width = Math.Abs (corner1.X - corner2.X);
			rect.Height = Math.Abs (corner1.Y - corner2.Y);
			g.DrawEllipse (p, rect);
			
			string text = "ROI " + roi.Number;
			var font = new Font ("Arial", 12, FontStyle.Bold);
			SizeF size = g.MeasureString (text, font);
			// The label uses the unselected colour even when the outline is drawn in the selection
			// colour.
			SolidBrush brush = new SolidBrush (UnselectColor);
			g.DrawString (text, font, brush, rect.X + rect.Width * 0.5f - size.Width * 0.5f, rect.Y + rect.Height * 0.5f - size.Height * 0.5f);
			brush.Dispose ();
			font.Dispose ();
			
			if (isSelected) {
				// The pen is reused: it is set to width 1 and dotted for the bounding box, then
				// made solid again for the handles.
				p.Width = 1;
				p.DashStyle = DashStyle.Dot;
				g.DrawRectangle (p, rect.X, rect.Y, rect.Width, rect.Height);
				p.DashStyle = DashStyle.Solid;

				// Each handle is a 7-pixel square starting 3 pixels up and left of its anchor.
				// These first four sit on the corners.
				Rectangle r = new Rectangle ((int)rect.X - SELECTION_BOX_HALFSIZE, (int)rect.Y - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
				g.DrawRectangle (p, r);
				
				r = new Rectangle ((int)rect.Right - SELECTION_BOX_HALFSIZE, (int)rect.Y - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
				g.DrawRectangle (p, r);
				
				r = new Rectangle ((int)rect.Right - SELECTION_BOX_HALFSIZE, (int)rect.Bottom - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
				g.DrawRectangle (p, r);
				
				r = new Rectangle ((int)rect.X - SELECTION_BOX_HALFSIZE, (int)rect.Bottom - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
				g.DrawRectangle (p, r);
				
				// The width is truncated and then halved as an integer, so 101.6 becomes 50. These
				// half sizes place the four edge-midpoint handles.
				int halfWidth = (int)rect.Width / 2;
				int halfHeight = (int)rect.Height / 2;
				r = new Rectangle ((int)rect.X - SELECTION_BOX_HALFSIZE, (int)rect.Y + halfHeight - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
				g.DrawRectangle (p, r);
				
				r = new Rectangle ((int)rect.Right - SELECTION_BOX_HALFSIZE, (int)rect.Y + halfHeight - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
				g.DrawRectangle (p, r);
				
				r = new Rectangle ((int)rect.X + halfWidth - SELECTION_BOX_HALFSIZE, (int)rect.Y - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
				g.DrawRectangle (p, r);
				
				r = new Rectangle ((int)rect.X + halfWidth - SELECTION_BOX_HALFSIZE, (int)rect.Bottom - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
				g.DrawRectangle (p, r);
			}
			p.Dispose ();
		}

		public override void Draw (Graphics g, Point point)
		{
			IxviDor.Molecules.Image.CircleRoi _roi = (IxviDor.Molecules.Image.CircleRoi)roi;
			_roi.Corner2 = point;
			Draw (g);
		}
	}
}
