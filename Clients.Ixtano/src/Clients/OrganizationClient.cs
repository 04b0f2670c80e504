/*
 * Fetches organizations through a cached GET, maps them to OrganizationDto values and looks one up
 * by id, either a given one or the terminal id from configuration. Every lookup reloads the list
 * via GetOrganizations. Any failure is logged as a warning and becomes an empty sequence, so a
 * lookup then returns default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Clients.Ixtano.Base;
using Clients.Ixtano.Extensions;
using Clients.Ixtano.Interfaces;
using Clients.Ixtano.Models;
using LazyCache;
using RestSharp;
using Serilog;

namespace Clients.Ixtano.Clients
{
    /// <summary>
    /// Организации
    /// </summary>
    public class OrganizationClient : BaseClient, IOrganizationClient
    {
        private readonly string _organizationId;

        public OrganizationClient(IIxtanoConfig ixtanoConfig, ILogger logger,
            IAppCache appCache = null)
            : base(ixtanoConfig.OrganizationToken, ixtanoConfig.OrganizationUrl, logger, appCache)
        {
            // The configured TerminalId serves as the organization id for the parameterless
            // GetOrganization.
            _organizationId = ixtanoConfig.TerminalId;
        }

        public IEnumerable<OrganizationDto> GetOrganizations()
        {
            try
            {
                var request = new RestRequest("/api/v1/organizations")
                {
                    Timeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds
                };
                // A one-day TimeSpan is passed to the cached call, as in the menu client.
                var responseOrganizations = RestClient.CachedExecute<OrganizationData>(request, Logger, AppCache, TimeSpan.FromDays(1));
                var organizationData = responseOrganizations?.Data;
                if (organizationData == null)
                {
                    throw new HttpRequestException(responseOrganizations.Content);
                }
                // A body with Success false returns an empty list even when the HTTP status was
                // successful.
                if (!organizationData.Success)
                {
                    return Enumerable.Empty<OrganizationDto>();
                }
                if (responseOrganizations.IsSuccessful)
                {
                    var organizationDtos = organizationData.Organizations.Select(item => new OrganizationDto(item));
                    // The HashSet collapses duplicates, judged by OrganizationDto equality.
                    return new HashSet<OrganizationDto>(organizationDtos).AsEnumerable();
                }
                else
                {
                    throw new HttpRequestException(responseOrganizations.Content);
                }
            }
            catch (Exception e)
            {
                Logger.Warning("При попытке получить данные организации из службы Ромашка, произошел сбой: {ErrorMessage}", e.Message);
                return Enumerable.Empty<OrganizationDto>();
            }
        }

        public OrganizationDto GetOrganization(string organizationId)
        {
            var organizations = GetOrganizations();
            // Ids are matched as strings with an ordinal, case-sensitive comparison against the
            // id's ToString form, so the argument must be written in exactly that form.
            return organizations.FirstOrDefault(item => item.Id.ToString() == organizationId);
        }

        public OrganizationDto GetOrganization()
        {
            return GetOrganization(_organizationId);
        }
    }
}
