/*
 * Exception with a fixed message, raised when the path provider has not been set up.
 */
namespace CoreLibrary.App
{
	public class PanelMobilePathNotInitailizedException : PanelMobileException
	{
        public PanelMobilePathNotInitailizedException() : base("Path provider is not initalized.") { }
	}
}
