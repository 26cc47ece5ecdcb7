/*
 * JSON reply to an upload. OptIn maps only "result" and "message".
 */
using Newtonsoft.Json;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
	[JsonObject(MemberSerialization.OptIn)]
	class OperationResult
	{
		/// <summary>
		/// Deserialization uses this constructor, so a reply without "result" reads as false and a
		/// reply without "message" reads as "Fail".
		/// </summary>
		public OperationResult() : this(false)
		{
		}

		public OperationResult(bool success)
		{
			Result = success;
			Message = success ? "Success" : "Fail";
		}

		public OperationResult(bool success,string message)
		{
			Result = success;
			Message = message;
		}

		[JsonProperty("result")]
		public bool Result { get; set; }

		[JsonProperty("message")]
		public string Message { get; set; }
	}
}
