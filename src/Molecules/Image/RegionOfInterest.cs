/*
 * Defines the contract that every region-of-interest shape implements for geometry, editing and
 * pixel statistics, and holds a settable Number. Static helpers drag one edge or corner of a
 * RectangleF by a delta and change the rectangle passed by ref in place.
 */
using IxviDor.Atomics;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace IxviDor.Molecules.Image
{ 
    public abstract class RegionOfInterest
    {
        private int m_iNumber = 0;

        /// <summary>
        /// Left and Top move the top-left corner as LeftTop does, and Bottom and Right move as
        /// RightBottom does, along their own axis only: a side handle drops the other part of diff.
        /// Other handles, such as CenterCenter, change nothing.
        /// </summary>
        protected static void Resize(ref RectangleF rect, PointF diff, BoundingRectPoint dir)
        {
            if (dir == BoundingRectPoint.Left || dir == BoundingRectPoint.Right)
                diff.Y = 0;
            if (dir == BoundingRectPoint.Top || dir == BoundingRectPoint.Bottom)
                diff.X = 0;
            switch (dir)
            {
                case BoundingRectPoint.Left:
                case BoundingRectPoint.LeftTop:
                case BoundingRectPoint.Top:
                    ResizeUpLeft(ref rect, diff);
                    break;

                case BoundingRectPoint.Bottom:
                case BoundingRectPoint.RightBottom:
                case BoundingRectPoint.Right:
                    ResizeDownRight(ref rect, diff);
                    break;

                case BoundingRectPoint.BottomLeft:
                    ResizeDownLeft(ref rect, diff);
                    break;

                case BoundingRectPoint.TopRight:
                    ResizeUpRight(ref rect, diff);
                    break;
            }
        }

        /// <summary>
        /// Moves the top-left corner and keeps the bottom-right corner fixed: (10, 10, 20, 20) with
        /// diff (2, 3) becomes (12, 13, 18, 17), which still ends at (30, 30).
        /// </summary>
        protected static void ResizeUpLeft(ref RectangleF rect, PointF diff)
        {
            rect.X += diff.X;
            rect.Y += diff.Y;
            rect.Width -= diff.X;
            rect.Height -= diff.Y;
        }

        /// <summary>
        /// Moves the left edge and the bottom edge; the top and right edges stay where they are.
        /// </summary>
        protected static void ResizeDownLeft(ref RectangleF rect, PointF diff)
        {
            rect.X += diff.X;
            rect.Height += diff.Y;
            rect.Width -= diff.X;
        }

        /// <summary>
        /// Only width and height change, so the top-left corner stays fixed.
        /// </summary>
        protected static void ResizeDownRight(ref RectangleF rect, PointF diff)
        {
            rect.Width += diff.X;
            rect.Height += diff.Y;
        }

        /// <summary>
        /// Moves the top edge and the right edge; the left and bottom edges stay fixed.
        /// </summary>
        protected static void ResizeUpRight(ref RectangleF rect, PointF diff)
        {
            rect.Width += diff.X;
            rect.Y += diff.Y;
            rect.Height -= diff.Y;
        }

        public abstract float Perimeter { get; }
        public abstract float Square { get; }

        public int Number
        {
            get { return m_iNumber; }
            set { m_iNumber = value; }
        }

        public abstract RegionOfInterest Clone();
        public abstract void Scale(float factor);
        public abstract void Translate(PointF vector);
        public abstract void Resize(PointF diff, BoundingRectPoint dir, float eps);
        public abstract bool IsBorderPoint(PointF point, float eps);
        public abstract BoundingRectPoint CheckRoiNodeSelection(PointF point, float eps);
        /// <summary>
        /// FlexibleRoi reads pixels as a flat list of rows, each size.Width long, and divides
        /// region coordinates by scale to index into it.
        /// </summary>
        public abstract Stats CalculateStats(IList pixels, Size size, float scale, float eps);
    }
}
