namespace LoyaltyApp.Infrastructure.Services
{
    /// <summary>
    /// The exchange with the loyalty API that every service is given.
    /// </summary>
    public interface IWeltaRioExchangeService : ITokenExchangeService
    {
    }
}
