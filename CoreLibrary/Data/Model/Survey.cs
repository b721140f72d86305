/*
 * SQLite row that maps a survey id to its URL.
 */
using System;
using SQLite;

namespace CoreLibrary.Data.Model{
	[Table("Survey")]
	public class Survey 
	{
		[PrimaryKey]
        public String SurveyId { get; set; }
        public String SurveyUrl { get; set; }
	}
}
