// Stand-in for the maker's common library (Unicon.Common), not in the tree: feature flags read from the
// program's appSettings (a key per flag, "true" to turn it on); all are off by default.
using System.Configuration;

namespace Unicon.Common.Configuration
{
    public enum FeaturesConfig
    {
        XmlConfig,
        SerialSharing,
        autoDiscoverBehaviorFeature,
        logDebugTasksFeature
    }

    public static class FeaturesConfigHelpers
    {
        public static bool IsEnabled(FeaturesConfig feature) =>
            bool.TryParse(ConfigurationManager.AppSettings[feature.ToString()], out bool on) && on;
    }
}
