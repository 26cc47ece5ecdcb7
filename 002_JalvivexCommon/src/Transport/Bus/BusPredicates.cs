/*
 * Header tests and lookups that serve as bus filters. Most go through GetHeader, which yields a
 * value only when the named header exists with exactly one value. A missing, null or multi-valued
 * header yields null, so the equality tests fail for any non-null expected value. The regex
 * variants read the first value directly instead.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalvivex.Config.Enums;

namespace Jalvivex.Common.Transport.Bus
{   
    public static class BusPredicates
    {
        private static string GetHeader(string name, IDictionary<string, string[]> headers)
        {
            if (headers == null || !headers.TryGetValue(name, out var header) || header.Length != 1)
                return null;

            return header[0];
        } 

        private static bool HeaderEquals(string name, string value, IDictionary<string, string[]> headers)
        {            
            // Ordinal string equality; if value is null, a missing or multi-valued header also
            // counts as equal.
            return value == GetHeader(name, headers);
        }

        public static bool IsFromOneOf(this IDictionary<string, string[]> headers, string originator)
        {
            var from = GetHeader("from", headers);
            // A prefix test, so originator "auth." accepts from "auth.bob"; a null result from
            // GetHeader is rejected first.
            return from != null && from.StartsWith(originator);
        }

        public static bool IsFrom(this IDictionary<string, string[]> headers, string originator)
        {
            return HeaderEquals("from", originator, headers);
        }
       
        public static bool IsTo(this IDictionary<string, string[]> headers, string recipient)
        {            
            return HeaderEquals("to", recipient, headers);
        }

        public static bool IsMarket(this IDictionary<string, string[]> headers, MajorMarkets market)
        {
            // The market is compared by its integer value as text, so the header must carry the
            // number rather than the enum name.
            return HeaderEquals("market", ((int)market).ToString(), headers);
        }

        public static bool IsTrader(this IDictionary<string, string[]> headers, string trader)
        {
            return HeaderEquals("trader", trader, headers);
        }

        private static bool Matches(string name, string pattern, IDictionary<string, string[]> headers)
        {
            // The match is case-insensitive and unanchored, so a pattern such as "auth.*" matches
            // a value containing "auth" anywhere; a new Regex is built on each call.
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            // Reads only the first value, so extra values are ignored here although GetHeader
            // would reject such a header.
            return headers != null && headers.ContainsKey(name) && regex.Match(headers[name][0]).Success;
        }

        public static bool FromMatches(string pattern, IDictionary<string, string[]> headers)
        {
            return Matches("from", pattern, headers);
        }

        public static bool ToMatches(string pattern, IDictionary<string, string[]> headers)
        {
            return Matches("to", pattern, headers);
        }

        public static string From(this IDictionary<string, string[]> uplinkHeaders)
        {
            return GetHeader("from", uplinkHeaders);
        }

        public static string To(this IDictionary<string, string[]> to)
        {
            return GetHeader("to", to);
        }
    }    
}
