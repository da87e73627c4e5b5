using System;
using System.Drawing;

namespace IxviDor.Atomics
{
    /// <summary>
    /// A horizontal run of pixels. A default Line (Begin equal to PointF.Empty) has no start yet.
    /// </summary>
    public struct Line
    {
        public PointF Begin;
        public PointF End;
    }

    /// <summary>
    /// The handles of a region's bounding rectangle. LeftTop and RightBottom are other names of
    /// the TopLeft and BottomRight corners.
    /// </summary>
    public enum BoundingRectPoint
    {
        None,
        Undefined,
        CenterCenter,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Top,
        Bottom,
        Left,
        Right,
        LeftTop = TopLeft,
        RightBottom = BottomRight
    }

    /// <summary>
    /// The category information that an image is paired with.
    /// </summary>
    public class ClassInfo
    {
    }

    public delegate float DistanceMeasure1D(float[] v1, float[] v2);

    public delegate float DistanceMeasure2D(float[,] m1, float[,] m2);
}
