/*
 * Routes POS coupon and sales requests to the integration platform. General parses the incoming
 * JSON into P_Innner_Request and dispatches on TradeType to one of five handlers. Each handler
 * checks the store and converts Data into its own argument type. It then writes an opening
 * interface-log row, loads the settings through PosDBProc.GetInterfaceParam, calls the matching
 * PosBussiness operation and writes a closing log row with the same row id. The caller gets the
 * boolean result, msg, and the response string in resObj.
 */
using DataProvider;
using BelmeTra.InnerData;
using CommonService.Utils.Common;
using System;
using BelmeTra.Data;
using CommonService;
using BelmeTra.Proc;

namespace BelmeTra.Proc
{
    /// <summary>
    /// 商云集成平台统一接口
    /// </summary>
    public class PosProc
    {
        #region  通用接口
        public static bool General(object reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;
            P_Innner_Request req = null;
            //参数转换
            try
            {
                // A null reqObj makes ToString throw, which lands in this catch just like
                // malformed JSON and gives the same message.
                req = JsonHelper.FromJson<P_Innner_Request>(reqObj.ToString());
            }
            catch (Exception)
            {
                msg = "入参转化失败！";
                return false;
            }
            // 判断接口操作的类型
            string opType = req.TradeType;
            // A null or empty TradeType is rejected first. The later checks use String.Equals,
            // which is exact and case-sensitive, so "select" falls through to the unsupported
            // branch.
            if (String.IsNullOrEmpty(opType))
            {
                msg = "接口操作类型错误！";
                return false;
            }
            //优惠券查询
            else if (opType.Equals("Select"))
            {
                // Each branch hands its out values straight through, so General returns exactly
                // what the handler returned.
                return SelectCoupon(req, out resObj, out msg);
            }
            //优惠券核销
            else if (opType.Equals("Consume"))
            {
                return ConsumeCoupon(req, out resObj, out msg);
            }
            //优惠券退还
            else if (opType.Equals("Refund"))
            {
                return RefundCoupon(req, out resObj, out msg);
            }
            //销售查询
            else if (opType.Equals("QuerySale"))
            {
                return QuerySale(req, out resObj, out msg);
            }
            //退货查询
            else if (opType.Equals("QueryRefund"))
            {
                return QueryRefund(req, out resObj, out msg);
            }
            else
            {
                msg = "不支持此操作类型";
                return false;
            }
        }
        #endregion


        #region 获取token
        /// <summary>
        /// 获取token
        /// </summary>
        public static bool GetToken(P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;
            P_Token req = new P_Token();
            //参数转换
            try
            {
                // Data is serialized back to JSON and parsed into P_Token, so the field names in
                // Data must match P_Token's fields.
                req = JsonHelper.FromJson<P_Token>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception)
            {
                msg = "入参转化失败！";
                return false;
            }
            bool flag = true;
            BelmeTra.Data.InterfaceParam param = null;
            // Settings are read from the database only when the request carries no Url; a request
            // with a Url fails with "接口配置未定义".
            if (string.IsNullOrEmpty(reqObj.Url))
            {
               // Unlike the other handlers, GetToken does no StoreId check, so an empty StoreId
               // reaches GetInterfaceParam as the store number.
               flag = DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg);
                if (!flag)
                {
                    return false;
                }
            }
            else
            {
                msg = "接口配置未定义";
                return false;
            }

            string res = "";
            // The token request uses the settings loaded above and the parsed P_Token, and this
            // handler writes nothing to the interface log.
            flag = Bussiness.PosBussiness.GetToken(param, req, out res, out msg);
            InnerData.R_Innner_Resp rest = new InnerData.R_Innner_Resp();
            if (flag && res != null)
            {
                rest.ReturnCode = "0";
                rest.ReturnMsg = "成功";
                rest.Data = res;
            }
            else
            {
                rest.ReturnCode = "-1";
                if (msg != null)
                { rest.ReturnMsg = msg; }
                else
                { rest.ReturnMsg = "错误"; }
            }
            resObj = res;
            return flag;
        }
        #endregion

        #region 会员优惠卷
        /// <summary>
        /// 查询会员优惠卷
        /// </summary>
        public static bool SelectCoupon(P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;
            object req = new object();
            // This is checked before anything else, so a request with no store is rejected without
            // any log row.
            if (String.IsNullOrEmpty(reqObj.StoreId))
            {
                msg = "分店无效";
                return false;
            }
            //参数转换
            try
            {
                // Data is parsed as a plain object rather than a typed class, so no field names
                // are checked here; the parsed value goes to SelectCoupons and to the closing log
                // row.
                req = JsonHelper.FromJson<object>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception)
            {
                msg = "入参转化失败！";
                return false;
            }
            // The GUID in format "N" (32 hex digits, no hyphens) goes to both the opening and the
            // closing SaveIntetfaceInfo call of this request.
            string startRowNo = Guid.NewGuid().ToString("N");
            // The opening row has no response yet and passes -1 where the closing rows pass 1.
            CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", reqObj.ToString().Replace(" ", ""), "", "", "", -1, startRowNo);
            bool flag = true;
            BelmeTra.Data.InterfaceParam param = null;
            if (string.IsNullOrEmpty(reqObj.Url))
            {
                // If the settings lookup fails, the method returns here after the opening log row,
                // without writing a closing one.
                flag = DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg);
                if (!flag)
                {
                    return false;
                }
            }
            else
            {
                msg = "接口配置未定义";
                return false;
            }

