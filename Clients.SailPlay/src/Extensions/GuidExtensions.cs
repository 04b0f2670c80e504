/*
 * Derives a non-negative int from a Guid's hash code, so different Guids can collide.
 */
using System;

namespace Clients.SailPlay.Extensions
{
    public static class GuidExtensions
    {
        public static int ToInt32(this Guid value)
        {
            return Math.Abs(value.GetHashCode());
        }
    }
}
