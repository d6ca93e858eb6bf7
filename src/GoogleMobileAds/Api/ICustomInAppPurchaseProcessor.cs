namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An in-app purchase handler to be processed by the consumer.
    /// </summary>    
    public interface ICustomInAppPurchaseProcessor
    {
        /// <summary>
        /// Processes an in-app purchase.
        /// </summary>
        /// <param name="purchase">The in-app purchase that needs to be processed.</param>        
        void ProcessInAppPurchase(ICustomInAppPurchase purchase);
    }
}
