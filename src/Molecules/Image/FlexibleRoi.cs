/*
 * Describes a polygonal region of interest as an ordered list of vertices, and computes its
 * perimeter, its area and statistics of the image pixels it covers. Perimeter, Square and
 * IsBorderPoint all treat the vertices as a closed ring that joins the last vertex back to the
 * first. Editing takes two steps: CheckRoiNodeSelection records the vertex nearest a click as the
 * selected point, and Resize then finds that vertex again and drags it. Scale and Translate move
 * the selected point along with the vertices, so the two stay matched between those steps.
 * CalculateStats rasterizes the polygon border row by row into runs and reads byte or ushort pixel
 * values along them.
 */
using IxviDor.Atomics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace IxviDor.Molecules.Image
{
    public class FlexibleRoi : RegionOfInterest
    {
        /// <summary>
        /// Vertices in drawing order: each entry and the next one form an edge, and the last entry
        /// joins back to the first.
        /// </summary>
        private List<PointF> m_arrPoints = new List<PointF>();
        /// <summary>
        /// Set only by CloseRegion. The geometry members below join the last vertex to the first
        /// whatever this flag holds.
        /// </summary>
        private bool m_bIsClosed = false;
        /// <summary>
        /// Holds the coordinates of the selected vertex rather than its index, so Resize has to
        /// look the vertex up again. PointF.Empty stands for no selection.
        /// </summary>
        private PointF m_ptSelectedPoint = PointF.Empty;
        /// <summary>
        /// Only stored and returned through its property; nothing else in this class reads it.
        /// </summary>
        private bool m_bChangeNodesMode;

        public FlexibleRoi()
        {

        }

        public FlexibleRoi(FlexibleRoi roi)
        {
            // The copy gets its own list, so moving its vertices leaves the source untouched. The
            // selected point, ChangeNodesMode and Number are not carried over.
            m_arrPoints = new List<PointF>(roi.Points.ToArray());
            this.m_bIsClosed = roi.IsClosed;
        }

        public List<PointF> Points
        {
            get { return m_arrPoints; }
            // The setter keeps the given list itself, so later changes made through either
            // reference show in both.
            set { m_arrPoints = value; }
        }

        public bool IsClosed
        {
            get { return m_bIsClosed; }
        }

        /// <summary>
        /// The vertex picked by CheckRoiNodeSelection, or PointF.Empty when none is.
        /// </summary>
        public PointF SelectedPoint
        {
            get { return m_ptSelectedPoint; }
        }

        public bool ChangeNodesMode
        {
            get { return m_bChangeNodesMode; }
            set { m_bChangeNodesMode = value; }
        }

        public void CloseRegion()
        {
            m_bIsClosed = true;
        }

        public override float Perimeter
        {
            get
            {
                float fRes = 0;
                for (int i = 0; i < m_arrPoints.Count; i++)
                {
                    // The modulo wraps the last index to 0, which adds the closing edge: with four
                    // vertices, i = 3 pairs vertex 3 with vertex 0.
                    int iIndex = (i + 1) % m_arrPoints.Count;
                    fRes += IxviDor.Atomics.StructMath.Distance(m_arrPoints[i], m_arrPoints[iIndex]);
                }
                return fRes;
            }
        }

        public override float Square
        {
            get
            {
                float fRes = CalculateSquare(m_arrPoints);
                return fRes;
            }
        }

        public override RegionOfInterest Clone()
        {
            return new FlexibleRoi(this);
        }

        public override void Scale(float factor)
        {
            for (int i = 0; i < m_arrPoints.Count; i++)
            {
                PointF ptRes = new PointF(m_arrPoints[i].X * factor, m_arrPoints[i].Y * factor);
                m_arrPoints[i] = ptRes;
            }
            // The selected point is scaled about the origin like the vertices, so it still equals
            // the moved vertex when Resize looks it up.
            if (!m_ptSelectedPoint.IsEmpty)
            {
                m_ptSelectedPoint = new PointF(m_ptSelectedPoint.X * factor, m_ptSelectedPoint.Y * factor);
            }
        }

        public override void Translate(PointF vector)
        {
            for (int i = 0; i < m_arrPoints.Count; i++)
            {
                PointF ptRes = new PointF(m_arrPoints[i].X + vector.X, m_arrPoints[i].Y + vector.Y);
                m_arrPoints[i] = ptRes;
            }
            if (!m_ptSelectedPoint.IsEmpty)
            {
                m_ptSelectedPoint = new PointF(m_ptSelectedPoint.X + vector.X, m_ptSelectedPoint.Y + vector.Y);
            }
        }

        public override void Resize(PointF diff, BoundingRectPoint dir, float eps)
        {
            if (!m_ptSelectedPoint.IsEmpty)
            {
                // The dir argument is not used; only the vertex within eps of the selected point
                // moves. A negative index is taken as no match, and then nothing changes.
                int ind = StructMath.GetClosestPointIndex(m_arrPoints, m_ptSelectedPoint, eps);
                if (ind >= 0)
                {
                    m_arrPoints[ind] = new PointF(m_arrPoints[ind].X + diff.X, m_arrPoints[ind].Y + diff.Y);
                    // The selection follows the vertex, so the next drag step finds it at its new
                    // place.
                    m_ptSelectedPoint = m_arrPoints[ind];
                }
            }
        }

        public void Flip(Orientation orient)
        {
            if (orient == Orientation.Horizontal)
            {
                m_arrPoints = StructMath.FlipHorizontally(m_arrPoints);
            }
            else if (orient == Orientation.Vertical)
            {
                m_arrPoints = StructMath.FlipVertically(m_arrPoints);
            }
            // The flipped vertices no longer sit where the selection was recorded, so it is
            // cleared. An orientation other than the two handled keeps the points but still clears
            // the selection.
            m_ptSelectedPoint = PointF.Empty;
        }

        public override bool IsBorderPoint(PointF point, float eps)
        {
            // Tests each edge from vertex i-1 to vertex i, then the closing edge between the first
            // and last vertex: with three vertices that is 0-1, 1-2 and 0-2.
            for (int i = 1; i < m_arrPoints.Count; i++)
            {
                if (StructMath.CheckLinePoint(m_arrPoints[i - 1], m_arrPoints[i], point, eps))
                    return true;
            }
            if (StructMath.CheckLinePoint(m_arrPoints[0], m_arrPoints[m_arrPoints.Count - 1], point, eps))
                return true;
            return false;
        }

        public override BoundingRectPoint CheckRoiNodeSelection(PointF point, float eps)
        {
            // A hit stores the vertex as the selection and returns CenterCenter as a marker. A
            // miss returns Undefined and leaves any earlier selection in place.
            PointF ptSelected = StructMath.GetClosestPoint(m_arrPoints, point, eps);
            if (!ptSelected.IsEmpty)
            {
                m_ptSelectedPoint = ptSelected;
                return BoundingRectPoint.CenterCenter;
            }
            return BoundingRectPoint.Undefined;
        }

        public override Stats CalculateStats(IList pixels, Size size, float scale, float eps)
        {
            // A scratch polygon holds the vertices divided by scale, so with scale 2 a vertex at
            // (40, 20) is tested at (20, 10), the coordinates used to index pixels.
            var pts = new FlexibleRoi();
            int c = 0;
            foreach (var pt in m_arrPoints)
            {
                pts.m_arrPoints.Add(new PointF(pt.X / scale, pt.Y / scale));
                c++;
            }
            // The scan box is the polygon's own extent.
            int top = int.MaxValue, left = int.MaxValue, bottom = int.MinValue, right = int.MinValue;

            foreach (var pt in pts.m_arrPoints)
            {
                // The casts truncate, so a vertex at x 12.7 gives a left or right bound of 12.
                if (pt.X < left)
                    left = (int)pt.X;
                if (pt.X > right)
                    right = (int)pt.X;
                if (pt.Y < top)
                    top = (int)pt.Y;
                if (pt.Y > bottom)
                    bottom = (int)pt.Y;
            }

            List<Line> lines = new List<Line>();

            // Every pixel in the box is tested against the border, and the border hits in each row
            // are paired into runs.
            for (int i = top; i <= bottom; i++)
            {
                Line ln = new Line();
                for (int j = left; j <= right; j++)
                {
                    Point pt = new Point(j, i);
                    bool border = pts.IsBorderPoint(pt, eps);
                    if (border)
                    {
                        // The first border hit in a row opens a run one pixel long. A later hit
                        // closes it only if it lies more than eps to the right of Begin, so hits
                        // within eps count as the same edge. With eps 1 and hits at x 10, 11 and
                        // 14, the hit at 11 is passed over and the run spans 10 to 14.
                        if (ln.Begin == PointF.Empty)
                        {
                            ln.Begin = new PointF(j, i);
                            ln.End = ln.Begin;
                        }
                        else
                        {
                            if (j - ln.Begin.X > eps)
                            {
                                ln.End = new PointF(j, i);
                                lines.Add(ln);
                                ln = new Line();
                            }
                        }
                    }
                }
                // A run left open at the end of a row is still added, with End equal to Begin, so
                // it adds its one pixel.
                if (ln.Begin != PointF.Empty)
                {
                    lines.Add(ln);
                }
            }

            int valsCount = 0;
            foreach (var ln in lines)
            {
                // Runs are counted inclusively, as the read loop below takes them: Begin.X 10 and
                // End.X 14 give 5 values.
                valsCount += (int)(ln.End.X - ln.Begin.X + 0.5) + 1;
            }


            Stats stats;
            // The type of the first pixel chooses the branch, so the list is read as holding one
            // element type throughout. Any type other than byte or ushort ends in the exception
            // below.
            if (pixels[0] is byte)
            {
                var vals = new byte[valsCount];
                c = 0;
                foreach (var ln in lines)
                {
                    // Row offset into the flat pixel list. As in the ushort branch, a run stops at
                    // the end of the list, and only the values read go into the stats.
                    int i = (int)ln.Begin.Y * size.Width;
                    for (int j = (int)(ln.Begin.X + 0.5); j <= ln.End.X && i + j < pixels.Count && c < valsCount; j++, c++)
                    {
                        vals[c] = (byte)pixels[i + j];
                    }
                }
                Array.Resize(ref vals, c);
                stats = VectorMath.CalculateStats(vals);
            }
            else if (pixels[0] is ushort)
            {
                var vals = new ushort[valsCount];
                c = 0;
                foreach (var ln in lines)
                {
                    int i = (int)ln.Begin.Y * size.Width;
                    for (int j = (int)(ln.Begin.X + 0.5); j <= ln.End.X && i + j < pixels.Count && c < valsCount; j++, c++)
                    {
                        vals[c] = (ushort)pixels[i + j];
                    }
                }
                Array.Resize(ref vals, c);
                stats = VectorMath.CalculateStats(vals);
            }
            else
            {
                throw new Exception("[CircleRoi.CalculateActivity] exception: Unsupported data type.");
            }

            return stats;
        }

        protected static float CalculateSquare(List<PointF> pts)
        {
            // Works on a copy with the first vertex appended, so the pair at i + 1 exists for the
            // last vertex and the caller's list stays unchanged.
            List<PointF> ppts = new List<PointF>(pts);
            ppts.Add(ppts[0]);
            float sum = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                // Shoelace sum: for (0,0), (4,0), (4,3) the terms are 0, 12 and 0, giving 12. Half
                // of its absolute value, 6, is the area whichever way the vertices wind.
                sum += ppts[i].X * ppts[i + 1].Y - ppts[i].Y * ppts[i + 1].X;
            }
            sum = (float)Math.Abs(0.5 * sum);
            return sum;
        }
    }
}
