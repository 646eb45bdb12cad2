// Stand-in for the maker's CommonService.Utils.Common.CommonUtils: the interface call log, one row per call
// in POS_INTERFACE_LOG (interface_log.sql beside this file).
using System;
using CommonService.Utils.Db;

namespace CommonService.Utils.Common
{
    public static class CommonUtils
    {
        /// <summary>
        /// Logs one step of an interface call: the request (status -1) or the answer (status 1), tied by rowNo.
        /// req is logged as it is when it is a string, else as its JSON. A failure to log is written to LogHelper
        /// and does not stop the call.
        /// </summary>
        public static void SaveIntetfaceInfo(string storeId, string orderno, string interfaceId, string name, object req,
            string res, string errcode, string errmsg, int status, string rowNo)
        {
            try
            {
                DbHelper.InsertOrUpdateSqlWithTran(
                    "insert into POS_INTERFACE_LOG(STOREID,ORDERNO,INTERFACEID,NAME,REQ,RES,ERRCODE,ERRMSG,STATUS,ROWNO) " +
                    "values (:STOREID,:ORDERNO,:INTERFACEID,:NAME,:REQ,:RES,:ERRCODE,:ERRMSG,:STATUS,:ROWNO)",
                    new
                    {
                        STOREID = storeId,
                        ORDERNO = orderno,
                        INTERFACEID = interfaceId,
                        NAME = name,
                        REQ = req as string ?? JsonHelper.ToJson(req),
                        RES = res,
                        ERRCODE = errcode,
                        ERRMSG = errmsg,
                        STATUS = status,
                        ROWNO = rowNo
                    });
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveIntetfaceInfo failed: rowNo=" + rowNo, ex);
            }
        }
    }
}
