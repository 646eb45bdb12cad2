/*
 * Holds a platform call's coded result. On success PosProc's handlers set ReturnCode to "0" and
 * put the response text in Data. On failure they set ReturnCode to "-1" or "999" and fill
 * ReturnMsg.
 */
namespace BelmeTra.InnerData
{
    /// <summary>
    /// 接口返回--出参
    /// </summary>
    public class R_Innner_Resp
    {
        private string returnCode;
        private string returnMsg;
        private string status;
        /// <summary>
        /// Typed as object, though the handlers only store the response string in it.
        /// </summary>
        private object data;
        /// <summary>
        /// 错误标识。0：成功；非0：失败。
        /// </summary>
        public string ReturnCode
        {
            get { return returnCode; }
            set { returnCode = value; }
        }

        /// <summary>
        /// 错误描述
        /// </summary>
        public string ReturnMsg
        {
            get { return returnMsg; }
            set { returnMsg = value; }
        }
        /// <summary>
        /// 接口调用标识。check-验证;use-应用;remove-解绑
        /// </summary>
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        /// <summary>
        /// 接口响应结果data
        /// </summary>
        public object Data
        {
            get { return data; }
            set { data = value; }
        }
    }

  
}
