/*
 * Request payloads for signing in, registering a device, signing out and unregistering; they carry
 * data only and have no behaviour of their own.
 */
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using System;

namespace LoyaltyApp.Infrastructure.Services.Models
{
    public class LoyaltyUserSignInRequestModel
    {
        public LoyaltyUserLoginSetupModel LoginSetupModel { get; set; }
        public int SolutionId { get; set; }
        public Guid? DeviceGuid { get; set; }
        public PushProviderType PushProviderType { get; set; }
        public string Locale { get; set; }
        public string Platform { get; set; }
    }
    /// <summary>
    /// Unlike the other requests, the device Guid is required here, and the user is identified by
    /// LoyaltyUserGuid instead of SolutionId.
    /// </summary>
    public class RegisterDeviceRequestModel
    {
        public Guid LoyaltyUserGuid { get; set; }
        public Guid DeviceGuid { get; set; }
        public PushProviderType PushProviderType { get; set; }
        public string Locale { get; set; }
        public string Platform { get; set; }
    }
    public class SignOutRequestModel
    {
        public int SolutionId { get; set; }
        public Guid? DeviceGuid { get; set; }
    }
    public class UnRegisterRequestModel
    {
        public int SolutionId { get; set; }
        public Guid? DeviceGuid { get; set; }
    }
}
