using System;
using System.Net.Http;
using System.Net.NetworkInformation;

namespace LoyaltyApp.Infrastructure.Configuration
{
    /// <summary>
    /// Where the loyalty API lives and whether it can be reached.
    /// </summary>
    public static class ExchangeSetup
    {
        /// <summary>
        /// The API root, with its trailing slash: the setting LOYALTYAPP_API_URL, or the local
        /// API on port 5080.
        /// </summary>
        public static string WeltaRioApiURL = Environment.GetEnvironmentVariable("LOYALTYAPP_API_URL") ?? "http://127.0.0.1:5080/";

        private static readonly HttpClient _HealthClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        /// <summary>
        /// Asks the API's health address and waits for the answer. With no answer, a device
        /// without a network gives InternetConnectionMising, otherwise ServerNotReachable.
        /// </summary>
        public static ServerState GetNetworkAndServerState()
        {
            try
            {
                using (var response = _HealthClient.GetAsync(WeltaRioApiURL + "health").GetAwaiter().GetResult())
                    if (response.IsSuccessStatusCode)
                        return ServerState.OK;
            }
            catch (Exception)
            {
            }

            return NetworkInterface.GetIsNetworkAvailable() ? ServerState.ServerNotReachable : ServerState.InternetConnectionMising;
        }
    }
}
