/*
 * Keeps in-app purchase receipts in PlayerPrefs until the server confirms them, so they can be
 * sent again. An incoming receipt holds an order id, the receipt data and an optional transaction
 * id, separated by "<order>". sendAndSaveReceipt sends it and appends it to one stored string in
 * which each entry ends in "<span>". checkUnsentReceipt resends every stored entry, removeReceipt
 * rewrites the store without the matched entry, and cleanSavedReceipt empties it. Sending cuts the
 * receipt's UTF-8 bytes into chunks of at most 250 and follows them with a balance refresh
 * request.
 */
using System.Text;
using System;
using UnityEngine;

/// <summary>
/// iap 凭证的发送与本地暂存，凭证在验证成功前保存在本地，以便重新发起验证
/// </summary>
public class IAPHelper
{
    private static IAPHelper m_instance;

    public static IAPHelper Ins
    {
        get
        {
            if (m_instance == null)
            {
                // Created on first access and kept for the life of the process.
                m_instance = new IAPHelper();
            }

            return m_instance;
        }
    }

    private const string SPLIT_PARAM = "<span>";
    private static string[] SPLIT_PARAM_ARR = new string[] { SPLIT_PARAM };
    /// <summary>
    /// Uses ORDER_PARAM before its declaration; this works because constants are compile-time
    /// values rather than fields initialized in order.
    /// </summary>
    public static string[] ORDER_PARAM_ARR = new string[] { ORDER_PARAM };

    private const string ORDER_PARAM = "<order>";
    private const string TRANSACTION_PARAM = "<tid>";

    private const string RECEIPTS_KEY = "receipts";

    /// <summary>
    /// Set only by sendAndSaveReceipt, so receipts resent through checkUnsentReceipt do not change
    /// it.
    /// </summary>
    private string m_recentOrderId;

    public string recentOrderId
    {
        get
        {
            return m_recentOrderId;
        }
    }

    /// <summary>
    /// 发送凭证并暂存
    /// </summary>    
    /// <param name="receipt"></param>
    public void sendAndSaveReceipt(string receipt)
    {
        // A receipt without "<order>" splits into one element, and iapInfo[1] then throws
        // IndexOutOfRangeException.
        string[] iapInfo = receipt.Split(ORDER_PARAM_ARR, StringSplitOptions.None);
        string orderId = iapInfo[0];
        m_recentOrderId = orderId;
        string data = iapInfo[1];
        string transactionId = string.Empty;
        if (iapInfo.Length >= 3)
        {
            transactionId = iapInfo[2];
        }

        // The receipt is sent first, then stored; the stored copy stays until removeReceipt or
        // cleanSavedReceipt drops it.
        sendReceipt(data, transactionId);
        saveReceipt(data, orderId, transactionId);
    }

    /// <summary>
    /// 暂存凭证
    /// </summary>
    /// <param name="receipt"></param>
    private void saveReceipt(string receipt, string orderId, string transactionId)
    {
        string receipts = PlayerPrefs.GetString(RECEIPTS_KEY);
        if (receipts == null)
        {
            receipts = string.Empty;
        }

        // Example: order "A", data "R" and tid "T" append "A<order>R<order>T<span>"; with no tid
        // the entry is "A<order>R<span>".
        if (string.IsNullOrEmpty(transactionId))
        {
            receipts += orderId + ORDER_PARAM + receipt + SPLIT_PARAM;
        }
        else
        {
            receipts += orderId + ORDER_PARAM + receipt + ORDER_PARAM + transactionId + SPLIT_PARAM;
        }

        PlayerPrefs.SetString(RECEIPTS_KEY, receipts);
    }

    public void cleanSavedReceipt()
    {
        PlayerPrefs.SetString(RECEIPTS_KEY, string.Empty);
    }

    private string[] getUnsentReceipts()
    {
        string receipts = PlayerPrefs.GetString(RECEIPTS_KEY);
        if (!string.IsNullOrEmpty(receipts))
        {
            // The trailing "<span>" leaves an empty last element; for example, "A<order>R<span>"
            // splits to ["A<order>R", ""], and callers skip it.
            return receipts.Split(SPLIT_PARAM_ARR, StringSplitOptions.None);
        }
        else
        {
            return null;
        }
    }

    public void checkUnsentReceipt()
    {
        string[] receipts = getUnsentReceipts();
        if (receipts == null)
        {
            return;
        }

        foreach (string receiptInfo in receipts)
        {
            if (!string.IsNullOrEmpty(receiptInfo))
            {
                string[] iapInfo = receiptInfo.Split(ORDER_PARAM_ARR, StringSplitOptions.None);
                // Resending does not remove entries; they stay stored until removeReceipt matches
                // them.
                sendReceipt(iapInfo[1], iapInfo.Length >= 3 ? iapInfo[2] : string.Empty);
            }
        }
    }

