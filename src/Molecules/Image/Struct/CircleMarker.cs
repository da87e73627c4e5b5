/*
 * Value-type marker holding a point and an integer radius, both set by one constructor.
 */
using Point = System.Drawing.Point;

namespace IxviDor.Molecules.Image.Struct
{
    public struct CircleMarker
    {
        public Point point;
        public int radius;

        public CircleMarker(int x, int y, int r)
        {
            point = new Point(x, y);
            radius = r;
        }
    }
}
