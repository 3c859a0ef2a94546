// Stand-in for Soomla's store (Soomla.Store: SoomlaStore, StoreInventory, StoreEvents; the Soomla SDK is not here):
// a real local inventory of the items that the game's IStoreAssets declares. Balances are kept in a file in the
// data folder (Application.persistentDataPath), read at SoomlaStore.Initialize and written on every change.
// Market (money) purchases answer unpaid; StoreInventory.CompleteMarketPurchase is the one test-only way to pay one.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Soomla.Store
{
    public static class StoreEvents
    {
        public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };
        public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
    }

    public static class SoomlaStore
    {
        private static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();
        private static List<VirtualCategory> categories = new List<VirtualCategory>();
        private static Dictionary<string, string> balances = new Dictionary<string, string>();
        private static string balancesFile;

        // Registers the assets' items and reads the balances from the current data folder, so calling it again
        // (after the folder changed) starts from that folder's balances.
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreEvents.OnCurrencyBalanceChanged = Handlers.Live(StoreEvents.OnCurrencyBalanceChanged);
            StoreEvents.OnGoodBalanceChanged = Handlers.Live(StoreEvents.OnGoodBalanceChanged);
            StoreEvents.OnMarketPurchase = Handlers.Live(StoreEvents.OnMarketPurchase);

            items = new Dictionary<string, VirtualItem>();
            foreach (VirtualCurrency c in storeAssets.GetCurrencies()) items.Add(c.ItemId, c);
            foreach (VirtualCurrencyPack p in storeAssets.GetCurrencyPacks()) items.Add(p.ItemId, p);
            foreach (VirtualGood g in storeAssets.GetGoods()) items.Add(g.ItemId, g);
            categories = new List<VirtualCategory>(storeAssets.GetCategories());

            balancesFile = Path.Combine(Application.persistentDataPath, "soomla_store_balances.txt");
            balances = DataFile.Load(balancesFile);
        }

        internal static VirtualItem GetItem(string itemId)
        {
            VirtualItem item;
            if (itemId == null || !items.TryGetValue(itemId, out item))
                throw new VirtualItemNotFoundException(itemId);
            return item;
        }

        internal static PurchasableVirtualItem GetPurchasable(string itemId)
        {
            PurchasableVirtualItem pvi = GetItem(itemId) as PurchasableVirtualItem;
            if (pvi == null)
                throw new VirtualItemNotFoundException(itemId);
            return pvi;
        }

        internal static int GetBalance(string itemId)
        {
            string value;
            return balances.TryGetValue(itemId, out value) ? int.Parse(value) : 0;
        }

        internal static void SetBalance(string itemId, int balance)
        {
            balances[itemId] = balance.ToString();
            DataFile.Save(balancesFile, balances);
        }
    }

    public static class StoreInventory
    {
        public static int GetItemBalance(string itemId)
        {
            return SoomlaStore.GetItem(itemId).GetBalance();
        }

        public static void GiveItem(string itemId, int amount)
        {
            SoomlaStore.GetItem(itemId).Give(amount);
        }

        // A virtual price is paid, then the item given (InsufficientFundsException when the balance is short);
        // a market price answers unpaid.
        public static void BuyItem(string itemId)
        {
            SoomlaStore.GetPurchasable(itemId).PurchaseType.Buy();
        }

        public static bool CanAfford(string itemId)
        {
            return SoomlaStore.GetPurchasable(itemId).PurchaseType.CanAfford();
        }

        // TEST-ONLY: not part of Soomla and never called by the game or the host. It stands for the market's
        // answer "paid" to one purchase of a market-priced item: raises OnMarketPurchase, then gives the item,
        // as a paid purchase would.
        public static void CompleteMarketPurchase(string itemId)
        {
            PurchasableVirtualItem pvi = SoomlaStore.GetPurchasable(itemId);
            if (!(pvi.PurchaseType is PurchaseWithMarket))
                throw new InvalidOperationException("Soomla store: " + itemId + " is not sold for money");
            Debug.Log("Soomla store: market purchase of " + itemId + " paid (test)");
            StoreEvents.OnMarketPurchase?.Invoke(pvi, "", new Dictionary<string, string>());
            pvi.Give(1);
        }
    }
}

namespace Soomla
{
    internal static class Handlers
    {
        // Drops the handlers of destroyed Unity objects (an earlier run of the game in this process, as in a test),
        // which a fresh app process would not have.
        internal static T Live<T>(T handlers) where T : Delegate
        {
            if (handlers == null)
                return null;
            Delegate kept = null;
            foreach (Delegate d in handlers.GetInvocationList())
                if (!(d.Target is UnityEngine.Object o) || o != null)
                    kept = Delegate.Combine(kept, d);
            return (T)kept;
        }
    }

    // The data folder's small text files: one "key=value" a line, both escaped.
    internal static class DataFile
    {
        internal static Dictionary<string, string> Load(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                }
            return values;
        }

        internal static void Save(string path, Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in values)
                lines.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
            File.WriteAllLines(path, lines);
        }
    }
}
