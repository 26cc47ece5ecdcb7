using Jalvivex.Common.Utils;

namespace Jalvivex.Config.Reader.Impl.Base
{
	/// <summary>
	/// A reader whose values are kept by a writer: Save hands the current state to it.
	/// </summary>
	public abstract class ReaderWriterBase : ReaderBase, ISavable
	{
		private readonly ISavable writer;

		protected ReaderWriterBase(ISavable writer)
		{
			this.writer = writer;
		}

		public virtual void Save()
		{
			writer?.Save();
		}
	}
}
