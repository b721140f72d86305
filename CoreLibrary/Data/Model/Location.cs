/*
 * Maps a Locations row that describes a place either by latitude, longitude and radius or by
 * beacon UUID, major and minor.
 */
using SQLite;

namespace CoreLibrary.Data.Model
{
    [Table("Locations")]
    public class Location
    {
        [PrimaryKey]
        public int LocationId { get; set; }

        public int LocationListId { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }

        public string SurveyId { get; set; }

        public string Identifier { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int Radius { get; set; }

        public string UUID { get; set; }

        public int BeaconMajor { get; set; }

        public int BeaconMinor { get; set; }

        /// <summary>
        /// Computed from UUID and marked Ignore, so it has no column. Any non-empty UUID makes the
        /// location a beacon.
        /// </summary>
        [Ignore]
        public bool IsBeacon
        {
            get
            {
                return !string.IsNullOrEmpty(UUID);
            }
        }
    }
}
