/*
 * Reads and saves the players on one lane of a reservation through the exchange service. Both
 * calls use the same path, "local/{department
 * guid}/v1/reservations/{reservationId}/{laneId}/players". GetPlayerList reads it with GET and
 * SavePlayers writes it with POST. The session must already have a selected department before
 * either call.
 */
using MelreVio.App.Core.Exchange;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.Booking
{
    public class PlayerService : IPlayerService
    {
        protected Session.ISessionData _SessionData { get; set; }
        protected IExchangeService _ExchangeService { get; set; }

        /// <summary>
        /// The path is rebuilt on every call, so a department switch in the session applies to the
        /// next request. A null Department or SelectedDepartment throws before any request is sent.
        /// </summary>
        private string GetBaseResource()
        {
            return $"local/{_SessionData.Department.SelectedDepartment.Guid}/v1/reservations";
        }

        public PlayerService(Session.ISessionData sessionData, IWeltaRioExchangeService exchangeService)
        {
            _SessionData = sessionData;
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<PlayersResponse>> GetPlayerList(int reservationId, int laneId)
        {
            return await _ExchangeService.Get<PlayersResponse>(GetBaseResource() + $"/{reservationId}/{laneId}/players");
        }

        public async Task<ExchangeResult> SavePlayers(int reservationId, int laneId, List<Player> players)
        {
            // The list is wrapped so that it is sent under a Players property. For example,
            // reservation 12 and lane 3 post to ".../reservations/12/3/players".
            var requestModel = new PlayersRequest() { Players = players };
            return await _ExchangeService.Post<ExchangeResult>(GetBaseResource() + $"/{reservationId}/{laneId}/players", requestModel);
        }
    }

    public class PlayersResponse
    {
        public List<Player> Players { get; set; }
    }

    public class PlayersRequest
    {
        public List<Player> Players { get; set; }
    }

    public class Player
    {
        public int Id { get; set; }
        public int LaneId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool Bumpers { get; set; }
        public int SortOrder { get; set; }
    }
}
