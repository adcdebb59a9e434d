// Stand-in for the till service that loads the module: hands one request, parsed from JSON into an object,
// to the SyviRaProc entry of that name and prints what comes back.
using System;
using CommonService.PubData;
using CommonService.Utils.Common;
using WelvaRio.Proc;

namespace WelvaRio.Example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            object req = args.Length > 1 ? JsonHelper.FromJson<object>(args[1]) : null;
            object res;
            MsgInfo msg;
            bool ret;
            switch (args.Length > 0 ? args[0] : "")
            {
                case "QueryBoxCode":
                    ret = SyviRaProc.QueryBoxCode(req, out res, out msg);
                    break;
                case "SaveBoxCode":
                    ret = SyviRaProc.SaveBoxCode(req, out res, out msg);
                    break;
                default:
                    Console.WriteLine("usage: <QueryBoxCode|SaveBoxCode> '<request JSON>'");
                    return 2;
            }
            Console.WriteLine(ret);
            Console.WriteLine(JsonHelper.ToJson(res));
            if (msg != null)
            {
                Console.WriteLine(JsonHelper.ToJson(msg));
            }
            return ret ? 0 : 1;
        }
    }
}
