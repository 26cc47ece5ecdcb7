/*
 * View model behind the quantity editor. It holds a quantity source and a fixed quantity and
 * presents them as one text value. Writing ValueText parses user text into source and quantity,
 * while changing the source, changing the quantity in fixed mode, or changing focus rebuilds the
 * text through UpdateValueText. The class is abstract with virtual properties, so instances come
 * from the auto-notify proxy creator, as OrderQuantityEditor does.
 */
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class OrderQuantityEditorViewModel : AutoNotifyBaseClass
    {
        private QuantitySource vmQuantitySource;
        private bool isKeyboardFocusWithin;
        private int vmQuantity;
        private string valueText;
        private readonly ObservableCollection<string> comboItems;

        public OrderQuantityEditorViewModel()
        {
            // Combo suggestions: the display names of Current and Default first, then the fixed
            // quantities 1, 2, 5, 10, 50 and 100 as text; each of them is recognised again when
            // written back through ValueText.
            comboItems = new ObservableCollection<string>
                         {
                             DisplayNameHelper.GetEnumValueDisplayName(QuantitySource.Current),
                             DisplayNameHelper.GetEnumValueDisplayName(QuantitySource.Default),
                             1.ToString(),
                             2.ToString(),
                             5.ToString(),
                             10.ToString(),
                             50.ToString(),
                             100.ToString()
                         };
        }

        public virtual QuantitySource VmQuantitySource
        {
            get { return vmQuantitySource; }
            set
            {
                vmQuantitySource = value;
                UpdateValueText();
            }
        }

        public virtual int VmQuantity
        {
            get { return vmQuantity; }
            set
            {
                vmQuantity = value;
                // In Current or Default mode the number is not shown, so the text is left alone;
                // for example, setting 10 while the source is Default keeps the Default name as
                // the text.
                if (VmQuantitySource == QuantitySource.FixedQuantity)
                    UpdateValueText();
            }
        }

        public virtual bool IsKeyboardFocusWithin
        {
            get { return isKeyboardFocusWithin; }
            set
            {
                isKeyboardFocusWithin = value;
                RaisePropertyChanged("UnitButtonVisible");
                UpdateValueText();
            }
        }

        /// <summary>
        /// Shows the source's display name for Current or Default, and the number otherwise. It
        /// writes the backing field directly and raises ValueText by hand, so the parsing in the
        /// ValueText setter is not triggered.
        /// </summary>
        private void UpdateValueText()
        {
            if (VmQuantitySource == QuantitySource.Current || VmQuantitySource == QuantitySource.Default)
            {
                valueText = DisplayNameHelper.GetEnumValueDisplayName(VmQuantitySource);
            }
            else
            {
                valueText = VmQuantity.ToString();
            }

            RaisePropertyChanged("ValueText");
        }

        public virtual string ValueText
        {
            get { return valueText; }
            set
            {
                // Both display names and the incoming text are lowered before comparing, so
                // matching a source name ignores letter case.
                var currentSourceString = DisplayNameHelper.GetEnumValueDisplayName(QuantitySource.Current).ToLower();
                var defaultSourceString = DisplayNameHelper.GetEnumValueDisplayName(QuantitySource.Default).ToLower();

                if (currentSourceString == value.ToLower())
                {
                    VmQuantitySource = QuantitySource.Current;
                }
                if (defaultSourceString == value.ToLower())
                {
                    VmQuantitySource = QuantitySource.Default;
                }

                // Integer text switches to fixed mode: "50" sets VmQuantity to 50, then
                // VmQuantitySource to FixedQuantity, whose setter rebuilds the text as "50". Text
                // that matches neither a source name nor an integer leaves source, quantity and
                // text unchanged.
                int parsedValue;
                if (!int.TryParse(value, out parsedValue))
                    return;

                VmQuantity = parsedValue;
                VmQuantitySource = QuantitySource.FixedQuantity;
            }
        }

        public ObservableCollection<string> ComboItems
        {
            get { return comboItems; }
        }
    }
}
