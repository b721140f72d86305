/*
 * SQLite key/value preference row for scripts; each key is unique.
 */
using System;
using SQLite;

namespace CoreLibrary.Data.Model
{
    [Table("ScriptPref")]
    public class ScriptPref : IPref
    {
        [PrimaryKey]
        public String Key { get; set; }
        public String Value { get; set; }
    }
}
