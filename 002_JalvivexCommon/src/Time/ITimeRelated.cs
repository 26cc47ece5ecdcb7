namespace Jalvivex.Common.Time
{
    /// <summary>
    /// Содержит значение текущего времени
    /// </summary>
    public interface ITimeRelated
    {
        /// <summary>
        /// Point in time that the implementing object is tied to; the contract does not fix its
        /// time zone or kind.
        /// </summary>
        System.DateTime Time { get; }
    }
}
