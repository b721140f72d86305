/*
 * Builds the URL that opens a survey from a launch item. Launch type picks the base: the
 * deployment URL for open surveys, the stored survey URL for panel surveys, the item's own URL for
 * push. An invoked query value then names the trigger.
 */
using System;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;

namespace CoreLibrary.App
{
	public static class SurveyUrlProvider
	{
		//This is used to open the survey based on the cellId of the beacon or geofence (call backs)
		//This is how surveys are invoked for HOB, beacon, geofencing
		public static String CreateSurveyUrl(SurveyLaunchItem item)
		{
     
			// Unknown launch types give an empty string rather than an exception.
			switch (item.LaunchType)
			{
				case SurveyLaunchType.Open:
					return CreateOpenSurvey(item.SurveyId, item.QueryString, item.InvokeMethod);
				case SurveyLaunchType.Panel:
					return CreatePanelSurvey(item.SurveyId, item.QueryString, item.InvokeMethod);
				case SurveyLaunchType.Push:
					return CreatePushMessageSurvey(item.Url);
				default:
					return "";
			}
		}
               
		/// <summary>
		/// Deployment D, survey s1, Beacon and query a=1 give D/wix/s1.aspx?invoked=beacon&amp;a=1.
		/// An empty query leaves a trailing &amp;.
		/// </summary>
		private static String CreateOpenSurvey(String surveyId, String queryString, SurveyInvokeMethod invokeMethod)
		{          
			return string.Format("{0}/wix/{1}.aspx?{2}", PanelMobile.Instance.GetService<PanelServerManager>().GetDeploymentUrl(), surveyId, GetInvokeAppendedQueryString(invokeMethod, queryString));
		}

		private static String CreatePanelSurvey(String surveyId, String queryString, SurveyInvokeMethod invokeMethod)
		{
			var survey = new SurveyDataManager().GetSurvey(surveyId);
			// Joins with & rather than ?, so the stored survey URL needs to carry a query part
			// already.
			return string.Format("{0}&{1}", survey.SurveyUrl, GetInvokeAppendedQueryString(invokeMethod, queryString));
		}

		private static String CreatePushMessageSurvey(String url)
		{
			// Always tags push launches as push; the item's invoke method is not used here.
			return string.Format("{0}&{1}={2}", url, "invoked", "push");
		}

		private static String GetInvokeAppendedQueryString(SurveyInvokeMethod method, String queryString)
		{
			return string.Format("{0}={1}&{2}", "invoked", GetInvokeMethodKey(method), queryString);
		}

        private static String GetInvokeMethodKey(SurveyInvokeMethod method)
		{
			switch (method)
			{
				case SurveyInvokeMethod.Beacon:
					return "beacon";
				case SurveyInvokeMethod.Geofence:
					return "geofence";
                case SurveyInvokeMethod.Push:
                    return "push";
				default:
					return "unknown";
			}
		}
	}

}
