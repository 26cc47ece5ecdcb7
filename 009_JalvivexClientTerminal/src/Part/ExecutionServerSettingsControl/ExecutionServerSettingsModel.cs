/*
 * Holds the control's state: the servers offered for upload, the selected server, and one file
 * model per upload type. Create builds a notifying proxy through the protected constructor. Init
 * fills ExecutionServers and sets ExecutionServer, and UploadFile updates the file models.
 */
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
	[Castle.Core.Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class ExecutionServerSettingsModel : AutoNotifyBaseClass
	{
		protected ExecutionServerSettingsModel()
		{
			this.ExecutionServers = new ObservableCollection<ServerWithMarket>();
			this.Locates = ServerFileModel.Create(FileTypeParameter.Locates);
			this.LowADV = ServerFileModel.Create(FileTypeParameter.LowADV);
			this.EasyToBorrow = ServerFileModel.Create(FileTypeParameter.ETB);
		}
		public static ExecutionServerSettingsModel Create()
		{
			return AutoNotifyPropertyChangedProxyCreator.Instance.Create<ExecutionServerSettingsModel>();
		}

		public virtual ObservableCollection<ServerWithMarket> ExecutionServers { get; set; }

		public virtual ServerWithMarket ExecutionServer { get; set; }

		public virtual ServerFileModel Locates { get; set; }
		public virtual ServerFileModel LowADV { get; set; }
        public virtual ServerFileModel EasyToBorrow { get; set; }
	}
}
