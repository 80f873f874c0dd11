/*
 * Collects the options for remeshing a surface triangulation. Assigning Mode and
 * FeaturePreservation cascades into many dependent flags through the Configure overloads. Mode
 * decides FullRemesh and face constraints. FeaturePreservation then sets edge constraints, patch
 * angle tolerance, relative resolution and retry, and partly reads FullRemesh, so the mode has to
 * be configured first. The size helpers turn a point set's bounding-box diagonal into element
 * lengths by dividing by RelativeResolution, with MinH floored at ABSOLUTE_MIN_LENGTH and MaxH
 * refusing values below MinH.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using System;
using System.Collections.Generic;

using devDept.Geometry;

using CM2Interop;
using EntityOperators;

namespace CM2Util
{
    using static RemeshSettings;

    // Remeshes the surface triangulation
    public class RemeshSettings : ICM2Settings, ICloneable, INotifyPropertyChanged
    {
        public enum Mode
        {
            Full, Partial, Custom
        }

        public enum FeaturePreservation
        {
            High, Medium, Low
        }

        public enum Resolution
        {
            Auto, Custom
        }
        
        public const double DEFAULT_PATCH_ANGLE_TOL = 1;
        public const double HIGH_PATCH_ANGLE_TOL = 20;
        public const double MIN_PATCH_ANGLE_TOL = 0.01;

        public const double ABSOLUTE_MIN_LENGTH       = 0.01;
        public const double DEFAULT_FIX_TOLERANCE     = -0.0025;
        public const double DEFAULT_RESOLUTION        = 100;
        public const double HIGHER_RESOLUTION         = 500;

        private Mode _m;
        private FeaturePreservation _fp;

        public bool Run;
        public bool AutoResolution;
        public Metric.LengthType LengthType;
        private double _minh;       // >= ABSOLUTE_MIN_LENGTH
        /// <summary>
        /// Only checked against MinH when assigned; raising MinH later does not lift MaxH.
        /// </summary>
        private double _maxh;       // >= Min
        public bool FullRemesh;
        public bool RemeshDegenerate;
        public bool RemeshPathological;
        public int DepthOfNeighbour;
        public bool AutoFaceConstraints;
        public bool AutoEdgeConstraints;
        public bool AutoVertConstraints;
        public bool StrictEdgeConstraints;
        public bool Retry;
        public CM2RemeshCLI Remesher;

        public RemeshSettings(RemeshSettings s=null)
        {
            if (s == null) { RestoreDefaults(); return; }
            Copy(s);
        }
        public RemeshSettings(Mode mode, FeaturePreservation fp)
        {
            RestoreDefaults(); Configure(mode, fp);
        }
        public virtual void RestoreDefaults()
        {
            // M must be set before FP: setting M makes FullRemesh true, which Medium then copies
            // into AutoEdgeConstraints.
            M = Mode.Full; FP = FeaturePreservation.Medium;
            Run = true; AutoResolution = true; LengthType = Metric.LengthType.Min;
            // MinH is set first so that the MaxH setter, which rejects values below MinH, accepts
            // double.MaxValue.
            MinH = ABSOLUTE_MIN_LENGTH; MaxH = double.MaxValue;
            // This overrides the RemeshPathological = true that Configure(Medium) just set, so the
            // defaults end with both remesh flags false. AutoVertConstraints is not touched here.
            RemeshDegenerate = false; RemeshPathological = false;  DepthOfNeighbour = 1;
        }

        public virtual void Copy(RemeshSettings s)
        {
            if (s == null) { return; }
            
            // The M and FP setters rerun Configure, so every field they derive is assigned again
            // below from the source to keep its exact values.
            M = s.M; FP = s.FP; Run = s.Run; AutoResolution = s.AutoResolution;
            RelativeResolution = s.RelativeResolution;
            // MinH precedes MaxH so the source's MaxH is compared against the copied MinH; if it
            // is lower, this instance keeps its previous MaxH.
            LengthType = s.LengthType; MinH = s.MinH; MaxH = s.MaxH;
            DepthOfNeighbour = s.DepthOfNeighbour;
            Retry = s.Retry;
            
            FullRemesh = s.FullRemesh; RemeshDegenerate = s.RemeshDegenerate;
            RemeshPathological = s.RemeshPathological;
            AutoFaceConstraints = s.AutoFaceConstraints;
            AutoEdgeConstraints = s.AutoEdgeConstraints;
            AutoVertConstraints = s.AutoVertConstraints;
            StrictEdgeConstraints = s.StrictEdgeConstraints;
            PatchAngleTol = s.PatchAngleTol;
        }
        /// <summary>
        /// Copy skips Remesher, so it is carried over here and both instances share the same
        /// Remesher value.
        /// </summary>
        public object Clone() { return new RemeshSettings(this) { Remesher = this.Remesher}; }

		public void Configure(Mode mode, FeaturePreservation fp) { Configure(mode); Configure(fp); }

        public void Configure(Mode mode)
        {
            switch (mode)
            {
                case Mode.Full: FullRemesh = true; break;
                case Mode.Partial: FullRemesh = false; break;
            }
            // Partial gives AutoFaceConstraints true and Full gives false; Custom leaves
            // FullRemesh as it was and only recomputes this flag from it.
            AutoFaceConstraints = !FullRemesh;
        }

        public void Configure(FeaturePreservation fp)
        {
            switch (fp)
            {
                case FeaturePreservation.High:
                    AutoEdgeConstraints = true; StrictEdgeConstraints = true;
                    PatchAngleTol = MIN_PATCH_ANGLE_TOL;
                    RelativeResolution = HIGHER_RESOLUTION;
                    Retry = false;
                    break;
                case FeaturePreservation.Medium:
                    // Edge constraints follow FullRemesh here, so Medium under Full turns them on
                    // and under Partial turns them off.
                    AutoEdgeConstraints = FullRemesh; StrictEdgeConstraints = false;
                    PatchAngleTol = DEFAULT_PATCH_ANGLE_TOL;
                    RelativeResolution = DEFAULT_RESOLUTION;
                    Retry = true;
                    break;
                case FeaturePreservation.Low:
                    AutoEdgeConstraints = false; StrictEdgeConstraints = false;
                    PatchAngleTol = HIGH_PATCH_ANGLE_TOL;
                    RelativeResolution = DEFAULT_RESOLUTION;
                    Retry = true;
                    break;
            }
            // Runs for every level, so each Configure(fp) call resets these two flags.
            RemeshDegenerate = false; RemeshPathological = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null
        ) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
        
        public Mode M
        {
            get { return _m; }
            // Raises no PropertyChanged and does not rerun Configure(FeaturePreservation), so a
            // Medium-derived AutoEdgeConstraints keeps its earlier value until FP is assigned
            // again.
            set { _m = value; Configure(_m); }
        }
        
        public FeaturePreservation FP
        {
            get { return _fp; }
            set {
                _fp = value; Configure(_fp);
                NotifyPropertyChanged("FP");
                // PatchAngleTol is announced too because Configure(fp) just changed it; the other
                // derived fields raise no event.
                NotifyPropertyChanged("PatchAngleTol");
            }
        }

        public double RelativeResolution
        {
            get;
            set;
        }
        
        public double MinH
        {
            get => _minh;
            // Values below ABSOLUTE_MIN_LENGTH, e.g. 0.005, are raised to 0.01.
            set { _minh = value >= ABSOLUTE_MIN_LENGTH ? value : ABSOLUTE_MIN_LENGTH; }
        }

        public double MaxH
        {
            get => _maxh;
            // A value below the current MinH is ignored and the old MaxH kept, not clamped.
            set { _maxh = (value >= MinH ? value : _maxh); }
        }

        private enum Size
        {
            Min, Max
        }
        /// <summary>
        /// Returns false without changing anything when there are no points or no bounding box.
        /// Otherwise the distance from the box's min corner to its max corner is converted by the
        /// double overload.
        /// </summary>
        private bool set_size(IList<Point3D> pts, Size s)
        {
            if(pts == null || pts.Count == 0) { return false;}
            Utility.BoundingBox(pts, out var min, out var max);
            if (min == null || max == null) { return false; }
            set_size(min.AbsDist(max), s);
            return true;
        }
        public bool SetMinH(IList<Point3D> pts) { return set_size(pts, Size.Min); }
        public bool SetMaxH(IList<Point3D> pts) { return set_size(pts, Size.Max); }
        public bool SetMinMaxH(IList<Point3D> pts, double scalar = TetraSettings.DEFAULT_LENGTH_UPPERBOUND)
        {
            if (!SetMinH(pts)) { return false; }
            // E.g. MinH 0.5 with the default scalar 1.414 gives MaxH 0.707; a scalar below 1
            // yields a value under MinH, which MaxH rejects.
            MaxH = MinH * scalar;
            return true;
        }
        private void set_size(double diag, Size s)
        {
            // Min and Max both use the same diag / RelativeResolution size. E.g. a 50-unit
            // diagonal at resolution 100 gives 0.5, which then passes through the MinH or MaxH
            // setter rules.
            double size = GetSize(diag, RelativeResolution);
            switch (s)
            {
                case Size.Min:
                    MinH = size;break;
                case Size.Max:
                    MaxH = size;break;
            }
        }
        public void SetMinH(double diag) { set_size(diag, Size.Min); }
        public void SetMaxH(double diag) { set_size(diag, Size.Max); }
        public void SetMinMaxH(double diag, double scalar = TetraSettings.DEFAULT_LENGTH_UPPERBOUND)
        {
            SetMinH(diag); MaxH = MinH*scalar;
        }

        public static double GetSize(IList<Point3D> pts, double resolution)
        {
            if(pts == null || pts.Count == 0) { return Double.NaN;}
            Utility.BoundingBox(pts, out var min, out var max);
            if (min == null || max == null) { return Double.NaN; }

            return GetSize(min.AbsDist(max), resolution);
        }
        public static double GetSize(double diag, double resolution)
        {
            // Plain double division: a resolution of 0 gives infinity for a positive diagonal and
            // NaN for a zero one.
            return diag / resolution;
        }

        public double PatchAngleTol
        {
            get;set;
        }
    }
}
