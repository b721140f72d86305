/*
 * Reports the device's current orientation and its size class, which is either a phone or one of
 * two tablet sizes.
 */
namespace CoreLibrary.App
{
    public enum ScreenOrientation
    {
        Landscape,
        Portrait
    }

    public enum ScreenSize
    {
        Phone,
        Tablet7,
        Tablet10
    }

    public interface IScreenManager
    {
        ScreenOrientation Orientation { get; }
        ScreenSize Size { get; }
    }
}
