// Stand-in for the store (in-app billing) plugin bridge: it registers the product ids it is given and
// answers every purchase UNPAID. The product list it reports (productList) is empty and a purchase is
// paid (with paidReceipt as its receipt) only where a test sets them.
using System;
using System.Collections.Generic;

public static class PurchaseController
{
	public static bool initialized { get; private set; }
	static readonly List<string> productIds = new List<string>();
	/// <summary>The store's product list as JSON (product id to price and name); empty: the store gave none.</summary>
	public static string productList = string.Empty;
	/// <summary>Null: purchases are not paid.</summary>
	public static string paidReceipt;

	public static void Initialize(List<string> productIds, string publicKey)
	{
		PurchaseController.productIds.AddRange(productIds);
		initialized = true;
	}

	/// <summary>False until Initialize; then the list goes to the callback.</summary>
	public static bool RequestProductList(Action<string> callback)
	{
		if (!initialized) return false;
		callback(productList);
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
