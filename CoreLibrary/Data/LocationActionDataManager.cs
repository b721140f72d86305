/*
 * Keeps location actions keyed by survey id in the core database. SetLocationAction updates the
 * row when one already exists for that survey id, and inserts it otherwise. GetLocationAction
 * returns null when there is no match. Delete removes one row and ClearLocationActions removes
 * them all.
 */
using System.Linq;
using CoreLibrary.Data.Model;
using SQLite;

namespace CoreLibrary.Data
{
    /// <summary>
    ///     Location Action db manager
    /// </summary>
    public class LocationActionDataManager : CoreDatabaseManager
    {
        public void SetLocationAction(LocationAction action)
        {
            Perform(connection => { InsertOrUpdateLocationAction(connection, action); });
        }

        private void InsertOrUpdateLocationAction(SQLiteConnection connection, LocationAction action)
        {
            // The existence check compares SurveyId, while Update matches the row by the model's
            // primary key.
            if (connection.Table<LocationAction>().Any(p => p.SurveyId.Equals(action.SurveyId)))
            {
                connection.Update(action);
            }
            else
            {
                connection.Insert(action);
            }
        }

        public LocationAction GetLocationAction(string surveyId)
        {
            LocationAction action = null;
            Perform(delegate (SQLiteConnection connection)
            {
                if (connection.Table<LocationAction>().Any(l => l.SurveyId.Equals(surveyId)))
                {
                    action = connection.Table<LocationAction>().First(l => l.SurveyId.Equals(surveyId));
                }
            });
            return action;
        }

        public void ClearLocationActions()
        {
            Perform(delegate (SQLiteConnection connection)
            {
                // Empties the whole table.
                connection.DeleteAll<LocationAction>();
            });
        }

        public void Delete(string surveyId)
        {
            Perform(delegate (SQLiteConnection connection)
            {
                // Passes surveyId as the primary key value to delete.
                connection.Delete<LocationAction>(surveyId);
            });
        }
    }
}
