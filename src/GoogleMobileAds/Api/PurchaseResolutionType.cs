namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The enum value used to determine the resolution of In App Purchases.
    /// </summary>
    public enum PurchaseResolutionType
    {
        /// <summary>
        /// In App Purchase had a verification/network failure or the user end up with no purchase.
        /// </summary>
        Failure,

        /// <summary>
        /// In App Purchase will be processed by the client and will be verified.
        /// </summary>
        Success,

        /// <summary>
        /// User failed to confirm the purchase on the payment provider UI.
        /// </summary>
        Cancelled,

        /// <summary>
        /// In App Purchase was not identifiable by the client is it sees it as a product it does not know how to process.
        /// </summary>
        InvalidProduct,
    }
}
