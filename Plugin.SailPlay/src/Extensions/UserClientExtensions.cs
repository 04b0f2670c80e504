/*
 * Marks the start and end of a check-in for a phone with the SailPlay custom variable "check-in
 * start". Start stores the current UTC time in round-trip "O" format. Stop overwrites it with an
 * empty string.
 */
using System;
using System.Globalization;
using Clients.SailPlay.Interfaces;

namespace Plugin.SailPlay.App.Extensions
{
    public static class UserClientExtensions
    {
        private const string CheckinStartKey = "check-in start";

        public static void CheckinStart(this IUserClient userClient, string phone)
        {
            userClient.AddCustomVar(
                phone,
                CheckinStartKey,
                DateTimeOffset.UtcNow.ToString("O", CultureInfo.InvariantCulture));
        }

        public static void CheckinStop(this IUserClient userClient, string phone)
        {
            userClient.AddCustomVar(
                phone,
                CheckinStartKey,
                string.Empty);
        }
    }
}
