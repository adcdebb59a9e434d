using System.Collections.Generic;

namespace WelvaRio.Data
{
    /// <summary>
    /// Sale or reversal request; sktno and jlbh identify the original transaction when reversing.
    /// </summary>
    public class P_SaveBoxCode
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
        /// 交易时间
        /// </summary>
        public string saleTime;

        /// <summary>
        /// 总销售数量
        /// </summary>
        public int totalCount;
        /// <summary>
        /// 交易类型
        /// </summary>
        public int tradeType;
        /// <summary>
        /// 箱码商品明细列表
        /// </summary>
        public List<SyviRaItem> goodsList;


    }

    /// <summary>
    /// One box line in a sale or reversal; saleCount must be positive.
    /// </summary>
    public class SyviRaItem
    {
        /// <summary>
        /// 箱码
        /// </summary>
        public string boxCode;

        /// <summary>
        /// 柜组id
        /// </summary>
        public int deptId;

        /// <summary>
        /// 柜组code
        /// </summary>
        public string deptCode;

        /// <summary>
        /// 商品主键
        /// </summary>
        public int spId;

        /// <summary>
        /// 销售数量
        /// </summary>
        public int saleCount;


    }

}
