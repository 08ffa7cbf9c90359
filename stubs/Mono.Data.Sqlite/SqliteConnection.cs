// Stands in for Mono.Data.Sqlite: hands on to the served package Microsoft.Data.Sqlite, whose
// SqliteConnection does the work (DbHelper uses only the ADO.NET interfaces).
namespace Mono.Data.Sqlite
{
    public class SqliteConnection : Microsoft.Data.Sqlite.SqliteConnection
    {
        public SqliteConnection(string connectionString) : base(connectionString)
        {
        }
    }
}
