/*
 * Per-file upload state shown by the control. Create builds a notifying proxy for the given file
 * type. UploadFile resets these values and then sets the path, the error and the two outcome
 * flags; after an upload, at most one of the flags is true.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
	[Castle.Core.Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class ServerFileModel : AutoNotifyBaseClass
	{
		protected ServerFileModel(FileTypeParameter parameter)
		{
			this.FileType = parameter;
			this.FilePath = null;
			this.ErrorMessage = null;
			this.HasErrors = false;
			this.IsSuccessful = false;
		}
		public static ServerFileModel Create(FileTypeParameter parameter)
		{
			return AutoNotifyPropertyChangedProxyCreator.Instance.Create<ServerFileModel>(parameter);
		}

		public virtual string FilePath { get; set; }
		public virtual string ErrorMessage { get; set; }
		public virtual bool HasErrors { get; set; }
		public virtual bool IsSuccessful { get; set; }
		public virtual FileTypeParameter FileType { get; set; }
	}
}
