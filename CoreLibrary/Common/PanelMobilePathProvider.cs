/*
 * Derives the database folder from the root given once at start-up and creates it; reading
 * Database before Initialize throws.
 */
using System.IO;
using CoreLibrary.App;

namespace CoreLibrary.Common
{
    public class PanelMobilePathProvider
    {
        public static PanelMobilePathProvider Instance { get; } = new PanelMobilePathProvider();

        private string _database;

        public string Database
        {
            get { return _database ?? throw new PanelMobilePathNotInitailizedException(); }
        }

        public void Initialize(string root)
        {
            // For root "/data/app" this gives "/data/app/Database"; CreateDirectory does nothing
            // when the folder already exists.
            _database = Path.Combine(root, "Database");
            Directory.CreateDirectory(_database);
        }
    }
}
