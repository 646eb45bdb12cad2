/*
 * Feeds PosProc.General requests that each lack something it needs. Each case expects false, an
 * exactly matching message and a null result object, so rewording any of these messages breaks its
 * case.
 */
using BelmeTra.Proc;
using Xunit;

namespace BelmeTra.Tests
{
    public class GeneralChecksTests
    {
        /// <summary>
        /// Lowercase "select" is refused here while "Select" works in TradeTests, so the trade type
        /// is matched case-sensitively. Interface "999" has no settings row.
        /// </summary>
        [Theory]
        [InlineData("{\"TradeType\":\"\",\"StoreId\":\"1001\"}", "接口操作类型错误！")]
        [InlineData("{\"TradeType\":\"select\",\"StoreId\":\"1001\"}", "不支持此操作类型")]
        [InlineData("{\"TradeType\":\"Select\",\"StoreId\":\"\",\"Data\":{}}", "分店无效")]
        [InlineData("{\"TradeType\":\"Consume\",\"StoreId\":\"1001\",\"Url\":\"http://127.0.0.1:1\",\"Data\":{}}", "接口配置未定义")]
        [InlineData("{\"TradeType\":\"QuerySale\",\"StoreId\":\"1001\",\"InterfaceId\":\"999\",\"Data\":{}}", "此接口参数未定义")]
        public void General_refuses_a_request_it_cannot_serve(string request, string expected)
        {
            bool flag = PosProc.General(request, out object resObj, out string msg);

            Assert.False(flag);
            Assert.Equal(expected, msg);
            Assert.Null(resObj);
        }
    }
}
