/*
 * Holds the stored layout of one grid column: its id, whether it is visible, its width with the
 * unit type, and its header text. Each setter stores the value and then raises a change
 * notification through the base class, even when the value is unchanged.
 */
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;

namespace Jalvivex.ClientTerminal.CustomControl.Grid
{
    public class DataGridColumnSettings : SettingsBindingListMemberBase, IDataGridColumnSettings
    {
        #region Properties
        protected int id;
        public virtual int Id
        {
            get { return id; }
            set { id = value; NotifyPropertyChanged(() => Id); }
        }

        protected bool visible;
        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; NotifyPropertyChanged(() => Visible); }
        }

        protected double width;
        public virtual double Width
        {
            get { return width; }
            set { width = value; NotifyPropertyChanged(() => Width); }
        }

        /// <summary>
        /// Pixel is the default unit, so a width whose unit type is never set is read as pixels.
        /// </summary>
        protected DataGridLengthUnitType widthUnitType = DataGridLengthUnitType.Pixel;
        public virtual DataGridLengthUnitType WidthUnitType
        {
            get { return widthUnitType; }
            set { widthUnitType = value; NotifyPropertyChanged(() => WidthUnitType); }
        }

        protected string header;
        public virtual string Header
        {
            get { return header; }
            set { header = value; NotifyPropertyChanged(() => Header); }
        }
        #endregion
    }
}
