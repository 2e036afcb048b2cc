/*
 * Opens a connection from the shared static ConnectionString and keeps it in a field for Close,
 * and runs parameterized non-query SQL on whatever connection and transaction the caller passes
 * in, returning the affected row count.
 */
using System.Data.SqlClient;

namespace PosCommons.Database
{
    class DataBase
    {
        public static string ConnectionString = "Data Source=pos.db";

        /// <summary>
        /// Replaced on each GetSqlConnection call, so Close shuts only the latest one and needs
        /// GetSqlConnection to have run first.
        /// </summary>
        private SqlConnection conn;

        /// <summary>
        /// 打开数据库连接
        /// </summary>
        public SqlConnection GetSqlConnection()
        {
            conn = new SqlConnection(ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 在事务中执行sql,返回影响行数
        /// </summary>
        public int updateData(string sql, SqlParameter[] param, SqlConnection conn, SqlTransaction tran)
        {
            using (SqlCommand cmd = new SqlCommand(sql, conn, tran))
            {
                if (param != null)
                {
                    cmd.Parameters.AddRange(param);
                }
                return cmd.ExecuteNonQuery();
            }
        }

        public void Close()
        {
            conn.Close();
        }
    }
}
