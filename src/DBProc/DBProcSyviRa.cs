/*
 * Oracle access for box-code stock. It reads one box's stock row in MTSPXMKCZZ and product codes
 * from SPXX, and reads or writes stock-change rows in MTSPXMKCBDJL. Query and QueryBill report
 * failure through a false result and a message instead of throwing: exceptions are caught, logged
 * through LogHelper and folded into the message. SaveBoxCode handles every request line inside one
 * DbHelper transaction. For each line it updates the stock row, reads it back and inserts a log
 * row, committing once at the end and rolling back on the first failure. GetDbServerTime falls
 * back to the local clock.
 */
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using WelvaRio.Data;
using WelvaRio.Bussiness;
using System.Collections.Generic;
using System;
using System.Data;
using System.Text;
using CommonService;

namespace WelvaRio.DBProc
{
    public class DBProcSyviRa
    {
        /// <summary>
        ///  oracle数据库时间
        /// </summary>
        /// <returns></returns>
        public static DateTime GetDbServerTime()
        {
            // Seeded with the local time, so an empty result or any exception returns the
            // application server's clock instead of the database's.
            DateTime dtNow = DateTime.Now;
            StringBuilder sSql = new StringBuilder();
            try
            {
                object oParaValue = new object();
                sSql.Append(@"select sysdate from dual ");
                DataTable dt = DbHelper.SelectAll(sSql.ToString(), oParaValue);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dtNow = DbUtils.GetDateTime(dt.Rows[0]["sysdate"]);
                }
                return dtNow;
            }
            catch (Exception ex)
            {
                return dtNow;
            }

        }



        /// <summary>
        /// Only the first matching stock row is used. The checks run in order: existence, then
        /// store (_fdbh), then product. Each failure returns false with res null and a message.
        /// </summary>
        public static bool Query(int _fdbh, string boxCode, int sp_id,out R_QueryBoxCode res,out string msg)
        {
            msg = string.Empty;
            res = null;
            StringBuilder sSql = new StringBuilder();
            try
            {
                object oParaValue =new object();
                sSql.Append($@"select FDBH,SP_ID,KCXS,PCH,SCRQ from MTSPXMKCZZ WHERE MTSPXM=:MTSPXM ");
                oParaValue = new SingleValueParameters<string>(boxCode);
                DataTable dt = DbHelper.SelectAll(sSql.ToString(), oParaValue);
                int fdbh = 0;
                if (dt != null && dt.Rows.Count > 0)
                {
                    res = new R_QueryBoxCode();
                    res.boxCode = boxCode;
                    res.batchCode = DbUtils.GetString(dt.Rows[0]["PCH"]);
                    res.produceDate = DbUtils.GetString(dt.Rows[0]["SCRQ"]);
                    res.canSaleCount = DbUtils.GetInt(dt.Rows[0]["KCXS"]);
                    res.spId = DbUtils.GetInt(dt.Rows[0]["SP_ID"]);
                    fdbh= DbUtils.GetInt(dt.Rows[0]["FDBH"]);     
                }              
                else
                {
                    msg = "此箱码不存在";
                    return false;
                }
                // Clearing res here keeps a partly filled result from reaching the caller when the
                // box belongs to another store.
                if (_fdbh != fdbh)
                {
                    res = null;
                    msg = "此箱码非本门店数据";
                    return false;
                }
                //转换匹配
                if (sp_id!=0&&sp_id!= res.spId)
                {
                    res = null;
                    msg = "此箱码对应商品不正确";
                    return false;
                }
                // Resetting Length reuses the builder for the second query.
                sSql.Length = 0;
                sSql.Append($@"select SPCODE, BARCODE  from SPXX WHERE SP_ID = :SP_ID ");
                oParaValue = new ScalarValueParameters<int>(res.spId);
                dt = DbHelper.SelectAll(sSql.ToString(), oParaValue);
                // A missing SPXX row is not an error. barcode and spcode stay null and the call
                // still returns true.
                if (dt != null && dt.Rows.Count > 0)
                {
                    res.barcode= DbUtils.GetString(dt.Rows[0]["BARCODE"]);
                    res.spcode= DbUtils.GetString(dt.Rows[0]["SPCODE"]);                 
                }
                return true;
            }
            catch (Exception ex)
            {
                msg = "查询箱码异常:"+ex.Message;
                LogHelper.Info(msg+":"+ex.Message, "");
                return false;
            }
        }


