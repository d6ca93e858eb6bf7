namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The result of a faked in app purchase.
    /// </summary>
    public interface IInAppPurchaseResult
    {
        /// <summary>
        /// Gets the product ID for the In App Purchase.
        /// </summary>
        /// <value>The product ID.</value>
        string ProductId { get; }


        /// <summary>
        /// Indicates that the client has finished processing itself for a purchase.
        /// </summary>
        void FinishPurchase();
    }
}
