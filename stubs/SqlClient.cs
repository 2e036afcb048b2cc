// Stand-in for SQL Server, which these machines lack: the DAL's SqlClient types are
// Microsoft.Data.Sqlite's, so its SQL runs unchanged on a SQLite database file.
global using SqlConnection = Microsoft.Data.Sqlite.SqliteConnection;
global using SqlTransaction = Microsoft.Data.Sqlite.SqliteTransaction;
global using SqlParameter = Microsoft.Data.Sqlite.SqliteParameter;
global using SqlCommand = Microsoft.Data.Sqlite.SqliteCommand;

namespace System.Data.SqlClient
{
}
