/*
 * Gives a minimum app version string and a mandatory-update flag for Android and iOS, plus a list
 * of feature toggle names.
 */
using System.Collections.Generic;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class SelfCompletionSystemConfigurationSettings
    {
        public string AndroidAppMinVersion { get; set; }
        public bool AndroidAppMandatoryUpdate { get; set; }
        public string IosAppMinVersion { get; set; }
        public bool IosAppMandatoryUpdate { get; set; }
        public List<string> FeatureToggles { get; set; }
    }
}
