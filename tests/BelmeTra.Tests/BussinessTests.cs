/*
 * Calls the token, coupon, HTTP-status and RSA helpers of PosProc and PosBussiness directly
 * against the platform server of the shared collection. Settings are the POS_INTERFACE rows that
 * PlatformFixture writes for interfaces 913 and 914, read for store "1001" and "01".
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BelmeTra.Bussiness;
using BelmeTra.Data;
using BelmeTra.DBProc;
using BelmeTra.InnerData;
using BelmeTra.Proc;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BelmeTra.Tests
{
    /// <summary>
    /// Joining the collection makes xUnit start PlatformFixture once before these tests, so its
    /// server and rows exist. It also keeps these tests from running in parallel with TradeTests,
    /// which share the same server.
    /// </summary>
    [Collection("platform")]
    public class BussinessTests
    {
        private static InterfaceParam Settings(string interfaceId)
        {
            // msg is the assertion's failure text, so a missing settings row shows the lookup's
            // own reason.
            Assert.True(PosDBProc.GetInterfaceParam(interfaceId, "1001", "01", out InterfaceParam param, out string msg), msg);
            return param;
        }

        [Fact]
        public void GetToken_gives_a_token_and_a_wrong_secret_the_error_description()
        {
            bool ok = PosProc.GetToken(new P_Innner_Request { InterfaceId = PlatformFixture.InterfaceId, StoreId = "1001", Sktno = "01" }, out object resObj, out _);
            // Interface 914 carries "wrong-secret", which the platform rejects with an
            // error_description. The test expects that description to come back as msg.
            bool wrong = PosProc.GetToken(new P_Innner_Request { InterfaceId = PlatformFixture.WrongSecretInterfaceId, StoreId = "1001", Sktno = "01" }, out _, out string msg);

            Assert.True(ok);
            Assert.False(string.IsNullOrEmpty((string)JObject.Parse((string)resObj)["access_token"]));
            Assert.False(wrong);
            Assert.Equal("unknown client or wrong secret", msg);
        }

        [Fact]
        public void GetCoupons_lists_the_coupons_and_refuses_a_wrong_secret()
        {
            // res is expected to hold coupons at its top level, although the platform nests them
            // under data. GetCoupons therefore has to hand back the inner object.
            bool ok = PosBussiness.GetCoupons(Settings(PlatformFixture.InterfaceId), null, out string res, out string msg);
            bool wrong = PosBussiness.GetCoupons(Settings(PlatformFixture.WrongSecretInterfaceId), null, out _, out string wrongMsg);

            Assert.True(ok, msg);
            Assert.Contains(JObject.Parse(res)["coupons"], c => (string)c["coupon_no"] == "C400");
            Assert.False(wrong);
            Assert.Equal("unknown client or wrong secret", wrongMsg);
        }

        [Fact]
        public void PostTrans_Json_STATUS_takes_201_only()
        {
            var param = Settings(PlatformFixture.InterfaceId);
            Assert.True(PosBussiness.GetToken(param, null, out string tokenJson, out _));
            string token = (string)JObject.Parse(tokenJson)["access_token"];
            // With no coupons and no merchants, both endpoints accept this body. So the two calls
            // differ only in the status they answer: 201 for the receipt and 200 for the
            // selection.
            string body = "{\"transaction_id\":\"" + Guid.NewGuid().ToString("N") + "\",\"coupons\":[],\"merchants\":[]}";
            string response = "";

            // The token is required because every MAGIC-* path is checked for a bearer token
            // issued by the platform.
            bool created = PosBussiness.PostTrans_Json_STATUS(param.Url + "/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions", body, ref response, token);
            bool ok = PosBussiness.PostTrans_Json_STATUS(param.Url + "/MAGIC-COUPON/open_api/coupons/selected", body, ref response, token);

            Assert.True(created);
            Assert.False(ok);
        }

        [Fact]
        public void RSAEncrypt_encrypts_for_the_key_of_the_modulus_file()
        {
            using var rsa = RSA.Create(2048);
            string path = Path.GetTempFileName();
            // The file holds only the modulus. Decryption succeeds only if RSAEncrypt pairs it
            // with the same public exponent the generated key has, and uses PKCS#1 v1.5 padding.
            File.WriteAllText(path, Convert.ToBase64String(rsa.ExportParameters(false).Modulus));

            string cipher = PosBussiness.RSAEncrypt(path, "13800000000");

            Assert.Equal("13800000000", Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipher), RSAEncryptionPadding.Pkcs1)));
            File.Delete(path);
        }
    }
}
