using EntityOperators.Map;

namespace CM2Util
{
    public static class Misc
    {
        // colour to triangles => triangle to colours
        public static KeyedHashset<int, int> IdxToColour(KeyedHashset<int, int> colr2idx) { return invert(colr2idx); }

        // triangle to colours => colour to triangles
        public static KeyedHashset<int, int> ColourToIdx(this KeyedHashset<int, int> idx2colr) { return invert(idx2colr); }

        // colour to the new triangles, each new triangle i taking the colours of its parent parents[i]
        public static KeyedHashset<int, int> CarryColours(KeyedHashset<int, int> idx2colr, int[] parents)
        {
            if (idx2colr == null) { return null; }
            var colr2idx = new KeyedHashset<int, int>();
            for (int i = 0; i < parents.Length; i++)
            {
                if (idx2colr.TryGetValue(parents[i], out var set)) { foreach (int c in set) { colr2idx.Add(c, i); } }
            }
            return colr2idx;
        }

        // true when the callback asks to stop
        public static bool Abort(UpdateProgressCallBack pcb, int progress, string message)
        {
            return pcb != null && !pcb(progress, message);
        }

        private static KeyedHashset<int, int> invert(KeyedHashset<int, int> map)
        {
            if (map == null) { return null; }
            var inverse = new KeyedHashset<int, int>();
            foreach (var pair in map) { foreach (int v in pair.Value) { inverse.Add(v, pair.Key); } }
            return inverse;
        }
    }
}
