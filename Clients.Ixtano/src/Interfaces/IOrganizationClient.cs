/*
 * Contract for listing organizations and finding one, either by a given id or with no argument.
 */
using System.Collections.Generic;
using Clients.Ixtano.Models;

namespace Clients.Ixtano.Interfaces
{
    public interface IOrganizationClient
    {
        IEnumerable<OrganizationDto> GetOrganizations();

        OrganizationDto GetOrganization(string organizationId);

        OrganizationDto GetOrganization();
    }
}
