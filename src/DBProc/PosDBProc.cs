/*
 * Reads and updates interface settings in the POS_INTERFACE table, and stores per-product coupon
 * discount amounts in ORDER_ITEM_OTHERPAY. The PosProc handlers call GetInterfaceParam before each
 * platform request. It resolves the settings for an interface id, store and till, and answers
 * repeat lookups from a shared cache. UpateInterfaceParam writes a token and a time value into
 * VAL1 and VAL2 of the rows for one id. SaveGood_Pay_YHJE walks a merchants, products and rewards
 * structure and inserts discount rows inside a single transaction, using GetTotalYHJE to total
 * each product's rewards.
 */
using DataProvider;
using System;
using System.Collections.Generic;
using System.Data;
using BelmeTra.Data;
using CommonService.Utils.Db;
using CommonService;
using System.Text;
using CommonService.Cache;

namespace BelmeTra.DBProc
{
    public class PosDBProc
    {
        #region 获取接口参数
        /// <summary>
        /// 获取接口参数
        /// </summary>
        public static bool GetInterfaceParam(string id,string fdbh,string sktno, out InterfaceParam res, out string msg)
        {
            msg = string.Empty;
            res = null;
            // An empty id, or one that parses to zero or less, falls back to interface 903; for
            // example "0" and "-5" both become "903". A non-numeric id makes int.Parse throw here,
            // outside the try block, so the exception reaches the caller.
            if (string.IsNullOrEmpty(id) || int.Parse(id) <= 0)
            {
                id = "903";
            }

            // The cache key is id&fdbh&sktno, so each store keeps its own settings and FDBH.
            res = CacheProc.GetCache<InterfaceParam>("GetInterfaceParam", new string[] { id+"&" + fdbh + "&" + sktno });
            // A cache hit returns true at once, with msg empty and no database access.
            if (res != null)
            {
                return true;
            }
            int idInt = int.Parse(id);
            StringBuilder sql = new StringBuilder();
            try
            {
                object param = new object();
                sql.Append("select ID,NAME,APPKEY,APPSECRET,URL,VAL1,VAL2,VAL3,VAL4,VAL5 from POS_INTERFACE WHERE ID=:ID ");
                // A row with FDBH=-1 acts as a default for every store. When both a store row and
                // a default row match, the store's own row sorts first, and only Rows[0] is read.
                sql.Append(" AND(FDBH=:FDBH OR FDBH=-1)");
                sql.Append(" ORDER BY FDBH DESC");
                param = new
                {
                    ID= idInt,
                    FDBH = fdbh,
                    SKTNO = sktno
                };
                var dt = DbHelper.SelectAll(sql.ToString(), param, fdbh);
                if (dt != null && dt.Rows.Count > 0)
                {
                    res = new InterfaceParam();
                    res.Id = idInt;
                    res.Name = DbUtils.GetString(dt.Rows[0]["NAME"]);
                    res.Url = DbUtils.GetString(dt.Rows[0]["URL"]);
                    res.Appkey = DbUtils.GetString(dt.Rows[0]["APPKEY"]);
                    res.Appsecret = DbUtils.GetString(dt.Rows[0]["APPSECRET"]);
                    res.Val1 = DbUtils.GetString(dt.Rows[0]["VAL1"]);
                    res.Val2 = DbUtils.GetString(dt.Rows[0]["VAL2"]);
                    res.Val3 = DbUtils.GetString(dt.Rows[0]["VAL3"]);
                    res.Val4 = DbUtils.GetString(dt.Rows[0]["VAL4"]);
                    res.Val5 = DbUtils.GetString(dt.Rows[0]["VAL5"]);
                    // FDBH takes the requested store number even when the matched row is the
                    // FDBH=-1 default, so the caller sees its own store number.
                    res.FDBH = fdbh;
                }
                else
                {
                    // Nothing is cached when no row matches, so the next call with the same key
                    // queries the database again.
                    msg = "此接口参数未定义";
                    return false;
                }
                // The key uses id after the fallback above, so ids "", "0" and "903" for the same
                // store and till share one cache entry.
                if (res != null)
                {
                    //添加缓存
                    CacheProc.AddCache("GetInterfaceParam", 240, res, new string[] {id+"&" + fdbh + "&" + sktno });
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during the query or the mapping turns into false with msg set, and
                // nothing is cached.
                msg = "查询接口参数异常:" + ex.Message;
                  LogHelper.Info(msg + ":" + ex.Message);
            
                return false;
            }
        }
        /// <summary>
        /// 保存token
        /// </summary>
        public static bool UpateInterfaceParam(int id,  string token, string dateTime, out string msg)
        {
            msg = string.Empty;

            StringBuilder sql = new StringBuilder();

            try
            {
                object param = new object();
                // Only ID is in the WHERE clause, so every POS_INTERFACE row with that ID is
                // updated, including the FDBH=-1 default and each store's own row.
                sql.Append(" update POS_INTERFACE set ");
             
                // The comma goes before VAL1 only when VAL2 is set too. With neither value there
                // is no SET column, and the update fails.
                if (!string.IsNullOrEmpty(dateTime))
                {
                    sql.Append(" VAL2=:VAL2 ");
                }
                if (!string.IsNullOrEmpty(token))
                {
                    sql.Append(string.IsNullOrEmpty(dateTime) ? " VAL1=:VAL1" : " ,VAL1=:VAL1");
                }
                sql.Append(" WHERE ID= :ID");
                param = new
                {
                    VAL1 = token,
                    VAL2 = dateTime,
                    ID = id
                };
                // Success needs at least one affected row, so an unknown id returns false with msg
                // left empty. This method does not touch the GetInterfaceParam cache, so an entry
                // cached earlier keeps its earlier Val1 and Val2.
                var result = DbHelper.InsertOrUpdateSqlWithTran(sql.ToString(), param);
                if (result > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                msg = "token更新异常:" + ex.Message;
                LogHelper.Info(msg + ":" + ex.Message);
                return false;
            }

        }
        #endregion

        /// <summary>
        /// 保存商云集成平台优惠信息 20210601
        /// 优惠金额分摊
        /// </summary>
        /// <returns></returns>
        public static bool SaveGood_Pay_YHJE(string storeId, string orderNo, string sktno, long jlbh, string paytype, string paycode,
           List<R_Select_merchants_item> merchants, out string msg)
        {
            LogHelper.InfoInterface("SaveGood_Pay_YHJE");
            msg = "";
            int result = -1;
            // A null list returns false with msg empty, before any provider or transaction is
            // opened.
            if (merchants == null)
            {
                return false;
            }
            StringBuilder sql = new StringBuilder();
            IDataProvider dp = DbHelper.PosProvider();
            object param = new object();
            // All inserts made by this call share one provider and one transaction, so either
            // every discount row is stored or none is.
            DbHelper.BeginTransaction(dp);

            try
            {
                foreach (R_Select_merchants_item item in merchants)
                {
                   
                    // A merchant whose products list is null throws here, and the catch below
                    // rolls back and reports the exception.
                    foreach (product pitem in item.products)
                    {
                        // Products without rewards get no row.
                        if (pitem.rewards != null && pitem.rewards.Count > 0)
                        {
                            sql.Length = 0;
                            sql.Append("insert into ORDER_ITEM_OTHERPAY(ORDERNO,SKTNO,JLBH,SKFS,YHJE,GUID");

                            sql.Append(")");
                            sql.Append("values (:ORDERNO,:SKTNO,:JLBH,:SKFS,:YHJE,:GUID");
                            sql.Append(")");

                            // YHJE is the product's reward total turned into text; for example
                            // rewards of 5 and 3.5 give 8.5 before ToString. GUID takes the
                            // product id.
                            param = new
                            {
                                ORDERNO = orderNo,
                                SKTNO = sktno,
                                JLBH = jlbh.ToString(),
                                SKFS = paycode,
                                YHJE = GetTotalYHJE(pitem.rewards).ToString(),
                                GUID = pitem.id
                            };
                            result = DbHelper.InsertOrUpdateSql(dp, sql.ToString(), param);
                            // Exactly one affected row is required, and any other count rolls back
                            // every row inserted earlier in this call.
                            if (result != 1)
                            {
                                LogHelper.Error("ORDER_ITEM_OTHERPAY保存失败！orderNo=" + orderNo);
                                DbHelper.RollBackTransaction(dp);
                                msg = "ORDER_ITEM_OTHERPAY保存失败！orderNo=" + orderNo;
                                return false;
                            }
                        }
                    }
                }
                // An empty merchants list, or one where no product has rewards, commits an empty
                // transaction and returns true.
                DbHelper.CommitTransaction(dp);
            }
            catch (Exception ex)
            {
                LogHelper.Error("ORDER_ITEM_OTHERPAY保存异常！orderNo=" + orderNo, ex);
                msg = "ORDER_ITEM_OTHERPAY保存异常！orderNo=" + orderNo+ ex;
                DbHelper.RollBackTransaction(dp);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sums reward values as decimal, so no binary rounding error reaches the stored amount.
        /// A null or empty list gives 0.0.
        /// </summary>
        public static double GetTotalYHJE(List<reward> rewards)
        {
            // For example, rewards of 0.1 and 0.2 sum to exactly 0.3 in decimal and convert back
            // to the double 0.3, while adding them as doubles gives 0.30000000000000004.
            decimal sumValue = 0.0m;
            if (rewards != null && rewards.Count > 0)
            {
                foreach (reward rewardItem in rewards)
                {

                    // The explicit double-to-decimal conversion throws OverflowException for NaN,
                    // infinity or a value beyond decimal's range.
                    sumValue = sumValue + (decimal)rewardItem.value;
                }
            }

            return (double)sumValue;
        }
    }
}
