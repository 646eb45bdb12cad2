using System;
using System.Collections.Generic;

namespace BelmeTra.Data
{
    #region 基础
    /// <summary>
    /// Common header fields shared by the platform requests.
    /// </summary>
    public class BaseRequest
    {
        /// <summary>
        /// 客户端随机码，UUID 格式，用于做幂等性校验。
        /// </summary>
        public string command_id { get; set; }

        /// <summary>
        ///  时间戳，用于做合法性校验判断请求是否超时，格式必须为期望格式
        /// </summary>
        public string keyt { get; set; }

        /// <summary>
        ///   业务员 		
        /// </summary> 
        public string operators { get; set; }

        /// <summary>
        /// 门店编号。参照门店资料编码?为连同渠道代码。
        /// </summary>
        public string shop_id { get; set; }

        /// <summary>
        ///   终端类型。为收银系统提供终端类型，包括 POS、EPOS、微信、支付宝、触摸屏。
        ///   API传参时客户端也遵循本字段取值，传如下中文关键字。触摸屏、EPOS、POS、微信、支付宝。
        /// </summary>
        public string terminal_type { get; set; }

        /// <summary>
        ///   时间戳，时间格式精确到秒，格式为：yyyyMMddHHmmss，比如：20150618153045
        /// </summary>
        public string time { get; set; }

        /// <summary>
        /// 终端号。操作设备的唯一标示，如POS的收款机号
        /// </summary>
        public string terminal_id { get; set; }
        /// <summary>
        ///  渠道码。新分配给客户对接的渠道码月卡，优惠券除外
        /// </summary>
        public string channel_code { get; set; }
        
        /// <summary>
        /// These members and the ones below are public fields, not properties; Newtonsoft.Json
        /// serializes both.
        /// </summary>
        public string flow_seq { get; set; }
        public string resource;
        public string merchantId;
        public string isFafa;

    }
    /// <summary>
    /// Common response header; the result payloads stay untyped.
    /// </summary>
    public class DataBaseResponse
    {
        /// <summary>
        ///  业务失败为失败，支付成功。未知为超时
        /// </summary>
        public string ret_flag;
        /// <summary>
        /// 响应描述
        /// </summary>
        public string ret_msg;

        /// <summary>
        /// 随机码。客户端可用于本次请求结果的校验
        /// </summary>
        public string command_id;

        public object o2o_result;

        public object origin_result;

        /// <summary>
        /// 原返回信息
        /// </summary>
        public string flow_seq;


    }

    /// <summary>
    /// When transaction_id is empty, the platform returns recent sales matched by mobile or
    /// user_id, per the field note.
    /// </summary>
    public class P_QuerySale
    {
        /// <summary>
        /// 用户手机号码。
        /// </summary>
        public string mobile;
        /// <summary>
        /// 用户id。
        /// </summary>
        public string user_id;

        /// <summary>
        /// 销售交易流水号。当消费流水号和校验码同时为空时，返回条件范围内的最近100笔销售记录。
        /// </summary>
        public string transaction_id;
    }

    /// <summary>
    /// 退货查询入参
    /// </summary>
    public class P_QueryRefund
    {
        /// <summary>
        /// 退货流水号。
        /// </summary>
        public string refund_id;
        /// <summary>
        /// 销售流水号。
        /// </summary>
        public string transaction_id;
    }
    /// <summary>
    /// 商品明细
    /// </summary>
    public class GoodsDetail
    {
        public int goods_rowno;//序号
        public string goods_incode;//商品内码
        public string goods_barcode;//商品条码
        public string goods_name;//商品名称
        public string goods_group;//交易群
        public string goods_catid;//商品类别
        public string goods_ppcode;//品牌代码
        public string goods_specs;//商品规格
        public string goods_units;//商品单位
        /// <summary>
        /// Prices and amounts here are float, so cent values may not be exact. PayInfo.amount, by
        /// contrast, is decimal.
        /// </summary>
        public float goods_unitprice;//零售标价
        public float goods_price;//零售成交价
        public float goods_qty;//交易数量
        public float goods_disc;// 折扣
        public float goods_total;//零售成交金额
        public float goods_dsctotal; //折扣金额
        public string goods_dsctype; //折扣方式
        public string plutype; //扣率 或折扣
        public float weight;//称重重量 1,2
        public string goods_no;//商品货号
        public string goods_popdetails;//优惠充值
    }

    /// <summary>
    /// 支付信息
    /// </summary>
    public class PayInfo
    {
        public string mkt { set; get; }//营销活动编码
        public string operators { set; get; }
        public string cashier_no { set; get; }//收银员编码

