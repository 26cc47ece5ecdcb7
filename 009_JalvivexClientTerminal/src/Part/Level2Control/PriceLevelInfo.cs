/*
 * Copies one price level, from either a Level2Record row or a QuoteLine, into the shared
 * IPriceLevelInfo shape, so callers can treat both sources alike. Each constructor reads its
 * source once, and all copied values are strings, enums, bools, numbers or DateTime, so the copy
 * does not follow later changes to the source.
 */
using System;
using Jalvivex.ClientTerminal.Part.DynamicLevel2Control;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    public class PriceLevelInfo : IPriceLevelInfo
    {
        public PriceLevelInfo([NotNull] Level2Record nonDynamicLevel)
        {
            Price = nonDynamicLevel.Price;
            Size = nonDynamicLevel.Size;
            Type = nonDynamicLevel.LevelType;
            // IsBestLevel is captured as computed at copy time, which for a Level2Record means its
            // PriceLevelNumber was 0 at that moment.
            IsBestLevel = nonDynamicLevel.IsBestLevel;
            FeedId = nonDynamicLevel.FeedId;
            Time = nonDynamicLevel.Time;
        }

        public PriceLevelInfo([NotNull] QuoteLine dynamicLevel)
        {
            // Volume fills Size and SemanticType fills Type, so both sources end up with the same
            // field meanings.
            Price = (double)dynamicLevel.Price;
            Size = dynamicLevel.Volume;
            Type = dynamicLevel.SemanticType;
            IsBestLevel = dynamicLevel.IsBestLevel;
            FeedId = dynamicLevel.FeedId;
            Time = dynamicLevel.Time;
        }

        #region IPriceLevelInfo members
        public double Price { get; set; }
        public long Size { get; set; }
        public Level2LevelType Type { get; set; }
        public bool IsBestLevel { get; set; }
        public string FeedId { get; set; }
        public DateTime Time { get; set; }
        #endregion

    }
}
