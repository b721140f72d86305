/*
 * Key and value string pair shape for stored preference records.
 */
using SQLite;

namespace CoreLibrary.Data.Model
{
    public interface IPref
    {
        string Key { get; set; }

        string Value { get; set; }
    }
}
