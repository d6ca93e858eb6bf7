namespace GoogleMobileAds.Api
{
    /// <summary>
    /// In-app purchase metadata passed to the in-app purchase handler.
    /// </summary>
    public interface ICustomInAppPurchase
    {
        /// <summary>
        /// Gets the product ID for this in-app purchase.
        /// </summary>
        /// <value>The product SKU.</value>
        string ProductId { get; }

        /// <summary>
        /// Records the resolution.
        /// </summary>
        /// <param name="resolution">Resolution.</param>
        void RecordResolution(
            PurchaseResolutionType resolution);
    }
}
