// Stand-in for devDept.Eyeshot.Entities.Mesh of the Eyeshot CAD library, which can't be had here.
// Only the vertices, the one member that CM2Util calls.
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public class Mesh
    {
        public Point3D[] Vertices;
    }
}
