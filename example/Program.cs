/*
 * Builds two closed boxes, each of 12 triangles with one colour per box, as one triangle soup,
 * with the second box shifted so that the two overlap. It runs Repair on the soup with default
 * remesh settings, intersect settings in mode Once, and a Messenger writing to the console. It
 * prints the triangle, point and per-colour counts before the run, and again after it only when
 * the run succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using EntityOperators.Map;

using CM2Util;

namespace Example
{
    // Runs Repair on two closed boxes of 12 triangles, one colour each, overlapping off-centre
    public class Program
    {
        /// <summary>
        /// Triples of corner numbers 0..7, four triangles to a face, wound so that each normal
        /// points out of the box; the first triple (0,2,1) has normal (0,0,-1) on the bottom face.
        /// </summary>
        private static readonly int[] _corners = {
            0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
            3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };

        public static void Main()
        {
            var pts = new List<Point3D>();
            var mts = new List<IndexTriangle>();
            var idx2colr = new KeyedHashset<int, int>();
            // Box 1 has its low corner at the origin in colour 1; box 2 starts at (1,0.5,0.25) in
            // colour 2, so both boxes of size 2 share the region x 1..2, y 0.5..2, z 0.25..2.
            foreach (var (x, y, z, colour) in new[] { (0.0, 0.0, 0.0, 1), (1.0, 0.5, 0.25, 2) })
            {
                // Corner numbers in _corners are offsets from this box's first point.
                int first = pts.Count;
                for (int k = 0; k < 8; k++)
                {
                    // k=0..3 gives the bottom ring (0,0),(2,0),(2,2),(0,2) at z; k=4..7 gives the
                    // same ring at z+2.
                    pts.Add(new Point3D(x + 2 * ((k + 1) / 2 % 2), y + 2 * (k / 2 % 2), z + 2 * (k / 4)));
                }
                for (int i = 0; i < _corners.Length; i += 3)
                {
                    // The key is the index the triangle is about to get, so each triangle maps to
                    // its box's colour.
                    idx2colr.Add(mts.Count, colour);
                    mts.Add(new IndexTriangle(first + _corners[i], first + _corners[i + 1], first + _corners[i + 2]));
                }
            }
            // Idx2colr maps triangle to colour, and print expects colour to triangles, hence the
            // inversion; this prints 24 triangles, 16 points, and 12 for each colour.
            print("Before", mts.Count, pts.Count, idx2colr.ColourToIdx());

            var msg = new Messenger(Console.Out);
            var pset = new VolumeSkin.PartitionSettings
            {
                RSet = new RemeshSettings(),
                ISet = new IntersectSettings(IntersectSettings.Mode.Once),
                Msg = msg
            };
            var repair = new Repair(mts, pts, idx2colr, pset);
            bool ok = repair.Run(msg);
            Console.WriteLine("Run " + (ok ? "succeeded" : "failed"));
            // The outputs are read only on success.
            if (ok) { print("After", repair.OMTs.Count, repair.OPts.Count, repair.Colr2Idx); }
        }

        private static void print(string when, int triangles, int points, KeyedHashset<int, int> colr2idx)
        {
            // The colours are listed in ascending order, each with the size of its triangle set.
            Console.WriteLine(when + ": " + triangles + " triangles, " + points + " points" + string.Concat(
                colr2idx.OrderBy((p) => p.Key).Select((p) => ", colour " + p.Key + ": " + p.Value.Count + " triangles")));
        }
    }
}
