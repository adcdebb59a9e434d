namespace WelvaRio.Data
{
    /// <summary>
    /// Request for a box-code lookup; fdbh and boxCode drive the query, and sp_id 0 means no
    /// product check.
    /// </summary>
    public class P_QueryBoxCode
    {

        /// <summary>
        /// 门店号
        /// </summary>
        public int fdbh;

        /// <summary>
        /// 收款机编号
        /// </summary>
        public string sktno;

        /// <summary>
        /// 交易记录编号
        /// </summary>
		public int jlbh;

        /// <summary>
        /// 箱码
        /// </summary>
        public string boxCode;

        /// <summary>
        /// 商品主键
        /// </summary>
        public int sp_id;
    }

    /// <summary>
    /// Lookup result; spcode and barcode stay null if the product row is missing.
    /// </summary>
    public class R_QueryBoxCode
    {
        /// <summary>
        /// 箱码
        /// </summary>
        public string boxCode;

        /// <summary>
        /// 批次码
        /// </summary>
        public string batchCode;

        /// <summary>
        /// 生产日期
        /// </summary>
        public string produceDate;

        /// <summary>
        /// 可销售数量
        /// </summary>
        public int canSaleCount;

        /// <summary>
        /// 商品主键
        /// </summary>
        public int spId;

        /// <summary>
        /// 商品编码
        /// </summary>
        public string spcode;

        /// <summary>
        /// 条码
        /// </summary>
        public string barcode;

       
    }
}
