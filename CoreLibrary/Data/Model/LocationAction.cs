/*
 * SQLite row holding the enter and exit scripts for a survey. With SurveyId as the key, each
 * survey has at most one row.
 */
using System;
using SQLite;

namespace CoreLibrary.Data.Model
{
	[Table("LocationActions")]
	public class LocationAction
	{
		[PrimaryKey]
		public String SurveyId { get; set; }
		public String OnEnterScript { get; set; }
		public String OnExitScript { get; set; }
		public DateTime Modified { get; set; }
	}
}
