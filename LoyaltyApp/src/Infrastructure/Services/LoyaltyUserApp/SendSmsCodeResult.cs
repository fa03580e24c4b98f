/*
 * Extends the base execution result with the code string returned when an SMS is sent.
 */
using LoyaltyApp.Infrastructure.Services.Models;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyUserApp
{
    public class SendSmsCodeResult : ExecuteResult
    {
        public string Code { get; set; }
    }
}