            string res = "";
            // The order number and channel code come from the outer request, not from Data.
            flag = Bussiness.PosBussiness.SelectCoupons(reqObj.Orderno, reqObj.ChannelCode, param, req, out res, out msg);
            InnerData.R_Innner_Resp rest = new InnerData.R_Innner_Resp();
            // Success needs both a true flag and a non-null response. The closing row stores the
            // parsed Data and the response text with every space removed.
            if (flag && res != null)
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res.Replace(" ", ""), "", "", 1, startRowNo);
                rest.ReturnCode = "0";
                rest.ReturnMsg = "成功";
                rest.Data = res;
            }
            else
            {
                // The failure row stores "-1" in the error field alongside the response text, if any.
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res?.Replace(" ", ""), "-1", "", 1, startRowNo);
                rest.ReturnCode = "-1";
                // ReturnMsg takes msg whenever it is non-null, even when empty; only a null msg
                // becomes "错误".
                if (msg != null)
                { rest.ReturnMsg = msg; }
                else
                { rest.ReturnMsg = "错误"; }
            }
            // resObj receives the response string even on failure, when it may be empty or null.
            resObj = res;
            return flag;
        }
        #endregion

        #region 会员优惠卷

        /// <summary>
        /// 核销会员优惠卷
        /// </summary>
        public static bool ConsumeCoupon(P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;
            object req = new object();
            if (String.IsNullOrEmpty(reqObj.StoreId))
            {
                msg = "分店无效";
                return false;
            }
            //参数转换
            try
            {
                req = JsonHelper.FromJson<object>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception)
            {
                msg = "入参转化失败！";
                return false;
            }
            string startRowNo = Guid.NewGuid().ToString("N");
            CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", reqObj.ToString().Replace(" ", ""), "", "", "", -1, startRowNo);
            bool flag = true;
            BelmeTra.Data.InterfaceParam param = null;
            if (string.IsNullOrEmpty(reqObj.Url))
            {
                flag = DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg);
                if (!flag)
                {
                    return false;
                }
            }
            else
            {
                msg = "接口配置未定义";
                return false;
            }

            string res = "";
            // This follows the same flow as SelectCoupon, differing only in the PosBussiness call
            // and in the failure codes below.
            flag = Bussiness.PosBussiness.ConsumeCoupons(reqObj.Orderno, reqObj.ChannelCode, param, req, out res, out msg);
            InnerData.R_Innner_Resp rest = new InnerData.R_Innner_Resp();
            if (flag && res != null)
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res.Replace(" ", ""), "", "", 1, startRowNo);
                rest.ReturnCode = "0";
                rest.ReturnMsg = "成功";
                rest.Data = res;
            }
            else
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res?.Replace(" ", ""), "-1", "", 1, startRowNo);
                // A null or empty message, or exactly "分摊明细保存失败!", gives "999", and any other
                // message gives "-1". For example, msg "" gives ReturnCode "999" with ReturnMsg ""
                // rather than "错误".
                if (String.IsNullOrEmpty(msg))
                {
                    rest.ReturnCode = "999";
                }
                else if (!String.IsNullOrEmpty(msg) && msg == "分摊明细保存失败!")
                {
                    rest.ReturnCode = "999";
                }
                else
                {
                    rest.ReturnCode = "-1";
                }

                if (msg != null)
                { rest.ReturnMsg = msg; }
                else
                { rest.ReturnMsg = "错误"; }
            }
            resObj = res;
            return flag;
        }
        #endregion

        #region 会员优惠卷

        /// <summary>
        /// 退还会员优惠卷
        /// </summary>
        public static bool RefundCoupon(P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;
            object req = new object();
            if (String.IsNullOrEmpty(reqObj.StoreId))
            {
                msg = "分店无效";
                return false;
            }
            //参数转换
            try
            {
                req = JsonHelper.FromJson<object>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception)
            {
                msg = "入参转化失败！";
                return false;
            }
            string startRowNo = Guid.NewGuid().ToString("N");
            CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", reqObj.ToString().Replace(" ", ""), "", "", "", -1, startRowNo);
            bool flag = true;
            BelmeTra.Data.InterfaceParam param = null;
            if (string.IsNullOrEmpty(reqObj.Url))
            {
                flag = DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg);
                if (!flag)
                {
                    return false;
                }
            }
            else
            {
                msg = "接口配置未定义";
                return false;
            }

            string res = "";
            // RefundCoupons receives the same order number, channel code, settings and untyped
            // Data as the other coupon operations.
            flag = Bussiness.PosBussiness.RefundCoupons(reqObj.Orderno, reqObj.ChannelCode, param, req, out res, out msg);
            InnerData.R_Innner_Resp rest = new InnerData.R_Innner_Resp();
            if (flag && res != null)
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res.Replace(" ", ""), "", "", 1, startRowNo);
                rest.ReturnCode = "0";
                rest.ReturnMsg = "成功";
                rest.Data = res;
            }
            else
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res?.Replace(" ", ""), "-1", "", 1, startRowNo);
                // Failure codes follow ConsumeCoupon: "999" for a null, empty or "分摊明细保存失败!"
                // message, and "-1" otherwise.
                if (String.IsNullOrEmpty(msg))
                {
                    rest.ReturnCode = "999";
                }
                else if (!String.IsNullOrEmpty(msg) && msg == "分摊明细保存失败!")
                {
                    rest.ReturnCode = "999";
                }
                else
                {
                    rest.ReturnCode = "-1";
                }
                if (msg != null)
                { rest.ReturnMsg = msg; }
                else
                { rest.ReturnMsg = "错误"; }
            }
            resObj = res;
            return flag;

        }
        #endregion

        #region 销售查询

        /// <summary>
        /// 销售查询
        /// </summary>
        public static bool QuerySale(P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;
            P_QuerySale req = new P_QuerySale();
            if (String.IsNullOrEmpty(reqObj.StoreId))
            {
                msg = "分店无效";
                return false;
            }
            //参数转换
            try
            {
                // Data is parsed into P_QuerySale, so req holds only mobile, user_id and
                // transaction_id.
                req = JsonHelper.FromJson<P_QuerySale>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception)
            {
                msg = "入参转化失败！";
                return false;
            }
            string startRowNo = Guid.NewGuid().ToString("N");
            CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", reqObj.ToString().Replace(" ", ""), "", "", "", -1, startRowNo);
            bool flag = true;
            BelmeTra.Data.InterfaceParam param = null;
            if (string.IsNullOrEmpty(reqObj.Url))
            {
                flag = DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg);
                if (!flag)
                {
                    return false;
                }
            }
            else
            {
                msg = "接口配置未定义";
                return false;
            }

            string res = "";
            // Unlike the coupon operations, no order number or channel code is passed here;
            // Orderno is used only for the log rows.
            flag = Bussiness.PosBussiness.QuerySale(param, req, out res, out msg);
            InnerData.R_Innner_Resp rest = new InnerData.R_Innner_Resp();
            if (flag && res != null)
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res.Replace(" ", ""), "", "", 1, startRowNo);
                rest.ReturnCode = "0";
                rest.ReturnMsg = "成功";
                rest.Data = res;
            }
            else
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res?.Replace(" ", ""), "-1", "", 1, startRowNo);
                // Every failure in this handler uses "-1", since the "999" code is set only by the
                // consume and refund handlers.
                rest.ReturnCode = "-1";
                if (msg != null)
                { rest.ReturnMsg = msg; }
                else
                { rest.ReturnMsg = "错误"; }
            }
            resObj = res;
            return flag;

        }
        #endregion

        #region 退货查询

        /// <summary>
        /// 退货查询
        /// </summary>
        public static bool QueryRefund(P_Innner_Request reqObj, out object resObj, out string msg)
        {
            resObj = null;
            msg = null;
            P_QueryRefund req = new P_QueryRefund();
            if (String.IsNullOrEmpty(reqObj.StoreId))
            {
                msg = "分店无效";
                return false;
            }
            //参数转换
            try
            {
                // Data becomes P_QueryRefund, which holds refund_id and transaction_id.
                req = JsonHelper.FromJson<P_QueryRefund>(JsonHelper.ToJson(reqObj.Data));
            }
            catch (Exception)
            {
                msg = "入参转化失败！";
                return false;
            }
            string startRowNo = Guid.NewGuid().ToString("N");
            CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", reqObj.ToString().Replace(" ", ""), "", "", "", -1, startRowNo);
            bool flag = true;
            BelmeTra.Data.InterfaceParam param = null;
            if (string.IsNullOrEmpty(reqObj.Url))
            {
                flag = DBProc.PosDBProc.GetInterfaceParam(reqObj.InterfaceId, reqObj.StoreId, reqObj.Sktno, out param, out msg);
                if (!flag)
                {
                    return false;
                }
            }
            else
            {
                msg = "接口配置未定义";
                return false;
            }

            string res = "";
            // Like QuerySale, QueryRefund gets only the settings and the typed arguments.
            flag = Bussiness.PosBussiness.QueryRefund(param, req, out res, out msg);
            InnerData.R_Innner_Resp rest = new InnerData.R_Innner_Resp();
            if (flag && res != null)
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res.Replace(" ", ""), "", "", 1, startRowNo);
                rest.ReturnCode = "0";
                rest.ReturnMsg = "成功";
                rest.Data = res;
            }
            else
            {
                CommonUtils.SaveIntetfaceInfo(reqObj.StoreId, reqObj.Orderno, "903", "样例商户", req, res?.Replace(" ", ""), "-1", "", 1, startRowNo);
                rest.ReturnCode = "-1";
                if (msg != null)
                { rest.ReturnMsg = msg; }
                else
                { rest.ReturnMsg = "错误"; }
            }
            resObj = res;
            return flag;

        }
        #endregion
    }
}
