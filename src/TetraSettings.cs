/*
 * Holds the options for tetrahedralizing a surface triangulation, built either from defaults or as
 * a copy of another instance. Copy transfers every option except TetraMesher, which Clone then
 * assigns, so the original and the clone share the same mesher value. Only Strict raises
 * PropertyChanged, and only when its value actually changes; the remaining options are plain
 * fields.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

using System;

using CM2Interop;

namespace CM2Util
{
    using static TetraSettings;

    // Tetrahedralizes the surface triangulation
    public class TetraSettings : ICM2Settings, ICloneable, INotifyPropertyChanged
    {
        public const double LOW_TET_QUALITY = 0.1;
        /// <summary>
        /// Also the default scalar that RemeshSettings.SetMinMaxH uses to derive MaxH from MinH.
        /// </summary>
        public const double DEFAULT_LENGTH_UPPERBOUND = 1.414;

        public bool Run;
        private bool _strict;
        public int SubDomainForcing;
        public uint OptimLevel;
        public double MaxGradation;
        public double ShapeQualityWeight;
        public bool SortVolByDomain;
        public double LengthUpperBound;
        public double TetQualityThreshold;
        public CM2TetMeshCLI TetraMesher;

        public TetraSettings(TetraSettings s = null)
        {
            // A null or omitted source gives the defaults.
            if (s == null) { restoreDefaults(); return; }
            Copy(s);
        }

        public void Copy(TetraSettings s)
        {
            if (s == null) { return; }
            
            Run = s.Run;
            Strict = s.Strict;
            SubDomainForcing = s.SubDomainForcing;
            OptimLevel = s.OptimLevel;
            MaxGradation = s.MaxGradation;
            ShapeQualityWeight = s.ShapeQualityWeight;
            SortVolByDomain = s.SortVolByDomain;
            LengthUpperBound = s.LengthUpperBound;
            TetQualityThreshold = s.TetQualityThreshold;
        }
        
        public object Clone() { return new TetraSettings(this) { TetraMesher = TetraMesher }; }

        /// <summary>
        /// Resets every option except TetraMesher, which keeps whatever reference it held.
        /// </summary>
        public void restoreDefaults()
        {
            Run = true;
            Strict = true;
            SubDomainForcing = 1;
            OptimLevel = 0;
            MaxGradation = 0.5;
            ShapeQualityWeight = 0.6;
            SortVolByDomain = true;
            LengthUpperBound = DEFAULT_LENGTH_UPPERBOUND;
            TetQualityThreshold = LOW_TET_QUALITY;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null
        ) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

        public bool Strict        
        {
            get { return _strict; }
            set {
                // Skipping equal assignments means listeners see no event when Copy or
                // restoreDefaults writes the value Strict already has.
                if (_strict != value) {
                    _strict = value;
                    NotifyPropertyChanged("Strict");
                }                
            }
        }
    }
}
