/*
 * UI-side edits to the row's cell list by position, each flagged IsAsync: insert, remove, move and
 * clear all.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    /// <summary>
    ///  ViewModel level UI for CommonRow 
    /// </summary>
    public interface ICommonRowControlViewModelUI
    {
        [IsAsync]
        void AddCellModel(int index, LabelValueCellViewModel model);
        [IsAsync]
        void RemoveCellModel(int oldindex);
        /// <summary>
        /// Takes the cell found at oldindex and puts it at newindex.
        /// </summary>
        [IsAsync]
        void MoveCellModel(int oldindex, int newindex);
        [IsAsync]
        void ClearCellModelsCollection();
    }
}
