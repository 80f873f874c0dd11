/*
 * Checks the three settings classes. It covers how IntersectSettings clamps its tolerance and
 * resets on Configure, that each class raises PropertyChanged only when a value really changes,
 * how RemeshSettings derives its sizes from a point set, and that Clone copies values while
 * sharing the mesher object.
 */
using System.Collections.Generic;

using devDept.Geometry;
using CM2Interop;
using Xunit;

namespace CM2Util.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void IntersectSettingsCopyConfigureClampAndNotify()
        {
            // MaxTol and MaxIterations are set after the Mode.Once preset from the constructor, so
            // Tol is capped at 1
            var s = new IntersectSettings(IntersectSettings.Mode.Once) { MaxTol = 1, MaxIterations = 4 };
            Assert.Equal(IntersectSettings.ToleranceOptions.Low, s.ToleranceOption);
            s.Tol = 5;
            Assert.Equal(1, s.Tol);
            s.Tol = 0;
            // zero is raised to EFFECTIVE_MIN_TOL rather than kept
            Assert.Equal(IntersectSettings.EFFECTIVE_MIN_TOL, s.Tol);
            s.Configure(IntersectSettings.Mode.Once);
            // Configure overwrites the 4 set above with the default
            Assert.Equal(IntersectSettings.DEFAULT_MAX_ITERATION, s.MaxIterations);

            var changed = new List<string>();
            s.PropertyChanged += (o, e) => changed.Add(e.PropertyName);
            s.ToleranceOption = IntersectSettings.ToleranceOptions.Low;
            s.ToleranceOption = IntersectSettings.ToleranceOptions.High;
            s.DiscardUnresolved = true;
            s.DiscardUnresolved = true;
            // setting Low again and setting true a second time raise nothing, so only real changes
            // are reported
            Assert.Equal(new[] { "ToleranceOption", "DiscardUnresolved" }, changed);

            s.Intersector = new CM2IntersectCLI();
            s.Tol = 0.5;
            var c = (IntersectSettings)s.Clone();
            // the clone shares the same Intersector object instead of making a new one
            Assert.Same(s.Intersector, c.Intersector);
            Assert.Equal(0.5, c.Tol);
        }

        [Fact]
        public void RemeshSettingsPresetsAndSizesFromPoints()
        {
            var r = new RemeshSettings(RemeshSettings.Mode.Partial, RemeshSettings.FeaturePreservation.High);
            Assert.False(r.FullRemesh);
            Assert.True(r.AutoFaceConstraints && r.StrictEdgeConstraints);
            Assert.Equal(RemeshSettings.HIGHER_RESOLUTION, r.RelativeResolution);

            // the points span 5, from (0, 0, 0) to (3, 4, 0), so at resolution 100 MinH is 5 / 100
            // = 0.05
            var pts = new List<Point3D> { new Point3D(0, 0, 0), new Point3D(3, 4, 0), new Point3D(1, 1, 0) };
            r.RelativeResolution = 100;
            Assert.True(r.SetMinMaxH(pts));
            Assert.Equal(0.05, r.MinH, 12);
            // MaxH is MinH times DEFAULT_LENGTH_UPPERBOUND
            Assert.Equal(0.05 * TetraSettings.DEFAULT_LENGTH_UPPERBOUND, r.MaxH, 12);
            r.MaxH = 0.01;
            // 0.01 lies below MinH and leaves MaxH as it was
            Assert.Equal(0.05 * TetraSettings.DEFAULT_LENGTH_UPPERBOUND, r.MaxH, 12);
            Assert.True(r.SetMinH(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(0.1, 0, 0) }));
            // a span of 0.1 at resolution 100 would give 0.001, but MinH ends at
            // ABSOLUTE_MIN_LENGTH
            Assert.Equal(RemeshSettings.ABSOLUTE_MIN_LENGTH, r.MinH);

            Assert.False(r.SetMaxH(new List<Point3D>()));
            // with no points, SetMaxH fails and GetSize gives NaN
            Assert.True(double.IsNaN(RemeshSettings.GetSize(new List<Point3D>(), 100)));
        }

        [Fact]
        public void TetraSettingsCloneAndStrictNotifies()
        {
            var t = new TetraSettings { OptimLevel = 3, TetraMesher = new CM2TetMeshCLI() };
            Assert.True(t.Strict);
            var changed = new List<string>();
            t.PropertyChanged += (o, e) => changed.Add(e.PropertyName);
            t.Strict = true;
            t.Strict = false;
            // Strict starts true, so only the change to false is reported
            Assert.Equal(new[] { "Strict" }, changed);

            var c = (TetraSettings)t.Clone();
            // as with IntersectSettings, the clone shares the mesher and copies the plain values
            Assert.Same(t.TetraMesher, c.TetraMesher);
            Assert.Equal(3u, c.OptimLevel);
            Assert.False(c.Strict);
        }
    }
}
