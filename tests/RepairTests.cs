/*
 * Exercises Repair's static BasicCleanUp and CleanUp and its Run on box soups, checking counts,
 * colour maps and the progress log. The settings helper makes default remesh settings, intersect
 * mode Once with DiscardUnresolved switchable, and a Messenger on the given StringWriter, so a
 * test can search the log text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using EntityOperators.Map;
using Xunit;

namespace CM2Util.Tests
{
    public class RepairTests
    {
        private static VolumeSkin.PartitionSettings settings(StringWriter log, bool discard = false)
        {
            return new VolumeSkin.PartitionSettings
            {
                RSet = new RemeshSettings(),
                ISet = new IntersectSettings(IntersectSettings.Mode.Once) { DiscardUnresolved = discard },
                Msg = new Messenger(log)
            };
        }

        [Fact]
        public void BasicCleanUpCarriesColoursOverACleanedSoup()
        {
            // one box as a soup, each triangle with three points of its own, in colours 1 and 2;
            // then triangle 7 again, reversed, in colour 3, and a degenerate triangle in colour 4
            var box = new Boxes().Add(0, 0, 0, 1, 1);
            var pts = new List<Point3D>();
            var mts = new List<IndexTriangle>();
            var idx2colr = new KeyedHashset<int, int>();
            foreach (var t in box.MTs)
            {
                // Triangles 0..5 get colour 1, and 6..11 colour 2.
                idx2colr.Add(mts.Count, mts.Count < 6 ? 1 : 2);
                mts.Add(new IndexTriangle(pts.Count, pts.Count + 1, pts.Count + 2));
                // Each triangle gets three points of its own, 36 in all, so equal coordinates
                // repeat.
                pts.AddRange(new[] { box.Pts[t.V1], box.Pts[t.V2], box.Pts[t.V3] });
            }
            // Reuses triangle 7's point indices, so the reversed copy has the same three corners.
            mts.Add(new IndexTriangle(mts[7].V1, mts[7].V3, mts[7].V2));
            idx2colr.Add(12, 3);
            // Repeats corner 0, so this triangle has no area.
            mts.Add(new IndexTriangle(0, 0, 1));
            idx2colr.Add(13, 4);

            Assert.True(Repair.BasicCleanUp(mts, out var omts, pts, out var opts, idx2colr, out var colr2idx));
            // 14 triangles minus the degenerate one and the duplicate leave 12; the 36 points
            // merge to the box's 8 corners.
            Assert.Equal((12, 8), (omts.Count, opts.Count));
            // Colour 4 is gone with the degenerate triangle, but colour 3 survives.
            Assert.Equal(new[] { 1, 2, 3 }, colr2idx.Keys.OrderBy((c) => c));
            Assert.Equal((6, 6), (colr2idx[1].Count, colr2idx[2].Count));
            // The duplicate's colour lands on a triangle that also has colour 2, the colour of
            // triangle 7.
            Assert.Contains(colr2idx[3].Single(), colr2idx[2]);
        }

        [Fact]
        public void RunMakesOnePassWhenNothingIntersects()
        {
            var boxes = Boxes.Apart();
            var log = new StringWriter();
            var repair = new Repair(boxes.MTs, boxes.Pts, boxes.Idx2Colr, settings(log));

            Assert.True(repair.Run(new Messenger(log)));
            // One remesh message in the log: a single pass sufficed.
            Assert.Single(Regex.Matches(log.ToString(), "Remeshing"));
            // Nothing crosses, so the 24 triangles and 16 points come through unchanged.
            Assert.Equal((24, 16), (repair.OMTs.Count, repair.OPts.Count));
            Assert.Equal((12, 12), (repair.Colr2Idx[1].Count, repair.Colr2Idx[2].Count));
        }

        [Fact]
        public void RunGivesUpAfterItsRetriesAndKeepsTheCrossingTriangles()
        {
            var boxes = Boxes.Overlapping();
            var log = new StringWriter();
            var repair = new Repair(boxes.MTs, boxes.Pts, boxes.Idx2Colr, settings(log));

            Assert.True(repair.Run(new Messenger(log)));
            // The overlapping boxes stay crossing, so Run logs that it gave up, yet still returns
            // true.
            Assert.Contains("Exceed the maximum number of retries", log.ToString());
            // Four remesh messages in the log.
            Assert.Equal(4, Regex.Matches(log.ToString(), "Remeshing").Count);
            // With DiscardUnresolved false, the crossing triangles stay in the output.
            Assert.Equal(24, repair.OMTs.Count);
            Assert.Equal(12, repair.Colr2Idx[2].Count);
        }

        [Fact]
        public void RunStopsWhenTheCallbackAsks()
        {
            var boxes = Boxes.Apart();
            // The callback refuses any message starting with "Resolving", such as RunHybrid's pass
            // message.
            var repair = new Repair(boxes.MTs, boxes.Pts, boxes.Idx2Colr, settings(new StringWriter()),
                pcb: (p, m) => !m.StartsWith("Resolving"));

            Assert.False(repair.Run());
            // A stopped run leaves the outputs unset.
            Assert.Null(repair.OMTs);
        }

        [Fact]
        public void CleanUpSucceedsUnlessIntersectionsRemain()
        {
            var apart = Boxes.Apart();
            Assert.True(Repair.CleanUp(apart.MTs, out var omts, apart.Pts, out var opts, apart.Idx2Colr,
                out var colr2idx, settings(new StringWriter())));
            Assert.Equal((24, 16, 12), (omts.Count, opts.Count, colr2idx[1].Count));

            var overlapping = Boxes.Overlapping();
            // Crossings that remain make CleanUp fail.
            Assert.False(Repair.CleanUp(overlapping.MTs, out omts, overlapping.Pts, out opts,
                overlapping.Idx2Colr, out colr2idx, settings(new StringWriter())));
            // With DiscardUnresolved on, the same input succeeds.
            Assert.True(Repair.CleanUp(overlapping.MTs, out omts, overlapping.Pts, out opts,
                overlapping.Idx2Colr, out colr2idx, settings(new StringWriter(), true)));
            // Some triangles were dropped, but not all of them.
            Assert.InRange(omts.Count, 1, 23);
        }
    }
}
