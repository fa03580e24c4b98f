// Stand-in for the Google Analytics (Android.Gms.Analytics) binding: trackers build Measurement
// Protocol hits and write each one, with its dimensions, to the log instead of sending it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Gms.Analytics
{
    public sealed class GoogleAnalytics
    {
        static readonly GoogleAnalytics _Instance = new GoogleAnalytics();

        /// <summary>
        /// The context is ignored here, while the Android library uses it to set itself up. Both
        /// hand back one shared instance.
        /// </summary>
        public static GoogleAnalytics GetInstance(Context context) => _Instance;

        /// <summary>
        /// Hits go to the log as they are sent, so there is no batch to dispatch.
        /// </summary>
        public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds)
        {
        }

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    /// <summary>
    /// Keeps the parameters set on it and adds them to every hit it sends.
    /// </summary>
    public sealed class Tracker
    {
        readonly Dictionary<string, string> _Params = new Dictionary<string, string>();

        internal Tracker(string trackingId)
        {
            _Params["&tid"] = trackingId;
        }

        public void EnableAdvertisingIdCollection(bool enabled) => Set("&ate", enabled ? "1" : "0");

        public void SetScreenName(string screenName) => Set("&cd", screenName);

        public void Set(string key, string value)
        {
            lock (_Params)
                _Params[key] = value;
        }

        public void Send(IDictionary<string, string> hit)
        {
            lock (_Params)
            {
                var all = new Dictionary<string, string>(_Params);
                foreach (var param in hit)
                    all[param.Key] = param.Value;
                Log.Info("GAv4", "Hit: " + string.Join(", ", all.Select(p => p.Key + "=" + p.Value)));
            }
        }
    }

    public class HitBuilders
    {
        public class HitBuilder
        {
            internal readonly Dictionary<string, string> _Params = new Dictionary<string, string>();
            int _Products;

            public HitBuilder SetCustomDimension(int index, string dimension)
            {
                _Params["&cd" + index] = dimension;
                return this;
            }

            public HitBuilder AddProduct(Ecommerce.Product product)
            {
                _Products++;
                foreach (var param in product._Params)
                    _Params["&pr" + _Products + param.Key] = param.Value;
                return this;
            }

            public HitBuilder SetProductAction(Ecommerce.ProductAction action)
            {
                foreach (var param in action._Params)
                    _Params[param.Key] = param.Value;
                return this;
            }

            public IDictionary<string, string> Build() => new Dictionary<string, string>(_Params);
        }

        public class EventBuilder : HitBuilder
        {
            public EventBuilder()
            {
                _Params["&t"] = "event";
            }

            public EventBuilder SetCategory(string category) { _Params["&ec"] = category; return this; }

            public EventBuilder SetAction(string action) { _Params["&ea"] = action; return this; }

            public EventBuilder SetLabel(string label) { _Params["&el"] = label; return this; }
        }

        public class ScreenViewBuilder : HitBuilder
        {
            public ScreenViewBuilder()
            {
                _Params["&t"] = "screenview";
            }
        }
    }
}

namespace Android.Gms.Analytics.Ecommerce
{
    public class Product
    {
        internal readonly Dictionary<string, string> _Params = new Dictionary<string, string>();

        public Product SetName(string name) => Put("nm", name);

        public Product SetCategory(string category) => Put("ca", category);

        public Product SetPrice(double price) => Put("pr", price.ToString(CultureInfo.InvariantCulture));

        public Product SetCouponCode(string couponCode) => Put("cc", couponCode);

        public Product SetQuantity(int quantity) => Put("qt", quantity.ToString(CultureInfo.InvariantCulture));

        Product Put(string key, string value)
        {
            _Params[key] = value;
            return this;
        }
    }

    public class ProductAction
    {
        internal readonly Dictionary<string, string> _Params = new Dictionary<string, string>();

        public ProductAction(string action)
        {
            _Params["&pa"] = action;
        }

        public ProductAction SetTransactionId(string transactionId) => Put("&ti", transactionId);

        public ProductAction SetTransactionRevenue(double revenue) => Put("&tr", revenue.ToString(CultureInfo.InvariantCulture));

        public ProductAction SetTransactionCouponCode(string couponCode) => Put("&tcc", couponCode);

        ProductAction Put(string key, string value)
        {
            _Params[key] = value;
            return this;
        }
    }
}
