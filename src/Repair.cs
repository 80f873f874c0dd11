/*
 * Repairs an indexed triangle mesh whose triangles carry colour sets by alternating remeshing and
 * self-intersection resolution, then running a basic cleanup. Run loops until Intersect.Run
 * reports a zero irr or progress stalls, and keeps a snapshot of the last pass whose fraction of
 * non-bad triangles improved. CleanUp is a static variant that cleans first, resolves
 * intersections with a hybrid pass, allows at most five remesh/intersect rounds, and cleans again.
 * BasicCleanUp removes bad triangles and unused vertices, optionally orients triangles, and
 * carries the colour map and vertex indices through the resulting index maps.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using EntityOperators;
using EntityOperators.Map;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

using static EntityOperators.CollectionExtension;
using static EntityOperators.IndexExtension;
using CM2Interop;

namespace CM2Util
{
    using static Misc;
    using static RemeshSettings;

    // Remeshes and then, Intersects the remeshed mesh
    public class Repair : CM2Base
    {
        public class X {}

        /// <summary>
        /// Progress callback handed to Abort before each remesh and each intersection phase of Run.
        /// </summary>
        protected UpdateProgressCallBack _pcb = null;

        public Repair(IEnumerable<IndexTriangle> mts, IEnumerable<Point3D> pts,
            KeyedHashset<int, int> idx2colr, VolumeSkin.PartitionSettings pset,
            IList<int> bad_tris = null, UpdateProgressCallBack pcb = null
            ) :
            base(mts, pts)
        {
            Idx2Colr = idx2colr;
            PSet = pset;
            // Used only as the Pathologies of the first remesh in Run; later passes use the bad
            // triangles returned by Intersect.Run.
            BadTris = bad_tris;
            _pcb = pcb;
        }

        public VolumeSkin.PartitionSettings PSet { get; protected set; }

        public IList<int> BadTris { get; protected set; }

        // 1 - Improve Triangulation/ Remesh
        // 2 - Intersect
        // loop-1&2
        // 3 - Basic Cleanup
        public override bool Run(Messenger msg = null)
        {
            // RSet and ISet are read from PSet throughout, so Run fails at once, with no message,
            // when it is null.
            if (PSet == null) { return false; }            
            msg?.Update("Conditioning geometry...\n");

            if (IMTs == null || IPts == null)
            {
                msg?.Update("null imts or ipts\n");
                return false;
            }
            // Working copies; the loop rebinds imts and ipts through out parameters and never
            // writes IMTs or IPts.
            List<IndexTriangle> imts = IMTs.ToList();
            List<Point3D> ipts = IPts.ToList();            
            KeyedHashset<int, int> idx2colr = Idx2Colr;
     
            var bad_tris = BadTris;
            double last_success_rate = 0.0;
            int discouragements = 0;
            int discouragements_threshold = 3;
            int iteration = 0, irr = 0, ir;

            List<IndexTriangle> last_successful_imts= null;
            List<Point3D> last_successful_ipts= null;
            KeyedHashset<int, int> last_successful_idx2colr= null;
            string updates = "";
            do
            {
                if (Abort(_pcb, -1, "Improving triangulation " + (String.IsNullOrEmpty(updates)?"" : updates)))
                { return false; }

                iteration++;
                // Each pass remeshes the current mesh and passes the previous pass's bad triangles
                // as pathologies.
                Remesh rem = getRemesher(imts, ipts, PSet.RSet, idx2colr, bad_tris);
                if (rem == null || !rem.Run(msg)) { return false; }

                // Regroups the remeshed triangles by colour and yields colour-to-index, which the
                // next line inverts into the index-to-colour form that Intersect.Run takes.
                if (!Intersect.OrderTrianglesByColour(rem.OMTs?.ToArray(), out imts,
                    rem.Colr2Idx, out KeyedHashset<int, int> colr2idx, out int[] _
                    ))
                { return false;  }

                idx2colr = IdxToColour(colr2idx);
                if (Abort(_pcb, -1, "Resolving intersections"))
                { return false; }

                if (!Intersect.Run(imts, out imts, rem.OPts?.ToArray(), out ipts, idx2colr,
                    out colr2idx, PSet.ISet, out bad_tris, out ir, out irr, msg, true
                    ))
                { return false; }

                idx2colr = IdxToColour(colr2idx);
                // With DiscardUnresolved only one pass runs and no snapshot is taken, so this
                // pass's output goes to cleanup.
                if (PSet.ISet.DiscardUnresolved) { break; }
                else if(bad_tris != null)
                {
                    // Fraction of triangles not flagged bad, e.g. 1000 triangles with 20 bad gives
                    // 0.98.
                    double success_rate = ((double)(imts.Count - bad_tris.Count) )/ imts.Count;
                    // The count is never reset, so three non-improving passes in total, not
                    // necessarily consecutive, end the loop.
                    if (success_rate <= last_success_rate) { discouragements++; }
                    else
                    {
                        // Copies are taken so that later passes, which rebind imts, ipts and
                        // idx2colr, leave the snapshot unchanged.
                        last_successful_imts = imts.ToList();
                        last_successful_ipts = ipts.ToList();
                        last_successful_idx2colr = idx2colr?.KeyValuePairClone();
                        if (bad_tris.Count > 0) {
                            updates = "for resolving the remaining "+bad_tris.Count + " intersections."
                                + (iteration > 2? " This may take a while..." : "");
                        }
                    }
                    // Set even on a worse pass, so each pass is compared with the one before it,
                    // not with the best: 0.95, then 0.90 (a discouragement), then 0.92 counts as
                    // an improvement and replaces the 0.95 snapshot.
                    last_success_rate = success_rate;
                }
                
                if (discouragements >= discouragements_threshold)
                {
                    if (msg == null) { break; }
                    msg.Update("Exceed the maximum number of retries\nContinue without resolving remaining intersections\n");
                    break;
                }
            } while (irr != 0);
            // Falls back to the last improving snapshot; if no pass ever improved, the final
            // pass's output is used.
            imts = last_successful_imts == null? imts : last_successful_imts;
            ipts = last_successful_ipts == null? ipts : last_successful_ipts;
            idx2colr = last_successful_idx2colr == null? idx2colr : last_successful_idx2colr;
            // Default flags orient triangles, remove duplicates and return colour-to-index in
            // Colr2Idx, alongside _omts and _opts.
            return BasicCleanUp(imts, out _omts, ipts, out _opts, idx2colr, out Colr2Idx, msg);
        }

        /// <summary>
        /// Builds a RemeshX from PSet.RSet carrying the colour map and pathologies; subclasses
        /// override this to supply another Remesh.
        /// </summary>
        protected virtual Remesh getRemesher(IEnumerable<IndexTriangle> mts,
            IEnumerable<Point3D> pts, RemeshSettings rset, KeyedHashset<int, int> idx2colr = null,
            IList<int> bad_tris = null
            )
        { return new RemeshX(mts, pts, PSet.RSet) { Idx2Colr = idx2colr, Pathologies = bad_tris}; }

        public static bool CleanUp(IList<IndexTriangle> imts, out List<IndexTriangle> omts,
            IList<Point3D> ipts, out List<Point3D> opts, KeyedHashset<int, int> idx2colr,
            out KeyedHashset<int, int> colr2idx, VolumeSkin.PartitionSettings pset,
            UpdateProgressCallBack pcb = null
            )
        {
            opts = null;
            omts = null;
            colr2idx = null;

            if (pset == null) { return false; }
            Messenger msg = pset.Msg;
            msg?.Update("Clean Up...\n");

            // BASIC CLEANUP
            if (imts == null || ipts == null)
            {
                msg?.Update("null imts or ipts\n");
                return false;
            }            
            // inverse_mapping is false, so the cleaned map stays index-to-colour and replaces
            // idx2colr for the hybrid pass.
            if(!BasicCleanUp(imts, out var cmts, ipts, out var cpts, idx2colr, out idx2colr, msg, true, true, false))
            { return false;  }

            // The bad-triangle output is discarded, so the first remesh below gets no pathologies.
            if (!Intersect.RunHybrid(cmts, out cmts, cpts, out cpts, idx2colr, out colr2idx, pset.ISet, out _, out int ir, msg, false, pcb ))
            { return false; }

            IList<int> bad_tris = null;int irr = 0;int iteration = 0;
            // At most five remesh/intersect rounds; if irr is still nonzero afterwards the whole
            // cleanup fails.
            do {
                idx2colr = IdxToColour(colr2idx);
                Remesh rem = new Remesh(cmts, cpts, pset.RSet)
                    { Idx2Colr = idx2colr, Pathologies = bad_tris };
                if (!rem.Run(msg)) { return false; }
                idx2colr = IdxToColour(rem.Colr2Idx);
                if (!Intersect.Run(rem.OMTs?.ToArray(), out cmts, rem.OPts?.ToArray(), out cpts,
                    idx2colr, out colr2idx, pset.ISet, out bad_tris, out ir, out irr, msg, false
                    )) { return false; }
                iteration++;
            }while (irr != 0 && iteration < 5);
            if (irr != 0) { return false; }
            // The final cleanup uses inverse_mapping true, so colr2idx comes back as
            // colour-to-index.
            idx2colr = IdxToColour(colr2idx);

            // BASIC CLEANUP
            return BasicCleanUp(cmts, out omts, cpts, out opts,
                idx2colr, out colr2idx,  msg, true, true, true
            );
        }

        // 1 - remove "repeating-vertices" triangles and degenerate triangles
        // 2 - use inverse-union-find method to determine the disjoint rigid components
        // 3 - upgrade CCW orientation and do mapping
        // 4 - remove unused vertices
        public static bool BasicCleanUp(IList<IndexTriangle> imts, out List<IndexTriangle> omts,
            IList<Point3D> ipts, out List<Point3D> opts, KeyedHashset<int, int> idx2colr,
            out KeyedHashset<int, int> mapping, Messenger msg = null,
            bool orient_triangles = true, bool rmv_duplicate = true, bool inverse_mapping = true
            )
        {
            return BasicCleanUp(imts, out omts, ipts, out opts, idx2colr, out mapping,
                out int[] _, out Dictionary<int, int> _, msg, orient_triangles, rmv_duplicate,
                inverse_mapping);
        }

        // 1 - remove "repeating-vertices" triangles and degenerate triangles
        // 2 - use inverse-union-find method to determine the disjoint rigid components
        // 3 - upgrade CCW orientation and do mapping
        // 4 - remove unused vertices
        public static bool BasicCleanUp(IList<IndexTriangle> imts, out List<IndexTriangle> omts,
            IList<Point3D> ipts, out List<Point3D> opts, KeyedHashset<int, int> idx2colr,
            out KeyedHashset<int, int> mapping,
            out int[] v2v, out Dictionary<int, int> f2f,
            Messenger msg = null, bool orient_triangles = true, bool rmv_duplicate = true,
            bool inverse_mapping = true
            )
        {
            // Every output is null on each failure path; mapping also stays null when idx2colr is
            // null.
            omts = null; opts = null;
            mapping  = null;
            v2v = null;f2f= null;
            msg?.Update("Basic Clean-Up...\n");
            
            // 1 & 2
            if (!MeshUtility.CleanMesh(ipts, imts, out var cpts, out var cmts,
                out var v2cv, out f2f, rmv_duplicate))
            {
                msg?.Update("null cpts, cmts or f2f\n");
                return false;
            }
            // cmts, cpts, v2cv and f2f are the cleaned mesh, its original-to-cleaned vertex map
            // and its triangle map.
            msg?.Update("Triangles: " + imts.Count + " => " + cmts.Count + "\n");

            // 4
            if (!Filter.FilterOutUnusedVertices(cmts, cpts, out var fmts, out var fpts, out var cv2fv))
            {
                msg?.Update("null fpts or fmts\n");
                return false;
            }
            msg?.Update("Vertices: " + ipts.Count + " => " + fpts.Count + "\n");

            // 3
            if (orient_triangles) { MeshUtility.OrientTriangles(fmts, fpts); }
            // Carries colours across cleaning: each colour of original triangle i is attached to
            // its new index fi, e.g. triangle 7 with colours {2,5} and f2f 7→3 gives 3→2 and 3→5.
            if (idx2colr != null)
            {
                var fmapping = new KeyedHashset<int, int>();
                foreach (var f2fpair in f2f)
                {
                    int i = f2fpair.Key, fi = f2fpair.Value;
                    if(idx2colr.TryGetValue(i, out var set))
                    {
                        foreach (var e in set) { fmapping.Add(fi, e); }
                    }                    
                }
                mapping = inverse_mapping ? fmapping.ColourToIdx() : fmapping;
            }
            // Composes the two vertex maps, e.g. v2cv[4]=2 and cv2fv[2]=1 give v2v[4]=1; entries
            // whose cleaned index is not valid in cv2fv keep 0.
            v2v = new int[ipts.Count];
            for (int i = 0; i < v2cv.Length; i++)
            {
                int cv = v2cv[i];
                if (cv2fv.IsValidIndex(cv)) { v2v[i] = cv2fv[cv]; }
            }            
            
            omts = fmts.ToList();
            opts = fpts.ToList();

            // An empty result counts as failure even though omts and opts are already assigned.
            return omts != null && omts.Count > 0 && opts != null && opts.Count > 0;
        }
    }
}
