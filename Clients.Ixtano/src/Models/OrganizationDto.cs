using System;

namespace Clients.Ixtano.Models;

public sealed class OrganizationDto
{
    public Guid Id { get; set; }
    public string Inn { get; set; }
    public string Name { get; set; }

    public OrganizationDto(Organization item)
    {
        Id = item.Id;
        Inn = item.Inn;
        Name = item.Name;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as OrganizationDto);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Id, Inn, Name);
    }

    private bool Equals(OrganizationDto that)
    {
        return that != null &&
               Equals(Id, that.Id) &&
               Inn == that.Inn &&
               Name == that.Name;
    }
}
