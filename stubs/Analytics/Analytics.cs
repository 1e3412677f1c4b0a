// Stand-in for Unity Analytics (no analytics service is reachable here): the calls are recorded in memory.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        // one entry per Transaction call: product id, amount, currency, receipt data, signature
        public static readonly List<object[]> Transactions = new List<object[]>();

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            Transactions.Add(new object[] { productId, amount, currency, receiptPurchaseData, signature });
            return AnalyticsResult.Ok;
        }
    }
}
