/*
 * SQLite row for one logged event: message, category, type, exception text, properties, stack
 * trace and creation time. The database assigns Id on insert.
 */
using System;
using Lormenia.Panel.Mobile.Common;
using SQLite;

namespace CoreLibrary.Data.Model
{
	[Table("EventLog")]
	public class EventLog
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public String Message { get; set; }
		public CommonConstants.EventLogCategory Category { get; set; }
		public CommonConstants.EventLogType Type { get; set; }
		public String Exception { get; set; }
		public String Properties { get; set; }
		public String Stacktrace { get; set; }
		public DateTime Created { get; set; }
	}
}
