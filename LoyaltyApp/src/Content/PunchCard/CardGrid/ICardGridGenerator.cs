/*
 * Contract for building a Xamarin.Forms Grid from a punch card and a row configuration, with a
 * gift flag that defaults to false.
 */
using Xamarin.Forms;
using LoyaltyApp.Infrastructure.Services.PunchCard;

namespace LoyaltyApp.Content.PunchCard.CardGrid
{
    public interface ICardGridGenerator
    {
        Grid GenerateGrid(LoyaltyAppPunchCardModel punchCard, GridRowConfig gridRowConfig, bool isGiftEnabled = false);
    }
}
