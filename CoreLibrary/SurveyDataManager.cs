/*
 * Keeps the local Survey table in line with an incoming list and reads surveys by id. Every access
 * runs inside the base Perform callback; GetSurveys takes the open connection so it can be called
 * from inside such a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using SQLite;

namespace CoreLibrary
{
    public class SurveyDataManager : CoreDatabaseManager
    {
        /// <summary>
        /// Reports stored surveys missing from surveyList as unassigned without deleting them,
        /// updates surveys already stored and inserts the rest, listing those as new. Example:
        /// stored A and B with incoming B and C give unassigned [A], B updated, C inserted and new
        /// [C].
        /// </summary>
        public void UpdateSurveys(List<Survey> surveyList, out List<Survey> unassignedList, out List<Survey> newList)
        {
            // Local lists are used because C# does not allow out parameters inside a lambda; they
            // are copied to the out parameters after Perform returns.
            var localUnassignedList = new List<Survey>();
            var localNewList = new List<Survey>();

            Perform(connection =>
            {
                foreach (var existSurvey in connection.Table<Survey>())
                {
                    if (!surveyList.Any(s => s.SurveyId.Equals(existSurvey.SurveyId)))
                    {
                        localUnassignedList.Add(existSurvey);
                    }
                }

                foreach (var newSurvey in surveyList)
                {
                    if (connection.Table<Survey>().Any(s => s.SurveyId.Equals(newSurvey.SurveyId)))
                    {
                        connection.Update(newSurvey);
                    }
                    else
                    {
                        connection.Insert(newSurvey);
                        localNewList.Add(newSurvey);
                    }
                }
            });
            unassignedList = localUnassignedList;
            newList = localNewList;
        }

        public void Delete(string surveyId)
        {
            Perform(connection => { connection.Delete<Survey>(surveyId); });
        }

        /// <summary>
        /// Returns null when no survey has that id.
        /// </summary>
        public Survey GetSurvey(string surveyId)
        {
            Survey result = null;
            Perform(connection =>
            {
                if (connection.Table<Survey>().Any(s => s.SurveyId.Equals(surveyId)))
                {
                    result = connection.Table<Survey>().First(s => s.SurveyId.Equals(surveyId));
                }
            });
            return result;
        }

        /// <summary>
        /// Returns an empty list, not null, when the table has no surveys.
        /// </summary>
        public List<string> GetSurveyIds()
        {
            var result = new List<string>();
            Perform(connection =>
            {
                if (connection.Table<Survey>().Any())
                {
                    result = GetSurveys(connection).Select(loc => loc.SurveyId).ToList();
                }
            });
            return result;
        }

        public List<Survey> GetSurveys(SQLiteConnection connection)
        {
            var result = new List<Survey>();
            if (connection.Table<Survey>().Any())
            {
                result = connection.Table<Survey>().ToList();
            }
            return result;
        }
    }
}
