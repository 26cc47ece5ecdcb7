/*
 * Turns a parent provider's points into indicator points by running a Ta-Lib calculation over
 * arrays of input values. A full load goes through ConvertPointList, which extracts the input
 * arrays, computes over all of them and keeps the newest values in a rolling cache. A live update
 * goes through ForwardPointUpdate, ShiftCache, ConvertPoint and UpdateCache, which recompute over
 * the cache alone. The cache end index is the state these paths share: SetCache fills the cache,
 * ShiftCache opens a slot for an added point, UpdateCache writes the point there, and ResetCache
 * empties it when the parent returns no data. Construction checks the settings against the
 * metadata type named by the subclass's IndicatorMetadataAttribute. IndicatorDataProviderSettings
 * carries those settings together with the parent's type and settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc.Transform;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Data.Generic.Cache;
using Jalvivex.Common.Data.Generic.Points;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Fwd;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Transform;
using Jalvivex.Common.Utils.LazyCreation;
using TicTacTec.TA.Library;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Calc
{
    /// <summary>
    /// Subclasses supply Indicator and IndicatorLookback and must carry an
    /// IndicatorMetadataAttribute; the extractor turns parent points into TInPoints and the builder
    /// turns TOutPoints back into data points.
    /// </summary>
    public abstract class IndicatorDataProvider<TX, TDataPoint, TParentDataPoint, TInPoints, TOutPoints> :
            ForwardingDataProvider<TX, TDataPoint, TX, TParentDataPoint, IDataProvider<TX, TParentDataPoint>, IndicatorDataProviderSettings>
        where TX : IComparable
        where TDataPoint : struct, IDataPoint<TX>
        where TParentDataPoint : struct, IDataPoint<TX>
        where TInPoints : AbstractIndicatorInPoints
        where TOutPoints : AbstractIndicatorOutPoints {

        /// <summary>
        /// The extractor and builder are the only bridge between parent points and the numeric
        /// arrays, and both serve the batch and the single-point paths.
        /// </summary>
        private readonly IIndicatorParentDataPointExtractor<TX, TParentDataPoint, TInPoints> parentDataPointExtractor;
        private readonly IIndicatorDataPointBuilder<TX, TDataPoint, TParentDataPoint, TOutPoints> dataPointBuilder;
        /// <summary>
        /// IndicatorLookback() + 1, e.g. 14 for a lookback of 13.
        /// </summary>
        private readonly int lookbackPeriods;
        /// <summary>
        /// Most points SetCache keeps from a load, 500 * (lookback + 1) with the default
        /// GetBaseCachePeriods.
        /// </summary>
        private readonly int stableLookbackPeriods;
        /// <summary>
        /// Rolling input buffer of stableLookbackPeriods plus extra slots; the extra slots let
        /// ShiftCache append after a full SetCache before it has to compact.
        /// </summary>
        private readonly TInPoints lookbackCache;

        /// <summary>
        /// Index of the last filled cache slot, -1 when empty; ConvertPoint passes only slots
        /// 0..lookbackCacheEndIdx to the calculation.
        /// </summary>
        private int lookbackCacheEndIdx;

        /// <summary>
        /// The parent is resolved through the history manager from the type and settings that
        /// the settings carry, on first use. The settings are validated against the metadata first.
        /// </summary>
        protected IndicatorDataProvider(IIndicatorParentDataPointExtractor<TX, TParentDataPoint, TInPoints> parentDataPointExtractor,
            IIndicatorDataPointBuilder<TX, TDataPoint, TParentDataPoint, TOutPoints> dataPointBuilder,
            IndicatorDataProviderSettings settings, IHistoryDataManager historyDataManager)
            : base(settings, new LazyCreator<IDataProvider<TX, TParentDataPoint>>(() => (IDataProvider<TX, TParentDataPoint>)historyDataManager.GetProvider(settings))) {
            this.parentDataPointExtractor = parentDataPointExtractor;
            this.dataPointBuilder = dataPointBuilder;
            // Order matters: IndicatorLookback and the cache-size methods are virtual calls made
            // from this constructor, so subclass overrides run before the subclass constructor
            // body and can rely only on Settings and base state; validating first means they see
            // keys that match the metadata.
            ValidateSettingsDictionary();
            InitializeLookbackPeriods(out lookbackPeriods);
            InitializeLookbackCache(out lookbackCache, out stableLookbackPeriods);
            // Without this the field would keep its default 0, which reads as one filled slot.
            ResetCache();
        }

        /// <summary>
        /// The cast throws unless the stored value is a boxed int, which an
        /// IntRangeParameterConstraint on this key would ensure during validation.
        /// </summary>
        protected int TimePeriods => (int)Settings["TimePeriods"];

        /// <summary>
        /// Keys are checked before values, so every key in the value join below has a matching
        /// parameter.
        /// </summary>
        private void ValidateSettingsDictionary() {
            HashSet<ParameterMetadata> parameters = new HashSet<ParameterMetadata>(GetIndicatorMetadata().Parameters);
            HashSet<string> keys = new HashSet<string>(Settings.Keys);
            ValidateSettingsDictionaryKeys(parameters, keys);
            ValidateSettingsDictionaryValues(parameters, keys);
        }

        private void ValidateSettingsDictionaryKeys(HashSet<ParameterMetadata> parameters, HashSet<string> actualKeys) {
            IEnumerable<string> expectedKeys = parameters.Select(p => p.Key);
            // Requires an exact match in any order: with parameters A and B, settings holding only
            // A, or A, B and C, both throw. The message lists both sides sorted.
            if (!actualKeys.SetEquals(expectedKeys)) {
                throw new InvalidOperationException(
                    $"Expected keys: [ {string.Join(", ", expectedKeys.OrderBy(x => x))} ], given keys : [ {string.Join(", ", actualKeys.OrderBy(x => x))} ]");
            }
        }

        private void ValidateSettingsDictionaryValues(HashSet<ParameterMetadata> parameters, HashSet<string> actualKeys) {
            // Pairs each setting with its parameter by key and asks that parameter's constraint
            // about the value; the first failing key throws, naming the key, the value and the
            // constraint's ToString text.
            var q = from p1 in actualKeys.Select(key => new { Key = key, Value = Settings[key] })
                    join p2 in parameters on p1.Key equals p2.Key
                    select new { Constraint = p2.Constraint, Value = p1.Value, Key = p1.Key };
            foreach (var pair in q) {
                if (!pair.Constraint.CheckValue(pair.Value)) {
                    throw new InvalidOperationException($"Key {pair.Key} contains invalid value {pair.Value} for constraint {pair.Constraint}.");
                }
            }
        }

        private IndicatorMetadata GetIndicatorMetadata() {
            Type attributeType = typeof(IndicatorMetadataAttribute);
            Type baseType = typeof(IndicatorMetadata);
            Type thisType = GetType();
            // The attribute is read from the runtime subclass, not from this base.
            IndicatorMetadataAttribute attribute = Attribute.GetCustomAttribute(thisType, attributeType) as IndicatorMetadataAttribute;
            if (attribute == null)
                throw new InvalidOperationException($"{attributeType.FullName} attribute is not specified for class {thisType.FullName}.");
            Type metadataType = attribute.IndicatorMetadataType;
            if (metadataType == null)
                throw new InvalidOperationException($"{attributeType.FullName} attribute is specified for class {thisType.FullName}, but type is null.");
            if (!metadataType.IsSubclassOf(baseType))
                throw new InvalidOperationException($"{attributeType.FullName} attribute is specified for class {thisType.FullName}, but type {metadataType.FullName} is not a subclass of {baseType.FullName}.");
            // Activator.CreateInstance needs a public parameterless constructor on the metadata
            // type, as the concrete metadata classes have.
            object created = Activator.CreateInstance(metadataType);
            if (created == null)
                throw new InvalidOperationException($"Cannot create instance of {metadataType.FullName}.");
            return (IndicatorMetadata)created;
        }

        private void InitializeLookbackPeriods(out int thisLookbackPeriods) {
            int indicatorLookback = IndicatorLookback();
            if (indicatorLookback < 0)
                throw new InvalidOperationException("IndicatorLookback must be non-negative. Current value is " + indicatorLookback);
            thisLookbackPeriods = indicatorLookback + 1;
        }

        private void InitializeLookbackCache(out TInPoints thisLookbackCache, out int thisStableLookbackPeriods) {
            int baseCachePeriods = GetBaseCachePeriods();
            if (baseCachePeriods < 0)
                throw new InvalidOperationException("BaseCachePeriods mus be non-negative. Current value is " + baseCachePeriods);
            int extraCachePeriods = GetExtraCachePeriods();
            if (extraCachePeriods < 0)
                throw new InvalidOperationException("ExtraCachePeriods mus be non-negative. Current value is " + extraCachePeriods);
            // With the defaults and a lookback of 13: base 500 * 14 = 7000, extra 1, so the cache
            // has 7001 slots and SetCache keeps at most 7000.
            thisLookbackCache = CreateCache(baseCachePeriods + extraCachePeriods);
            thisStableLookbackPeriods = baseCachePeriods;
        }

        protected abstract Core.RetCode Indicator(int startIdx, int endIdx, TInPoints srcDataPoints, out int begIdx, out int nbElement, TOutPoints dstDataPoints);

        protected abstract int IndicatorLookback();

        public int LookbackPeriods => lookbackPeriods;

        public int StableLookbackPeriods => stableLookbackPeriods;

        public int CacheSize => lookbackCache.Length;

        protected override IDataResult<TX, TDataPoint> ConvertResult(IDataResult<TX, TParentDataPoint> parentResult, CancellationToken cancellationToken) {
            // A result without data empties the cache, so later point updates do not build on
            // points from an earlier load.
            if (parentResult.Data == null)
                ResetCache();
            return base.ConvertResult(parentResult, cancellationToken);
        }

        protected override IEnumerable<TDataPoint> ConvertPointList(IEnumerable<TParentDataPoint> parentPoints, CancellationToken cancellationToken) {
            // The points are read twice, by the extractor and by the builder, so a lazy sequence
            // is materialized once here.
            ICollection<TParentDataPoint> parentPointsCollection = parentPoints as ICollection<TParentDataPoint> ?? parentPoints.ToList();
            TInPoints dataPoints = parentDataPointExtractor.GetInPointList(parentPointsCollection);
            // The cache is refreshed before the empty check, so an empty load also resets it.
            SetCache(dataPoints);
            if (dataPoints.Length == 0)
                return new TDataPoint[0];
            // The whole load is computed in one call; the cache only feeds later single-point
            // updates.
            TOutPoints outPoints = CalculateOutPoints(dataPoints, 0, dataPoints.Length - 1);
            return dataPointBuilder.BuildDataPointList(parentPointsCollection, outPoints);
        }

        protected override TDataPoint? ConvertPoint(TParentDataPoint parentPoint) {
            // E.g. after a load of 3 points and one Added update, the end is 3, the point goes
            // into slot 3 and the calculation covers slots 0..3.
            UpdateCache(parentPoint);
            TOutPoints outPoints = CalculateOutPoints(lookbackCache, 0, lookbackCacheEndIdx);
            return dataPointBuilder.BuildDataPoint(parentPoint, outPoints);
        }

        /// <summary>
        /// Indicator points keep the parent's X values unchanged.
        /// </summary>
        protected override TX ConvertX(TX x) {
            return x;
        }

        /// <summary>
        /// Ignored updates (points inside the history) are dropped on purpose, as the rolling cache
        /// can only append or replace the last point. Added first moves the cache end forward one
        /// slot, then the update is converted.
        /// </summary>
        protected override void ForwardPointUpdate(IPointUpdateData<TX, TParentDataPoint> pointData, Action<IPointUpdateData<TX, TDataPoint>> pointHandler) {
            if (pointData.Action == PointChangeAction.Ignore) {
            } else {
                // Other actions leave the end in place, so the converted point replaces the
                // current last slot.
                if (pointData.Action == PointChangeAction.Added)
                    ShiftCache();
                base.ForwardPointUpdate(pointData, pointHandler);
            }
        }

        protected virtual TOutPoints CalculateOutPoints(TInPoints inPoints, int srcStartIdx, int srcEndIdx) {
            if (inPoints == null)
                throw new ArgumentNullException("inPoints");
            if (inPoints.Length == 0)
                throw new ArgumentException("Source data points is empty.", "inPoints");
            if (srcStartIdx < 0)
                throw new ArgumentOutOfRangeException("srcStartIdx", "Can't be negative, srcStartIdx = " + srcStartIdx);
            if (srcEndIdx < srcStartIdx)
                throw new ArgumentOutOfRangeException("srcEndIdx", "Can't be less than srcStartIdx, srcStartIdx = " + srcStartIdx + ", srcEndIdx = " + srcEndIdx);

            // Output arrays are sized to the requested range, e.g. 20 for srcStartIdx 0 and
            // srcEndIdx 19, not to the whole input.
            TOutPoints outPoints = dataPointBuilder.CreateOutPoints(srcEndIdx - srcStartIdx + 1);
            int validBegIdx, validNumElements;
            // The subclass reports in begIdx the first input index that has a result and in
            // nbElement how many results it wrote.
            Core.RetCode retCode = Indicator(srcStartIdx, srcEndIdx, inPoints, out validBegIdx, out validNumElements, outPoints);


            if (Core.RetCode.Success != retCode) {
                string errorMessage = $"Ta-Lib {Settings} calculation failed with error code {retCode} ({(int)retCode}). Parameters: datapoints:{inPoints.Length}, start={srcStartIdx}, end={srcEndIdx}, beg={validBegIdx}, calculated:{validNumElements}";
                throw new IndicatorCalculationException(errorMessage);
            }

            // Counts leading slots without a value: if Indicator reports begIdx 13 and 7 elements
            // for range 0..19, 13 are invalid; if it reports none, all 20 are.
            int invalidPoints = validNumElements > 0 ? validBegIdx - srcStartIdx : srcEndIdx - srcStartIdx + 1;
            outPoints.SetActual(validNumElements, invalidPoints);

            return outPoints;
        }

        protected virtual int GetBaseCachePeriods() {
            // Keeps 500 full lookback windows, e.g. 500 * (13 + 1) = 7000.
            return 500 * (IndicatorLookback() + 1);
        }

        protected virtual int GetExtraCachePeriods() {
            // One spare slot beyond the stable tail; see ShiftCache.
            return 1;
        }

        protected virtual TInPoints CreateCache(int length) {
            return parentDataPointExtractor.CreateInPoints(length);
        }

        protected virtual void ResetCache() {
            // -1 marks the cache as empty; the next UpdateCache, or the next ShiftCache, turns it
            // into 0.
            lookbackCacheEndIdx = -1;
        }

        protected virtual void SetCache(TInPoints dataPoints) {
            if (dataPoints == null || dataPoints.Length == 0) {
                ResetCache();
            } else {
                // Keeps only the newest points: a load of 9000 with stableLookbackPeriods 7000
                // copies source 2000..8999 into slots 0..6999 and sets the end to 6999, while a
                // load of 50 fills slots 0..49.
                int copyLen = Math.Min(stableLookbackPeriods, dataPoints.Length);
                int offsetSource = dataPoints.Length - copyLen;
                dataPoints.Copy(offsetSource, lookbackCache, 0, copyLen);
                lookbackCacheEndIdx = copyLen - 1;
            }
        }

        protected virtual void UpdateCache(TParentDataPoint newLastPoint) {
            // Not empty because we should always have at leat one from ParentDataSource during update
            if (lookbackCacheEndIdx == -1)
                lookbackCacheEndIdx = 0;
            // Writes the slot in place; the cache length never changes, so the end must stay below
            // CacheSize, which ShiftCache ensures.
            parentDataPointExtractor.UpdateInPoint(lookbackCache, lookbackCacheEndIdx, newLastPoint);
        }

        protected virtual void ShiftCache() {
            // When the last slot is taken, SetCache runs on the cache itself to move its newest
            // stableLookbackPeriods points to the front, e.g. slots 1..7000 to 0..6999 with end
            // 6999; the increment then opens slot 7000 again.
            if (lookbackCacheEndIdx == lookbackCache.Length - 1)
                SetCache(lookbackCache);
            ++lookbackCacheEndIdx;
        }
    }

    /// <summary>
    /// Holds an indicator's parameter values, with the parent provider's type and settings passed
    /// to the base; the provider resolves its parent from this object and checks these values
    /// against the metadata.
    /// </summary>
    public class IndicatorDataProviderSettings : ParentDataProviderSettings, IEquatable<IndicatorDataProviderSettings> {
        private readonly IDictionary<string, object> settings;

        private IndicatorDataProviderSettings(IDictionary<string, object> settings, Type parentProviderType, IDataProviderSettings parentProviderSettings) : base(parentProviderType, parentProviderSettings) {
            // Every public constructor passes a fresh Dictionary copy here, so later edits to the
            // caller's dictionary are not seen.
            this.settings = settings;
        }

        public IndicatorDataProviderSettings(SettingsDictionary settings, Type parentProviderType, IDataProviderSettings parentProviderSettings)
            : this((IDictionary<string, object>)new Dictionary<string, object>(settings), parentProviderType, parentProviderSettings) { }


        public IndicatorDataProviderSettings(SettingsDictionary settings, IDataProviderParameters parentSettings)
            : this(settings, parentSettings.Type, parentSettings.Settings) { }

        public IndicatorDataProviderSettings(IDictionary<string, object> settings, IDataProviderParameters parentSettings)
            : this(new Dictionary<string, object>(settings), parentSettings.Type, parentSettings.Settings) { }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown key, as the backing Dictionary does.
        /// </summary>
        public object this[string index] => settings[index];
        public IEnumerable<string> Keys => settings.Keys;

        public bool Equals(IndicatorDataProviderSettings other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Entries are compared pairwise in enumeration order using each value's Equals, and
            // the parent part is compared through the base.
            return settings.SequenceEqual(other.settings) && base.Equals(other);
        }

        /// <summary>
        /// Compares only the indicator values and ignores the parent type and settings.
        /// </summary>
        public bool SettingsEquals(IDictionary<string, object> otherSettings) {
            return settings.SequenceEqual(otherSettings);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check, so an instance of a subclass never equals this type.
            if (obj.GetType() != typeof(IndicatorDataProviderSettings)) return false;
            return Equals((IndicatorDataProviderSettings)obj);
        }

        public override int GetHashCode() {
            // Multiplication binds tighter than XOR, so this is (base * 397) ^ settings hash.
            return base.GetHashCode() * 397 ^ GetSettingsHashCode();
        }

        private int GetSettingsHashCode() {
            // Folds value hashes only; keys are not hashed and null values are skipped. With value
            // hashes 5 and 7: 0 * 397 ^ 5 = 5, then 5 * 397 ^ 7 = 1985 ^ 7 = 1990.
            return settings.Values
                .Where(value => value != null)
                .Select(value => value.GetHashCode())
                .Aggregate(0, (acc, hash) => acc * 397 ^ hash);
        }

        public static bool operator ==(IndicatorDataProviderSettings left, IndicatorDataProviderSettings right) {
            // object.Equals returns true for two nulls and false for one, and otherwise calls the
            // virtual Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(IndicatorDataProviderSettings left, IndicatorDataProviderSettings right) {
            return !Equals(left, right);
        }
    }

    /// <summary>
    /// Passing a SettingsDictionary selects the constructors typed for it over the IDictionary one;
    /// either way the entries are copied.
    /// </summary>
    public class SettingsDictionary : Dictionary<string, object> {
    }
}
