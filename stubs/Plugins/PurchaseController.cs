// Stand-in for the store (in-app billing) plugin bridge: it reports an empty product list and answers
// every purchase UNPAID; a purchase is paid (with paidReceipt as its receipt) only where a test sets it.
using System;
using System.Collections.Generic;

public static class PurchaseController
{
	public static bool initialized { get; private set; }
	/// <summary>Null: purchases are not paid.</summary>
	public static string paidReceipt;

	public static void Initialize(List<string> productIds, string publicKey)
	{
		initialized = true;
	}

	/// <summary>False until Initialize; then the list goes to the callback.</summary>
	public static bool RequestProductList(Action<string> callback)
	{
		if (!initialized) return false;
		callback(string.Empty);
		return true;
	}

	/// <summary>False until Initialize; then the result goes to the callback: paid, and the receipt.</summary>
	public static bool Purchase(string productId, Action<bool, string> callback)
	{
		if (!initialized) return false;
		callback(paidReceipt != null, paidReceipt ?? string.Empty);
		return true;
	}
}
