/*
 * Exchange service that also holds a sign-in state, which SignOut clears.
 */
using MelreVio.App.Core.Exchange;

namespace MelreVio.App.Core.Exchange
{
    public interface IFormsAuthenticationExchangeService : IExchangeService
    {
        void SignOut();
    }
}
