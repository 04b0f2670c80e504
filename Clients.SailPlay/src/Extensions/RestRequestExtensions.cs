/*
 * Adds query or form parameters to a RestRequest, leaving out null values and turning typed values
 * into strings. The object overload sends each value to a typed overload by its runtime type:
 * strings as they are, dates as yyyy-MM-dd, Gender as its number, and anything else as JSON.
 * Enum-keyed pairs get their parameter name from the EnumMember attribute.
 */
using Clients.SailPlay.Enums;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace Clients.SailPlay.Extensions
{
    public static class RestRequestExtensions
    {
        /// <summary>
        /// Only the calendar date is sent; the time of day and any offset are dropped.
        /// </summary>
        private const string DateStringFormat = "yyyy-MM-dd";

        /// <summary>
        /// Only null is skipped; an empty string is still added.
        /// </summary>
        public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, string value)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return value != null ? request.AddParameter(name, value) : request;
        }

        /// <summary>
        /// The pair's value is formatted by the object overload, so its runtime type decides the
        /// format.
        /// </summary>
        public static RestRequest AddParameterIfNotNull<TKey>(this RestRequest request, KeyValuePair<TKey, object> valuePair) 
            where TKey : Enum
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return request.AddParameterIfNotNull(valuePair.Key.GetParamName(), valuePair.Value);
        }

        /// <summary>
        /// Within each case, overload resolution picks the more specific typed overload (string,
        /// DateTime, DateTimeOffset, Gender), so these calls do not come back here.
        /// </summary>
        public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, object value)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            switch (value)
            {
                case null:
                    {
                        return request;
                    }
                case string valueString:
                    {
                        return request.AddParameterIfNotNull(name, valueString);
                    }
                case DateTime valueDateTime:
                    {
                        return request.AddParameterIfNotNull(name, valueDateTime);
                    }
                case DateTimeOffset valueDateTimeOffset:
                    {
                        return request.AddParameterIfNotNull(name, valueDateTimeOffset);
                    }
                case Gender enumGender:
                    {
                        return request.AddParameterIfNotNull(name, enumGender);
                    }
                default:
                    {
                        // Other types are sent as JSON text: an int 5 becomes "5", true becomes
                        // "true", and a list becomes JSON array text.
                        return request.AddParameterIfNotNull(name, JsonConvert.SerializeObject(value));
                    }
            }
        }

        /// <summary>
        /// DateTime and DateTimeOffset cannot be null, so despite the method name these two
        /// overloads always add the parameter.
        /// </summary>
        public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, DateTime value)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return request.AddParameter(name, value.ToString(DateStringFormat));
        }

        public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, DateTimeOffset value)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            return request.AddParameter(name, value.ToString(DateStringFormat));
        }

        public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, Gender value)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // None is omitted; other values are sent as their numeric enum value rather
            // than the name.
            return value == Gender.None ? request : request.AddParameter(name, ((int)value).ToString());
        }
    }
}
