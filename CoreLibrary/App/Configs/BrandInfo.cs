/*
 * Holds branding and server settings as plain settable properties, and turns a colour written as
 * hex text into an integer.
 */
using System;
namespace CoreLibrary.App.Configs
{
    public class BrandInfo
    {
        public string PolicyUrl { get; set; }
        public bool VisibilityServerInit { get; set; }
        public bool VisibilityNavBar { get; set; }
        public String ServerUrl { get; set; }
        public String ServerPanelId { get; set; }
        public String ServerPortalCode { get; set; }
        public String ServerCustomPortalUrl { get; set; }
        public bool AllowAdvertisingId { get; set; }
        public string ColorToolbarIcons { get; set; }
        public string ColorToolbarBackground { get; set; }
        public string ColorToolbarBackgroundPressed { get; set; }
        public string ColorProcessingModal { get; set; }

        /// <summary>
        /// Removes every '#' and reads the rest as base 16, so "#FF0000" becomes 16711680.
        /// Eight-digit values starting with 8 to F come back negative.
        /// </summary>
        public int GetColor(string hex)
        {
            return Convert.ToInt32(hex.Replace("#", ""), 16);
        }
    }
}
