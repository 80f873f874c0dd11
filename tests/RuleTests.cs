/*
 * Checks the mesh rules one at a time on small hand-made meshes: how CleanMesh merges points and
 * drops triangles, how OrientTriangles turns faces the same way, how OrderTrianglesByColour
 * reorders triangles, and how Intersect.Run and RunHybrid behave under different
 * IntersectSettings. Each test builds its own input, so the tests share no state.
 */
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using EntityOperators;
using EntityOperators.Map;
using Xunit;

namespace CM2Util.Tests
{
    public class RuleTests
    {
        [Fact]
        public void CleanMeshMergesPointsAndDropsDegenerateAndDuplicateTriangles()
        {
            // points 3 to 5 repeat points 2, 1 and 0, and point 6 lies on the line through points
            // 0 and 1
            var pts = new List<Point3D> {
                new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0),
                new Point3D(0, 1, 0), new Point3D(1, 0, 0), new Point3D(0, 0, 0), new Point3D(2, 0, 0) };
            // after merging, triangle 1 becomes (2, 1, 0), which is triangle 0 turned over, and
            // triangle 2 has all three corners on one line
            var mts = new List<IndexTriangle> {
                new IndexTriangle(0, 1, 2), new IndexTriangle(3, 4, 5), new IndexTriangle(0, 1, 6) };

            Assert.True(MeshUtility.CleanMesh(pts, mts, out var opts, out var omts, out var v2v, out var f2f, true));
            Assert.Equal(4, opts.Count);
            // each input point maps to its merged index; point 6 keeps a slot (index 3) even
            // though its only triangle is dropped
            Assert.Equal(new[] { 0, 1, 2, 2, 1, 0, 3 }, v2v);
            // triangle 1 folds into output triangle 0, and the flat triangle 2 has no entry at all
            Assert.Equal(new Dictionary<int, int> { { 0, 0 }, { 1, 0 } }, f2f);

            Assert.True(MeshUtility.CleanMesh(pts, mts, out opts, out omts, out v2v, out f2f, false));
            // with the last argument false, the turned-over copy keeps its own output triangle
            Assert.Equal(new Dictionary<int, int> { { 0, 0 }, { 1, 1 } }, f2f);
            Assert.False(MeshUtility.CleanMesh(null, mts, out opts, out omts, out v2v, out f2f, true));
        }

        [Fact]
        public void OrientTrianglesTurnsAClosedPieceGivenInwardOutward()
        {
            var box = new Boxes().Add(0, 0, 0, 1, 1);
            var outward = box.MTs.Select(rotated).ToList();
            // flips the first 11 triangles by swapping two corners and leaves the rest as built,
            // so the piece is mostly inside out
            var mts = box.MTs.Select((t, i) => i < 11 ? new IndexTriangle(t.V1, t.V3, t.V2) : t).ToList();

            MeshUtility.OrientTriangles(mts, box.Pts);
            // the comparison goes through rotated because an oriented triangle may start from any
            // of its corners
            Assert.Equal(outward, mts.Select(rotated));
        }

        // the corners from the smallest, in winding order
        private static (int, int, int) rotated(IndexTriangle t)
        {
            // for (5, 2, 7), m is 2 and the result is (2, 7, 5), while the flipped (5, 7, 2) gives
            // (2, 5, 7), so winding still counts
            int m = new[] { t.V1, t.V2, t.V3 }.Min();
            return m == t.V1 ? (t.V1, t.V2, t.V3) : m == t.V2 ? (t.V2, t.V3, t.V1) : (t.V3, t.V1, t.V2);
        }

