using System;
using System.Collections.Generic;
using System.Drawing;

namespace IxviDor.Atomics
{
    /// <summary>
    /// Geometry of points and regions, map neighbourhoods and per-class dictionaries.
    /// </summary>
    public class StructMath
    {
        #region Geometry
        public static float Distance(PointF p1, PointF p2)
        {
            float dx = p1.X - p2.X;
            float dy = p1.Y - p2.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The smallest axis-aligned rectangle holding every point.
        /// </summary>
        public static RectangleF GetBoundingRectangle(List<PointF> points)
        {
            float left = float.MaxValue, top = float.MaxValue;
            float right = float.MinValue, bottom = float.MinValue;
            foreach (PointF p in points)
            {
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X);
                bottom = Math.Max(bottom, p.Y);
            }
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// The index of the point nearest to point, or -1 when none lies within eps.
        /// </summary>
        public static int GetClosestPointIndex(List<PointF> points, PointF point, float eps)
        {
            int index = -1;
            float nearest = eps;
            for (int i = 0; i < points.Count; i++)
            {
                float d = Distance(points[i], point);
                if (d <= nearest)
                {
                    nearest = d;
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// The point nearest to point, or PointF.Empty when none lies within eps.
        /// </summary>
        public static PointF GetClosestPoint(List<PointF> points, PointF point, float eps)
        {
            int index = GetClosestPointIndex(points, point, eps);
            return index < 0 ? PointF.Empty : points[index];
        }

        /// <summary>
        /// Mirrors the points left to right within their bounding rectangle.
        /// </summary>
        public static List<PointF> FlipHorizontally(List<PointF> points)
        {
            RectangleF r = GetBoundingRectangle(points);
            return points.ConvertAll(p => new PointF(r.Left + r.Right - p.X, p.Y));
        }

        /// <summary>
        /// Mirrors the points top to bottom within their bounding rectangle.
        /// </summary>
        public static List<PointF> FlipVertically(List<PointF> points)
        {
            RectangleF r = GetBoundingRectangle(points);
            return points.ConvertAll(p => new PointF(p.X, r.Top + r.Bottom - p.Y));
        }

        /// <summary>
        /// True when point lies closer than eps to the segment from p1 to p2.
        /// </summary>
        public static bool CheckLinePoint(PointF p1, PointF p2, PointF point, float eps)
        {
            float dx = p2.X - p1.X;
            float dy = p2.Y - p1.Y;
            float lenSqr = dx * dx + dy * dy;
            float t = lenSqr == 0 ? 0 : ((point.X - p1.X) * dx + (point.Y - p1.Y) * dy) / lenSqr;
            t = Math.Max(0, Math.Min(1, t));
            return Distance(new PointF(p1.X + t * dx, p1.Y + t * dy), point) < eps;
        }

        /// <summary>
        /// True when point lies closer than eps to the ellipse inscribed in rect, whose major axis is
        /// horizontal.
        /// </summary>
        public static bool CheckEllipseBorderHorizontal(RectangleF rect, PointF point, float eps)
        {
            return GetEllipseBorderDistance(rect, point) < eps;
        }

        /// <summary>
        /// True when point lies closer than eps to the ellipse inscribed in rect, whose major axis is
        /// vertical.
        /// </summary>
        public static bool CheckEllipseBorderVertical(RectangleF rect, PointF point, float eps)
        {
            return GetEllipseBorderDistance(rect, point) < eps;
        }

        /// <summary>
        /// The distance from point to the ellipse inscribed in rect, to first order: the value of
        /// x^2/a^2 + y^2/b^2 - 1 divided by the length of its gradient.
        /// </summary>
        private static double GetEllipseBorderDistance(RectangleF rect, PointF point)
        {
            double a = rect.Width * 0.5;
            double b = rect.Height * 0.5;
            double x = point.X - (rect.X + a);
            double y = point.Y - (rect.Y + b);
            double f = x * x / (a * a) + y * y / (b * b) - 1;
            double gx = 2 * x / (a * a);
            double gy = 2 * y / (b * b);
            return Math.Abs(f) / Math.Sqrt(gx * gx + gy * gy);
        }

        /// <summary>
        /// Same arithmetic as ImageConversion.ResizeReduceOnly: only shrinks, keeping the aspect
        /// ratio, so that the longer side becomes maxSide.
        /// </summary>
        public static Size ResizeReduceOnly(Size size, int maxSide)
        {
            if (size.Width <= maxSide && size.Height <= maxSide)
                return size;
            float resize = size.Width > size.Height ? ((float)size.Width / maxSide) : ((float)size.Height / maxSide);
            return new Size((int)(size.Width / resize), (int)(size.Height / resize));
        }
        #endregion

        #region Maps
        /// <summary>
        /// exp(-factor * d^2) for the grid distance d from node to every node, indexed [outer,
        /// inner] like the node lists.
        /// </summary>
        public static float[,] CalculateNeighborhoodDistancesExp(List<List<Node2D>> nodes, Node2D node, float factor)
        {
            float[,] res = new float[nodes.Count, nodes[0].Count];
            for (int i = 0; i < nodes.Count; i++)
                for (int j = 0; j < nodes[i].Count; j++)
                {
                    float d = Distance(nodes[i][j].Coord, node.Coord);
                    res[i, j] = (float)Math.Exp(-factor * d * d);
                }
            return res;
        }
        #endregion

        #region Dictionaries
        public static void Accumulate(ref Dictionary<int, int> sum, Dictionary<int, int> values)
        {
            foreach (KeyValuePair<int, int> pair in values)
            {
                int v;
                sum.TryGetValue(pair.Key, out v);
                sum[pair.Key] = v + pair.Value;
            }
        }

        public static void Accumulate(ref Dictionary<int, float> sum, Dictionary<int, float> values)
        {
            foreach (KeyValuePair<int, float> pair in values)
            {
                float v;
                sum.TryGetValue(pair.Key, out v);
                sum[pair.Key] = v + pair.Value;
            }
        }

        /// <summary>
        /// Each count times factor, rounded to the nearest whole count.
        /// </summary>
        public static Dictionary<int, int> MulValues(Dictionary<int, int> values, float factor)
        {
            Dictionary<int, int> res = new Dictionary<int, int>();
            foreach (KeyValuePair<int, int> pair in values)
                res.Add(pair.Key, (int)Math.Round(pair.Value * factor));
            return res;
        }

        public static Dictionary<int, float> MulValues(Dictionary<int, float> values, float factor)
        {
            Dictionary<int, float> res = new Dictionary<int, float>();
            foreach (KeyValuePair<int, float> pair in values)
                res.Add(pair.Key, pair.Value * factor);
            return res;
        }

        /// <summary>
        /// 1 / count for each key.
        /// </summary>
        public static Dictionary<int, float> Inverse(Dictionary<int, int> values)
        {
            Dictionary<int, float> res = new Dictionary<int, float>();
            foreach (KeyValuePair<int, int> pair in values)
                res.Add(pair.Key, 1.0f / pair.Value);
            return res;
        }

        /// <summary>
        /// Each count divided by the total of all counts.
        /// </summary>
        public static Dictionary<int, float> ConvertToProbabilities(Dictionary<int, int> counts)
        {
            float total = 0;
            foreach (int v in counts.Values)
                total += v;
            Dictionary<int, float> res = new Dictionary<int, float>();
            foreach (KeyValuePair<int, int> pair in counts)
                res.Add(pair.Key, pair.Value / total);
            return res;
        }
        #endregion
    }
}
