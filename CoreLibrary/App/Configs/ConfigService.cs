/*
 * Static holder for app configuration and branding, deserialized from two JSON asset files.
 * Initialize must run before Config, Brand or the helper checks are used. Until then both are
 * null, and ShowPrivacyPolicy and IsLormeniaApp throw NullReferenceException.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CoreLibrary.App.Configs
{
    public static class ConfigService
	{
		private const string BrandFile = "brand.json";
		private const string ConfigFile = "config.json";

	    public static ConfigInfo Config
	    {
	        get { return _config; }
	    }

	    public static BrandInfo Brand
	    {
	        get { return _brand; }
	    }

        private static ConfigInfo _config;
        private static BrandInfo _brand;

	    public static void Initialize(IFileManager fileManager)
	    {
	        var settings = new JsonSerializerSettings()
	        {
	            ContractResolver = new CamelCasePropertyNamesContractResolver()
	        };

            _config = JsonConvert.DeserializeObject<ConfigInfo>(fileManager.ReadAssetFile(ConfigFile), settings);
	        _brand = JsonConvert.DeserializeObject<BrandInfo>(fileManager.ReadAssetFile(BrandFile), settings);
	    }

		public static bool ShowPrivacyPolicy()
		{
            // The privacy policy is offered only when the brand file supplies a non-empty
            // PolicyUrl.
            return !string.IsNullOrEmpty(Brand.PolicyUrl);
		}

	    public static bool IsLormeniaApp()
	    {
	        // String.Equals here is an ordinal, case-sensitive comparison, and a null Id throws.
	        return Config.Id.Equals("Lormenia");
	    }
	}
}
