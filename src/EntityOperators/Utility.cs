/*
 * Computes an axis-aligned bounding box and the Euclidean distance between two points.
 */
using System;
using System.Collections.Generic;

using devDept.Geometry;

namespace EntityOperators
{
    public static class Utility
    {
        // null min and max when there are no points
        public static void BoundingBox(IEnumerable<Point3D> pts, out Point3D min, out Point3D max)
        {
            min = null; max = null;
            // A null pts throws; an empty one leaves both outputs null.
            foreach (var p in pts)
            {
                // The first point is copied twice, so min, max and the input point are separate
                // objects.
                if (min == null) { min = new Point3D(p.X, p.Y, p.Z); max = new Point3D(p.X, p.Y, p.Z); continue; }
                // New points are built each time, so no input point is changed.
                min = new Point3D(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z));
                max = new Point3D(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z));
            }
        }

        // the distance between two points
        public static double AbsDist(this Point3D a, Point3D b)
        {
            var d = a - b;
            return Math.Sqrt(d.X * d.X + d.Y * d.Y + d.Z * d.Z);
        }
    }
}
