// Stand-in for Soomla's store items (Soomla.Store; the Soomla SDK is not here): the currencies, currency packs,
// goods, categories and purchase types that StoreProducts declares. Each item gives, takes and counts through the
// local inventory kept by SoomlaStore; a purchase for money (PurchaseWithMarket) answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class VirtualItemNotFoundException : Exception
    {
        public VirtualItemNotFoundException(string itemId) : base("Soomla store: no item with id " + itemId) { }
    }

    public class InsufficientFundsException : Exception
    {
        public InsufficientFundsException(string itemId) : base("Soomla store: not enough balance to buy " + itemId) { }
    }

    public abstract class VirtualItem
    {
        public string Name;
        public string Description;
        public string ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }

        internal virtual int GetBalance() { return SoomlaStore.GetBalance(ItemId); }
        internal virtual void Give(int amount) { Change(amount); }
        internal virtual void Take(int amount) { Change(-amount); }

        // Keeps the new balance, then raises the balance event of the item's kind.
        protected void Change(int amountAdded)
        {
            int balance = GetBalance() + amountAdded;
            SoomlaStore.SetBalance(ItemId, balance);
            BalanceChanged(balance, amountAdded);
        }

        protected abstract void BalanceChanged(int balance, int amountAdded);
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }

        protected override void BalanceChanged(int balance, int amountAdded)
        {
            StoreEvents.OnCurrencyBalanceChanged?.Invoke(this, balance, amountAdded);
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
            purchaseType.AssociatedItem = this;
        }
    }

    // A pack has no balance of its own: giving it gives its amount of its currency.
    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }

        internal override int GetBalance() { return 0; }
        internal override void Give(int amount) { SoomlaStore.GetItem(CurrencyItemId).Give(amount * CurrencyAmount); }
        internal override void Take(int amount) { SoomlaStore.GetItem(CurrencyItemId).Take(amount * CurrencyAmount); }
        protected override void BalanceChanged(int balance, int amountAdded) { }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }

        protected override void BalanceChanged(int balance, int amountAdded)
        {
            StoreEvents.OnGoodBalanceChanged?.Invoke(this, balance, amountAdded);
        }
    }

    // Owned once and for good: its balance is 0 or 1.
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }

        internal override void Give(int amount)
        {
            if (amount > 0 && GetBalance() < 1)
                Change(1);
        }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory
    {
        public string Name;
        public List<string> GoodItemIds;

        public VirtualCategory(string name, List<string> goodItemIds)
        {
            Name = name;
            GoodItemIds = goodItemIds;
        }
    }

    public abstract class PurchaseType
    {
        public PurchasableVirtualItem AssociatedItem;
        internal abstract void Buy();
        internal abstract bool CanAfford();
    }

    // A purchase for money through the phone's market. There is no billing service here, so every purchase
    // answers unpaid: nothing is given and OnMarketPurchase is not raised (see StoreInventory.CompleteMarketPurchase).
    public class PurchaseWithMarket : PurchaseType
    {
        public string ProductId;
        public double Price;

        public PurchaseWithMarket(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }

        internal override void Buy()
        {
            Debug.Log("Soomla store: market purchase of " + AssociatedItem.ItemId + " (product " + ProductId + ", "
                + Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ") answered unpaid: nothing given");
        }

        // As in Soomla: the market decides, so a market item counts as affordable.
        internal override bool CanAfford() { return true; }
    }

    // A price in a virtual currency (or another item): pays it, then gives the item.
    public class PurchaseWithVirtualItem : PurchaseType
    {
        public string TargetItemId;
        public int Amount;

        public PurchaseWithVirtualItem(string targetItemId, int amount)
        {
            TargetItemId = targetItemId;
            Amount = amount;
        }

        internal override void Buy()
        {
            if (!CanAfford())
                throw new InsufficientFundsException(AssociatedItem.ItemId);
            SoomlaStore.GetItem(TargetItemId).Take(Amount);
            AssociatedItem.Give(1);
        }

        internal override bool CanAfford() { return SoomlaStore.GetItem(TargetItemId).GetBalance() >= Amount; }
    }
}
