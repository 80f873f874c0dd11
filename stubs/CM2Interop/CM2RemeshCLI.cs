// Stand-in for the CM2 surface remesher of the CM2 mesher interop, which can't be had here.
// It remeshes nothing: it gives back the triangulation it got, each triangle its own parent.
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace CM2Interop
{
    public class CM2RemeshCLI
    {
        // parents[i]: the index of the given triangle that triangle i of omts came from
        public bool Run(IList<Point3D> ipts, IList<IndexTriangle> imts, IList<int> pathologies,
            out List<Point3D> opts, out List<IndexTriangle> omts, out int[] parents
            )
        {
            opts = ipts.ToList();
            omts = imts.Select((t) => new IndexTriangle(t.V1, t.V2, t.V3)).ToList();
            parents = Enumerable.Range(0, omts.Count).ToArray();
            return true;
        }
    }
}
