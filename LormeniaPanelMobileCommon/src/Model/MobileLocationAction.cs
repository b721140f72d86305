/*
 * Plain data record that ties a survey id to enter and exit strings and a modification timestamp.
 */
using System;

namespace Lormenia.Panel.Mobile.Common.Model
{
	public class MobileLocationAction
	{
		public string SurveyId { get; set; }
		public string OnLocationEnter { get; set; }
		public string OnLocationExit { get; set; }
		public DateTime Modified { get; set; }
	}
}
