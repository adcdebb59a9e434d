namespace WelvaRio.DBProc
{
    /// <summary>
    /// Fills :MTSPXM.
    /// </summary>
    public class SingleValueParameters<T>
    {
        public SingleValueParameters(T mtspxm)
        {
            MTSPXM = mtspxm;
        }

        public T MTSPXM { get; }
    }

    /// <summary>
    /// Fills :SP_ID.
    /// </summary>
    public class ScalarValueParameters<T>
    {
        public ScalarValueParameters(T spId)
        {
            SP_ID = spId;
        }

        public T SP_ID { get; }
    }

    /// <summary>
    /// Fills :SKTNO and :JLBH, the till and transaction number of a bill.
    /// </summary>
    public class SessionBillParameters<T1, T2>
    {
        public SessionBillParameters(T1 sktno, T2 jlbh)
        {
            SKTNO = sktno;
            JLBH = jlbh;
        }

        public T1 SKTNO { get; }

        public T2 JLBH { get; }
    }

    /// <summary>
    /// Fills :MTSPXM, :XSXS and :KCXS of a stock update.
    /// </summary>
    public class StockUpdateParameters<T1, T2, T3>
    {
        public StockUpdateParameters(T1 mtspxm, T2 xsxs, T3 kcxs)
        {
            MTSPXM = mtspxm;
            XSXS = xsxs;
            KCXS = kcxs;
        }

        public T1 MTSPXM { get; }

        public T2 XSXS { get; }

        public T3 KCXS { get; }
    }

    /// <summary>
    /// Fills the eleven placeholders of a stock change log row.
    /// </summary>
    public class StockChangeLogParameters<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>
    {
        public StockChangeLogParameters(T1 mtspxm, T2 clsj, T3 deptId, T4 fdbh, T5 spId, T6 djlx, T7 djlxmc,
            T8 sktno, T9 sktjlbh, T10 xsxs, T11 kcxs)
        {
            MTSPXM = mtspxm;
            CLSJ = clsj;
            DEPTID = deptId;
            FDBH = fdbh;
            SP_ID = spId;
            DJLX = djlx;
            DJLXMC = djlxmc;
            SKTNO = sktno;
            SKTJLBH = sktjlbh;
            XSXS = xsxs;
            KCXS = kcxs;
        }

        public T1 MTSPXM { get; }

        public T2 CLSJ { get; }

        public T3 DEPTID { get; }

        public T4 FDBH { get; }

        public T5 SP_ID { get; }

        public T6 DJLX { get; }

        public T7 DJLXMC { get; }

        public T8 SKTNO { get; }

        public T9 SKTJLBH { get; }

        public T10 XSXS { get; }

        public T11 KCXS { get; }
    }
}
