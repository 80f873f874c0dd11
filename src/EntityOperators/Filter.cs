/*
 * Drops the points no triangle refers to and renumbers the triangles' corners to match.
 */
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace EntityOperators
{
    public static class Filter
    {
        // keeps the points some triangle uses, in their order; v2v: old point to new point, -1 where dropped
        public static bool FilterOutUnusedVertices(IList<IndexTriangle> imts, IList<Point3D> ipts,
            out List<IndexTriangle> omts, out List<Point3D> opts, out int[] v2v
            )
        {
            omts = null; opts = null; v2v = null;
            if (imts == null || ipts == null) { return false; }

            var used = new bool[ipts.Count];
            // Every corner must index into ipts, or this throws.
            foreach (var t in imts) { used[t.V1] = used[t.V2] = used[t.V3] = true; }
            opts = new List<Point3D>();
            v2v = new int[ipts.Count];
            for (int i = 0; i < ipts.Count; i++)
            {
                // Example: used [T,F,T] gives v2v [0,-1,1] and opts with points 0 and 2.
                v2v[i] = used[i] ? opts.Count : -1;
                if (used[i]) { opts.Add(ipts[i]); }
            }
            // Out parameters cannot be captured by a lambda, so a local copy is used.
            var map = v2v;
            // Every corner is marked used, so no -1 reaches the new triangles.
            omts = imts.Select((t) => new IndexTriangle(map[t.V1], map[t.V2], map[t.V3])).ToList();
            return true;
        }
    }
}
