/*
 * Runs the checkout business calls against a fresh database file for each test: the constructor
 * points the shared connection string at a temp file, loads the pos.sql schema and seeds a posting
 * date for store S01 plus one row in each pause table, and Dispose deletes the file. Each test
 * calls the business layer, then reads results through Query on its own connection. Success moves
 * the date one day, sets the sync flag to 0 and empties the pause tables; an unknown store or
 * failing SQL leaves no checkout header.
 */
using Checkout.BLL;
using Microsoft.Data.Sqlite;
using PosCommons.Database;
using PosCommons.Model;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Checkout.Tests
{
    public class CheckoutTests : IDisposable
    {
        /// <summary>
        /// Totals all three pause tables: 3 after seeding (one order, one item, one weigh row), 0
        /// once cleared.
        /// </summary>
        private const string PauseRows = "SELECT (SELECT COUNT(*) FROM PAUSE_ORDER) + (SELECT COUNT(*) FROM PAUSE_ORDER_ITEM) + (SELECT COUNT(*) FROM PRODUCT_STOCKTAKING_WEIGH)";
        /// <summary>
        /// Joins date and IS_SYNC with a space so one string check covers both columns.
        /// </summary>
        private const string StoreDate = "SELECT POSTING_DATE || ' ' || IS_SYNC FROM POSTING_DATE WHERE PRODUCT_STORE_ID = 'S01'";
        private readonly DateTime postingDate = new DateTime(2026, 12, 10);
        private readonly string file = Path.GetTempFileName();

        public CheckoutTests()
        {
            // Static, so every DataBase the business layer creates connects to this test's file.
            DataBase.ConnectionString = "Data Source=" + file;
            Query(File.ReadAllText("pos.sql") + "INSERT INTO POSTING_DATE VALUES ('S01', '12/10/2026', '1');"
                + "INSERT INTO PAUSE_ORDER VALUES ('P1'); INSERT INTO PAUSE_ORDER_ITEM VALUES ('P1', 'A');"
                + "INSERT INTO PRODUCT_STOCKTAKING_WEIGH VALUES ('A', 1.5);");
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        private object Query(string sql)
        {
            using (SqliteConnection conn = new SqliteConnection(DataBase.ConnectionString))
            {
                conn.Open();
                // ExecuteScalar gives the first column of the first row; for the setup script the
                // result is ignored.
                return new SqliteCommand(sql, conn).ExecuteScalar();
            }
        }

        private static Dictionary<string, object> Item(string productId)
        {
            return new Dictionary<string, object> { { "CHECKOUT_ID", "C1" }, { "PRODUCT_ID", productId } };
        }

        [Fact]
        public void CheckoutSavesRowsMovesPostingDateAndEmptiesPauseTables()
        {
            Dictionary<string, object> header = new Dictionary<string, object> { { "CHECKOUT_ID", "C1" }, { "TOTAL_AMOUNT", 30 }, { "REMARK", null } };

            ReturnBaseModel rt = DbBBLCheckout.InsertCheckoutData(header, new List<Dictionary<string, object>> { Item("A"), Item("B") }, postingDate, "S01");

            Assert.Equal("S", rt.flag);
            // A null REMARK is written as SQL NULL and read back as DBNull.Value.
            Assert.Equal(DBNull.Value, Query("SELECT REMARK FROM CHECKOUT_HEADER WHERE CHECKOUT_ID = 'C1' AND TOTAL_AMOUNT = 30"));
            Assert.Equal(2L, Query("SELECT COUNT(*) FROM CHECKOUT_ITEM WHERE CHECKOUT_ID = 'C1'"));
            Assert.Equal(postingDate.AddDays(1).ToShortDateString() + " 0", Query(StoreDate));
            Assert.Equal(0L, Query(PauseRows));
        }

        [Fact]
        public void CheckoutForStoreWithoutPostingDateKeepsNothing()
        {
            Dictionary<string, object> header = new Dictionary<string, object> { { "CHECKOUT_ID", "C1" } };

            ReturnBaseModel rt = DbBBLCheckout.InsertCheckoutData(header, new List<Dictionary<string, object>> { Item("A") }, postingDate, "S02");

            // S02 has no POSTING_DATE row, so the call reports F, both checkout tables stay empty
            // and the pause rows stay at 3.
            Assert.Equal("F", rt.flag);
            Assert.Equal(0L, Query("SELECT (SELECT COUNT(*) FROM CHECKOUT_HEADER) + (SELECT COUNT(*) FROM CHECKOUT_ITEM)"));
            Assert.Equal(3L, Query(PauseRows));
        }

        [Fact]
        public void CheckoutWithSqlErrorRollsBackAndThrows()
        {
            Dictionary<string, object> header = new Dictionary<string, object> { { "CHECKOUT_ID", "C1" } };
            Dictionary<string, object> item = Item("A");
            // An unknown column makes the item insert fail; the exception escapes instead of
            // becoming an F flag, and no header row remains.
            item.Add("NO_SUCH_COLUMN", 1);

            Assert.Throws<SqliteException>(() => DbBBLCheckout.InsertCheckoutData(header, new List<Dictionary<string, object>> { item }, postingDate, "S01"));

            Assert.Equal(0L, Query("SELECT COUNT(*) FROM CHECKOUT_HEADER"));
        }

        [Fact]
        public void UpdatePostingDateMovesDateAndEmptiesPauseTables()
        {
            // A store without a posting date gives F; the S01 call after it moves the date as
            // checkout does.
            Assert.Equal("F", DbBBLCheckout.updatePostingDate(postingDate, "S02").flag);

            ReturnBaseModel rt = DbBBLCheckout.updatePostingDate(postingDate, "S01");

            Assert.Equal("S", rt.flag);
            Assert.Equal(postingDate.AddDays(1).ToShortDateString() + " 0", Query(StoreDate));
            Assert.Equal(0L, Query(PauseRows));
        }
    }
}
