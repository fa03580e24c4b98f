using Newtonsoft.Json;

namespace LoyaltyApp.Infrastructure.Helpers
{
    public static class CompareHelper
    {
        /// <summary>
        /// Value equality of two server models, by comparing their JSON forms.
        /// </summary>
        public static bool Compare<T>(T a, T b)
        {
            return JsonConvert.SerializeObject(a) == JsonConvert.SerializeObject(b);
        }
    }
}
