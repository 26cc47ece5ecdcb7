/*
 * Background-side upload call, flagged IsAsync, that takes only the file kind from
 * FileTypeParameter.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl
{
    public interface IExecutionServerSettingsControlViewModelBg
    {
        [IsAsync]
        void UploadFile(FileTypeParameter type);
    }
}
