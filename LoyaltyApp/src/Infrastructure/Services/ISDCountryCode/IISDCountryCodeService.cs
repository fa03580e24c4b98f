/*
 * Contract for asynchronously listing ISD country code models for a given solution, wrapped in an
 * exchange result.
 */
using MelreVio.App.Core.Exchange;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.ISDCountryCode
{
    public interface IISDCountryCodeService
    {
        Task<ExchangeResult<IList<ISDCountryCodeModel>>> GetISDCountryCodes(int solutionId);
    }
}
