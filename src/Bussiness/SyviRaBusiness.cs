/*
 * Checks box-code query and save requests against stored stock before passing them to
 * DBProcSyviRa, turning any error text from that layer into an ErrorMsg.E2002 message.
 * QueryBoxCode simply forwards to DBProcSyviRa.Query. SaveBoxCode validates a sale line by line
 * against each box's current stock and the declared total, or validates a reversal against the
 * quantities logged for the original transaction. Only after that does it write through
 * DBProcSyviRa.SaveBoxCode. A tradeType matching neither TradeType value skips both checks and
 * goes straight to the save.
 */
using CommonService;
using CommonService.PubData;
using WelvaRio.DBProc;
using WelvaRio.Data;
using System.Collections.Generic;


namespace WelvaRio.Bussiness
{
    public class SyviRaBusiness
    {
        /// <summary>
        /// On failure, res stays null and msg carries the reason from Query, such as an unknown
        /// box, another store's box or a product mismatch.
        /// </summary>
        public static bool QueryBoxCode(P_QueryBoxCode req, out R_QueryBoxCode res, out MsgInfo msg)
        {
            msg = null;
            string exMsg = string.Empty;
            res = null;

            bool ret = DBProcSyviRa.Query(req.fdbh, req.boxCode, req.sp_id, out res, out exMsg);
            if (!ret)
            {
                msg = ErrorMsg.E2002(exMsg);
            }
            return ret;
        }


        public static bool SaveBoxCode(P_SaveBoxCode req, out MsgInfo msg)
        {
            msg = null;
            string exMsg = string.Empty;
            if (req.tradeType == (int)TradeType.TT_SALE)
            {
                //正向交易
                int totalSaleCount = 0;
                Dictionary<string, int> saleCounts = new Dictionary<string, int>();
                // Each line must have a positive count, must pass Query for this store and
                // product, and must fit in stock together with earlier lines for the same box. For
                // example, with stock 5 and two lines of 3 on one box, the first gives 0+3≤5, but
                // the second gives 3+3=6>5 and is rejected.
                foreach (var item in req.goodsList)
                {
                    if (item.saleCount <= 0)
                    {
                        msg = ErrorMsg.E2002("销售数量必须大于0");
                        return false;
                    }
                    R_QueryBoxCode res = null;
                    if (!DBProcSyviRa.Query(req.fdbh, item.boxCode, item.spId, out res, out exMsg))
                    {
                        msg = ErrorMsg.E2002(exMsg);
                        return false;
                    }

                    // Lines for one box are added up, so together they cannot exceed its stock.
                    int count;
                    saleCounts.TryGetValue(item.boxCode, out count);
                    if (count + item.saleCount > res.canSaleCount)
                    {
                        msg = ErrorMsg.E2002("本笔销售数量大于此箱码库存数量");
                        return false;
                    }
                    saleCounts[item.boxCode] = count + item.saleCount;
                    totalSaleCount += item.saleCount;
                }

                // The line counts must add up to the declared total. Lines of 2 and 3 need
                // totalCount 5.
                if (totalSaleCount != req.totalCount)
                {
                    msg = ErrorMsg.E2002("销售数量与明细不符");
                    return false;
                }
            }
            else if (req.tradeType == (int)TradeType.TT_REVERSAL)
            {
                //反冲交易查询
                List<SyviRaItem> billItems;
                // Loads the logged lines of the original transaction by till number and record
                // number. It fails when none exist.
                if (!DBProcSyviRa.QueryBill(req.sktno, req.jlbh, out billItems, out exMsg))
                {
                    msg = ErrorMsg.E2002(exMsg);
                    return false;
                }

                //按箱码汇总原交易剩余可冲正数量
                Dictionary<string, int> billCounts = new Dictionary<string, int>();
                foreach (var billItem in billItems)
                {
                    // Null box codes are keyed as an empty string because Dictionary throws on a
                    // null key.
                    string key = billItem.boxCode ?? string.Empty;
                    int count;
                    billCounts.TryGetValue(key, out count);
                    billCounts[key] = count + billItem.saleCount;
                }

                // Remaining quantity per box is reduced as lines are accepted, so repeated lines
                // share it. If the original box held 4, reversal lines of 3 and 2 leave 1 after
                // the first, and the second fails with 2>1.
                foreach (var item in req.goodsList)
                {
                    int count;
                    if (item.saleCount <= 0 || item.boxCode == null
                        || !billCounts.TryGetValue(item.boxCode, out count) || item.saleCount > count)
                    {
                        msg = ErrorMsg.E2002("冲正明细与原交易不符");
                        return false;
                    }
                    billCounts[item.boxCode] = count - item.saleCount;
                }
            }

            bool ret = DBProcSyviRa.SaveBoxCode(req, out exMsg);
            if (!ret)
            {
                msg = ErrorMsg.E2002(exMsg);
            }
            return ret;
        }
    }

    /// <summary>
    /// The values are compared as ints against P_SaveBoxCode.tradeType.
    /// </summary>
    public enum TradeType
    {
        TT_SALE = 0, //正常销售
        TT_REVERSAL = 1, //销售冲正

    }
}
