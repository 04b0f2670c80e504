using System;
using Clients.MtsPremium.Models;
using RestSharp;

namespace Clients.MtsPremium.Interfaces
{
    public interface IPremiumClient
    {
        /// <summary>
        /// Status of the guest's premium card behind a bonus link id.
        /// </summary>
        RestResponse<PremiumStatusResponse> GetPremiumStatus(Guid linkId);

        /// <summary>
        /// Records the closed order in the guest's history at this location.
        /// </summary>
        RestResponse SetHistoryItem(Guid premiumCardId, string locationId, Guid orderId, DateTime closeTime, Preference[] preferences);

        RestResponse<LocationData> GetLocationData(string locationId);
    }
}
