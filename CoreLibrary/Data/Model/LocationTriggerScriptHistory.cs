/*
 * SQLite row recording a scripted location trigger by type, location and creation stamp. Ids are
 * assigned on insert.
 */
using CoreLibrary.App;
using SQLite;

namespace CoreLibrary.Data.Model
{
	[Table("LocationTriggerScriptingHistory")]
	public class LocationTriggerScriptHistory
	{
		[PrimaryKey, AutoIncrement]
		public int LocationHistoryId { get; set; }
		public LocationTriggerType TriggerType { get; set; }
		public int LocationId { get; set; }
		public long Created { get; set; }
	}
}
