/*
 * Wraps the outbound HTTP calls used for coupons and receipt transactions. Low-level helpers send
 * JSON, form or GET requests through WebRequest or RestSharp and log each exchange. Each returns
 * success as a bool, with the body or a "访问失败：" message in a ref string. The coupon and
 * transaction methods first call GetToken, which posts the app key and secret from InterfaceParam
 * to Val1 and returns the raw token JSON. They then read access_token from it and send a Bearer
 * request to a path under interfaceParam.Url. The two transaction POSTs write the returned
 * merchants list through PosDBProc.SaveGood_Pay_YHJE, and the refund path negates reward values
 * first.
 */
using CommonService;
using BelmeTra.DBProc;
using BelmeTra.Data;
using BelmeTra.InnerData;
using CommonService.Utils.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace BelmeTra.Bussiness
{
    /// <summary>
    /// Every member is static, and nothing is shared between calls except the process-wide
    /// ServicePointManager settings and the log.
    /// </summary>
    public class PosBussiness
    {
        /// <summary>
        /// Certificate callback installed by the helpers for https URLs. It accepts a server
        /// certificate only when SslPolicyErrors is None, so a name mismatch, chain error or
        /// missing certificate fails the handshake. That failure surfaces as an exception in the
        /// calling helper's catch.
        /// </summary>
        public static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// 发送URL
        /// </summary>
        /// <param name="url">URL 地址(必须)</param>
        /// <param name="data">发送的数据(必须)</param>
        /// <param name="response">返回参数</param> 
        /// <param name="accessToken">accessToken(必须)</param> 
        public static bool HttpPost_Json(string url, string data, ref string response, string accessToken = "")
        {
            try
            {
                LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);
                // ContentLength below is the UTF-8 byte count, not the character count; for
                // example, three Chinese characters make nine bytes.
                byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    // The callback is assigned to the static ServicePointManager, so it stays in
                    // force for every later request in the process until something replaces it.
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }

                System.Net.WebRequest request = System.Net.WebRequest.Create(new Uri(url));
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = bs.Length;
                // Sixty seconds; a slower server makes GetRequestStream or GetResponse throw a
                // WebException, which the catch turns into false.
                request.Timeout = 60 * 1000;

                if (!string.IsNullOrEmpty(accessToken))
                {
                    // The token goes in a custom X-AuthorizationToken header here, unlike the
                    // Bearer Authorization header used by TransJson, Trans and the RestSharp JSON
                    // helpers.
                    request.Headers.Add("X-AuthorizationToken", accessToken);
                }

                // The body must be fully written and the stream closed before GetResponse, because
                // ContentLength was declared up front.
                using (var reqStream = request.GetRequestStream())
                {
                    reqStream.Write(bs, 0, bs.Length);
                }

                // GetResponse throws a WebException for a non-2xx status, so an HTTP error ends in
                // the catch and the server's error body is not returned to the caller.
                using (var webResponse = request.GetResponse())
                using (var resStream = new StreamReader(webResponse.GetResponseStream()))
                {
                    // The body is read with StreamReader's default UTF-8 decoding and trimmed of
                    // surrounding whitespace before it is returned.
                    var resString = resStream.ReadToEnd().Trim();
                    response = resString;
                }
                LogHelper.InfoInterface("接口接收 ", "[" + url + "]数据:" + response);
            }
            catch (Exception ex)
            {
                // The response string is overwritten with this message, so callers must check the
                // return value to tell an error text from a real body.
                response = "访问失败：" + ex.Message;
                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);
                return false;
            }
            return true;
        }
        /// <summary>
        /// GET through RestSharp with a Bearer token. It returns false on an exception, on a transport
        /// error (response then holds its message) and on a status other than 2xx.
        /// </summary>
        public static bool GetTrans_Json(string url, ref string response, string accessToken = "")
        {
            try
            {
                LogHelper.InfoInterface("接口发送 ", url);
                string tls = ConfigUtils.GetConfigValue("WEB_TLS12");
                // Only the exact value "Y" switches to TLS 1.2. The assignment replaces the
                // process-wide protocol set, so it also governs later requests from any helper. If
                // GetConfigValue returns null, Equals throws and the catch reports it.
                if (tls.Equals("Y")) System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // The token itself is written as *** so that it does not reach the log.
                LogHelper.InfoInterface("接口发送 ", "[" + url + "]token=" + (string.IsNullOrEmpty(accessToken) ? "" : "***"));
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }
                var client = new RestSharp.RestClient(url);
                // RestSharp is given -1 as its timeout, instead of the 60 or 100 second limits the
                // WebRequest helpers set.
                client.Timeout = -1;
                var request = new RestSharp.RestRequest(RestSharp.Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("charset", "utf-8");
                if (!string.IsNullOrEmpty(accessToken))
                    request.AddHeader("authorization", "Bearer " + accessToken);
                request.AddHeader("grantType", "client_credentials");

                // Execute reports transport and HTTP errors through the returned response rather
                // than by throwing, so the checks below read IsSuccessful and ErrorException.
                var resp = client.Execute(request);

                response = resp.Content;
                // The body is logged before the status check, so error pages are logged as well.
                LogHelper.InfoInterface("接口返回 ", response);
                // For a 404 with no exception, response keeps the server's error body and the
                // method returns false. A transport failure instead replaces the body with the
                // error message.
                if (!resp.IsSuccessful)
                {
                    if (resp.ErrorException != null) response = "访问失败：" + resp.ErrorMessage;
                    return false;
                }
            }
            catch (Exception ex)
            {
                response = "访问失败：" + ex.Message;
                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);
                return false;
            }

            return true;
        }
        public static bool PostTrans_Json(string url, string data, ref string response, string accessToken = "", bool writejl = true)
        {
            try
            {
                // Every backslash is removed before sending, so an escaped \/ in the JSON, for
                // example, goes out as /.
                data = data.Replace("\\", "");
                string tls = ConfigUtils.GetConfigValue("WEB_TLS12");
                if (tls.Equals("Y")) System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }
                var client = new RestSharp.RestClient(url);
                client.Timeout = -1;
                var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("charset", "utf-8");
                if (!string.IsNullOrEmpty(accessToken))
                    request.AddHeader("authorization", "Bearer " + accessToken);
                request.AddHeader("grantType", "client_credentials");
                // The JSON string is the raw request body; the first argument serves as its
                // content type.
                request.AddParameter("application/json", data, RestSharp.ParameterType.RequestBody);
                var resp = client.Execute(request);
                response = resp.Content;

                LogHelper.InfoInterface("接口接收 new", "[" + url + "]数据:" + response);
                // Success here means only a non-empty body. A 400 or 500 with an error JSON still
                // returns true, so callers such as SelectCoupons must inspect the body's error
                // fields.
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                response = "访问失败：" + ex.Message;
                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);
                return false;
            }
        }

        public static bool PostTrans_Json_STATUS(string url, string data, ref string response, string accessToken = "", bool writejl = true)
        {
            try
            {
                data = data.Replace("\\", "");
                string tls = ConfigUtils.GetConfigValue("WEB_TLS12");
                if (tls.Equals("Y")) System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }
                var client = new RestSharp.RestClient(url);
                client.Timeout = -1;
                var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("charset", "utf-8");
                if (!string.IsNullOrEmpty(accessToken))
                    request.AddHeader("authorization", "Bearer " + accessToken);
                request.AddHeader("grantType", "client_credentials");
                request.AddParameter("application/json", data, RestSharp.ParameterType.RequestBody);
                var resp = client.Execute(request);
                response = resp.Content;
                LogHelper.InfoInterface("接口接收 ", "[" + url + "]数据:" + response + "STATUS:" + resp.StatusCode);
                // Only 201 Created counts as success. A 200 OK returns false even though response
                // holds its body.
                if (resp.StatusCode != HttpStatusCode.Created)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                response = "访问失败：" + ex.Message;
                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);
                return false;
            }
        }


        public static bool PutTrans_Json_STATUS(string url, string data, ref string response, string accessToken = "", bool writejl = true)
        {
            try
            {
                data = data.Replace("\\", "");
                string tls = ConfigUtils.GetConfigValue("WEB_TLS12");
                if (tls.Equals("Y")) System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }
                var client = new RestSharp.RestClient(url);
                client.Timeout = -1;
                var request = new RestSharp.RestRequest(RestSharp.Method.PUT);
                request.AddHeader("Content-Type", "application/json");
                request.AddHeader("charset", "utf-8");
                if (!string.IsNullOrEmpty(accessToken))
                    request.AddHeader("authorization", "Bearer " + accessToken);
                request.AddHeader("grantType", "client_credentials");
                request.AddParameter("application/json", data, RestSharp.ParameterType.RequestBody);
                var resp = client.Execute(request);
                response = resp.Content;

                LogHelper.InfoInterface("接口接收 ", "[" + url + "]数据:" + response + "STATUS:" + resp.StatusCode);
                // Only 200 OK counts as success; a 201 or 204 returns false with whatever body
                // came back.
                if (resp.StatusCode != HttpStatusCode.OK)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                response = "访问失败：" + ex.Message;
                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);
                return false;
            }
        }
        public static bool PostTrans_Json1(string url, string data, ref string response, string accessToken = "")
        {
            try
            {
                LogHelper.InfoInterface("PostTrans_Json1接口发送 ", "[" + url + "]数据:" + data);
                var client = new RestSharp.RestClient(url);
                var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                // TLS 1.2 is set here regardless of WEB_TLS12, and like the other helpers this
                // changes the process-wide setting.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }               

                // This helper sends fixed header values and adds no authorization header.
                request.AddHeader("postman-token", "7f1c6c02-69ca-c9c3-3e5e-0eb04ab8c6c9");
                request.AddHeader("cache-control", "no-cache");               
                request.AddHeader("content-type", "application/json");
                request.AddParameter("application/json", data, RestSharp.ParameterType.RequestBody);
                var resp= client.Execute(request);
                response = resp.Content;
                LogHelper.InfoInterface("PostTrans_Json1接口接收 ", "[" + url + "]数据:" + response);
                // As in PostTrans_Json, any non-empty body counts as success whatever the HTTP
                // status.
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                response = "访问失败：" + ex.Message;
                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);
                return false;
            }
        }
        /// <summary>
        /// 发送Json到webservice RestFul 接口
        /// </summary>
        public static bool TransJson(string url, string data,string accessToken, ref string response)
        {
            // Same WebRequest flow as HttpPost_Json, but it uses a Bearer Authorization header, an
            // extra grantType header, a charset in the content type and a 100 second timeout. An
            // empty accessToken simply omits the Authorization header.
            try
            {
                LogHelper.InfoInterface("发送:" + url, data);
                byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }
                
                System.Net.WebRequest request = System.Net.WebRequest.Create(new Uri(url));
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";
                request.ContentLength = bs.Length;
                request.Timeout = 100 * 1000;

                if (!string.IsNullOrEmpty(accessToken))
                    request.Headers.Add("Authorization","Bearer "+accessToken);
                request.Headers.Add("grantType", "client_credentials");
                using (var reqStream = request.GetRequestStream())
                {
                    reqStream.Write(bs, 0, bs.Length);
                }

                using (var webResponse = request.GetResponse())
                using (var resStream = new StreamReader(webResponse.GetResponseStream()))
                {
                    var resString = resStream.ReadToEnd().Trim();
                    LogHelper.InfoInterface("接收:" + resString, "");
                    response = resString;
                }
            }
            catch (Exception ex)
            {
                response = "访问失败：" + ex.Message;
                // The exception text is put in the log's first argument, and the second is left
                // empty.
                LogHelper.InfoInterface("异常:" + response,"");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Form-encoded POST used by GetToken and GetCoupons. The data must already be name=value
        /// pairs joined by &amp;, and it is sent exactly as given.
        /// </summary>
        public static bool Trans(string url, string data, string accessToken, ref string response)
        {
            try
            {
                // Only the URL is logged before sending, so the credentials GetToken puts into
                // data are not written out. The full response is still logged on receipt.
                LogHelper.InfoInterface("发送:" + url, "");
                byte[] bs = System.Text.Encoding.UTF8.GetBytes(data);
                string tls = ConfigUtils.GetConfigValue("WEB_TLS12");
                // Same WEB_TLS12 switch as in the RestSharp helpers, with the same process-wide
                // effect.
                if (tls.Equals("Y")) System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                }

                System.Net.WebRequest request = System.Net.WebRequest.Create(new Uri(url));
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                request.ContentLength = bs.Length;
                request.Timeout = 100 * 1000;

                if (!string.IsNullOrEmpty(accessToken))
                    request.Headers.Add("Authorization", "Bearer " + accessToken);
                request.Headers.Add("grantType", "client_credentials");
                using (var reqStream = request.GetRequestStream())
                {
                    reqStream.Write(bs, 0, bs.Length);
                }

                using (var webResponse = request.GetResponse())
                using (var resStream = new StreamReader(webResponse.GetResponseStream()))
                {
                    var resString = resStream.ReadToEnd().Trim();
                    LogHelper.InfoInterface("接收:" + resString, "");
                    response = resString;
                }
            }
            catch (Exception ex)
            {
                response = "访问失败：" + ex.Message;
                LogHelper.InfoInterface("异常:" + response, "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 发送URL
        /// </summary>
        /// <param name="url">URL 地址(必须)</param>
        /// <param name="data">发送的数据(必须)</param>
        /// <param name="accessToken">accessToken(可选)</param>
        /// <param name="response">返回参数</param>
        public static bool PostTrans_Form(string url, string data, ref string response, string accessToken = "")
        {
            // RestSharp form POST that sends the token in X-AuthorizationToken, as HttpPost_Json
            // does. Success means a non-empty body regardless of HTTP status, and data must
            // already be URL-encoded.
            try
            {
                LogHelper.InfoInterface("接口发送 ", "[" + url + "]数据:" + data);
                var client = new RestSharp.RestClient(url);
                client.Timeout = -1;
                var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                if (!string.IsNullOrEmpty(accessToken))
                {
                    request.AddHeader("X-AuthorizationToken",accessToken);
                }
                request.AddParameter("application/x-www-form-urlencoded", data, RestSharp.ParameterType.RequestBody);
                var resp = client.Execute(request);

                response = resp.Content;

                LogHelper.InfoInterface("接口接收 ", "[" + url + "]数据:" + response);
                if (string.IsNullOrEmpty(response)) {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                response = "访问失败：" + ex.Message;
                LogHelper.InfoInterface("接口访问异常", "[" + url + "]数据:" + response);
                
                return false;
            }


        }
        /// <summary>
        /// Encrypts UTF-8 text with an RSA public key whose modulus is read from a file, and
        /// returns the ciphertext as Base64. The file must hold only the Base64 modulus, because
        /// the exponent is fixed in the XML below.
        /// </summary>
        public static String RSAEncrypt(string strPublicKeyPath, string strText)
        {
            string publickey = File.ReadAllText(strPublicKeyPath);
            // The escaped text \r\n, written as backslash characters, is removed; actual line
            // breaks are not. The modulus is then wrapped in the XML key format that FromXmlString
            // expects.
            publickey = "<RSAKeyValue><Modulus>" + publickey.Replace("\\r\\n", "") + "</Modulus>" + "<Exponent>AQAB</Exponent></RSAKeyValue>";
            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
            rsa.FromXmlString(publickey);
            byte[] PlainTextBArray = System.Text.Encoding.UTF8.GetBytes(strText);
            // Passing false selects PKCS#1 v1.5 padding. The plaintext may be at most the key size
            // in bytes minus 11, for example 117 bytes with a 1024-bit key, or Encrypt throws.
            byte[] CypherTextBArray = rsa.Encrypt(PlainTextBArray, false);
            return Convert.ToBase64String(CypherTextBArray);

        }
        /// <summary>
        /// Returns milliseconds since the Unix epoch in UTC as a decimal string. For example, 1.5
        /// seconds after the epoch gives "1500", since Convert.ToInt64 rounds the double to the
        /// nearest integer.
        /// </summary>
        public static string GetTimeStamp()
        {
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);      //时间戳转换            
            return Convert.ToInt64(ts.TotalMilliseconds).ToString();
        }

        /// <summary>
        /// 获取Token
        /// </summary>
        public static bool GetToken(InterfaceParam interfaceParam, P_Token req, out string res, out string msg)
        {
            msg = null;
            res = "";
            if (req == null)
            {
                req = new P_Token();
            }

            req.client_id = interfaceParam.Appkey;
            req.client_secret = interfaceParam.Appsecret;
            req.grant_type = "client_credentials";
            // Form body for the client-credentials grant; for key k and secret s it reads
            // client_id=k&client_secret=s&grant_type=client_credentials.
            string data = "client_id=" + interfaceParam.Appkey + "&client_secret=" + interfaceParam.Appsecret + "&grant_type=client_credentials";
            try
            {
                // The token endpoint comes from Val1, whereas every other call builds its URL from
                // Url.
                string url = interfaceParam.Val1;
                string response = "";
                if (Trans(url, data, "", ref response))
                {
                    BaseResponse_Token t = response.FromJson<BaseResponse_Token>();
                    // The server can answer normally with an error field or without a token, so a
                    // successful transport alone does not mean a token was granted.
                    if (!string.IsNullOrEmpty(t.error) || string.IsNullOrEmpty(t.access_token))
                    {
                        msg = t.error_description;
                        return false;
                    }
                    // res gets the raw token JSON, and each caller parses it again to read
                    // access_token.
                    res = response;
                }
                else
                {
                    // A transport failure yields this fixed message; the error text Trans left in
                    // response is not passed on.
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取可用优惠券
        /// </summary>
        public static bool GetCoupons(InterfaceParam interfaceParam, object req, out string res, out string msg)
        {
            res = "";
            msg = null;
            if (req == null)
            {
                req = new P_Token();
            }

            // Unlike the other coupon calls, this one fetches no token. It posts the app
            // credentials as a form body straight to Url plus /open_api/coupons.
            string data = "client_id=" + interfaceParam.Appkey + "&client_secret=" + interfaceParam.Appsecret + "&grant_type=client_credentials";
            try
            {
                string url = interfaceParam.Url + "/open_api/coupons";
                string response = "";
                if (Trans(url, data, "", ref response))
                {
                    BaseResponse t = response.FromJson<BaseResponse>();
                    // Two-level check: the envelope's return_code must be "0", and then its data
                    // must carry ret_flag "0".
                    if (t.return_code != "0")
                    {
                        msg = t.return_msg;
                        return false;
                    }

                    // data is turned back into JSON and read as DataBaseResponse so that ret_flag
                    // can be reached.
                    DataBaseResponse tt = JsonHelper.FromJson<DataBaseResponse>(JsonHelper.ToJson(t.data));
                    if (tt.ret_flag != "0")
                    {
                        msg = tt.ret_msg;
                        return false;
                    }
                    // res holds only the serialized data part, not the whole envelope.
                    res = JsonHelper.ToJson(t.data);
                }
                else
                {
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询优惠券可用减免
        /// </summary>
        public static bool SelectCoupons(string orderno, string paycode, InterfaceParam interfaceParam, object req, out string res, out string msg)
        {
            res = "";
            msg = null;
            //查询token
            bool tokenok = GetToken(interfaceParam, null, out res, out msg);
            string token = "";
            if (!tokenok)
            {
                msg = "获取token失败!";
                return false;
            }
            else
            {
                // GetToken succeeds only with an access_token in res.
                JObject tokenJson = (JObject)JsonConvert.DeserializeObject(res);
                token = tokenJson["access_token"].ToString();
            }
            try
            {
                string url = interfaceParam.Url + "/MAGIC-COUPON/open_api/coupons/selected";
                string response = "";
                // PostTrans_Json sends the token as a Bearer header and returns true for any
                // non-empty body, so the error-field check below is what catches rejections.
                if (PostTrans_Json(url, JsonHelper.ToJson(req), ref response, token, true))
                {
                    BaseResponse_Select t = response.FromJson<BaseResponse_Select>();

                    // A non-empty err_code or code marks a failure, and only err_msg is passed
                    // back to the caller.
                    if (!string.IsNullOrEmpty(t.err_code) || !string.IsNullOrEmpty(t.code))
                    {
                        msg = t.err_msg;
                        return false;
                    }
                    // On success res changes from the token JSON to the platform's response.
                    res = response;
                }
                else
                {
                    msg = "调用失败!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 申请优惠券消费
        /// </summary>
        public static bool ConsumeCoupons(string orderno, string paycode, InterfaceParam interfaceParam, object req, out string res, out string msg)
        {
            res = "";
            msg = null;
            //查询token
            bool tokenok = GetToken(interfaceParam, null, out res, out msg);
            string token = "";
            if (!tokenok)
            {
                msg = "获取token失败!";
                return false;
            }
            else
            {
                JObject tokenJson = (JObject)JsonConvert.DeserializeObject(res);
                token = tokenJson["access_token"].ToString();
            }
            try
            {
                // Same token-then-POST flow as SelectCoupons, against the transactions endpoint,
                // with a step added that saves the returned allocation.
                string url = interfaceParam.Url + "/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions";
                string response = "";
                if (PostTrans_Json(url, JsonHelper.ToJson(req), ref response, token, true))
                {
                    BaseResponse_Select t = response.FromJson<BaseResponse_Select>();
                    if (!string.IsNullOrEmpty(t.err_code) || !string.IsNullOrEmpty(t.code))
                    {
                        // On a business error res carries the raw response and msg the platform's reason.
                        res = response;
                        msg = t.err_msg;
                        return false;
                    }

                    LogHelper.Info("peldatia.responseStr=",response);
                    JObject responseJson = (JObject)JsonConvert.DeserializeObject(response);
                    // If the response has no merchants key, the indexer returns null and ToString
                    // throws; that ends in the catch as 接口异常.
                    string merchantsJson = responseJson["merchants"].ToString();
                    LogHelper.Info("peldatia.merchantsJson=", merchantsJson);
                    List<R_Select_merchants_item> merchants = JsonHelper.FromJson<List<R_Select_merchants_item>>(merchantsJson);

                    // A null or empty list skips the save but still returns success.
                    if (merchants != null && merchants.Count > 0)
                    {
                        //保存扣减分摊明细
                        bool saveOk = PosDBProc.SaveGood_Pay_YHJE(interfaceParam.FDBH, orderno, "", 0, "25", paycode, merchants, out msg);
                        if (!saveOk)
                        {
                            // The save's own msg is replaced with a fixed message.
                            msg = "分摊明细保存失败!";
                            return false;
                        }
                    }
                    res = response;

                }
                else
                {
                    // On transport failure res carries the body or error text, and msg repeats it
                    // after the prefix.
                    res = response;
                    msg = "调用失败!" + response;
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// 优惠券退款
        /// </summary>
        public static bool RefundCoupons(string orderno,string paycode, InterfaceParam interfaceParam, object req, out string res, out string msg)
        {
            res = "";
            msg = null;
            //查询token
            bool tokenok = GetToken(interfaceParam, null, out res, out msg);
            string token = "";
            if (!tokenok)
            {
                msg = "获取token失败!";
                return false;
            }
            else
            {
                JObject tokenJson = (JObject)JsonConvert.DeserializeObject(res);
                token = tokenJson["access_token"].ToString();
            }
            try
            {
                // Same flow as ConsumeCoupons against the refund endpoint, except that reward
                // values are negated before the allocation is saved.
                string url = interfaceParam.Url + "/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions/refund";
                string response = "";
                if (PostTrans_Json(url, JsonHelper.ToJson(req), ref response, token,true))
                {
                    BaseResponse_Select t = response.FromJson<BaseResponse_Select>();
                    if (!string.IsNullOrEmpty(t.err_code) || !string.IsNullOrEmpty(t.code))
                    {
                        res = response;
                        msg = t.err_msg;
                        return false;
                    }
                    JObject responseJson = (JObject)JsonConvert.DeserializeObject(response);
                    string merchantsJson = responseJson["merchants"].ToString();
                    List<R_Select_merchants_item> merchants = JsonHelper.FromJson<List<R_Select_merchants_item>>(merchantsJson);
                    LogHelper.InfoInterface("merchantsJson=", merchantsJson);
                    LogHelper.InfoInterface("merchants.Count=", (merchants == null ? 0 : merchants.Count).ToString());
                    if (merchants != null && merchants.Count > 0)
                    {
                        foreach (var merchant in merchants)
                        {
                            // Each merchant needs a non-null products list, or the loop throws
                            // into the catch; rewards may be null or empty.
                            foreach (var item in merchant.products)
                            {
                                if (item.rewards != null && item.rewards.Count > 0)
                                {
                                    foreach(var reward in item.rewards)
                                    {
                                        // Negation stores the refund as a negative allocation; for
                                        // example, a reward value of 5 is saved as -5 under the
                                        // same paycode.
                                        reward.value = -reward.value;
                                    }
                                }
                            }
                        }
                        //保存扣减分摊明细
                        bool saveOk = PosDBProc.SaveGood_Pay_YHJE(interfaceParam.FDBH, orderno, "", 0, "25", paycode, merchants, out msg);
                        if (!saveOk)
                        {
                            msg = "分摊明细保存失败!";
                            return false;
                        }
                    }
                    res = response;
                }
                else
                {
                    res = response;
                    msg = "调用失败!" + response;
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 查询销售明细
        /// </summary>
        public static bool QuerySale(InterfaceParam interfaceParam, P_QuerySale req, out string res, out string msg)
        {
            res = "";
            msg = null;
            //查询token
            bool tokenok = GetToken(interfaceParam, null, out res, out msg);
            string token = "";
            if (!tokenok)
            {
                msg = "获取token失败!";
                return false;
            }
            else
            {
                JObject tokenJson = (JObject)JsonConvert.DeserializeObject(res);
                token = tokenJson["access_token"].ToString();
            }
            try
            {
                // mobile and transaction_id are appended without URL encoding, so they must
                // already be URL-safe; a null value becomes an empty parameter.
                string url = interfaceParam.Url + "/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions?mobile=" + req.mobile + "&transaction_id="+req.transaction_id;
                string response = "";
                // GetTrans_Json fails on any non-2xx status, so unlike the POST calls an HTTP
                // error reaches the else branch with its body in response.
                if (GetTrans_Json(url, ref response, token))
                {
                    res = response;
                }
                else
                {
                    res = response;
                    msg = "调用失败!" + response;
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 查询退款明细
        /// </summary>
        public static bool QueryRefund(InterfaceParam interfaceParam, P_QueryRefund req, out string res, out string msg)
        {
            res = "";
            msg = null;
            //查询token
            bool tokenok = GetToken(interfaceParam, null, out res, out msg);
            string token = "";
            if (!tokenok)
            {
                msg = "获取token失败!";
                return false;
            }
            else
            {
                JObject tokenJson = (JObject)JsonConvert.DeserializeObject(res);
                token = tokenJson["access_token"].ToString();
            }
            try
            {
                // Same as QuerySale but against the refund endpoint, keyed by transaction_id and
                // refund_id, which are likewise appended unencoded.
                string url = interfaceParam.Url + "/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions/refund?transaction_id=" + req.transaction_id+"&refund_id="+req.refund_id;
                string response = "";
                if (GetTrans_Json(url, ref response, token))
                {
                    res = response;
                }
                else
                {
                    res = response;
                    msg = "调用失败!" + response;
                    return false;
                }
            }
            catch (Exception ex)
            {
                msg = "接口异常!" + ex.Message;
                return false;
            }

            return true;
        }
    }
}
