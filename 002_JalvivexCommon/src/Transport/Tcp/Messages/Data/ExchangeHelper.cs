/*
 * Translates Exchange enum values into the string codes used in messages, with two lookups:
 * EncodeID covers a small set of members and EncodeMMID a wider one. Both return the enum member's
 * own name for any value they do not list, so neither returns null, and a newly added enum member
 * yields its name until a case is written for it.
 */
using System;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    public static class ExchangeHelper
    {
        /// <summary>
        /// Only seven members get a distinct code here. Every other member, including the ones
        /// EncodeMMID maps, comes back as ex.ToString(), so Exchange.N yields "N" from this method.
        /// </summary>
        public static String EncodeID(Exchange ex)
        {
            switch (ex)
            {
                case Exchange.EA:
                    return "ARB";
                case Exchange.EB:
                    return "BAB";
                case Exchange.EDA:
                    return "EAB";
                case Exchange.EDX:
                    return "EXB";
                case Exchange.OB:
                    return "NYB";
                case Exchange.Q:
                    return "NSDQ";
                case Exchange.I:
                    return "ISB";
                default:
                    return ex.ToString();
            }
        }
        /// <summary>
        /// Covers more members than EncodeID, and its last seven cases give the same codes EncodeID
        /// gives, so the two methods agree on those members. Changing a code in only one method
        /// makes them disagree.
        /// </summary>
        public static String EncodeMMID(Exchange ex)
        {
            switch (ex)
            {
                case Exchange.BT:
                    return "BATS";
                case Exchange.BY:
                    return "BYX";
                case Exchange.B:
                    return "NQBX";
                case Exchange.DA:
                    return "EDGA";
                case Exchange.DX:
                    return "EDGX";
                case Exchange.N:
                    return "NYSE";
                // Two members share one code here and again for A/AO below, so a code cannot be
                // mapped back to a single member.
                case Exchange.PA:
                case Exchange.PO:
                    return "PACX";
                case Exchange.C:
                    return "NSX";
                case Exchange.C2:
                    return "CBOE_C2";
                case Exchange.X:
                    return "NQPX";
                case Exchange.W:
                    return "CBOE";
                case Exchange.MW:
                    return "CHX";
                case Exchange.A:
                case Exchange.AO:
                    return "AMEX";
                case Exchange.EI:
                    return "NASD";
                case Exchange.XO:
                    return "PHLX";
                case Exchange.BO:
                    return "BOX";
                case Exchange.Y:
                    return "ISE";
                case Exchange.EA:
                    return "ARB";
                case Exchange.EB:
                    return "BAB";
                case Exchange.EDA:
                    return "EAB";
                case Exchange.EDX:
                    return "EXB";
                case Exchange.OB:
                    return "NYB";
                case Exchange.Q:
                    return "NSDQ";
                case Exchange.I:
                    return "ISB";
                // Same fallback as EncodeID: unlisted members return their enum name.
                default:
                    return ex.ToString();
            }
        }
    }
}
