/*
 * Checks MenuItemsClient and OrganizationClient against the host's ixtano/ route. A local config
 * builder lets the menu and organization tokens be given the right way round and then swapped.
 * With the right tokens the menu lists three items, a product read by id returns its Ikpu, and a
 * list lookup drops the unknown id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.Ixtano.Clients;
using Clients.Ixtano.Models;
using Services;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class IxtanoClientTests
    {
        /// <summary>
        /// This is the product id the host knows, so GetProducts keeps it and drops the random Guid
        /// passed with it.
        /// </summary>
        private static readonly Guid MangoShake = Guid.Parse("d0000000-0000-0000-0000-000000000001");

        [Fact]
        public void MenuAndOrganisationComeWithTheirOwnTokens()
        {
            using var host = ServicesHost.Start();
            IxtanoConfig Config(string menuToken, string organizationToken) => new IxtanoConfig
            {
                MenuUrl = host.BaseUrl + "ixtano/", MenuToken = menuToken,
                OrganizationUrl = host.BaseUrl + "ixtano/", OrganizationToken = organizationToken,
                TerminalId = "5e2f6c20-0000-4000-8000-000000000001"
            };
            var config = Config("ixtano-menu-token", "ixtano-organization-token");
            var menu = new MenuItemsClient(config, Serilog.Core.Logger.None);

            Assert.Equal(3, menu.GetMenuItems().Count());
            Assert.Equal("10202001001000000", menu.GetProduct(MangoShake).Ikpu);
            Assert.Single(menu.GetProducts(new List<Guid> { MangoShake, Guid.NewGuid() }));
            Assert.Equal("301234567", new OrganizationClient(config, Serilog.Core.Logger.None).GetOrganization().Inn);

            // Each service takes only its own token; a refused request gives an empty result.
            var swapped = Config("ixtano-organization-token", "ixtano-menu-token");
            Assert.Empty(new MenuItemsClient(swapped, Serilog.Core.Logger.None).GetMenuItems());
            Assert.Null(new OrganizationClient(swapped, Serilog.Core.Logger.None).GetOrganization());
        }
    }
}