        /// <summary>
        /// Maps the log rows of one till transaction to items holding only box code and sale
        /// quantity. Other selected columns are not copied.
        /// </summary>
        public static bool QueryBill(string sktno, int jlbh, out List<SyviRaItem> list,out string msg)
        {
            msg = string.Empty;
            list = null;
            StringBuilder sSql = new StringBuilder();
            try
            {
                object oParaValue = new object();
                // DJLX 5 is the same type value that SaveBoxCode writes into every log row, for
                // sales and reversals alike.
                sSql.Append($@"select MTSPXM,CLSJ,DEPTID,FDBH,SP_ID,XSXS,KCXS from MTSPXMKCBDJL WHERE SKTNO=:SKTNO AND  SKTJLBH=:JLBH AND DJLX=5 ");
                oParaValue = new SessionBillParameters< string, int > (sktno, jlbh );
                DataTable dt = DbHelper.SelectAll(sSql.ToString(), oParaValue);
                // With no rows, list stays null and the result is false, so callers never receive
                // an empty list.
                if (dt != null && dt.Rows.Count > 0)
                {
                    list = new List<SyviRaItem>();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        SyviRaItem item = new SyviRaItem();
                        item.boxCode = DbUtils.GetString(dt.Rows[i]["MTSPXM"]);
                        item.saleCount = DbUtils.GetInt(dt.Rows[i]["XSXS"]);
                        list.Add(item);
                    }
                }
                else
                {
                    msg = "不存在要冲正的记录";
                    return false;
                }               
                return true;
            }
            catch (Exception ex)
            {
                msg = "查询冲正异常 :" + ex.Message;
                LogHelper.Info(msg+":"+ex.Message, "");
                return false;
            }
        }

        /// <summary>
        /// The transaction starts before the try. Each exit path either rolls back or, after all
        /// lines succeed, commits exactly once.
        /// </summary>
        public static bool SaveBoxCode(P_SaveBoxCode req, out string msg)
        {
            msg = string.Empty;
            StringBuilder sSql = new StringBuilder();
            DbHelper.BeginTransaction();
            try
            {
                foreach (var item in req.goodsList)
                {
                    sSql.Length = 0;
                    object oParaValue = new object();
                    // A sale adds the quantity to XSXS and subtracts it from KCXS; a reversal does
                    // the opposite.
                    if (req.tradeType == (int)TradeType.TT_SALE)
                    {
                        sSql.Append($@"UPDATE MTSPXMKCZZ SET XSXS=XSXS+:XSXS,KCXS=KCXS-:KCXS WHERE MTSPXM=:MTSPXM  "); //正常更新门店销售和库存数量
                    }
                    else
                    {
                        sSql.Append($@"UPDATE MTSPXMKCZZ SET XSXS=XSXS-:XSXS,KCXS=KCXS+:KCXS WHERE MTSPXM=:MTSPXM  "); //反冲库存
                    }
         
                    // The same quantity is passed twice, one for each count placeholder, along
                    // with the box code.
                    oParaValue = new StockUpdateParameters<string, int, int>(item.boxCode, item.saleCount, item.saleCount);

                    // Exactly one row must change. An unknown box code (0 rows) aborts the whole
                    // save. For example, if the third line fails, the updates of the first two are
                    // undone as well.
                    if (DbHelper.InsertOrUpdateSql(sSql.ToString(), oParaValue) != 1)
                    {
                        DbHelper.RollBackTransaction();
                        msg = "更新库存失败";
                        return false;
                    }

                    oParaValue = new object();
                    sSql.Length = 0;
                    // Stock and product are read after the update so the log row stores the new
                    // balance and the box's own product, even for a line with spId 0; 0 and the
                    // line's spId are logged if the row cannot be read.
                    sSql.Append($@"select KCXS,SP_ID  from MTSPXMKCZZ WHERE MTSPXM= :MTSPXM ");
                    oParaValue = new SingleValueParameters<string>(item.boxCode);
                    DataTable dt = DbHelper.SelectAll(sSql.ToString(), oParaValue);
                    int kcxs = 0;
                    int spId = item.spId;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        kcxs = DbUtils.GetInt(dt.Rows[0]["KCXS"]);
                        spId = DbUtils.GetInt(dt.Rows[0]["SP_ID"]);
                    }

                    sSql.Length = 0;
                    sSql.Append(
                                @"insert into MTSPXMKCBDJL(MTSPXM,CLSJ,DEPTID,FDBH,SP_ID,DJLX,DJLXMC,SKTNO,SKTJLBH,XSXS,KCXS)");
                    sSql.Append(@" values(:MTSPXM,:CLSJ,:DEPTID,:FDBH,:SP_ID,:DJLX,:DJLXMC,:SKTNO,:SKTJLBH,:XSXS,:KCXS)");

                    // The logged quantity is signed. A sale of 3 logs 3 with the sale label, and a
                    // reversal of 3 logs -3 with the reversal label.
                    int xsxs = item.saleCount;
                    string djlxmc = "POS销售";
                    if (req.tradeType == (int)TradeType.TT_REVERSAL)
                    {
                        xsxs = -xsxs;
                        djlxmc = "POS销售冲正";
                    }
 
                    // The change time comes from DateTime.Now on this machine, not from
                    // GetDbServerTime.
                    oParaValue = new StockChangeLogParameters<string, DateTime, int, int, int, int, string, string, int, int, int>
                            (item.boxCode, DateTime.Now,item.deptId, req.fdbh, spId, 5, djlxmc, req.sktno, req.jlbh,
                            xsxs, kcxs);

                    // The log insert has the same one-row rule, and its failure also undoes every
                    // earlier line.
                    if (DbHelper.InsertOrUpdateSql(sSql.ToString(), oParaValue) != 1)
                    {
                        DbHelper.RollBackTransaction();
                        msg = "插入库存变动明细失败";
                        return false;
                    }
                }
                DbHelper.CommitTransaction();

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a parameter or helper call, rolls back the
                // whole request before the message is built and logged.
                DbHelper.RollBackTransaction();
                msg = "保存箱码异常:" + ex.Message;
                LogHelper.Info(msg+":"+ex.Message, "");
                return false;
            }            
        }
    }
}
