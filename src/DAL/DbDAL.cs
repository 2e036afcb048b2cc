/*
 * Saves a checkout and closes the business day for a store in SQL Server. DataConvert turns a
 * column-to-value dictionary into a parameterized INSERT. InsertCheckoutData uses it for one
 * CHECKOUT_HEADER row and each CHECKOUT_ITEM row, then moves POSTING_DATE forward one day and
 * empties PAUSE_ORDER, PAUSE_ORDER_ITEM and PRODUCT_STOCKTAKING_WEIGH. updatePostingDate runs the
 * same day-closing steps without inserting. Both methods run every statement on one connection and
 * transaction from DataBase, so a checked step that does not affect exactly one row rolls back all
 * earlier work, and the result carries flag "S" or "F".
 */
using NLog;
using PosCommons.Database;
using PosCommons.Model;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Checkout.DAL
{
    class DbDAL
    {
     
        /// <summary>
        /// 将Dictionary对象转换为sql和parameter
        /// </summary>
        public bool DataConvert(Dictionary<string, object> t, ref string sql, ref SqlParameter[] paras, string tableName)
        {

            try
            {
                StringBuilder sb = new StringBuilder();
                // The @column and @value markers are plain-text placeholders replaced after the
                // loop, not SQL parameters; e.g. {ID:5, NAME:null, QTY:2} becomes roughly INSERT
                // INTO T ( ID , QTY ) VALUES( @ID , @QTY ) with two parameters.
                sb.Append(" INSERT INTO " + tableName + " (@column) VALUES(@value) ");
                StringBuilder sbcolumn = new StringBuilder();
                StringBuilder sbvalue = new StringBuilder();
                List<SqlParameter> spls = new List<SqlParameter>();

                // Columns and value markers are appended in the same pass, so their positions line
                // up whatever order the dictionary enumerates in.
                foreach (KeyValuePair<string, object> kuModel in t)
                {
                    // Null values are left out of both lists and get no parameter, so that column
                    // is omitted from the INSERT rather than written explicitly.
                    if (kuModel.Value != null)
                    {
                        // The length check puts a comma before every entry except the first.
                        if (sbcolumn.Length > 0)
                        {
                            sbcolumn.Append(" ," + kuModel.Key + " ");
                        }
                        else
                        {
                            sbcolumn.Append(" " + kuModel.Key + " ");
                        }
                        if (sbvalue.Length > 0)
                        {
                            sbvalue.Append(" ,@" + kuModel.Key + " ");
                        }
                        else
                        {
                            sbvalue.Append(" @" + kuModel.Key + " ");
                        }
                        SqlParameter parameter = new SqlParameter();
                        // The parameter name is the key prefixed with @, matching the marker added
                        // to the value list.
                        parameter.ParameterName = "@" + kuModel.Key;
                        parameter.Value = kuModel.Value;
                        spls.Add(parameter);
                    }
                }

                sb.Replace("@column", sbcolumn.ToString());
                sb.Replace("@value", sbvalue.ToString());
                sql = sb.ToString();
                paras = spls.ToArray();

                // Returns true whenever no exception occurs; InsertCheckoutData ignores the return
                // value.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }


        /// <summary>
        /// 保存checkout头档和行档数据
        /// </summary>
        public ReturnBaseModel InsertCheckoutData(Dictionary<string, object> checkoutHeader,
            List<Dictionary<string, object>> checkoutItem, DateTime postingDate,String storeId)
        {
            ReturnBaseModel rt = new ReturnBaseModel();

            DataBase db = new DataBase();

            SqlConnection conn = db.GetSqlConnection();
            // BeginTransaction is called straight on the connection from GetSqlConnection, so that
            // connection must already be open.
            using (SqlTransaction sqlTran = conn.BeginTransaction())
            {

                try
                {

                    string sql = null;
                    SqlParameter[] param = new SqlParameter[] { };

                    // The header is inserted first and must report exactly one affected row.
                    DataConvert(checkoutHeader, ref sql ,ref param,"CHECKOUT_HEADER");

                    int result = db.updateData(sql,param,conn,sqlTran);

                    // Each failure path that returns early rolls back, closes through db and
                    // reports flag F instead of throwing.
                    if(result != 1){
                        sqlTran.Rollback();
                        db.Close();
                        rt.flag = "F";
                        rt.msg = "保存数据失败.";
                        return rt;
                    
                    }                    

                    // DataConvert overwrites sql and param for every item, so these resets only
                    // clear the header values.
                    sql = null;
                    param = null;
                    //插入checkout行档
                    foreach (Dictionary<string, object> item in checkoutItem)
                    {
                        // Each item dictionary is converted on its own, so items may carry
                        // different column sets; an empty checkoutItem list inserts nothing and
                        // the day-closing steps still run.
                        DataConvert(item, ref sql, ref param,"CHECKOUT_ITEM");

                        int result2 = db.updateData(sql, param , conn, sqlTran);

                        if (result2 != 1)
                        {
                            sqlTran.Rollback();
                            db.Close();
                            rt.flag = "F";
                            rt.msg = "保存数据失败.";
                            return rt;
                        }
                    }

                    //修改postingDate 一天
                    string sql3 = "UPDATE POSTING_DATE SET POSTING_DATE = @postingDate , IS_SYNC = '0' WHERE PRODUCT_STORE_ID = @storeId";
                    // The stored value is the next day as a culture-formatted short date string,
                    // so the last day of a month rolls into the first of the next; a null storeId
                    // becomes an empty string, and the update must match exactly one POSTING_DATE
                    // row.
                    SqlParameter[] param3 = new SqlParameter[] {
                        new SqlParameter("@postingDate", postingDate.AddDays(1).ToShortDateString()),
                        new SqlParameter("@storeId", storeId ?? "")
                    };
                     // The parameterless DELETE statements below receive this null array.
                     param = null;

                    int result3 = db.updateData(sql3, param3, conn, sqlTran);

                    if (result3 != 1)
                    {
                        sqlTran.Rollback();
                        db.Close();
                        rt.flag = "F";
                        rt.msg = "保存数据失败.";
                        return rt;
                    }

                    string pauseOrderSql = "DELETE FROM PAUSE_ORDER";
                    string pauseOrderItemSql = "DELETE FROM PAUSE_ORDER_ITEM";
                    string stocktakingWeighSql = "DELETE FROM PRODUCT_STOCKTAKING_WEIGH";

                    // These deletes have no WHERE clause, so they clear every row, and their row
                    // counts are not checked, so already empty tables do not fail the save.
                    db.updateData(pauseOrderSql, param, conn, sqlTran);
                    db.updateData(pauseOrderItemSql, param, conn, sqlTran);
                    db.updateData(stocktakingWeighSql, param, conn, sqlTran);

                    // Committing only after every step makes the header, items, date change and
                    // deletes take effect together.
                    sqlTran.Commit();
                    db.Close();

                    rt.flag = "S";
                    rt.msg = "保存成功.";
                }
                catch (Exception ex)
                {
                    // On an exception the transaction is rolled back and the exception rethrown,
                    // so the rt filled here never reaches the caller.
                    sqlTran.Rollback();
                    db.Close();
                    rt.flag = "F";
                    rt.msg = ex.Message;
                    throw;
                }
                        
            }

            return rt;

        }

        /// <summary>
        /// Moves the store's posting date forward one day and clears the same three tables as
        /// InsertCheckoutData, with the same one-row check, rollback and rethrow behaviour.
        /// </summary>
        public ReturnBaseModel updatePostingDate(DateTime postingDate, String storeId) {
            ReturnBaseModel rt = new ReturnBaseModel();

            DataBase db = new DataBase();

            SqlConnection conn = db.GetSqlConnection();
            using (SqlTransaction sqlTran = conn.BeginTransaction())
            {

                try
                {

                    string sql = "UPDATE POSTING_DATE SET POSTING_DATE = @postingDate , IS_SYNC = '0' WHERE PRODUCT_STORE_ID = @storeId";
                    // An empty array used only by the parameterless DELETE statements below; the
                    // date update uses dateParam.
                    SqlParameter[] param = new SqlParameter[] { };
                    SqlParameter[] dateParam = new SqlParameter[] {
                        new SqlParameter("@postingDate", postingDate.AddDays(1).ToShortDateString()),
                        new SqlParameter("@storeId", storeId ?? "")
                    };

                    int result = db.updateData(sql,dateParam,conn,sqlTran);

                    // Zero matched rows, for example when no POSTING_DATE row has this
                    // PRODUCT_STORE_ID, rolls back and returns flag F.
                    if(result != 1){
                        sqlTran.Rollback();
                        db.Close();
                        rt.flag = "F";
                        rt.msg = "保存数据失败.";
                        return rt;
                    
                    }

                    string pauseOrderSql = "DELETE FROM PAUSE_ORDER";
                    string pauseOrderItemSql = "DELETE FROM PAUSE_ORDER_ITEM";
                    string stocktakingWeighSql = "DELETE FROM PRODUCT_STOCKTAKING_WEIGH";

                    db.updateData(pauseOrderSql, param, conn, sqlTran);
                    db.updateData(pauseOrderItemSql, param, conn, sqlTran);
                    db.updateData(stocktakingWeighSql, param, conn, sqlTran);

                    sqlTran.Commit();
                    db.Close();

                    rt.flag = "S";
                    rt.msg = "保存成功.";
                }
                catch (Exception ex)
                {
                    sqlTran.Rollback();
                    db.Close();
                    rt.flag = "F";
                    rt.msg = ex.Message;
                    throw;
                }
                        
            }

            return rt;

        }


    }
}
