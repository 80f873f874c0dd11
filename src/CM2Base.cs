using System.Collections.Generic;
using System.Linq;

using EntityOperators.Map;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

namespace CM2Util
{
    // A mesher step: input triangulation and colours in, output triangulation and colours out
    public abstract class CM2Base
    {
        protected List<IndexTriangle> _omts = null;
        protected List<Point3D> _opts = null;

        // colour to the output's triangle indices
        public KeyedHashset<int, int> Colr2Idx = null;

        public CM2Base(IEnumerable<IndexTriangle> mts, IEnumerable<Point3D> pts)
        {
            IMTs = mts?.ToList();
            IPts = pts?.ToList();
        }

        public IList<IndexTriangle> IMTs { get; protected set; }

        public IList<Point3D> IPts { get; protected set; }

        // triangle index to its colours
        public KeyedHashset<int, int> Idx2Colr { get; set; }

        public List<IndexTriangle> OMTs { get { return _omts; } }

        public List<Point3D> OPts { get { return _opts; } }

        public abstract bool Run(Messenger msg = null);
    }
}
