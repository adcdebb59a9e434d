// Stand-in for the company library CommonService, which can't be had here: runs the module's SQL on PostgreSQL
// (standing in for Oracle) through Npgsql and Dapper, which take the :NAME placeholders as written.
using System;
using System.Data;
using Dapper;
using Npgsql;

namespace CommonService.Utils.Db
{
    /// <summary>
    /// Each public property of param fills the placeholder of its name. Between BeginTransaction and
    /// CommitTransaction or RollBackTransaction, every call of this thread runs on one connection in one transaction.
    /// </summary>
    public static class DbHelper
    {
        [ThreadStatic]
        private static NpgsqlTransaction transaction;

        private static string ConnectionString
        {
            get { return Environment.GetEnvironmentVariable("DB_CONNECTION") ?? "Host=localhost;Username=welvario;Password=welvario;Database=welvario"; }
        }

        private static T Run<T>(Func<NpgsqlConnection, T> work)
        {
            if (transaction != null)
            {
                return work(transaction.Connection);
            }
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                return work(connection);
            }
        }

        public static DataTable SelectAll(string sql, object param)
        {
            return Run(connection =>
            {
                var table = new DataTable();
                using (var reader = connection.ExecuteReader(sql, param, transaction))
                {
                    table.Load(reader);
                }
                return table;
            });
        }

        public static int InsertOrUpdateSql(string sql, object param)
        {
            return Run(connection => connection.Execute(sql, param, transaction));
        }

        public static void BeginTransaction()
        {
            var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            transaction = connection.BeginTransaction();
        }

        public static void CommitTransaction()
        {
            End(transaction.Commit);
        }

        public static void RollBackTransaction()
        {
            End(transaction.Rollback);
        }

        private static void End(Action finish)
        {
            var connection = transaction.Connection;
            try
            {
                finish();
            }
            finally
            {
                transaction = null;
                connection.Dispose();
            }
        }
    }
}
