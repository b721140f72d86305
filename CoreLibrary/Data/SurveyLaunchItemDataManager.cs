/*
 * Queues survey launch requests in the core database so they can be taken out in one batch. Push
 * entries carry a url and message, with an empty survey id and query string. Survey entries carry
 * a survey id and query string, with an empty url. PullSurveyLaunchItemList reads every queued
 * item oldest first and then deletes them all inside the same Perform delegate, so pulling
 * consumes the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.App;
using CoreLibrary.Data.Model;

namespace CoreLibrary.Data
{
    public class SurveyLaunchItemDataManager : CoreDatabaseManager
    {
        public void InsertPushIfNotExist(string url, string message)
        {
            Perform(connection =>
            {
                // The duplicate test needs both message and url to match; the same url with a
                // different message is still queued.
                if (connection.Table<SurveyLaunchItem>().Any(s => s.Message.Equals(message) && s.Url.Equals(url)))
                {
                    return;
                }
                // Fields a push does not use are set to empty strings rather than left null.
                var item = new SurveyLaunchItem
                {
                    SurveyId = "",
                    LaunchType = SurveyLaunchType.Push,
                    Created = DateTime.Now,
                    QueryString = "",
                    Url = url,
                    Message = message,
                    InvokeMethod = SurveyInvokeMethod.Push
                };
                connection.Insert(item);
            });
        }

        /// <summary>
        /// Same row as InsertPushIfNotExist but without the duplicate check, so repeated calls
        /// queue repeated items.
        /// </summary>
        public void InsertPush(string url, string message)
        {
            Perform(connection =>
            {
                var item = new SurveyLaunchItem
                {
                    SurveyId = "",
                    LaunchType = SurveyLaunchType.Push,
                    Created = DateTime.Now,
                    QueryString = "",
                    Url = url,
                    Message = message,
                    InvokeMethod = SurveyInvokeMethod.Push
                };
                connection.Insert(item);
            });
        }

        public void Insert(string surveyId,
            string queryString,
            SurveyLaunchType type,
            string message,
            SurveyInvokeMethod invokeMethod)
        {
            Perform(connection =>
            {
                var item = new SurveyLaunchItem
                {
                    SurveyId = surveyId,
                    LaunchType = type,
                    Created = DateTime.Now,
                    QueryString = queryString,
                    Message = message,
                    Url = "",
                    InvokeMethod = invokeMethod
                };
                connection.Insert(item);
            });
        }

        public List<SurveyLaunchItem> PullSurveyLaunchItemList()
        {
            var result = new List<SurveyLaunchItem>();
            Perform(connection =>
            {
                // Oldest first by Created.
                result = connection.Table<SurveyLaunchItem>().OrderBy(i => i.Created).ToList();
                // Clearing right after reading means the next call returns an empty list until new
                // items are inserted.
                connection.DeleteAll<SurveyLaunchItem>();
            });
            return result;
        }
    }
}
