/*
 * Contract for listing the account's POS entries and creating a new one by name.
 */
using System.Collections.Generic;
using Clients.ZendeNix.Models;

namespace Clients.ZendeNix.Pos
{
    public interface IPosClient
    {
        List<PosResponse> GetPosList();
        PosResponse CreatePos(string posName);
    }
}
