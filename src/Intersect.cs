/*
 * Reorders the triangles by colour, hands them to the settings' Intersector, and carries the
 * colours to its output triangles through the parents map. Run takes triangle-to-colours and
 * returns colour-to-triangles. Unless ordered is true, it first reorders by colour and rebuilds
 * idx2colr in the new indices, so parents and colours use the same numbering. RunHybrid inverts
 * each pass's colours back before calling Run again on that output.
 */
using System.Collections.Generic;
using System.Linq;

using EntityOperators.Map;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

using CM2Interop;

namespace CM2Util
{
    using static Misc;

    // Resolves the intersections of the triangulation with the settings' Intersector
    public static class Intersect
    {
        // The triangles of each colour together, colours ascending, uncoloured ones last;
        // order[i]: the old index of the triangle at i
        public static bool OrderTrianglesByColour(IList<IndexTriangle> imts, out List<IndexTriangle> omts,
            KeyedHashset<int, int> icolr2idx, out KeyedHashset<int, int> ocolr2idx, out int[] order
            )
        {
            omts = null; ocolr2idx = null; order = null;
            if (imts == null) { return false; }

            var placed = new bool[imts.Count];
            var ord = new List<int>();
            var coloured = icolr2idx == null ? Enumerable.Empty<int>()
                : icolr2idx.OrderBy((p) => p.Key).SelectMany((p) => p.Value.OrderBy((i) => i));
            // Example: icolr2idx {2:{0}, 1:{3,1}} over 4 triangles yields 1,3,0 and then 0..3, so
            // order is [1,3,0,2]. A triangle in two colours is placed under the lower one.
            // Coloured indices must be below imts.Count.
            foreach (int i in coloured.Concat(Enumerable.Range(0, imts.Count)))
            {
                if (!placed[i]) { placed[i] = true; ord.Add(i); }
            }
            order = ord.ToArray();
            omts = ord.Select((i) => imts[i]).ToList();

            // With no colours, order is the identity and ocolr2idx stays null.
            if (icolr2idx == null) { return true; }
            var place = new int[imts.Count];
            // Inverts order; with [1,3,0,2], place is [2,0,3,1], so {1:{3,1}} becomes {1:{1,0}}.
            for (int k = 0; k < order.Length; k++) { place[order[k]] = k; }
            ocolr2idx = new KeyedHashset<int, int>();
            foreach (var pair in icolr2idx)
            {
                foreach (int i in pair.Value) { ocolr2idx.Add(pair.Key, place[i]); }
            }
            return true;
        }

        // ir: the intersecting triangles found; irr: those left unresolved, bad_tris their indices in omts
        public static bool Run(IList<IndexTriangle> imts, out List<IndexTriangle> omts,
            IList<Point3D> ipts, out List<Point3D> opts, KeyedHashset<int, int> idx2colr,
            out KeyedHashset<int, int> colr2idx, IntersectSettings iset, out IList<int> bad_tris,
            out int ir, out int irr, Messenger msg = null, bool ordered = false
            )
        {
            omts = null; opts = null; colr2idx = null; bad_tris = null; ir = 0; irr = 0;
            if (imts == null || ipts == null || iset == null) { return false; }
            // With the step turned off, the triangulation passes through unchanged, and ir, irr
            // and bad_tris stay empty.
            if (!iset.Run)
            {
                omts = imts.ToList(); opts = ipts.ToList();
                colr2idx = idx2colr?.ColourToIdx();
                bad_tris = new List<int>();
                return true;
            }
            if (!ordered)
            {
                // Only the triangle order changes, so ipts and the corner indices stay valid.
                if (!OrderTrianglesByColour(imts, out var mts, idx2colr?.ColourToIdx(), out var c2i, out _))
                { return false; }
                imts = mts; idx2colr = IdxToColour(c2i);
            }

            msg?.Update("Intersecting...\n");
            // The created intersector is stored in the settings, so later passes reuse it.
            if (iset.Intersector == null) { iset.Intersector = new CM2IntersectCLI(); }
            if (!iset.Intersector.Run(ipts, imts, iset.Tol, out opts, out omts, out int[] parents,
                out List<int> crossing
                )) { return false; }
            // Counts triangles, not pairs: each triangle the intersector reports as crossing.
            ir = crossing.Count;

            // discard the unresolved triangles, keep their points
            if (iset.DiscardUnresolved && crossing.Count > 0)
            {
                // Both filters test the same indices, so parents stays aligned with omts; the
                // points of the dropped triangles stay in opts.
                omts = omts.Where((t, i) => !crossing.Contains(i)).ToList();
                parents = parents.Where((p, i) => !crossing.Contains(i)).ToArray();
                crossing = new List<int>();
            }
            bad_tris = crossing;
            irr = crossing.Count;
            // Each output triangle takes the colours of the input triangle it came from.
            colr2idx = CarryColours(idx2colr, parents);
            msg?.Update("Intersecting triangles: " + ir + ", unresolved: " + irr + "\n");

            // Outputs are already set here, yet with this flag, finding no crossing at all counts
            // as failure.
            if (iset.RequireSomeIntersection && ir == 0)
            {
                msg?.Update("No intersection found\n");
                return false;
            }
            return true;
        }

        // Run again on its own output, up to iset.MaxIterations passes while intersections remain unresolved
        public static bool RunHybrid(IList<IndexTriangle> imts, out List<IndexTriangle> omts,
            IList<Point3D> ipts, out List<Point3D> opts, KeyedHashset<int, int> idx2colr,
            out KeyedHashset<int, int> colr2idx, IntersectSettings iset, out IList<int> bad_tris,
            out int ir, Messenger msg = null, bool ordered = false, UpdateProgressCallBack pcb = null
            )
        {
            omts = null; opts = null; colr2idx = null; bad_tris = null; ir = 0;
            if (iset == null) { return false; }
            // With MaxIterations below 1, no pass runs and true is returned with every output
            // null.
            for (int pass = 1; pass <= iset.MaxIterations; pass++)
            {
                // Progress -1 means unknown; a callback answering false stops with false.
                if (Abort(pcb, -1, "Resolving intersections, pass " + pass)) { return false; }
                if (!Run(imts, out omts, ipts, out opts, idx2colr, out colr2idx, iset, out bad_tris,
                    out ir, out int irr, msg, ordered
                    )) { return false; }
                // Stops once nothing is left unresolved; after the last pass it returns true even
                // with triangles still in bad_tris.
                if (irr == 0) { break; }
                // Run returns colour-to-triangles, while its input wants triangle-to-colours.
                imts = omts; ipts = opts; idx2colr = IdxToColour(colr2idx);
            }
            return true;
        }
    }
}
