// Stand-in for the app store's in-app purchases, which are not rebuilt: no product has been paid
// for and every purchase is refused. Only a test's own call to SetPaid marks a product as paid.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("garvoVo.Tests")]

namespace AppStore
{
    /// <summary>
    /// The store's answers about the products the client sells, by SKU.
    /// </summary>
    public static class Store
    {
        private static readonly HashSet<string> paid = new HashSet<string>();

        /// <summary>Whether the store holds a receipt for the product.</summary>
        public static bool HasReceipt(string sku)
        {
            return paid.Contains(sku);
        }

        /// <summary>Asks to buy the product; the purchase is refused, with the reason.</summary>
        public static void Purchase(string sku, Action<string> refused)
        {
            refused("The store is not available: " + sku + " was not bought.");
        }

        /// <summary>Marks the product as paid or unpaid, for a test.</summary>
        internal static void SetPaid(string sku, bool isPaid)
        {
            if (isPaid)
            {
                paid.Add(sku);
            }
            else
            {
                paid.Remove(sku);
            }
        }
    }
}