    public void removeReceipt(string orderId, string transactionId)
    {
        // An empty orderId returns before any matching, even for entries that would be matched by
        // transaction id.
        if (string.IsNullOrEmpty(orderId))
        {
            if (Logger.ms_bEnabled)
            {
                Logger.Log("removeReceipt orderId is empty:" + orderId);
            }

            return;
        }

        string receipts = PlayerPrefs.GetString(RECEIPTS_KEY);
        if (receipts == null)
        {
            if (Logger.ms_bEnabled)
            {
                Logger.Log("removeReceipt no receipt data exist");
            }

            return;
        }

        string[] splitedReceipts = receipts.Split(SPLIT_PARAM_ARR, StringSplitOptions.None);
        string data = null;
        string tempOrderId = null;
        string tempTransactionId = null;
        string receiptInfo = null;

        string leftReceipts = string.Empty;
        for (int i = 0; i < splitedReceipts.Length; i++)
        {
            receiptInfo = splitedReceipts[i];
            if (string.IsNullOrEmpty(receiptInfo))
            {
                continue;
            }

            string[] iapInfo = receiptInfo.Split(ORDER_PARAM_ARR, StringSplitOptions.None);
            if (iapInfo.Length > 0)
            {
                tempOrderId = iapInfo[0];
                data = iapInfo[1];
                // Entries that carry a transaction id are matched by transaction id alone; entries
                // without one are matched by order id. Every matching entry is dropped, not just
                // the first.
                if (iapInfo.Length >= 3)
                {
                    tempTransactionId = iapInfo[2];
                    if (tempTransactionId == transactionId)
                    {
                        if (Logger.ms_bEnabled)
                        {
                            Logger.Log("remove iap order:" + tempOrderId + "\n tid:" + tempTransactionId + "\n receipt:" + data);
                        }
                    }
                    else
                    {
                        // Kept entries are rebuilt in the same format saveReceipt writes, so later
                        // splits still parse them.
                        leftReceipts += tempOrderId + ORDER_PARAM + data + ORDER_PARAM + tempTransactionId + SPLIT_PARAM;
                    }
                }
                else
                {
                    if (tempOrderId == orderId)
                    {
                        if (Logger.ms_bEnabled)
                        {
                            Logger.Log("remove iap order:" + tempOrderId + "\n receipt:" + data);
                        }
                    }
                    else
                    {
                        leftReceipts += tempOrderId + ORDER_PARAM + data + SPLIT_PARAM;
                    }
                }
            }
        }

        // When every entry is removed, this stores an empty string, and getUnsentReceipts then
        // returns null.
        PlayerPrefs.SetString(RECEIPTS_KEY, leftReceipts);
        if (Logger.ms_bEnabled)
        {
            Logger.Log("removed iap order end");
        }
    }

    private void sendReceipt(string receipt, string transactionId)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(receipt);
        int byteslen = bytes.Length;
        if (Logger.ms_bEnabled)
        {
            Logger.Log("[iap] sendReceipt byteslen:" + byteslen);
        }

        // Example: 600 bytes gives count 2 and remainder 100, so count becomes 3 and the chunks
        // are 250, 250 and 100. 500 bytes gives remainder 0, which is reset to 250, so both chunks
        // are full.
        if (byteslen <= 250)
        {
            NetworkProxy.SendMsg(new Datas.Struct.Server.CGAppStorePayReceipt { receipt = receipt }, false, true);
        }
        else
        {
            int count = byteslen / 250;
            int remainder = byteslen % 250;
            if (remainder != 0)
            {
                count++;
            }
            else
            {
                remainder = 250;
            }

            for (int i = 0; i < count; i++)
            {
                if (i == count - 1)
                {
                    byte[] dataBytes = new byte[remainder];
                    Array.Copy(bytes, i * 250, dataBytes, 0, remainder);
                    string data = Encoding.UTF8.GetString(dataBytes);
                    NetworkProxy.SendMsg(new Datas.Struct.Server.CGAppStorePayReceipt { receipt = data }, false, true);
                }
                else
                {
                    byte[] dataBytes = new byte[250];
                    Array.Copy(bytes, i * 250, dataBytes, 0, 250);
                    string data = Encoding.UTF8.GetString(dataBytes);
                    NetworkProxy.SendMsg(new Datas.Struct.Server.CGAppStorePayReceipt { receipt = data }, false, true);
                }
            }
        }

        // One refresh request follows all chunks, carrying the transaction id, which may be empty,
        // as orderID.
        sendRefreshMsg(transactionId);
    }

    private static void sendRefreshMsg(string transactionId)
    {
       

         NetworkProxy.SendMsg(new Datas.Struct.Server.CGRefreshBalanceReq
       {
           orderID = transactionId,
           paymentType = string.Empty,
           nonce = string.Empty,
           paymentSeq = string.Empty,
           signData = string.Empty,
           signature = string.Empty
       },true, false);

      
    }
}
