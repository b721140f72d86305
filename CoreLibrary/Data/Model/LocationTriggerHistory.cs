/*
 * SQLite row recording one location trigger by type and location, with a creation stamp and a flag
 * for whether it was ignored. Ids are assigned on insert.
 */
using CoreLibrary.App;
using SQLite;

namespace CoreLibrary.Data.Model
{
	[Table("LocationTriggerHistory")]
	public class LocationTriggerHistory
	{
		[PrimaryKey, AutoIncrement]
		public int LocationTriggerId { get; set; }
		public LocationTriggerType TriggerType { get; set; }
		public int LocationId { get; set; }
		public long Created { get; set; }
		public bool TriggerIgnored { get; set; }
	}
}
