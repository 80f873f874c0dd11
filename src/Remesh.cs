/*
 * Runs the remesh step: it passes the input triangulation to the settings' Remesher, creating a
 * CM2RemeshCLI when none is set. It stores the result in the output lists and maps colours to
 * output triangles through parents. Idx2Colr must be set before Run to get colours; while it is
 * null, Colr2Idx stays null.
 */
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

using CM2Interop;

namespace CM2Util
{
    using static Misc;

    // Remeshes the triangulation with the settings' Remesher, carrying the colours over
    public class Remesh : CM2Base
    {
        public Remesh(IEnumerable<IndexTriangle> mts, IEnumerable<Point3D> pts, RemeshSettings rset) :
            base(mts, pts)
        {
            RSet = rset;
        }

        public RemeshSettings RSet { get; protected set; }

        // triangles to remesh in any case
        public IList<int> Pathologies { get; set; }

        public override bool Run(Messenger msg = null)
        {
            // Missing input or settings fail without touching the outputs.
            if (IMTs == null || IPts == null || RSet == null) { return false; }
            // When turned off, Run copies the input and only inverts the colour map.
            if (!RSet.Run)
            {
                _omts = IMTs.ToList(); _opts = IPts.ToList();
                Colr2Idx = Idx2Colr?.ColourToIdx();
                return true;
            }
            msg?.Update("Remeshing...\n");
            if (RSet.Remesher == null) { RSet.Remesher = new CM2RemeshCLI(); }
            // Pathologies is passed on as given, null included.
            if (!RSet.Remesher.Run(IPts, IMTs, Pathologies, out _opts, out _omts, out int[] parents))
            { return false; }
            Colr2Idx = CarryColours(Idx2Colr, parents);
            return true;
        }
    }
}
