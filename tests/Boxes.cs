/*
 * Builds test soups of axis-aligned boxes. Each Add appends eight corners and twelve triangles
 * numbered from the current counts, gives every new triangle the one colour, and returns this for
 * chaining. Apart puts two boxes of size 2 with a gap of 3 between them along x. Overlapping
 * shifts the second box so the two share x 1..2, y 0.5..2, z 0.25..2.
 */
using System.Collections.Generic;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using EntityOperators.Map;

namespace CM2Util.Tests
{
    // Closed boxes of 12 outward triangles, one colour each, added to one triangle soup
    public class Boxes
    {
        /// <summary>
        /// Corner numbers relative to a box's first point; the first triple (0,2,1) faces -z on the
        /// bottom.
        /// </summary>
        public static readonly int[] Corners = {
            0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
            3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };

        public List<Point3D> Pts = new List<Point3D>();
        public List<IndexTriangle> MTs = new List<IndexTriangle>();
        public KeyedHashset<int, int> Idx2Colr = new KeyedHashset<int, int>();

        public Boxes Add(double x, double y, double z, double size, int colour)
        {
            int first = Pts.Count;
            for (int k = 0; k < 8; k++)
            {
                // k=0..3 gives the bottom ring (0,0),(s,0),(s,s),(0,s); k=4..7 gives the same ring
                // at z+size.
                Pts.Add(new Point3D(x + size * ((k + 1) / 2 % 2), y + size * (k / 2 % 2), z + size * (k / 4)));
            }
            for (int i = 0; i < Corners.Length; i += 3)
            {
                // Keyed before MTs grows, so the key is the new triangle's index.
                Idx2Colr.Add(MTs.Count, colour);
                MTs.Add(new IndexTriangle(first + Corners[i], first + Corners[i + 1], first + Corners[i + 2]));
            }
            return this;
        }

        public static Boxes Apart() { return new Boxes().Add(0, 0, 0, 2, 1).Add(5, 0, 0, 2, 2); }

        public static Boxes Overlapping() { return new Boxes().Add(0, 0, 0, 2, 1).Add(1, 0.5, 0.25, 2, 2); }
    }
}