        [Fact]
        public void OrderTrianglesByColourGroupsColoursAscendingUncolouredLast()
        {
            var mts = Enumerable.Range(0, 5).Select((i) => new IndexTriangle(i, i, i)).ToList();
            // triangle 0 carries both colours 2 and 1, and triangles 1 and 2 have no colour
            var colr2idx = new KeyedHashset<int, int> { { 2, new HashSet<int> { 3, 0 } }, { 1, new HashSet<int> { 4, 0 } } };

            Assert.True(Intersect.OrderTrianglesByColour(mts, out var omts, colr2idx, out var ocolr2idx, out int[] order));
            // colour 1 goes first with triangles 0 and 4, colour 2 adds only 3 because 0 is
            // already placed, then the uncoloured 1 and 2 follow; order[i] is the old index at new
            // place i
            Assert.Equal(new[] { 0, 4, 3, 1, 2 }, order);
            Assert.Equal(order, omts.Select((t) => t.V1));
            // the sets hold new indices, and triangle 0, still at place 0, stays in both colours
            Assert.Equal(new[] { 0, 1 }, ocolr2idx[1].OrderBy((i) => i));
            Assert.Equal(new[] { 0, 2 }, ocolr2idx[2].OrderBy((i) => i));
        }

        [Fact]
        public void IntersectDiscardsUnresolvedRequiresSomeIntersectionOrPassesThrough()
        {
            // overlapping, colour 2 first: ordered by colour before intersecting
            var boxes = new Boxes().Add(1, 0.5, 0.25, 2, 2).Add(0, 0, 0, 2, 1);
            var iset = new IntersectSettings(IntersectSettings.Mode.Once);
            Assert.True(Intersect.Run(boxes.MTs, out var omts, boxes.Pts, out var opts, boxes.Idx2Colr,
                out var colr2idx, iset, out var bad_tris, out int ir, out int irr));
            // output triangle 0 has colour 1, since triangles are ordered by colour before
            // intersecting
            Assert.Contains(0, colr2idx[1]);
            Assert.InRange(ir, 1, 23);
            // with DiscardUnresolved off, irr equals ir and all 24 triangles come back
            Assert.Equal((ir, 24), (irr, omts.Count));

            iset.DiscardUnresolved = true;
            Assert.True(Intersect.Run(boxes.MTs, out omts, boxes.Pts, out opts, boxes.Idx2Colr,
                out colr2idx, iset, out bad_tris, out int dir, out irr));
            // the same ir triangles are found but removed, which leaves 24 - ir triangles, 16
            // points and an irr of 0
            Assert.Equal((ir, 0, 24 - ir, 16), (dir, irr, omts.Count, opts.Count));

            iset.RequireSomeIntersection = true;
            var apart = Boxes.Apart();
            // boxes that don't touch fail once some intersection is required
            Assert.False(Intersect.Run(apart.MTs, out omts, apart.Pts, out opts, apart.Idx2Colr,
                out colr2idx, iset, out bad_tris, out ir, out irr));

            iset.Run = false;
            // with Run false the input comes back unchanged and nothing is counted, even though
            // the other flags are still set
            Assert.True(Intersect.Run(boxes.MTs, out omts, boxes.Pts, out opts, boxes.Idx2Colr,
                out colr2idx, iset, out bad_tris, out ir, out irr));
            Assert.Equal(boxes.MTs, omts);
            Assert.Equal(0, ir);
        }
    
        [Fact]
        public void RunHybridPassesWhileIntersectionsRemainAndStopsWhenAsked()
        {
            var iset = new IntersectSettings(IntersectSettings.Mode.MultiIterations);
            foreach (var (boxes, expected) in new[] { (Boxes.Overlapping(), 5), (Boxes.Apart(), 1) })
            {
                int passes = 0;
                Assert.True(Intersect.RunHybrid(boxes.MTs, out _, boxes.Pts, out _, boxes.Idx2Colr, out _,
                    iset, out _, out _, null, false, (p, m) => ++passes > 0));
                // overlapping boxes take 5 calls and boxes apart take just 1
                Assert.Equal(expected, passes);
            }
            var apart = Boxes.Apart();
            // a callback that returns false makes RunHybrid return false
            Assert.False(Intersect.RunHybrid(apart.MTs, out _, apart.Pts, out _, apart.Idx2Colr, out _,
                iset, out _, out _, null, false, (p, m) => false));
        }
    }
}