        /// <summary>
        ///支付方式编码
        /// </summary>
        public string code { set; get; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal amount { set; get; }
        /// <summary>
        /// 支付流水号 20220420
        /// </summary>
        public string out_trade_seq { set; get; }
        /// <summary>
        /// 原微信支付流水号
        /// </summary>
        public string origout_trade_seq { set; get; }
        public string invoice_seq { set; get; }
        public string timestamp { set; get; }
        /// <summary>
        /// 支付类型20220420
        /// </summary>
        public string channel { set; get; }

        public string passwd { set; get; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string customer_id { set; get; }

        /// <summary>
        /// 商品列表
        /// </summary>
        public List<GoodsDetail> goods_list { set; get; }
        public string memo { set; get; }
        public string postype { set; get; }
        /// <summary>
        /// 商品信息
        /// </summary>
        public string type { set; get; }//商品信息

        public string order_seq { set; get; } //订单号

        public string sign { set; get; }//收银系统签名串。
    }
    #endregion

    #region 会员验证信息

    /// <summary>
    /// 会员验证
    /// </summary>

    public class P_VIPCERTIFY : BaseRequest
    {
        /// <summary>
        /// 会员卡号。会员通过微信分享的会员卡编码。
        /// </summary>
        public string consumers_cardno { get; set; }

        /// <summary>
        /// 验证方式，1：二维码、2：手机号码（第三方调用无需验证方式）
        /// </summary>
        public string certify_type { get; set; }


    }
    #endregion

    #region 会员验证返回

    /// <summary>
    /// 会员验证返回
    /// </summary>
    public class R_VIPCERTIFY : DataBaseResponse
    {
        /// <summary>
        /// The lists start empty so that readers never meet null when the JSON omits them.
        /// </summary>
        public R_VIPCERTIFY()
        {

            goods_list = new List<GoodsDetail>();
            pay_list = new List<PayInfo>();

        }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string consumers_cardno { get; set; }
        /// <summary>
        /// 电子会员卡号(二维码)
        /// </summary>
        public string consumers_id { get; set; }
        /// <summary>
        /// 会员名称。
        /// </summary>
        public string consumers_name { get; set; }
        /// <summary>
        /// 会员类型编码
        /// </summary>
        public string consumers_type { get; set; }
        /// <summary>
        ///是否启用云闪付，Y:启用,N:停用
        /// </summary>
        public string trgs { get; set; }
        /// <summary>
        /// 会员积分。
        /// </summary>
        public string cur_bonus_points { get; set; }

        /// <summary>
        /// 商品明细
        /// </summary>
        public List<GoodsDetail> goods_list { set; get; }
        /// <summary>
        /// 支付信息
        /// </summary>
        public List<PayInfo> pay_list { set; get; }
    }



    #endregion

    #region token入参

    /// <summary>
    /// token入参
    /// </summary>
    public class P_Token
    {
        ///<summary>
        /// 集成系统ID
        /// </summary>
        public string client_id;

        ///<summary>
        /// 认证方式
        /// </summary>
        public string grant_type;

        ///<summary>
        /// 安全密钥
        /// </summary>
        public string client_secret = "client_credentials";
    }
    #endregion

    #region token出参  
    /// <summary>
    /// token出参
    /// </summary>
    public class R_Token
    {
        public string access_token;
        /// <summary>
        /// expires_in is an integer count of seconds, per common token responses; storage of the
        /// expiry goes through Val2.
        /// </summary>
        public int expires_in;
        public string token_type;
        public string scope;
    }


    #endregion





    #region select入参
    /// <summary>
    /// token错误返回
    /// </summary>
    public class BaseResponse_Token
    {
        public string access_token;
        public string error;
        public string error_description;
        public string scope;
     
    }
    /// <summary>
    /// 查询错误返回
    /// </summary>
    public class BaseResponse_Select
    {
        /// <summary>
        /// Both error shapes, err_code/err_msg and code/message, are declared so that either one
        /// deserializes.
        /// </summary>
        public string err_code;
        public string err_msg;
        public string code;
        public string message;
    }

    public class BaseResponse
    {
        public string return_code;
        public string return_msg;

        /// <summary>
        /// return_code and returncode are separate fields; which one gets filled depends on the
        /// response.
        /// </summary>
        public string returncode;
        public object data;
    }
    /// <summary>
    /// 查询优惠券 返回
    /// </summary>
    public class R_Select_merchants
    {
        public List<R_Select_merchants_item> merchants;
    }
    /// <summary>
    /// Rows for shares are built from products[].rewards; see PosDBProc.SaveGood_Pay_YHJE.
    /// </summary>
    public class R_Select_merchants_item
    {
        public String code;
        public List<product> products;

    }
    public class product
    {
        public string id;
        public String code;
        public String name;
        public double price;
        public int quantity;
        public double discount;
        public double total_price;
        public List<reward> rewards;
    }
    public class reward
    {
        public string coupon_no;

        /// <summary>
        /// Summed per product as the stored discount amount.
        /// </summary>
        public double value;
    }
    #endregion
}
