// Stand-in for the company library CommonService, which can't be had here: the message types the module uses.
namespace CommonService.PubData
{
    /// <summary>
    /// The message a failed call hands back: a code and its text.
    /// </summary>
    public class MsgInfo
    {
        public string code;

        public string message;
    }
}

namespace CommonService
{
    using CommonService.PubData;

    /// <summary>
    /// E2001: the request is wrong; E2002: the business or database layer refused.
    /// </summary>
    public static class ErrorMsg
    {
        public static MsgInfo E2001(string message)
        {
            return new MsgInfo { code = "E2001", message = message };
        }

        public static MsgInfo E2002(string message)
        {
            return new MsgInfo { code = "E2002", message = message };
        }
    }
}
