using MelreVio.App.Core.Exchange;

namespace LoyaltyApp.Infrastructure.Services
{
    /// <summary>
    /// An exchange that carries the loyalty access token.
    /// </summary>
    public interface ITokenExchangeService : IExchangeService
    {
    }
}
