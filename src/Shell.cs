/*
 * Groups a list of meshes with a set of integers named Colrs, and offers translation of the whole
 * shell and access to a single mesh.
 */
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;

using EntityOperators;


namespace CM2Util
{
    public class Shell
    {
        public List<Mesh> Meshes;

        public HashSet<int> Colrs;

        public void Translate(Point3D pt, double scalar = 1)
        {
            if(Meshes == null || pt == null) { return; }
            var offset = pt* scalar;
            // Only meshes yielded by WhereInstanced are moved; each gets a new vertex array offset
            // by pt times scalar.
            foreach(var mesh in Meshes.WhereInstanced())
            {
                mesh.Vertices = mesh.Vertices.Select((v) => v + offset).ToArray();
            }
        }

        public Mesh Mesh
        {
            get { return Meshes?.Count > 0 ? Meshes.First() : null; }
            // A null value is ignored; otherwise the list is reduced to exactly this one mesh.
            set {
                if(value == null) { return; }
                if(Meshes == null) { Meshes = new List<Mesh>(); } else { Meshes.Clear(); }
                Meshes.Add(value);
            }
        }

        public bool IsValid() { return Meshes != null && Meshes.Count > 0 && Colrs != null && Colrs.Count > 0; }
    }
}
