using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using CMolRect = IxviDor.Molecules.Image.RectRoi;

namespace IxviDor.Compounds.Image
{
    public class RectRoi : RegionOfInterest
    {
        protected RectRoi() { }

        /// <summary>
        /// Creates a copy of the rRoi region of interest.
        /// </summary>
        /// <param name="rRoi">Rectangular region of interest to be copied</param>
        public RectRoi(RectRoi rRoi) : base(rRoi) { }

        /// <summary>
        /// Creates new instance of RectRoi
        /// </summary>
        /// <param name="rRoi">ROI molecule bound to this compound</param>
        /// <param name="selColor">Selected frame color</param>
        /// <param name="unselColor">Unselected frame color</param>
        public RectRoi(CMolRect rRoi, Color selColor, Color unselColor)
            : base(selColor, unselColor)
        {
            this.roi = rRoi;
        }

        /// <summary>
        /// Gets copy of the rectangular region of interest
        /// </summary>
        /// <returns>Copy of the rectangular ROI</returns>
        public override RegionOfInterest Clone()
        {
            return new RectRoi(this);
        }

        /// <summary>
        /// Draw region of interest
        /// </summary>
        /// <param name="g">A reference to Graphics object</param>
        public override void Draw(Graphics g)
        {
            CMolRect rRoi = (CMolRect)this.roi;

            PointF p1 = rRoi.Corner1;
            PointF p2 = rRoi.Corner2;

            if (p1 == PointF.Empty || p2 == PointF.Empty) return;

            Color curColor = (this.isSelected) ? this.SelectColor : this.UnselectColor;

            Pen markPen = new Pen(curColor, 2.0f);
            RectangleF region = new Rectangle();
            // The top-left corner and the size are taken from the smaller coordinates and the
            // absolute differences, so dragging in any direction gives a positive size. For
            // example, corners (50,40) and (10,20) give X=10, Y=20, Width=40 and Height=20.
            region.X = (p1.X < p2.X) ? p1.X : p2.X;
            region.Y = (p1.Y < p2.Y) ? p1.Y : p2.Y;
            region.Width = Math.Abs(p1.X - p2.X);
            region.Height = Math.Abs(p1.Y - p2.Y);

            g.DrawRectangle(markPen, region.X, region.Y, region.Width, region.Height);

            int fSize = 12;
            String s = "ROI " + roi.Number;
            Font drawFont = new Font("Arial", fSize, FontStyle.Bold);
            SizeF strSize = g.MeasureString(s, drawFont);

            // The label is centred in the region using the measured string size, and it always
            // uses the unselected color.
            SolidBrush brush = new SolidBrush(this.UnselectColor);
            g.DrawString(s, drawFont, brush, 
                region.X + region.Width * 0.5f - strSize.Width * 0.5f, 
                region.Y + region.Height * 0.5f - strSize.Height * 0.5f);
            brush.Dispose();
            drawFont.Dispose();

            if (this.isSelected)
            {
                // The handles use a thinner solid pen than the 2-pixel frame.
                markPen.Width = 1.0f;
                markPen.DashStyle = DashStyle.Solid;
                // Corners marking
                Rectangle r = new Rectangle((int)region.X - SELECTION_BOX_HALFSIZE, (int)region.Y - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
                g.DrawRectangle(markPen, r);
                r = new Rectangle((int)region.Right - SELECTION_BOX_HALFSIZE, (int)region.Y - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
                g.DrawRectangle(markPen, r);
                r = new Rectangle((int)region.Right - SELECTION_BOX_HALFSIZE, (int)region.Bottom - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
                g.DrawRectangle(markPen, r);
                r = new Rectangle((int)region.X - SELECTION_BOX_HALFSIZE, (int)region.Bottom - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
                g.DrawRectangle(markPen, r);
                // Middle markers
                int wMiddle = (int)region.Width / 2;
                int hMiddle = (int)region.Height / 2;
                r = new Rectangle((int)region.X - SELECTION_BOX_HALFSIZE, (int)region.Y + hMiddle - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
                g.DrawRectangle(markPen, r);
                r = new Rectangle((int)region.Right - SELECTION_BOX_HALFSIZE, (int)region.Y + hMiddle - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
                g.DrawRectangle(markPen, r);
                r = new Rectangle((int)region.X + wMiddle - SELECTION_BOX_HALFSIZE, (int)region.Y - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
                g.DrawRectangle(markPen, r);
                r = new Rectangle((int)region.X + wMiddle - SELECTION_BOX_HALFSIZE, (int)region.Bottom - SELECTION_BOX_HALFSIZE, SELECTION_BOX_SIZE, SELECTION_BOX_SIZE);
                g.DrawRectangle(markPen, r);
            }
            markPen.Dispose();
        }

        /// <summary>
        /// Draw region of interest
        /// </summary>
        /// <param name="g">A reference to Graphics object</param>
        /// <param name="point">A new point of the region (right bottom point)</param>
        public override void Draw(Graphics g, Point point)
        {
            CMolRect rRoi = (CMolRect)this.roi;
            // This overwrites the second corner of the bound ROI, so the preview drag permanently
            // changes the region before it is drawn.
            rRoi.Corner2 = point;
            this.Draw(g);
        }
    }
}
