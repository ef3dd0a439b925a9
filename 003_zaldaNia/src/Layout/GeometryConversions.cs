/*
 * Turns the graph's geometry interfaces into the Y-prefixed rectangle, point, size and point-path
 * types, with null input giving null output. ToYRectangle and ToYPointPath are extension methods,
 * while ToYPoint and ToYDimension must be called as plain static methods.
 */
namespace zaldaNia.Layout
{
    using System.Collections.Generic;

    using zaldaNia.Algorithms.Geometry;
    using zaldaNia.Geometry;

    internal static class GeometryConversions
    {
        public static YRectangle ToYRectangle(this IRectangle _this)
        {
            if (_this == null)
            {
                return null;
            }
            return new YRectangle(_this.X, _this.Y, _this.Width, _this.Height);
        }

        public static YPoint ToYPoint(IPoint _this)
        {
            if (_this == null)
            {
                return null;
            }
            return new YPoint(_this.X, _this.Y);
        }

        public static YDimension ToYDimension(ISize _this)
        {
            if (_this == null)
            {
                return null;
            }
            return new YDimension(_this.Width, _this.Height);
        }

        public static YPointPath ToYPointPath(this IEnumerable<IPoint> _this)
        {
            if (_this == null)
            {
                return null;
            }
            // Points are appended to the path's list in enumeration order; an empty
            // sequence gives an empty path, and a null point in the sequence throws.
            var yPointPath = new List<YPoint>();
            foreach (IPoint p in _this)
            {
                yPointPath.Add(new YPoint(p.X, p.Y));
            }
            // ToArray copies the collected points into the array the YPointPath constructor takes.
            return new YPointPath(yPointPath.ToArray());
        }
    }
}
