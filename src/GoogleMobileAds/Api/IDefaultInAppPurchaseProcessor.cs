namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An in-app purchase handler to be processed by the consumer.
    /// </summary>
    public interface IDefaultInAppPurchaseProcessor
    {
        /// <summary>
        /// Processes a completed purchase.
        /// </summary>
        /// <param name="result">Result.</param>
        void ProcessCompletedInAppPurchase(IInAppPurchaseResult result);

        /// <summary>
        /// Determines whether a sku is requesting a purchase that the client is willing to consider valid.
        /// </summary>
        /// <returns><c>true</c> if this instance is valid purchase the specified sku; otherwise, <c>false</c>.</returns>
        /// <param name="sku">SKU.</param>
        /// Validate in the receipt
        bool IsValidPurchase(string sku);

        /// <summary>
        /// Android public key for receipt validation
        /// </summary>
        string AndroidPublicKey { get; }
    }
}
