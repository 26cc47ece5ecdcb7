/*
 * Keeps named fees in one string-to-double map, which is the only serialized protobuf field: the
 * default exchange fee under ExchangeKey, the default ECN fee under EcnKey, and per-ECN fees under
 * their own names. The nullable properties add, replace or remove those entries, and Sum totals
 * them. Equality compares the maps entry by entry, and the hash is built from entries sorted by
 * key, so insertion order affects neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalvivex.Common.Utils.Extensions;
using Newtonsoft.Json;
using ProtoBuf;

namespace Jalvivex.Common.Transport.Tcp.Messages.Data
{
    [ProtoContract]
    public class DraftExchangeFees: IEquatable<DraftExchangeFees>
    {
        private const string ExchangeKey = "Exchange";
        private const string EcnKey = "ECN";

        [ProtoMember(1)]
        private readonly Dictionary<string, double> _fees;
        
        public DraftExchangeFees()
        {
            _fees = new Dictionary<string, double>();
        }

        public DraftExchangeFees(IEnumerable<KeyValuePair<string, double>> fees)
        {
            // ToDictionary throws on a duplicate or null key, so the input must name each fee
            // once.
            _fees = fees.ToDictionary(p => p.Key, p => p.Value);
        }

        /// <summary>
        /// Adds every entry, per-ECN fees included; for example, Exchange 0.5 plus ECN 0.25 gives
        /// 0.75, and an empty map gives 0.
        /// </summary>
        public double Sum
        {
            get
            {
                if (!_fees.Any())
                {
                    return 0;
                }
                
                return _fees.Values.Sum();
            }
        }

        public double? DefaultExchangeFee
        {
            get
            {
                return _fees.TryGetValue(ExchangeKey, out var fee)
                    ? new double?(fee)
                    : null;
            }
            set
            {
                // Assigning null deletes the entry so the getter reports null again; removing a
                // key that is not there does nothing.
                if (!value.HasValue)
                {
                    _fees.Remove(ExchangeKey);
                    return;
                }
                
                _fees[ExchangeKey] = value.Value;
            }
        }
        
        public virtual double? DefaultEcnFee
        {
            get
            {
                return FindEcnFee(EcnKey);
            }
            set
            {
                // The null path removes the entry directly and does not pass through the virtual
                // SetEcnFee, unlike the set path.
                if (!value.HasValue)
                {
                    _fees.Remove(EcnKey);
                    return;
                }
                
                SetEcnFee(EcnKey, value.Value);
            }
        }
        
        public virtual void SetEcnFee(string ecn, double fee)
        {
            _fees[ecn] = fee;
        }

        public double? FindEcnFee(string ecn)
        {
            return _fees.TryGetValue(ecn, out var fee) ? fee : new double?();
        }


        public override string ToString()
        {
            return JsonConvert.SerializeObject(_fees);
        }

        /// <summary>
        /// Returns a copy, so callers cannot change this object's fees through it.
        /// </summary>
        public Dictionary<string, double> GetAll()
        {
            return new Dictionary<string, double>(_fees);
        }
        
        private static bool Equals(DraftExchangeFees x, DraftExchangeFees y)
        {
            if (x == null)
            {
                return y == null;
            }
            
            if (y == null)
            {
                return false;
            }

            var one = x.GetAll();
            var two = y.GetAll();
            // Different entry counts settle inequality before any per-key comparison.
            if (one.Count != two.Count)
            {
                return false;
            }

            foreach (var (left, right) in one.LeftJoinTuples(
                two, 
                l => l.Key, 
                r => r.Key))
            {
                var pair = default(KeyValuePair<string, double>);
                // A right side equal to the default pair, with a null key and a zero value, makes
                // the method return false.
                if (pair.Equals(right))
                {
                    return false;
                }

                // double.Epsilon is the smallest positive double, so two values count as equal
                // only if they are equal or differ by that tiny amount.
                if (Math.Abs(left.Value - right.Value) > double.Epsilon)
                {
                    return false;
                }
            }

            return true;
        }
        
        private static int GetHashCode(DraftExchangeFees obj)
        {
            var sb = new StringBuilder();
            // Sorting by key makes the text, and so the hash, independent of insertion order; each
            // entry becomes one line of key followed by value, such as ECN0.25.
            foreach (var str in obj._fees
                .OrderBy(f => f.Key)
                .Select(p => $"{p.Key}{p.Value}"))
            {
                sb.AppendLine(str);
            }
            
            return sb.ToString().GetHashCode();
        }

        public bool Equals(DraftExchangeFees other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Overload resolution picks the private static Equals(DraftExchangeFees,
            // DraftExchangeFees) here, because it is more specific than object.Equals.
            return Equals(this, other);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((DraftExchangeFees) obj);
        }

        public override int GetHashCode()
        {
            return GetHashCode(this);
        }
    }
}
