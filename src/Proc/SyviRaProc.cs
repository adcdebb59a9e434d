/*
 * Entry points that take untyped request objects. Each one converts its request to a typed P_
 * class by a JSON round trip and rejects malformed input with ErrorMsg.E2001. It then hands the
 * request to SyviRaBusiness, whose failures come back as E2002 messages. Only QueryBoxCode fills
 * resObj, and only on success.
 */
using System;
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Common;
using WelvaRio.Data;
using WelvaRio.Bussiness;


namespace WelvaRio.Proc
{
    public class SyviRaProc
    {
        public static bool QueryBoxCode(object reqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;
            P_QueryBoxCode req = null;
            try
            {
                // Serializing and deserializing maps any object with matching field names onto
                // P_QueryBoxCode. A conversion error becomes an E2001 message.
                req = JsonHelper.FromJson<P_QueryBoxCode>(JsonHelper.ToJson(reqObj));
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E2001("入参转化失败");
                return false;
            }

            // A null or empty box code is rejected before any database access.
            if (string.IsNullOrEmpty(req.boxCode))
            {
                msgInfo = ErrorMsg.E2001("箱码参数为空");
                return false;
            }
            R_QueryBoxCode res;
            // resObj stays null on failure, so callers rely on the return value and msgInfo.
            bool ret = SyviRaBusiness.QueryBoxCode(req, out res, out msgInfo);
            if (ret)
            {
                resObj = res;
            }
            return ret;

        }


        public static bool SaveBoxCode(object reqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;
            P_SaveBoxCode req = null;
            try
            {
                req = JsonHelper.FromJson<P_SaveBoxCode>(JsonHelper.ToJson(reqObj));
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E2001("入参转化失败");
                return false;
            }

            // Without this check, a sale with no lines and totalCount 0 would pass validation and
            // commit nothing.
            if (req.goodsList == null|| req.goodsList.Count==0)
            {
                msgInfo = ErrorMsg.E2001("无商品列表");
                return false;
            }

            // Only 0 and 1 are accepted, because SyviRaBusiness.SaveBoxCode skips its checks for
            // any other value.
            if (req.tradeType!=(int)TradeType.TT_SALE&&req.tradeType!=(int)TradeType.TT_REVERSAL)
            {
                msgInfo = ErrorMsg.E2001("交易类型错误");
                return false;
            }

            // Saving produces no result object, so resObj is always null here.
            return SyviRaBusiness.SaveBoxCode(req, out msgInfo);

        }

    }

    
}
