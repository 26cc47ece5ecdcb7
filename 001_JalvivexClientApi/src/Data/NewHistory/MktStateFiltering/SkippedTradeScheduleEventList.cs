/*
 * Holds up to four trade schedule event types in fixed fields instead of an array. The constructor
 * checks the input and stores it in ascending order, with Undefined in unused slots. EventTypes
 * rebuilds a new array of exactly count entries on each read. The result is that the same set of
 * types, given in any order, produces identical field values.
 */
using System;
using System.Linq;
using Jalvivex.Common.TradeSchedule;

namespace Jalvivex.ClientApi.Data.NewHistory.MktStateFiltering
{
    public struct SkippedTradeScheduleEventList
    {
        private readonly TradeScheduleEventType eventType1;
        private readonly TradeScheduleEventType eventType2;
        private readonly TradeScheduleEventType eventType3;
        private readonly TradeScheduleEventType eventType4;
        private readonly byte count;

        public SkippedTradeScheduleEventList(params TradeScheduleEventType[] eventTypes)
        {
            // Null or empty means nothing skipped; unused slots hold Undefined.
            if (eventTypes == null || eventTypes.Length == 0)
            {
                this.count = 0;
                this.eventType1 = TradeScheduleEventType.Undefined;
                this.eventType2 = TradeScheduleEventType.Undefined;
                this.eventType3 = TradeScheduleEventType.Undefined;
                this.eventType4 = TradeScheduleEventType.Undefined;
                return;
            }

            // More than four types throws before any sorting or duplicate check runs.
            if (eventTypes.Length > 4)
                throw new InvalidOperationException("The struct " + typeof(SkippedTradeScheduleEventList) + " doesn't support as many as " + eventTypes.Length + " event types, please extend it.");

            // Array.Sort orders the caller's array in place, which puts equal values next to each
            // other so one pass over neighbours finds duplicates. For example, [Trading, Break,
            // Trading] sorts to two adjacent Trading entries and throws.
            Array.Sort(eventTypes);
            for (int i = 0; i < eventTypes.Length - 1; i++)
            {
                if (eventTypes[i] == eventTypes[i + 1])
                    throw new InvalidOperationException("Duplicate event types not allowed, got: [" + string.Join(", ", eventTypes) + "]");
            }

            // Undefined is reserved as the empty-slot marker, so it cannot be a real entry.
            if (eventTypes.Contains(TradeScheduleEventType.Undefined)) throw new InvalidOperationException("There can't be " + TradeScheduleEventType.Undefined + " in the event type array.");

            // The empty case has already returned, so slot one always receives the smallest type;
            // later slots fall back to Undefined when the input is shorter.
            var value1 = eventTypes.Length >= 1 ? (int)eventTypes[0] : (int)TradeScheduleEventType.Undefined;
            eventType1 = (TradeScheduleEventType)value1;

            var value2 = eventTypes.Length >= 2 ? (int)eventTypes[1] : (int)TradeScheduleEventType.Undefined;
            eventType2 = (TradeScheduleEventType)value2;

            var value3 = eventTypes.Length >= 3 ? (int)eventTypes[2] : (int)TradeScheduleEventType.Undefined;
            eventType3 = (TradeScheduleEventType)value3;

            var value4 = eventTypes.Length >= 4 ? (int)eventTypes[3] : (int)TradeScheduleEventType.Undefined;
            eventType4 = (TradeScheduleEventType)value4;
            // The count is at most four here, so the byte cast cannot overflow.
            count = (byte)eventTypes.Length;
        }

        public TradeScheduleEventType[] EventTypes
        {
            get
            {
                // The constructor only produces counts 0 to 4, and a default struct has count 0,
                // so it yields an empty array.
                switch (count)
                {
                    case 0: return new TradeScheduleEventType[] { };
                    case 1: return new[] { eventType1 };
                    case 2: return new[] { eventType1, eventType2 };
                    case 3: return new[] { eventType1, eventType2, eventType3 };
                    case 4: return new[] { eventType1, eventType2, eventType3, eventType4 };
                    default: throw new InvalidOperationException("Unsupported event type count: " + count);
                }
            }
        }
    }
}
