using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace EntityOperators
{
    public static class MeshUtility
    {
        // Merges the points that stand at the same place (v2v: old point to new point), then drops
        // the triangles without area, repeating corners included, and, with rmv_duplicate, those whose
        // corners a kept triangle already has (f2f maps them to that one; f2f: old triangle to new triangle)
        public static bool CleanMesh(IList<Point3D> ipts, IList<IndexTriangle> imts,
            out List<Point3D> opts, out List<IndexTriangle> omts, out int[] v2v,
            out Dictionary<int, int> f2f, bool rmv_duplicate = true
            )
        {
            opts = null; omts = null; v2v = null; f2f = null;
            if (ipts == null || imts == null) { return false; }

            var at = new Dictionary<(double, double, double), int>();
            opts = new List<Point3D>();
            v2v = new int[ipts.Count];
            for (int i = 0; i < ipts.Count; i++)
            {
                var p = ipts[i];
                if (!at.TryGetValue((p.X, p.Y, p.Z), out int j)) { j = opts.Count; at[(p.X, p.Y, p.Z)] = j; opts.Add(p); }
                v2v[i] = j;
            }

            omts = new List<IndexTriangle>();
            f2f = new Dictionary<int, int>();
            var kept = new Dictionary<(int, int, int), int>();
            for (int i = 0; i < imts.Count; i++)
            {
                var t = new IndexTriangle(v2v[imts[i].V1], v2v[imts[i].V2], v2v[imts[i].V3]);
                var area = cross(opts[t.V2] - opts[t.V1], opts[t.V3] - opts[t.V1]);
                if (dot(area, area) == 0) { continue; }
                var c = new[] { t.V1, t.V2, t.V3 }.OrderBy((v) => v).ToArray();
                if (rmv_duplicate && kept.TryGetValue((c[0], c[1], c[2]), out int k)) { f2f[i] = k; continue; }
                kept[(c[0], c[1], c[2])] = omts.Count;
                f2f[i] = omts.Count;
                omts.Add(t);
            }
            return true;
        }

        // In place: one winding for each edge-connected piece; a closed piece faces outward
        public static void OrientTriangles(IList<IndexTriangle> mts, IList<Point3D> pts)
        {
            var edges = new Dictionary<(int, int), List<int>>();
            for (int i = 0; i < mts.Count; i++)
            {
                foreach (var (a, b) in edgesOf(mts[i]))
                {
                    if (!edges.TryGetValue(key(a, b), out var list)) { edges[key(a, b)] = list = new List<int>(); }
                    list.Add(i);
                }
            }
            var done = new bool[mts.Count];
            for (int s = 0; s < mts.Count; s++)
            {
                if (done[s]) { continue; }
                done[s] = true;
                var piece = new List<int> { s };
                for (int k = 0; k < piece.Count; k++)
                {
                    foreach (var (a, b) in edgesOf(mts[piece[k]]))
                    {
                        foreach (int j in edges[key(a, b)].Where((j) => !done[j]))
                        {
                            done[j] = true;
                            piece.Add(j);
                            // across a shared edge, neighbours run it in opposite directions
                            if (edgesOf(mts[j]).Contains((a, b))) { mts[j] = flip(mts[j]); }
                        }
                    }
                }
                // a closed piece faces outward when its signed volume is positive
                double volume = piece.Sum((i) => dot(pts[mts[i].V1], cross(pts[mts[i].V2], pts[mts[i].V3])));
                if (volume < 0) { foreach (int i in piece) { mts[i] = flip(mts[i]); } }
            }
        }

        private static (int, int)[] edgesOf(IndexTriangle t) { return new[] { (t.V1, t.V2), (t.V2, t.V3), (t.V3, t.V1) }; }

        private static (int, int) key(int a, int b) { return a < b ? (a, b) : (b, a); }

        private static IndexTriangle flip(IndexTriangle t) { return new IndexTriangle(t.V1, t.V3, t.V2); }

        private static double dot(Point3D a, Point3D b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        private static Point3D cross(Point3D a, Point3D b)
        {
            return new Point3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
    }
}
