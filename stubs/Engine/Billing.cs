// Stands in for the app store's in-app billing; a plain stand-in: every purchase answers unpaid unless a test called SetPaidForTest(true).
using System;
using System.Collections.Generic;

namespace Billing
{
    public static class Store
    {
        static bool paid;

        // Skus asked for, in order.
        public static List<string> Asked = new List<string>();

        public static void SetPaidForTest(bool isPaid) { paid = isPaid; }

        public static void Purchase(string sku, Action<string, bool> onResult)
        {
            Asked.Add(sku);
            onResult(sku, paid);
        }
    }
}
