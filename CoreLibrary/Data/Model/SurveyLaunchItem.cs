/*
 * SQLite row describing one survey launch. SurveyUrlProvider picks the URL form from LaunchType
 * and InvokeMethod. Id maps to the column _id.
 */
using System;
using CoreLibrary.App;
using SQLite;

namespace CoreLibrary.Data.Model{

	[Table("SurveyLaunchItem")]
	public class SurveyLaunchItem
	{
		[PrimaryKey][AutoIncrement][Column("_id")]
		public int Id {get; set;}
		public String SurveyId {get; set;}
		public String QueryString {get; set;}
		public String Message {get; set;}
		public String Url {get; set;}
		public SurveyLaunchType LaunchType {get; set;}
		public SurveyInvokeMethod InvokeMethod {get; set;}
		public DateTime Created {get; set;}

	}
}
