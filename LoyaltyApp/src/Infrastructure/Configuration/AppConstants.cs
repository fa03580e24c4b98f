namespace LoyaltyApp.Infrastructure.Configuration
{
    public static class AppConstants
    {
        /// <summary>
        /// The venue's app setup, asked from the API at start.
        /// </summary>
        public const string LoyaltyAppGuid = "6f1c2a0e-4b7d-4c3e-9a51-2d8e7b3c9f10";

        public const string NotificationChannelName = "loyaltyapp_notifications";
        public const string NotificationHubName = "loyaltyapp";
        public const string ListenConnectionString = "Endpoint=sb://127.0.0.1/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=";

        /// <summary>
        /// Data-only templates: FirebaseService reads title and message, the push service
        /// notificationmessagetypeid, the item messages Guid.
        /// </summary>
        public const string FCMTemplateBodySimple = "{\"data\":{\"title\":\"$(title)\",\"message\":\"$(message)\"}}";
        public const string FCMTemplateBodyWithType = "{\"data\":{\"title\":\"$(title)\",\"message\":\"$(message)\",\"notificationmessagetypeid\":\"$(notificationmessagetypeid)\"}}";
        public const string FCMTemplateBodyWithGuid = "{\"data\":{\"title\":\"$(title)\",\"message\":\"$(message)\",\"notificationmessagetypeid\":\"$(notificationmessagetypeid)\",\"Guid\":\"$(Guid)\"}}";

        public const string DebugTag = "LoyaltyApp";
    }
}
