namespace Jalvivex.Common.Utils.HttpUtils
{
	public interface IJsonSerializer
	{
		string Serialize(object contentObject);
	}
}
