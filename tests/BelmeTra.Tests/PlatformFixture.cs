using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BelmeTra.InnerData;
using BelmeTra.Proc;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using Microsoft.AspNetCore.Builder;
using Platform;
using Xunit;

namespace BelmeTra.Tests
{
    /// <summary>
    /// The platform stand-in on a free port of 127.0.0.1, and settings rows for every store that point at it:
    /// interface 913 with the known client, 914 with a wrong secret.
    /// </summary>
    public sealed class PlatformFixture : IAsyncLifetime
    {
        public const string InterfaceId = "913";
        public const string WrongSecretInterfaceId = "914";
        private WebApplication app;

        public async Task InitializeAsync()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            app = PlatformServer.Create(port, Path.Combine(AppContext.BaseDirectory, "platform.json"));
            await app.StartAsync();
            string url = "http://127.0.0.1:" + port;
            Db.Execute("delete from POS_INTERFACE where ID in (913, 914)");
            foreach (var (id, secret) in new[] { (913, "demo-secret"), (914, "wrong-secret") })
            {
                Db.Execute("insert into POS_INTERFACE(ID,FDBH,NAME,APPKEY,APPSECRET,URL,VAL1) values (:ID,-1,'test','belmetra-demo',:SECRET,:URL,:TOKEN)",
                    new { ID = id, SECRET = secret, URL = url, TOKEN = url + "/oauth/token" });
            }
        }

        public Task DisposeAsync() => app.StopAsync();

        /// <summary>PosProc.General on a request for store 1001 through interface 913 or the one given, as the host sends it.</summary>
        public static bool General(string tradeType, string orderno, object data, out string res, out string msg, string interfaceId = InterfaceId)
        {
            string request = JsonHelper.ToJson(new P_Innner_Request
            {
                InterfaceId = interfaceId, TradeType = tradeType, StoreId = "1001", Sktno = "01",
                Orderno = orderno, ChannelCode = "31", Data = data
            });
            bool flag = PosProc.General(request, out object resObj, out msg);
            res = (string)resObj;
            return flag;
        }

        /// <summary>A Select or Consume body: one merchant, products of 25.00 and 35.00.</summary>
        public static object Order(string transactionId, string mobile, params string[] coupons) => new
        {
            transaction_id = transactionId,
            mobile,
            coupons,
            merchants = new[]
            {
                new
                {
                    code = "M01",
                    products = new[]
                    {
                        new { id = "P1", code = "6901", name = "茶", price = 12.5, quantity = 2, total_price = 25.0 },
                        new { id = "P2", code = "6902", name = "蛋糕", price = 35.0, quantity = 1, total_price = 35.0 }
                    }
                }
            }
        };
    }

    [CollectionDefinition("platform")]
    public sealed class PlatformCollection : ICollectionFixture<PlatformFixture>
    {
    }

    /// <summary>SQL on the database in the setting POS_DB, through the stand-in's DbHelper.</summary>
    public static class Db
    {
        public static void Execute(string sql, object param = null) => DbHelper.InsertOrUpdateSqlWithTran(sql, param ?? new { });

        /// <summary>The first two columns of each row, as text.</summary>
        public static List<(string, string)> Rows(string sql, object param = null) =>
            DbHelper.SelectAll(sql, param ?? new { }, null).Rows.Cast<DataRow>().Select(r => (r[0].ToString(), r[1].ToString())).ToList();
    }
}
