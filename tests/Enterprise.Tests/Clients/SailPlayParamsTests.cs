/*
 * Checks that GetParamName maps the SailPlay parameter enums to wire names, and that
 * AddParameterIfNotNull uses those names when it fills a RestRequest. The first test finds the
 * enums by reflection in UserIdParam's namespace, expects seven, and requires every member to have
 * a non-empty name. Alias members must share one name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Params;
using RestSharp;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class SailPlayParamsTests
    {
        [Fact]
        public void EveryParamMemberHasAWireNameAndAliasesShareOne()
        {
            // Adding an enum to this namespace changes the expected count of 7, and each of its
            // members then needs a wire name.
            var enums = typeof(UserIdParam).Assembly.GetTypes().Where(t => t.IsEnum && t.Namespace == typeof(UserIdParam).Namespace).ToList();
            Assert.Equal(7, enums.Count);
            foreach (var value in enums.SelectMany(t => Enum.GetValues(t).Cast<Enum>()))
                Assert.False(string.IsNullOrEmpty(value.GetParamName()), value.ToString());
            Assert.Equal("user_phone", UserIdParam.UserPhone.GetParamName());
            Assert.Equal("user_phone", UserIdParam.Phone.GetParamName());
            Assert.Equal(new[] { "card" }, new Enum[] { UserIdParam.Card, UserIdParam.CardNumber, UserIdParam.PhoneOrCard }.Select(v => v.GetParamName()).Distinct());
        }

        [Fact]
        public void RequestFromParamsCarriesWireNamesAndOmitsGenderNone()
        {
            var request = new RestRequest();
            var update = new Dictionary<UpdateUserParam, object>
            {
                { UpdateUserParam.BirthDate, "1990-01-02" }, { UpdateUserParam.Lastname, "L" }, { UpdateUserParam.Sex, Gender.Female }
            };
            foreach (var param in update) request.AddParameterIfNotNull(param);
            request.AddParameterIfNotNull(new KeyValuePair<CalcParam, object>(CalcParam.Verbose, 1));
            // Gender.None is left out, so the expected string has no sex_unset entry, while Female
            // is sent as 2.
            request.AddParameterIfNotNull("sex_unset", Gender.None);

            Assert.Equal("birth_date=1990-01-02 last_name=L sex=2 verbose=1",
                string.Join(" ", request.Parameters.Select(p => $"{p.Name}={p.Value}")));
        }
    }
}
