// Stand-in for the maker's CommonService.Utils.Db.DbHelper: runs the given SQL on PostgreSQL through Npgsql,
// with the connection string in the setting POS_DB. Each member of the anonymous parameter object binds the
// :NAME of the same name; strings go as untyped text so that PostgreSQL converts them to the column's type.
using System;
using System.Data;
using CommonService.Utils.Common;
using DataProvider;
using Npgsql;
using NpgsqlTypes;

namespace CommonService.Utils.Db
{
    public static class DbHelper
    {
        private sealed class PgDataProvider : IDataProvider
        {
            public NpgsqlConnection Connection;
            public NpgsqlTransaction Transaction;
        }

        /// <summary>Rows of a query. The store number picks no other database here: there is one.</summary>
        public static DataTable SelectAll(string sql, object param, string fdbh)
        {
            using (var conn = Open())
            using (var reader = Command(conn, null, sql, param).ExecuteReader())
            {
                var dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>Runs one statement in a transaction of its own and returns the rows it changed.</summary>
        public static int InsertOrUpdateSqlWithTran(string sql, object param)
        {
            IDataProvider dp = PosProvider();
            BeginTransaction(dp);
            try
            {
                int rows = InsertOrUpdateSql(dp, sql, param);
                CommitTransaction(dp);
                return rows;
            }
            catch
            {
                RollBackTransaction(dp);
                throw;
            }
        }

        public static IDataProvider PosProvider()
        {
            return new PgDataProvider { Connection = Open() };
        }

        public static void BeginTransaction(IDataProvider dp)
        {
            var pg = (PgDataProvider)dp;
            pg.Transaction = pg.Connection.BeginTransaction();
        }

        public static int InsertOrUpdateSql(IDataProvider dp, string sql, object param)
        {
            var pg = (PgDataProvider)dp;
            return Command(pg.Connection, pg.Transaction, sql, param).ExecuteNonQuery();
        }

        /// <summary>Commits and closes the connection.</summary>
        public static void CommitTransaction(IDataProvider dp)
        {
            var pg = (PgDataProvider)dp;
            pg.Transaction.Commit();
            pg.Connection.Dispose();
        }

        /// <summary>Rolls back and closes the connection.</summary>
        public static void RollBackTransaction(IDataProvider dp)
        {
            var pg = (PgDataProvider)dp;
            pg.Transaction.Rollback();
            pg.Connection.Dispose();
        }

        private static NpgsqlConnection Open()
        {
            var conn = new NpgsqlConnection(ConfigUtils.GetConfigValue("POS_DB"));
            conn.Open();
            return conn;
        }

        private static NpgsqlCommand Command(NpgsqlConnection conn, NpgsqlTransaction tran, string sql, object param)
        {
            var cmd = new NpgsqlCommand(sql, conn, tran);
            foreach (var member in param.GetType().GetProperties())
            {
                object value = member.GetValue(param, null);
                var parameter = new NpgsqlParameter(member.Name, value ?? DBNull.Value);
                if (value == null || value is string)
                {
                    parameter.NpgsqlDbType = NpgsqlDbType.Unknown;
                }
                cmd.Parameters.Add(parameter);
            }
            return cmd;
        }
    }

    public static class DbUtils
    {
        /// <summary>The value as text; "" for null and DBNull.</summary>
        public static string GetString(object value)
        {
            return Convert.ToString(value);
        }
    }
}
