/*
 * Defines trade result codes, numbered 0 to 3 from failed to unknown.
 */
using CommonService;


namespace BelmeTra.InnerData
{
    //交易结果定义
    public enum TradeStatus
    {
        TS_FAILED = 0x00,   //交易失败
        TS_SUCCESS,         //交易成功
        TS_NEEDQUERY,       //接口通信超时，需要交易查询
        TS_UNKNOWN
    }

}
