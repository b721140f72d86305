/*
 * Maps the AppPref table: a string Key primary key, a string Value, and a helper that reads Value
 * as a double.
 */
using System;
using System.Globalization;
using SQLite;

namespace CoreLibrary.Data.Model
{
    [Table("AppPref")]
    public class AppPref : IPref
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }

        public double GetDouble()
        {
            double result;
            // Parsing uses the invariant culture with NumberStyles.Any. A null or non-numeric
            // Value throws FormatException instead of returning a default.
            var success = double.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            if (!success)
            {
                throw new FormatException("AppPref Value cannot be parsed as a double.");
            }
            return result;
        }
    }
}
