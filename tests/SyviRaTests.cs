/*
 * Runs the box-code module's query and save jobs end to end against a live database and checks
 * both the replies and the table rows they leave behind. NewBox seeds a stock row, Save and Query
 * build anonymous requests, and Refused and Query assert the call failed and return its error as
 * "code message" through Text. Box and Log read the results back, so stock and log effects are
 * checked alongside the returned flags.
 */
using System;
using System.Data;
using System.Linq;
using CommonService.PubData;
using CommonService.Utils.Db;
using WelvaRio.Data;
using WelvaRio.DBProc;
using WelvaRio.Proc;
using Xunit;

namespace WelvaRio.Tests
{
    /// <summary>
    /// The module's jobs and refusals, against the PostgreSQL that stubs/db.sh starts; each test makes its own
    /// boxes, product and till number, so a bill is this test's till with transaction number 1.
    /// </summary>
    public class SyviRaTests
    {
        private const int Store = 7;

        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets a fresh till number
        /// and no test sees another's log rows.
        /// </summary>
        private readonly string sktno = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Next's upper bound is exclusive, so spId is never int.MaxValue, and the spId + 1 used in
        /// QueryBoxCode_Refusals cannot overflow.
        /// </summary>
        private readonly int spId = new Random().Next(1, int.MaxValue);

        [Fact]
        public void QueryBoxCode_ReturnsTheBoxAndItsProduct()
        {
            string box = NewBox(5);
            // QueryBoxCode takes spcode and barcode from this product row, so the test inserts one
            // with values derived from spId.
            DbHelper.InsertOrUpdateSql("insert into SPXX(SP_ID,SPCODE,BARCODE) values(:SP_ID,:SPCODE,:BARCODE)",
                new { SP_ID = spId, SPCODE = "C" + spId, BARCODE = "690" + spId });
            object res;
            MsgInfo msg;
            Assert.True(SyviRaProc.QueryBoxCode(new { fdbh = Store, boxCode = box, sp_id = spId }, out res, out msg));
            var r = (R_QueryBoxCode)res;
            // Comparing arrays shows every field when one differs; "P1", the date and 5 are the
            // values NewBox seeded.
            Assert.Equal(new object[] { box, "P1", "2026-01-02", 5, spId, "C" + spId, "690" + spId },
                new object[] { r.boxCode, r.batchCode, r.produceDate, r.canSaleCount, r.spId, r.spcode, r.barcode });
        }

        [Fact]
        public void QueryBoxCode_Refusals()
        {
            string box = NewBox(5);
            Assert.Equal("E2001 箱码参数为空", Query(Store, "", 0));
            Assert.Equal("E2002 此箱码不存在", Query(Store, "no" + box, 0));
            // Store + 1 is a real store number that doesn't own the box, so the box exists but
            // belongs elsewhere.
            Assert.Equal("E2002 此箱码非本门店数据", Query(Store + 1, box, 0));
            Assert.Equal("E2002 此箱码对应商品不正确", Query(Store, box, spId + 1));
        }

        [Fact]
        public void Sale_LowersStockRaisesSoldCountAndLogs()
        {
            string a = NewBox(5), b = NewBox(4);
            MsgInfo msg;
            // Box a starts at 5 and sells 2, leaving 3/2; box b starts at 4 and sells 3, leaving
            // 1/3; each log row records the sold count and the stock left.
            Assert.True(Save(0, 5, out msg, (a, 2), (b, 3)));
            Assert.Equal("3/2 1/3", Box(a) + " " + Box(b));
            Assert.Equal("2/3 3/1", Log(a) + " " + Log(b));
        }

        [Fact]
        public void Sale_Refusals_LeaveStockUnchanged()
        {
            string a = NewBox(5), b = NewBox(4);
            Assert.Equal("E2002 销售数量必须大于0", Refused(0, 0, (a, 0)));
            Assert.Equal("E2002 本笔销售数量大于此箱码库存数量", Refused(0, 6, (a, 6)));
            // The lines add up to 5 while totalCount says 4, so the mismatch is refused.
            Assert.Equal("E2002 销售数量与明细不符", Refused(0, 4, (a, 2), (b, 3)));
            Assert.Equal("5/0 4/0", Box(a) + " " + Box(b));
        }

        [Fact]
        public void Sale_OneBoxOnTwoLines_IsRefusedBeyondItsStock()
        {
            string a = NewBox(5);
            // Each line alone fits the 5 in stock, but together they ask for 6, and totalCount
            // matches that 6, so only the combined stock check can refuse it.
            Assert.Equal("E2002 本笔销售数量大于此箱码库存数量", Refused(0, 6, (a, 3), (a, 3)));
            Assert.Equal("5/0", Box(a));
        }

        [Fact]
        public void Reversal_PutsStockBackAndLogsTheNegativeCount()
        {
            string a = NewBox(5), b = NewBox(4);
            MsgInfo msg;
            Assert.True(Save(0, 5, out msg, (a, 2), (b, 3)));
            Assert.True(Save(1, 5, out msg, (a, 2), (b, 3)));
            Assert.Equal("5/0 4/0", Box(a) + " " + Box(b));
            // The reversal logs a sold count of -2 and restores the box's stock to 5.
            Assert.Equal("2/3 -2/5", Log(a));
        }

