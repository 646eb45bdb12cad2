/*
 * Checks how PosDBProc reads and writes POS_INTERFACE rows on the database named by POS_DB. Each
 * test deletes and reinserts the rows of its own ID first, so reruns start from the same state.
 */
using BelmeTra.Data;
using BelmeTra.DBProc;
using Xunit;

namespace BelmeTra.Tests
{
    public class PosDBProcTests
    {
        [Fact]
        public void UpateInterfaceParam_stores_the_token_and_its_time()
        {
            Db.Execute("delete from POS_INTERFACE where ID=915");
            Db.Execute("insert into POS_INTERFACE(ID,FDBH,NAME) values (915,-1,'token')");

            bool flag = PosDBProc.UpateInterfaceParam(915, "tok-915", "2026-12-13 12:00:00", out string msg);

            Assert.True(flag, msg);
            Assert.Equal(new[] { ("tok-915", "2026-12-13 12:00:00") }, Db.Rows("select VAL1, VAL2 from POS_INTERFACE where ID=915"));
            // An empty time string replaces the token but leaves VAL2 as it was.
            Assert.True(PosDBProc.UpateInterfaceParam(915, "tok-915b", "", out msg), msg);
            Assert.Equal(new[] { ("tok-915b", "2026-12-13 12:00:00") }, Db.Rows("select VAL1, VAL2 from POS_INTERFACE where ID=915"));
        }

        [Fact]
        public void GetInterfaceParam_takes_the_stores_own_row_and_keeps_each_stores_settings()
        {
            Db.Execute("delete from POS_INTERFACE where ID=916");
            Db.Execute("insert into POS_INTERFACE(ID,FDBH,NAME) values (916,-1,'default')");
            Db.Execute("insert into POS_INTERFACE(ID,FDBH,NAME) values (916,1001,'store 1001')");

            Assert.True(PosDBProc.GetInterfaceParam("916", "1001", "01", out InterfaceParam own, out string msg), msg);
            Assert.True(PosDBProc.GetInterfaceParam("916", "1002", "01", out InterfaceParam other, out msg), msg);

            // Store 1001 gets its own row, while store 1002 has none and falls back to the FDBH -1
            // row. In both cases FDBH in the result is the store that was asked for, not -1.
            Assert.Equal(("store 1001", "1001"), (own.Name, own.FDBH));
            Assert.Equal(("default", "1002"), (other.Name, other.FDBH));
        }
    }
}
