// Stand-in for the Unibill billing plug-in (not the real store): the store answers every purchase
// attempt unpaid. Only a test's own call to RecordPurchaseForTest records a purchase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unibill;

public class PurchasableItem
{
    public PurchasableItem(string id, string name, bool availableToPurchase)
    {
        Id = id;
        this.name = name;
        AvailableToPurchase = availableToPurchase;
    }

    public string Id { get; private set; }
    public string name { get; private set; }
    public bool AvailableToPurchase { get; private set; }
}

public static class Unibiller
{
    /// <summary>The game's store inventory, shipped beside the game's assembly.</summary>
    public const string InventoryFile = "StoreInventory.csv";

    private static readonly Dictionary<string, int> _purchaseCounts = new Dictionary<string, int>();

    public static Action<UnibillState> onBillerReady;
    public static Action<PurchasableItem> onPurchaseComplete;
    public static Action<PurchasableItem> onPurchaseFailed;

    public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];

    /// <summary>Reads the inventory (lines of id,name) and reports the biller ready.</summary>
    public static void Initialise()
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, InventoryFile);
        if (!File.Exists(path))
        {
            onBillerReady?.Invoke(UnibillState.CRITICAL_ERROR);
            return;
        }
        AllPurchasableItems = File.ReadAllLines(path)
            .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
            .Select(line => line.Split(','))
            .Select(cols => new PurchasableItem(cols[0].Trim(), cols[1].Trim(), true))
            .ToArray();
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    /// <summary>No payment can be taken here: every attempt fails.</summary>
    public static void initiatePurchase(PurchasableItem purchasable, string developerPayload = "")
    {
        onPurchaseFailed?.Invoke(purchasable);
    }

    /// <summary>Nothing was bought on this device, so nothing comes back.</summary>
    public static void restoreTransactions()
    {
    }

    public static int GetPurchaseCount(PurchasableItem item)
    {
        return item == null ? 0 : GetPurchaseCount(item.Id);
    }

    public static int GetPurchaseCount(string id)
    {
        int count;
        return id != null && _purchaseCounts.TryGetValue(id, out count) ? count : 0;
    }

    /// <summary>
    /// For tests only: records a completed purchase of the item with this id and reports it, as
    /// the store would after a payment. Nothing in the game or its start calls it.
    /// </summary>
    public static void RecordPurchaseForTest(string id)
    {
        _purchaseCounts[id] = GetPurchaseCount(id) + 1;
        PurchasableItem item = AllPurchasableItems.FirstOrDefault(i => i.Id == id);
        if (item != null)
        {
            onPurchaseComplete?.Invoke(item);
        }
    }
}

namespace Unibill
{
    public enum UnibillState
    {
        SUCCESS,
        SUCCESS_WITH_ERRORS,
        CRITICAL_ERROR
    }
}
