/*
 * Value type that pairs an online flag with the kind of connection.
 */
namespace CoreLibrary.App
{
    public struct ConnectionInfo
    {
        public bool IsOnline { get; set; }
        public ConnectionType ConnectionType { get; set; }
    }
}
