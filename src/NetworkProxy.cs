/*
 * Hands each outgoing message, with its block and retry flags, to GameServer.Receive.
 */
using Datas.Struct.Server;

/// <summary>
/// 与游戏服务器的连接：每条消息交给连接的另一端
/// </summary>
public class NetworkProxy
{
    public static void SendMsg(object msg, bool block, bool retry)
    {
        GameServer.Receive(msg, block, retry);
    }

    public static void SendCGRefreshBalanceReq(string orderID, int nonce, int paymentSeq, string paymentType)
    {
        // nonce and paymentSeq go as decimal text, so 7 becomes "7". The signature fields are
        // empty, and this request always sends block true and retry false.
        SendMsg(new CGRefreshBalanceReq
        {
            orderID = orderID,
            paymentType = paymentType,
            nonce = nonce.ToString(),
            paymentSeq = paymentSeq.ToString(),
            signData = string.Empty,
            signature = string.Empty
        }, true, false);
    }
}
