/*
 * Adds nothing to Remesh; the constructor passes the triangulation and settings straight through.
 */
using System.Collections.Generic;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace CM2Util
{
    // The remesher that Repair uses
    public class RemeshX : Remesh
    {
        public RemeshX(IEnumerable<IndexTriangle> mts, IEnumerable<Point3D> pts, RemeshSettings rset) :
            base(mts, pts, rset)
        {
        }
    }
}
