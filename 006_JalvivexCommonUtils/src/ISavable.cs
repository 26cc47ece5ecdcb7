namespace Jalvivex.Common.Utils
{
	/// <summary>
	/// Something that writes its current state to where it is kept.
	/// </summary>
	public interface ISavable
	{
		void Save();
	}
}
