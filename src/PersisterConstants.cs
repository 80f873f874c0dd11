/*
 * Declares a label key and numeric version for persisted settings.
 */
namespace CM2Util {
    public class PersisterConstants {
        public const string CM2_SETTINGS_VERSION_LABEL = "CM2_SETTINGS_VERSION_LABEL";    
        public const double CM2_SETTINGS_VERSION       = 1.002;
    }
}
