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
        }
    }
}
