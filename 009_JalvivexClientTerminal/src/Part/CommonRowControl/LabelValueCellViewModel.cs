/*
 * Holds one label and value cell. It keeps the raw model value and computes the displayed Value
 * and highlight Category on each read, through converters built from the attribute.
 */
using System;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Common.Utils;
using Castle.Core;
using Castle.DynamicProxy;

namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class LabelValueCellViewModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// Runs inside the auto-notify proxy made by Create. A converter type that does not
        /// implement the expected interface makes the cast throw here.
        /// </summary>
        public LabelValueCellViewModel(GridPropertyAttribute attribute, IActivator activator)
        {
            if (attribute.ValueConverter != null)
            {
                valueConverter = (ICommonRowPropertyValueConverter) activator.CreateInstance(attribute.ValueConverter);
                valueConverterParameter = attribute.ValueConverterParameter;
            }

            if (attribute.HighlightConverter != null)
                highlightConverter = (ICommonRowPropertyHighlightConverter) activator.CreateInstance(attribute.HighlightConverter);

            FontWeightString = attribute.FontWeightString;
        }

        /// <summary>
        /// The proxy is needed for the virtual properties below to raise change events.
        /// </summary>
        public static LabelValueCellViewModel Create(GridPropertyAttribute attribute, IActivator activator) =>
            AutoNotifyPropertyChangedProxyCreator.Instance.Create<LabelValueCellViewModel>(attribute, activator);

        /// <summary>
        /// Virtual so the interceptor can raise PropertyChanged when the row view model sets them;
        /// FontWeightString is not virtual and is set only in the constructor.
        /// </summary>
        public virtual bool IsVisible { get; set; }
        public virtual string Label { get; set; }
        public string FontWeightString { get; set; }

        /// <summary>
        /// Without a converter, the raw model value is shown as is.
        /// </summary>
        public object Value => valueConverter == null ? modelValue : valueConverter.Convert(modelValue, valueConverterParameter);

        /// <summary>
        /// Without a highlight converter, the category is always Zero.
        /// </summary>
        public HighlightCategory Category => highlightConverter?.Convert(modelValue) ?? HighlightCategory.Zero;

        public void UpdateValue(object newValue)
        {
            modelValue = newValue;
            
            // Value and Category are computed properties, so they never raise change events
            // themselves; this method raises them after each new model value.
            RaisePropertyChanged(valuePropertyName);

            // Category can only change when a highlight converter exists.
            if (highlightConverter != null)
                RaisePropertyChanged(categoryPropertyName);
        }

        private static readonly string valuePropertyName = Property.NameOf<LabelValueCellViewModel, object>(m => m.Value);
        private static readonly string categoryPropertyName = Property.NameOf<LabelValueCellViewModel, HighlightCategory>(m => m.Category);

        private readonly ICommonRowPropertyValueConverter valueConverter;
        private readonly ICommonRowPropertyHighlightConverter highlightConverter;
        private readonly object valueConverterParameter;

        private object modelValue;
    }
}
