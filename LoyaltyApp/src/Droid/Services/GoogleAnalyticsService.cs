/*
 * Sends analytics hits to Google Analytics through a single static Tracker. Initialize must run
 * first: it creates the tracker and sets IsEnabled only when the session's AppData has a non-empty
 * tracking id; until then every Log and SetUser call does nothing. Custom dimensions are kept in a
 * per-instance map that can be filled even before Initialize, and every event, transaction and
 * screen-view hit attaches all of them.
 */
using Android.App;
using Android.Gms.Analytics;
using LoyaltyApp.Infrastructure.Analytics;
using LoyaltyApp.Infrastructure.Session;
using System.Collections.Generic;
using TinyIoC;

namespace LoyaltyApp.Droid.Services
{
    public class GoogleAnalyticsService : IAnalyticsService
    {
        private Dictionary<int, string> CustomDimensions = new Dictionary<int, string>();

        /// <summary>
        /// Static, so every instance shares one tracker, and the most recent Initialize that finds
        /// a tracking id replaces it.
        /// </summary>
        private static Tracker GATracker;
        private static GoogleAnalytics GAInstance;
        public bool IsEnabled { get; private set; }

        public void Initialize()
        {
            ISessionData sessionData = TinyIoCContainer.Current.Resolve<ISessionData>();

            if (!string.IsNullOrEmpty(sessionData.AppData.GATrackingId)) {

                GAInstance = GoogleAnalytics.GetInstance(Application.Context);
                // Queued hits are dispatched every 10 seconds instead of immediately.
                GAInstance.SetLocalDispatchPeriod(10);

                GATracker = GAInstance.NewTracker(sessionData.AppData.GATrackingId);
                GATracker.EnableAdvertisingIdCollection(true);
                IsEnabled = true;
            }
        }

        public void LogEvent(string name, string category, string eventName, string eventData)
        {
            if (IsEnabled) {

                var eventBuilder = new HitBuilders.EventBuilder();
                eventBuilder.SetCategory(category);
                eventBuilder.SetAction(name);
                // The name parameter goes to the action and eventName to the label; eventData is
                // not sent.
                eventBuilder.SetLabel(eventName);

                foreach (var item in CustomDimensions)
                    eventBuilder.SetCustomDimension(item.Key, item.Value);

                GATracker.Send(eventBuilder.Build());
            }
        }

        public void LogTransaction(string transactionID, string name, string category, double price, double quantity, string couponCode, string currencyCode)
        {
            if (IsEnabled) {

                Android.Gms.Analytics.Ecommerce.Product product = new Android.Gms.Analytics.Ecommerce.Product()
                    .SetName(name)
                    .SetCategory(category)
                    .SetPrice(price)
                    .SetCouponCode(couponCode)
                    .SetQuantity((int)quantity);


                // Revenue is price times the unrounded quantity: price 2.5 and quantity 3 give
                // 7.5, while the (int) cast above turns a quantity of 2.5 into 2 on the product.
                Android.Gms.Analytics.Ecommerce.ProductAction action = new Android.Gms.Analytics.Ecommerce.ProductAction("purchase")
                    .SetTransactionId(transactionID)
                    .SetTransactionRevenue(price * quantity)
                    .SetTransactionCouponCode(couponCode);


                HitBuilders.HitBuilder builder = new HitBuilders.ScreenViewBuilder()
                .AddProduct(product)
                .SetProductAction(action);

                foreach (var item in CustomDimensions)
                    builder.SetCustomDimension(item.Key, item.Value);


                // The screen name and the "&cu" currency are stored on the shared tracker, so they
                // also apply to later hits until they are set again.
                GATracker.SetScreenName("transaction");

                //If localized Currency Name/Code is used, it must be set separately
                if (currencyCode != null)
                    GATracker.Set("&cu", currencyCode);

                GATracker.Send(builder.Build());
            }
        }

        public void LogViewDisplayed(string name)
        {
            if (IsEnabled) {
                GATracker.SetScreenName(name);
                var viewBuilder = new HitBuilders.ScreenViewBuilder();

                foreach (var item in CustomDimensions)
                    viewBuilder.SetCustomDimension(item.Key, item.Value);

                GATracker.Send(viewBuilder.Build());
            }
        }

        public void SetUser(string identifier)
        {
            if (IsEnabled) {
                // "&uid" is a tracker-level field, so the user id rides on every hit sent
                // afterwards.
                GATracker.Set("&uid", identifier);                
            }
        }

        public void SetCustomDimension(int key, string value)
        {
            // A repeated key replaces the earlier value; dimensions are never removed, so each one
            // stays on all later hits.
            if (CustomDimensions.ContainsKey(key))
                CustomDimensions[key] = value;
            else
                CustomDimensions.Add(key, value);
        }
    }
}
