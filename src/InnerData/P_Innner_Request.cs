/*
 * Carries one call from the POS to the platform, parsed from JSON by PosProc.General. TradeType
 * picks the handler, and Data holds the operation's own arguments, which each handler serializes
 * back to JSON and parses into its own argument type. InterfaceId, StoreId and Sktno go to
 * GetInterfaceParam as id, store number and till, and a handler only goes on when Url is empty.
 * Orderno and ChannelCode go to the coupon operations, while StoreId and Orderno go to the
 * interface log.
 */
namespace BelmeTra.InnerData
{
    /// <summary>
    /// 调用平台接口操作类型--入参
    /// </summary>
    public class P_Innner_Request
    {
        private string interfaceId;//接口ID
        private string tradeType;//接口操作类型
        private string sktno;//收款机号
        private string jlbh;//交易流水号
        private string storeId;//门店编号
        /// <summary>
        /// Kept as object so that any JSON shape can arrive here; its type is fixed only when a
        /// handler converts it.
        /// </summary>
        private object data;//具体操作入参
        private string orderno;//订单号
        private string url;
        private string appKey;
        private string channelCode;//渠道码
        /// <summary>
        /// 接口ID
        /// </summary>
        public string InterfaceId
        {
            get { return interfaceId; }
            set { interfaceId = value; }
        }

        /// <summary>
        /// 接口操作类型
        /// </summary>
        public string TradeType
        {
            get { return tradeType; }
            set { tradeType = value; }
        }
        /// <summary>
        /// 收款机号
        /// </summary>
        public string Sktno
        {
            get { return sktno; }
            set { sktno = value; }
        }

        /// <summary>
        /// 交易流水号
        /// </summary>
        public string Jlbh
        {
            get { return jlbh; }
            set { jlbh = value; }
        }
        /// <summary>
        /// 门店编号
        /// </summary>
        public string StoreId
        {
            get { return storeId; }
            set { storeId = value; }
        }
        /// <summary>
        /// 具体操作入参
        /// </summary>
        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// appKey
        /// </summary>
        public string AppKey
        {
            get { return appKey; }
            set { appKey = value; }
        }


      
        /// <summary>
        /// 应用地址
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        /// <summary>
        /// 渠道码
        /// </summary>
        public string ChannelCode
        {
            get { return channelCode; }
            set { channelCode = value; }
        }
        /// <summary>
        /// 订单号
        /// </summary>
        public string Orderno
        {
            get { return orderno; }
            set { orderno = value; }
        }

    }
}
