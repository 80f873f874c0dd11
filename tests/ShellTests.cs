/*
 * Checks that Shell.Translate moves every vertex of every mesh by the offset times the factor,
 * passing over a null entry, and how Mesh, Colrs and IsValid relate.
 */
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Xunit;

namespace CM2Util.Tests
{
    public class ShellTests
    {
        [Fact]
        public void TranslateMovesEveryVertexOfEveryMesh()
        {
            var a = new Mesh { Vertices = new[] { new Point3D(0, 0, 0), new Point3D(1, 1, 1) } };
            var b = new Mesh { Vertices = new[] { new Point3D(-1, 0, 2) } };
            var shell = new Shell { Meshes = new List<Mesh> { a, null, b } };
            Assert.False(shell.IsValid());

            // each vertex moves by 2 × (1, 2, 3), so (0, 0, 0) goes to (2, 4, 6) and (-1, 0, 2)
            // goes to (1, 4, 8)
            shell.Translate(new Point3D(1, 2, 3), 2);
            Assert.Equal(new[] { 2.0, 4, 6, 3, 5, 7 }, a.Vertices.SelectMany((v) => new[] { v.X, v.Y, v.Z }));
            Assert.Equal(new[] { 1.0, 4, 8 }, b.Vertices.SelectMany((v) => new[] { v.X, v.Y, v.Z }));

            // Mesh reads the first mesh, and setting it leaves b as the only mesh
            Assert.Same(a, shell.Mesh);
            shell.Mesh = b;
            Assert.Equal(new[] { b }, shell.Meshes);
            shell.Colrs = new HashSet<int> { 1 };
            // valid once the null entry is gone and Colrs is set
            Assert.True(shell.IsValid());
        }
    }
}