        [Fact]
        public void Reversal_Refusals()
        {
            string a = NewBox(5), b = NewBox(4);
            MsgInfo msg;
            Assert.Equal("E2002 不存在要冲正的记录", Refused(1, 1, (a, 1)));
            // After this sale a stands at 2/3; reversing 2 returns it to 4/1, and reversing the
            // same 2 again is refused.
            Assert.True(Save(0, 4, out msg, (a, 3), (b, 1)));
            Assert.True(Save(1, 2, out msg, (a, 2)));
            Assert.Equal("E2002 冲正明细与原交易不符", Refused(1, 2, (a, 2)));
            // A box gone from stock fails its update, and the line before it is rolled back.
            DbHelper.InsertOrUpdateSql("delete from MTSPXMKCZZ where MTSPXM = :MTSPXM", new { MTSPXM = b });
            // Box a comes first and would go to 5/0 on its own, so finding 4/1 afterwards shows
            // its update was undone when b failed.
            Assert.Equal("E2002 更新库存失败", Refused(1, 2, (a, 1), (b, 1)));
            Assert.Equal("4/1", Box(a));
        }

        [Fact]
        public void MisshapenRequests_AreRefused()
        {
            object res;
            MsgInfo msg;
            Assert.Equal("E2001 无商品列表", Refused(0, 0));
            // The request carries a box line and a matching total, so the trade type of 2 is the
            // only thing wrong with it.
            Assert.Equal("E2001 交易类型错误", Refused(2, 1, ("x", 1)));
            // A string where a number is expected makes request conversion fail before any
            // business check runs.
            Assert.False(SyviRaProc.SaveBoxCode(new { tradeType = "sale" }, out res, out msg));
            Assert.Equal("E2001 入参转化失败", Text(msg));
            Assert.False(SyviRaProc.QueryBoxCode(new { fdbh = "x" }, out res, out msg));
            Assert.Equal("E2001 入参转化失败", Text(msg));
        }

        [Fact]
        public void GetDbServerTime_ComesFromTheDatabase()
        {
            // The session's time zone is set far from the machine's, so the local clock fallback fails the test.
            DbHelper.BeginTransaction();
            try
            {
                // "set local" lasts only until the transaction ends, and DbHelper sends this
                // thread's calls through the transaction's connection, so GetDbServerTime sees the
                // changed zone.
                DbHelper.InsertOrUpdateSql("set local time zone 'Pacific/Kiritimati'", new object());
                // That zone is UTC+14; a one-minute window on each side absorbs the delay between
                // the two clock readings.
                DateTime expected = DateTime.UtcNow.AddHours(14);
                Assert.InRange(DBProcSyviRa.GetDbServerTime(), expected.AddMinutes(-1), expected.AddMinutes(1));
            }
            finally
            {
                // Rolling back both ends the transaction and drops the zone setting.
                DbHelper.RollBackTransaction();
            }
        }

        private string NewBox(int stock)
        {
            string box = Guid.NewGuid().ToString("N");
            // XSXS starts at 0, so every sold count read later comes from the module.
            DbHelper.InsertOrUpdateSql("insert into MTSPXMKCZZ(MTSPXM,FDBH,SP_ID,KCXS,XSXS,PCH,SCRQ) values(:MTSPXM,:FDBH,:SP_ID,:KCXS,0,:PCH,:SCRQ)",
                new { MTSPXM = box, FDBH = Store, SP_ID = spId, KCXS = stock, PCH = "P1", SCRQ = "2026-01-02" });
            return box;
        }

        /// <summary>
        /// The box's stock and sold count, as "KCXS/XSXS".
        /// </summary>
        private static string Box(string box)
        {
            DataRow row = DbHelper.SelectAll("select KCXS, XSXS from MTSPXMKCZZ where MTSPXM = :MTSPXM", new { MTSPXM = box }).Rows[0];
            return row["KCXS"] + "/" + row["XSXS"];
        }

        /// <summary>
        /// This bill's log rows of the box, oldest first, each as "XSXS/KCXS".
        /// </summary>
        private string Log(string box)
        {
            // Filtering on this test's till and transaction number 1 keeps rows from other tests
            // out; ordering by CLSJ puts a sale before its reversal.
            var rows = DbHelper.SelectAll("select XSXS, KCXS from MTSPXMKCBDJL where SKTNO = :SKTNO and SKTJLBH = 1 and DJLX = 5 and MTSPXM = :MTSPXM order by CLSJ",
                new { SKTNO = sktno, MTSPXM = box }).Rows.Cast<DataRow>();
            return string.Join(" ", rows.Select(row => row["XSXS"] + "/" + row["KCXS"]));
        }

        private static string Query(int fdbh, string box, int sp_id)
        {
            object res;
            MsgInfo msg;
            Assert.False(SyviRaProc.QueryBoxCode(new { fdbh, boxCode = box, sp_id }, out res, out msg));
            return Text(msg);
        }

        private bool Save(int tradeType, int totalCount, out MsgInfo msg, params (string box, int count)[] lines)
        {
            object res;
            // Every line uses department 3 and this test's product, so only the box and count vary
            // between lines.
            var goodsList = lines.Select(line => new { boxCode = line.box, deptId = 3, spId, saleCount = line.count });
            return SyviRaProc.SaveBoxCode(new { fdbh = Store, sktno, jlbh = 1, totalCount, tradeType, goodsList }, out res, out msg);
        }

        private string Refused(int tradeType, int totalCount, params (string box, int count)[] lines)
        {
            MsgInfo msg;
            Assert.False(Save(tradeType, totalCount, out msg, lines));
            return Text(msg);
        }

        private static string Text(MsgInfo msg)
        {
            return msg.code + " " + msg.message;
        }
    }
}
