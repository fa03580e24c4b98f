/*
 * Reads and saves the player list of one lane within a reservation, with both calls keyed by
 * reservation id and lane id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;


namespace LoyaltyApp.Infrastructure.Services.Booking
{
    public interface IPlayerService
    {
        Task<ExchangeResult<PlayersResponse>> GetPlayerList(int reservationId, int laneId);
        Task<ExchangeResult> SavePlayers(int reservationId, int laneId, List<Player> players);
    }
}
