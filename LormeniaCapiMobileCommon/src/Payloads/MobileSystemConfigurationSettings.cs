/*
 * Gives a minimum app version string and a mandatory-update flag for each of Android, iOS and
 * Windows, plus a list of feature toggle names.
 */
using System.Collections.Generic;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileSystemConfigurationSettings
    {
        public string CapiAndroidAppMinVersion { get; set; }
        public bool CapiAndroidAppMandatoryUpdate { get; set; }
        public string CapiIosAppMinVersion { get; set; }
        public bool CapiIosAppMandatoryUpdate { get; set; }
        public string CapiWindowsAppMinVersion { get; set; }
        public bool CapiWindowsAppMandatoryUpdate { get; set; }
        /// <summary>
        /// Stays null unless assigned, so readers must allow for a missing list.
        /// </summary>
        public List<string> FeatureToggles { get; set; }
    }
}
