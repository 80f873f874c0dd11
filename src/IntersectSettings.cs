/*
 * Holds the options for a pairwise surface-intersection pass as a cloneable object that raises
 * change events. Construction either copies another instance or resets to defaults and then lets a
 * Mode pick the iteration cap. Copy moves every option across except Intersector, which Clone
 * adds. Tol is clamped to MinTol..MaxTol when it is assigned, so the bounds have to be set before
 * it. Only ToleranceOption and DiscardUnresolved raise PropertyChanged.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

using System;

using CM2Interop;

namespace CM2Util
{
    using static IntersectSettings;

    // Intersects the surface triangulation in a pairwise manner
    public class IntersectSettings : ICM2Settings, ICloneable, INotifyPropertyChanged
    {
        public enum Mode
        {
            Once, MultiIterations
        }
        
        public enum ToleranceOptions
        {
            High, Medium, Low, Custom
        }
        
        public const double EFFECTIVE_MIN_TOL = 1E-6;
        public const int DEFAULT_MAX_ITERATION = 1;
        public const int MULTI_MAX_ITERATION = 5;

        private ToleranceOptions _toleranceOption;
        public bool Run;
        /// <summary>
        /// Kept within MinTol..MaxTol only at the moment Tol is assigned; later changes to either
        /// bound do not re-clamp it.
        /// </summary>
        private double _tol; // >= MinTol & <= MaxTol
        public double MinTol;
        public double MaxTol;
        private int _max_iterations;
        private bool _discardUnresolved;
        public bool RequireSomeIntersection;
        public CM2IntersectCLI Intersector;

        public IntersectSettings(IntersectSettings s)
        {
            // A null source yields the default settings instead of a copy.
            if (s == null) { restoreDefaults(); return; }
            Copy(s);
        }

        /// <summary>
        /// Defaults come first so Configure only has to override MaxIterations, e.g.
        /// MultiIterations ends with 5 and everything else at its default.
        /// </summary>
        public IntersectSettings(Mode mode) { restoreDefaults(); Configure(mode); }

        public void restoreDefaults()
        {
            ToleranceOption = ToleranceOptions.Low;
            Run = true;
			MinTol = EFFECTIVE_MIN_TOL;
            MaxTol = double.MaxValue;
            // Tol is assigned after both bounds, so the clamp sees MinTol 1E-6 and MaxTol
            // double.MaxValue and leaves Tol at 1E-6.
            Tol = EFFECTIVE_MIN_TOL;
            MaxIterations = DEFAULT_MAX_ITERATION;
            DiscardUnresolved = false;
            RequireSomeIntersection = false;
        }

        public void Copy(IntersectSettings s)
        {
            if (s == null) { return; }
            
            ToleranceOption = s.ToleranceOption;
            Run = s.Run;
            MinTol = s.MinTol;
            MaxTol = s.MaxTol;
            // The bounds are copied before Tol, so the copied tolerance is clamped against the
            // source's range rather than this instance's old one.
            Tol = s.Tol;
            MaxIterations = s.MaxIterations;
            DiscardUnresolved = s.DiscardUnresolved;
            RequireSomeIntersection = s.RequireSomeIntersection;
        }
        /// <summary>
        /// Copy leaves Intersector alone, so Clone assigns it here and the clone refers to the same
        /// Intersector value as the original.
        /// </summary>
        public object Clone() { return new IntersectSettings(this) { Intersector = Intersector }; }
		
		/// <summary>
		/// Only MaxIterations is affected: Once gives 1 and MultiIterations gives 5.
		/// </summary>
		public void Configure(Mode mode)
        {
			switch (mode)
			{
				case Mode.Once:
					MaxIterations = DEFAULT_MAX_ITERATION; break;
				case Mode.MultiIterations:
					MaxIterations = MULTI_MAX_ITERATION; break;
			}
		}

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null
        ) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

        public ToleranceOptions ToleranceOption
        {
            get { return _toleranceOption; }
            set {
                // Notifies only on an actual change, so reassigning the same option raises no
                // event.
                if (_toleranceOption != value) {
                    _toleranceOption = value;
                    NotifyPropertyChanged("ToleranceOption");
                }                                
            }
        }
        
        public double Tol
        {
            get { return _tol; }
            set
            {
                _tol = value;
                
                // A value below MinTol becomes MinTol, and so does NaN, because it fails the >
                // test; e.g. Tol = 0 with MinTol 1E-6 stores 1E-6. The upper clamp runs second, so
                // if MinTol exceeds MaxTol the result is MaxTol.
                _tol = _tol > MinTol ? _tol : MinTol;
                _tol = _tol < MaxTol ? _tol : MaxTol;
            }
        }
        
        public Int32 MaxIterations
        {
            get => _max_iterations;
            // Zero or negative requests fall back to DEFAULT_MAX_ITERATION, e.g. 0 or -3 both
            // store 1.
            set => _max_iterations = value > 0 ? value : DEFAULT_MAX_ITERATION;
        }

        // discard all unresolved triangles during last iteration
        // maintain vertices and remaining triangles
        public bool DiscardUnresolved
        {
            get => _discardUnresolved;
            set {
                if (_discardUnresolved != value) {
                    _discardUnresolved = value;
                    NotifyPropertyChanged("DiscardUnresolved");
                }                
            }
        }
    }
}
