/*
 * Drives every trade type through PlatformFixture.General against the shared platform server. The
 * tests check both the answers and the per-product coupon shares written to ORDER_ITEM_OTHERPAY.
 * The platform keeps sales, refunds and used coupons in memory for the collection's whole life. So
 * each test uses a fresh GUID order number, its own transaction id and its own mobile number, and
 * the single-result queries see only their own rows.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BelmeTra.Tests
{
    /// <summary>Each trade type through PosProc.General against the platform stand-in; every test its own coupon.</summary>
    [Collection("platform")]
    public class TradeTests
    {
        /// <summary>
        /// SKFS '31' matches the ChannelCode that PlatformFixture.General sends. YHJE is cast to
        /// text in PostgreSQL, so the shares compare as the strings the database prints, e.g.
        /// "4.16". The ordering makes a product's negative row come before its positive one.
        /// </summary>
        private static List<(string, string)> Shares(string orderno) =>
            Db.Rows("select GUID, YHJE::text from ORDER_ITEM_OTHERPAY where ORDERNO=:O and SKFS='31' order by GUID, YHJE", new { O = orderno });

        private static void Consume(string orderno, string transactionId, string mobile, string coupon)
        {
            // msg is the assertion's failure text, so a refused consume shows the platform's
            // reason.
            Assert.True(PlatformFixture.General("Consume", orderno, PlatformFixture.Order(transactionId, mobile, coupon), out _, out string msg), msg);
        }

        [Fact]
        public void Select_spreads_the_coupon_over_the_products_and_saves_nothing()
        {
            string orderno = Guid.NewGuid().ToString("N");

            Assert.True(PlatformFixture.General("Select", orderno, PlatformFixture.Order("S-" + orderno, "13900000001", "C300"), out string res, out string msg), msg);

            var products = JObject.Parse(res)["merchants"][0]["products"];
            // The two rewards add up to 20.00 and split it 25:35 in cents. The first share is
            // rounded down and the last product takes the rest: 2000*2500/6000 = 833, so 8.33, and
            // 2000-833 = 1167, so 11.67.
            Assert.Equal(8.33, (double)products[0]["rewards"][0]["value"]);
            Assert.Equal(11.67, (double)products[1]["rewards"][0]["value"]);
            Assert.Empty(Db.Rows("select GUID, YHJE from ORDER_ITEM_OTHERPAY where ORDERNO=:O", new { O = orderno }));
        }

        [Fact]
        public void Consume_saves_each_products_share_and_a_used_coupon_is_refused()
        {
            string orderno = Guid.NewGuid().ToString("N");

            Consume(orderno, "T-" + orderno, "13900000002", "C100");

            // The same split for a 10.00 reward: 1000*2500/6000 = 416, and 1000-416 = 584.
            Assert.Equal(new[] { ("P1", "4.16"), ("P2", "5.84") }, Shares(orderno));
            // The new order and transaction id rule out a duplicate-transaction refusal. The only
            // reason left is that C100 is already marked used. res is expected to carry the
            // platform's error body even though the call fails.
            bool again = PlatformFixture.General("Consume", orderno + "-2", PlatformFixture.Order("T2-" + orderno, "13900000002", "C100"), out string res, out _);
            Assert.False(again);
            Assert.Equal("coupon C100 is unknown or already used", (string)JObject.Parse(res)["err_msg"]);
        }

        [Fact]
        public void Refund_saves_negative_shares()
        {
            string orderno = Guid.NewGuid().ToString("N");
            Consume(orderno, "T-" + orderno, "13900000003", "C200");

            Assert.True(PlatformFixture.General("Refund", orderno, new { refund_id = "R-" + orderno, transaction_id = "T-" + orderno }, out _, out string msg), msg);

            // The refund adds a negated copy of each share of 5.00 (2.08 and 2.92) beside the
            // original rows, rather than deleting them.
            Assert.Equal(new[] { ("P1", "-2.08"), ("P1", "2.08"), ("P2", "-2.92"), ("P2", "2.92") }, Shares(orderno));
        }

        [Fact]
        public void QuerySale_finds_the_sales_of_a_mobile()
        {
            string orderno = Guid.NewGuid().ToString("N");
            Consume(orderno, "T-" + orderno, "13900000005", "C500");

            Assert.True(PlatformFixture.General("QuerySale", orderno, new { mobile = "13900000005" }, out string res, out string msg), msg);

            var sale = Assert.Single(JObject.Parse(res)["data"]);
            Assert.Equal("T-" + orderno, (string)sale["transaction_id"]);
            Db.Execute("delete from POS_INTERFACE where ID=918");
            Db.Execute("insert into POS_INTERFACE(ID,FDBH,NAME,APPKEY,APPSECRET,URL,VAL1) select 918,FDBH,NAME,APPKEY,APPSECRET,'http://127.0.0.1:1',VAL1 from POS_INTERFACE where ID=913");
            Assert.False(PlatformFixture.General("QuerySale", orderno, new { mobile = "13900000005" }, out _, out msg, "918"));
            Assert.StartsWith("调用失败!访问失败：", msg);
        }

        [Fact]
        public void QueryRefund_finds_a_refund()
        {
            string orderno = Guid.NewGuid().ToString("N");
            Consume(orderno, "T-" + orderno, "13900000006", "C600");
            Assert.True(PlatformFixture.General("Refund", orderno, new { refund_id = "R-" + orderno, transaction_id = "T-" + orderno }, out _, out _));

            Assert.True(PlatformFixture.General("QueryRefund", orderno, new { transaction_id = "T-" + orderno, refund_id = "R-" + orderno }, out string res, out string msg), msg);

            var refund = Assert.Single(JObject.Parse(res)["data"]);
            Assert.Equal("R-" + orderno, (string)refund["refund_id"]);
        }
    }
}
