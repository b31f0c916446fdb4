/*
 * Plain server message types. NetworkProxy fills CGRefreshBalanceReq with nonce and paymentSeq as
 * decimal text and with empty signature fields.
 */
namespace Datas.Struct.Server
{
    /// <summary>
    /// 支付凭证的一段（最多 250 字节）
    /// </summary>
    public class CGAppStorePayReceipt
    {
        public string receipt;
    }

    /// <summary>
    /// 请求服务器刷新余额
    /// </summary>
    public class CGRefreshBalanceReq
    {
        public string orderID;
        public string paymentType;
        public string nonce;
        public string paymentSeq;
        public string signData;
        public string signature;
    }
}
