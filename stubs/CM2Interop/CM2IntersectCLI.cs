// Stand-in for the CM2 intersector of the CM2 mesher interop, which can't be had here.
// It resolves nothing: it gives back the triangulation it got, each triangle its own parent,
// and finds for real the triangles that cross another one.
using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace CM2Interop
{
    public class CM2IntersectCLI
    {
        // parents[i]: the index of the given triangle that triangle i of omts came from
        // crossing: the indices of the triangles of omts that cross another one, within tol
        public bool Run(IList<Point3D> ipts, IList<IndexTriangle> imts, double tol,
            out List<Point3D> opts, out List<IndexTriangle> omts, out int[] parents,
            out List<int> crossing
            )
        {
            opts = ipts.ToList();
            omts = imts.Select((t) => new IndexTriangle(t.V1, t.V2, t.V3)).ToList();
            parents = Enumerable.Range(0, omts.Count).ToArray();
            var found = new SortedSet<int>();
            for (int i = 0; i < imts.Count; i++)
            {
                for (int j = i + 1; j < imts.Count; j++)
                {
                    if (corners(imts[i]).Intersect(corners(imts[j])).Any()) { continue; } // neighbours
                    if (edgeCrosses(ipts, imts[i], imts[j], tol) || edgeCrosses(ipts, imts[j], imts[i], tol))
                    {
                        found.Add(i); found.Add(j);
                    }
                }
            }
            crossing = found.ToList();
            return true;
        }

        private static int[] corners(IndexTriangle t) { return new[] { t.V1, t.V2, t.V3 }; }

        // whether an edge of a passes through b, within tol
        private static bool edgeCrosses(IList<Point3D> pts, IndexTriangle a, IndexTriangle b, double tol)
        {
            int[] ca = corners(a);
            Point3D[] cb = corners(b).Select((i) => pts[i]).ToArray();
            Point3D n = cross(cb[1] - cb[0], cb[2] - cb[0]);
            double len = Math.Sqrt(dot(n, n));
            if (len == 0) { return false; }
            n = n * (1 / len);
            for (int k = 0; k < 3; k++)
            {
                Point3D p = pts[ca[k]], q = pts[ca[(k + 1) % 3]];
                double dp = dot(p - cb[0], n), dq = dot(q - cb[0], n);
                if ((dp > tol && dq > tol) || (dp < -tol && dq < -tol) || dp == dq) { continue; }
                Point3D x = p + (q - p) * Math.Clamp(dp / (dp - dq), 0, 1);
                if (inside(cb, x, n, tol)) { return true; }
            }
            return false;
        }

        // whether x, in the plane of the triangle c of normal n, lies within tol of its inside
        private static bool inside(Point3D[] c, Point3D x, Point3D n, double tol)
        {
            for (int m = 0; m < 3; m++)
            {
                Point3D e = c[(m + 1) % 3] - c[m];
                if (dot(cross(e, x - c[m]), n) < -tol * Math.Sqrt(dot(e, e))) { return false; }
            }
            return true;
        }

        private static double dot(Point3D a, Point3D b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        private static Point3D cross(Point3D a, Point3D b)
        {
            return new Point3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
    }
}
