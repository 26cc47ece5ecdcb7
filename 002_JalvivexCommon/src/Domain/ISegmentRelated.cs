using System;

namespace Jalvivex.Common.Domain
{
    /// <summary>
	/// Интерфейс, содержащий идентификатор сегмента
	/// </summary>
	public interface ISegmentRelated
    {
        /// <summary>
        /// Идентификатор сегмента
        /// </summary>
		Guid SegmentId { get; }
    }
}
