/*
 * Builds the list of execution servers to choose from and uploads Locates, LowADV or
 * easy-to-borrow text files to the chosen server. Init matches the servers known to the
 * authentication service against the logins the names provider reports for each applicable market,
 * then preselects the first match. LoadFile sends UploadFile through the background resolver.
 * UploadFile shows a file dialog, resets the file model and streams a multipart POST. The reply or
 * any exception is turned into an error text, or into null on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Input;
using Castle.Core;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Config.Enums;
using Jalvivex.Config.Reader;
using Newtonsoft.Json;
using NLog;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
	/// <summary>
	/// The class is abstract, so instances come only from Create. The Castle interceptor acts on
	/// virtual members such as Model.
	/// </summary>
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class ExecutionServerSettingsControlViewModel : AutoNotifyBaseClass, IExecutionServerSettingsControlViewModelUI, IExecutionServerSettingsControlViewModelBg
	{
		private readonly IExecutionServerSettingsControlViewModelUI uiResolver;
		private readonly IExecutionServerSettingsControlViewModelBg backgroundResolver;
		private readonly IDisposable contextResolverHandle;

		private IExecutionServerSettingsControlSettingsFrontend savedSettings;
		private readonly ICommand loadFileCommand;
		/// <summary>
		/// Init searches only these markets, in this order, so the server list is grouped by market
		/// in the same order.
		/// </summary>
		private static readonly MajorMarkets[] ApplicableMarkets = {
			MajorMarkets.USMARKET,
			MajorMarkets.USMID,
			MajorMarkets.USUSDT
		};
	    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
		private IExecutionServerNamesProvider executionServerNamesProvider;

		public ExecutionServerSettingsControlViewModel(IContextCheckingInterceptor uiContextChecker, IContextCheckingInterceptor backgroundContextChecker, IDispatcherProvider uiDispatcher)
		{
			this.loadFileCommand = new LoadFileCommand(this);

			// ContextResolutionUtil fills uiResolver and backgroundResolver. The handle it returns
			// is what Dispose releases.
			this.contextResolverHandle = ContextResolutionUtil.SetupContextResolution(
				uiDispatcher, this, uiContextChecker, backgroundContextChecker,
				out uiResolver, out backgroundResolver);
		}

		public static ExecutionServerSettingsControlViewModel Create(IDispatcherProvider uiDispatcher)
		{
			return ContextCheckingProxyCreator.Instance
				.Create<ExecutionServerSettingsControlViewModel, IExecutionServerSettingsControlViewModelUI, IExecutionServerSettingsControlViewModelBg>(uiDispatcher);
		}

		public virtual void Dispose()
		{
			this.contextResolverHandle.Dispose();
		}

		public void ApplySettings(IExecutionServerSettingsControlSettingsFrontend settings)
		{
			savedSettings = settings;
		}

		public void Init(ExecutionServerSettingsModel model, BusAuthenticationService busAuthenticationService, IExecutionServerNamesProvider executionServerNamesProvider)
		{
			Model = model;
			// Keys are lower-cased logins, but the lookups below use the provider's logins as
			// given, so only logins the provider already returns in lower case will match. Two
			// servers whose logins differ only in case make Add throw.
			var executionServers = new Dictionary<string, ReadOnlyServerInfo>();
			this.executionServerNamesProvider = executionServerNamesProvider;
			foreach (var executionServer in busAuthenticationService.ServerManagerConnectionManager.ExecutionServerInfos)
			{
				executionServers.Add(executionServer.ServerLogin.ToLowerInvariant(), executionServer);
			}
			foreach (var market in ApplicableMarkets)
			{
			    // A null result is logged and skipped. An empty result simply adds nothing.
			    var serverLogins = executionServerNamesProvider.FindRelatedExecutionServerLogins(market);
			    if (serverLogins == null)
                {
                    Logger.Debug("No servers for {0} defined", market);
                    continue;
			    }
				// Logins with no matching server are dropped. A server listed under two markets
				// appears twice: login "a" under USMARKET and USMID gives two ServerWithMarket
				// entries.
				foreach (var serverLogin in serverLogins)
				{
					if (executionServers.ContainsKey(serverLogin))
					{
						Model.ExecutionServers.Add(new ServerWithMarket(executionServers[serverLogin], market));
					}
				}
			}
			// This is null when no server matched, and UploadFile then reports a wrong server
			// name.
			Model.ExecutionServer = Model.ExecutionServers.FirstOrDefault();
		}

		public virtual ExecutionServerSettingsModel Model { get; protected set; }

		public ICommand LoadFileCommand
		{
			get { return loadFileCommand; }
		}

		/// <summary>
		/// Goes through backgroundResolver, so UploadFile runs in the background context set up in
		/// the constructor.
		/// </summary>
		internal void LoadFile(FileTypeParameter type)
		{
			backgroundResolver.UploadFile(type);
		}

		void IExecutionServerSettingsControlViewModelBg.UploadFile(FileTypeParameter type)
		{
			ServerFileModel fileModel;
			string url;
			// Each file type picks its own model slot and upload path. Any other value throws
			// before a dialog is shown.
			switch (type)
			{
				case FileTypeParameter.ETB:
					fileModel = Model.EasyToBorrow;
					url = "/easytoborrow/upload";
					break;
				case FileTypeParameter.Locates:
					fileModel = Model.Locates;
					url = "/locates/upload";
					break;
				case FileTypeParameter.LowADV:
					fileModel = Model.LowADV;
					url = "/lowadv/upload";
					break;
				default:
					throw new ArgumentException(string.Format("Wrong FileTypeParameter type {0}", type));
			}

			var extension = ".txt";

			var dlg =
				new Microsoft.Win32.OpenFileDialog
				{
					DefaultExt = extension,
					Filter = Strings.T("Execution server {0} (*{1})|*{2}", type, extension, extension),
					FilterIndex = 0,
					CheckFileExists = true,
					Multiselect = false,
					Title = Strings.T("Load {0} file", type)
				};

			// Cancelling the dialog returns here and leaves the file model's earlier state
			// untouched.
			if (dlg.ShowDialog() != true) return;

			// The flags are reset before the checks, so a failed attempt never keeps an earlier
			// success. Afterwards exactly one of HasErrors and IsSuccessful is true.
			fileModel.ErrorMessage = null;
			fileModel.HasErrors = false;
			fileModel.IsSuccessful = false;
			if (Model.ExecutionServer == null)
			{
				fileModel.ErrorMessage = Strings.T("Wrong execution server name");
			}
			else if (dlg.FileName == null || !File.Exists(dlg.FileName))
			{
				fileModel.ErrorMessage = Strings.T("No {0} file", type);
			}
			else
			{
				// FilePath must be set before the upload, because CreateWebRequest reads the file
				// and its name from the model.
				fileModel.FilePath = dlg.FileName;
				fileModel.ErrorMessage = this.UploadFilesToServer(fileModel, url);
			}

			// A null or empty message counts as success.
			if (!string.IsNullOrEmpty(fileModel.ErrorMessage))
			{
				fileModel.HasErrors = true;
				return;
			}
			fileModel.IsSuccessful = true;
		}

		private HttpWebRequest CreateWebRequest(ServerFileModel fileModel, string url)
		{
			const int requestTimeout = 2000; // 2 seconds
			var request = (HttpWebRequest)WebRequest.Create("https://" + Model.ExecutionServer.Server.Address + url);
			request.Timeout = requestTimeout;
			request.ReadWriteTimeout = requestTimeout;
			request.Method = "POST";

			// The boundary is 27 dashes followed by the current tick count in hex. The header
			// carries it bare, while body lines prefix it with two more dashes.
			var boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x", System.Globalization.NumberFormatInfo.InvariantInfo);
			request.ContentType = "multipart/form-data; boundary=" + boundary;

			boundary = "--" + boundary;
			// The body is written in this order: the opening boundary line, a Content-Disposition
			// naming field "file" with the bare file name, Content-Type text/plain and a blank
			// line, the raw file bytes, a newline, and finally the boundary with "--" appended to
			// close the body.
			using (var requestStream = request.GetRequestStream())
			{
				var beginBoundary = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
				requestStream.Write(beginBoundary, 0, beginBoundary.Length);

				var fileHeader = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"file\"; filename=\"{0}\"{1}", Path.GetFileName(fileModel.FilePath), Environment.NewLine));
				requestStream.Write(fileHeader, 0, fileHeader.Length);
				var typeBuffer = Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}", "text/plain", Environment.NewLine));
				requestStream.Write(typeBuffer, 0, typeBuffer.Length);

				using (var fileStream = new FileStream(fileModel.FilePath, FileMode.Open, FileAccess.Read))
				{
					fileStream.CopyTo(requestStream);
				}

				var endBoundaryNewLine = Encoding.ASCII.GetBytes(Environment.NewLine);
				requestStream.Write(endBoundaryNewLine, 0, endBoundaryNewLine.Length);

				var endBoundary = Encoding.ASCII.GetBytes(boundary + "--");
				requestStream.Write(endBoundary, 0, endBoundary.Length);
			}

			return request;
		}

		/// <summary>
		/// The listed 2xx codes leave result null, so the JSON body decides the outcome. Any other
		/// status that reaches here becomes "code description" text. HttpWebRequest throws
		/// WebException for error statuses, and UploadFilesToServer turns that into its message.
		/// </summary>
		private string FindResponseMessage(HttpWebRequest request)
		{
			using (var response = (HttpWebResponse)request.GetResponse())
			{
				var status = string.Format("{0} {1}", response.StatusCode, response.StatusDescription);
				string result = null;
				switch (response.StatusCode)
				{
					case HttpStatusCode.OK:
					case HttpStatusCode.Created:
					case HttpStatusCode.Accepted:
					case HttpStatusCode.NonAuthoritativeInformation:
					case HttpStatusCode.NoContent:
					case HttpStatusCode.ResetContent:
					case HttpStatusCode.PartialContent:
						break;
					default:
						result = status;
						break;
				}

				return result ?? this.FindErrorMessage(response);
			}
		}

		/// <summary>
		/// A false result yields the body's message and a true result yields null. Anything that
		/// isn't an OperationResult yields "Wrong response type: " followed by the object.
		/// </summary>
		private string FindErrorMessage(HttpWebResponse response)
		{
			object obj;
			JsonSerializer serializer = new JsonSerializer();
			using (var sr = new StreamReader(response.GetResponseStream()))
			using (var reader = new JsonTextReader(sr))
			{
				obj = serializer.Deserialize(reader, typeof(OperationResult));
			}
			var jsonResponse = obj as OperationResult;
			if (jsonResponse == null)
			{
				return "Wrong response type: " + obj;
			}
			if (!jsonResponse.Result)
			{
				return jsonResponse.Message;
			}
			return null;
		}

		private string UploadFilesToServer(ServerFileModel fileModel, string url)
		{
			// Any exception from building, sending or reading is caught, including timeouts and
			// file I/O errors, and its message is returned as the error text.
			try
			{
				var request = this.CreateWebRequest(fileModel, url);
				return this.FindResponseMessage(request);
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
	}
}
