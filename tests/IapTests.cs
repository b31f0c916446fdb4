/*
 * Tests the in-app purchase receipt helper. Sending an entry splits its middle part into chunks
 * and then asks for a balance refresh. Saving appends the entry to the PlayerPrefs "receipts"
 * string, and a fresh load of the game's statics sends the kept entries again. The constructor
 * gives each test a new scene, an empty GameServer.Received and no saved receipts.
 */
using System.Linq;
using System.Text;
using Datas.Struct.Server;
using UnityEngine;
using Xunit;

public class IapTests
{
    static readonly string Long = new string('r', 600);
    /// <summary>
    /// An entry reads order id, receipt and transaction id, split by &lt;order&gt;. Only the
    /// 600-byte middle goes out, in chunks of at most 250 bytes (250, 250, 100), and T1 travels on
    /// the refresh.
    /// </summary>
    static readonly string First = "A1<order>" + Long + "<order>T1";

    public IapTests()
    {
        Support.NewScene();
        IAPHelper.Ins.cleanSavedReceipt();
    }

    /// <summary>Bytes of each receipt chunk sent, -1 for each balance refresh.</summary>
    static int[] Sent() => GameServer.Received.Select(m => m is CGAppStorePayReceipt r ? Encoding.UTF8.GetByteCount(r.receipt) : -1).ToArray();

    [Fact]
    public void SendsAReceiptInChunksThenARefreshAndKeepsIt()
    {
        IAPHelper.Ins.sendAndSaveReceipt(First);
        Assert.Equal(new[] { 250, 250, 100, -1 }, Sent());
        Assert.Equal("T1", ((CGRefreshBalanceReq)GameServer.Received[3]).orderID);
        Assert.Equal("A1", IAPHelper.Ins.recentOrderId);
        Assert.Equal(First + "<span>", PlayerPrefs.GetString("receipts"));
    }

    [Fact]
    public void RemovesEntriesWithATransactionIdByItAndOthersByOrderId()
    {
        IAPHelper.Ins.sendAndSaveReceipt(First);
        IAPHelper.Ins.sendAndSaveReceipt("B2<order>short");
        // With no third part, the entry sends its 5-byte receipt and then a refresh whose order id
        // is empty.
        Assert.Equal(new[] { 250, 250, 100, -1, 5, -1 }, Sent());
        string both = First + "<span>B2<order>short<span>";
        Assert.Equal(both, PlayerPrefs.GetString("receipts"));
        // Neither call removes an entry: the transaction id alone does not, and neither does the
        // right order id with a wrong transaction id.
        IAPHelper.Ins.removeReceipt("", "T1");
        IAPHelper.Ins.removeReceipt("A1", "T9");
        Assert.Equal(both, PlayerPrefs.GetString("receipts"));
        IAPHelper.Ins.removeReceipt("A1", "T1");
        Assert.Equal("B2<order>short<span>", PlayerPrefs.GetString("receipts"));
        IAPHelper.Ins.removeReceipt("B2", "");
        Assert.Equal("", PlayerPrefs.GetString("receipts"));
    }

    [Fact]
    public void ANewProcessSendsTheKeptReceiptsAgainUntilCleaned()
    {
        IAPHelper.Ins.sendAndSaveReceipt(First);
        IAPHelper.Ins.sendAndSaveReceipt("B2<order>short");
        var game = Support.NewProcess();
        // Types from the fresh load are not the ones compiled here, so they are reached through
        // reflection and dynamic.
        dynamic iap = game.GetType("IAPHelper").GetProperty("Ins").GetValue(null);
        dynamic received = game.GetType("GameServer").GetField("Received").GetValue(null);
        iap.checkUnsentReceipt();
        Assert.Equal(6, (int)received.Count);
        Assert.Equal("T1", (string)received[3].orderID);
        Assert.Equal("short", (string)received[4].receipt);
        Assert.Equal("", (string)received[5].orderID);
        // Sent receipts stay kept, so a second check sends all six messages again. Only cleaning
        // stops this.
        iap.checkUnsentReceipt();
        Assert.Equal(12, (int)received.Count);
        iap.cleanSavedReceipt();
        iap.checkUnsentReceipt();
        Assert.Equal(12, (int)received.Count);
    }
}
