/*
 * Describes an app configuration as an id plus details for each platform: app name and bundle id
 * for iOS; app name, package name and a code-signing name and password for Android. The nested
 * classes hold only settable properties.
 */
namespace CoreLibrary.App.Configs
{
	public class ConfigInfo
	{
	    public string Id { get; set; }
        public AndroidInfo Android { get; set; }
        public IosInfo Ios { get; set; }

        public class IosInfo
        {
            public string AppName { get; set; }
            public string BundleId { get; set; }
        }

        public class AndroidInfo
        {
            public string AppName { get; set; }
            public string PackageName { get; set; }

            public CodeSigningInfo CodeSigning { get; set; }
            public class CodeSigningInfo
            {
                public string Name { get; set; }
                public string Password { get; set; }
            }
        }
	}
}
