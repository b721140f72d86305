/*
 * Maps the DevicePref table as string key/value pairs keyed by Key.
 */
using SQLite;

namespace CoreLibrary.Data.Model
{
    [Table("DevicePref")]
    public class DevicePref : IPref
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
