/*
 * Settings for a line annotation with a label: placement starts at Axis and the label is shown by
 * default. Each setter stores the value and then raises a property-change notification, which the
 * bindings in the labelled annotation view model react to.
 */
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using System.Diagnostics;
using System.Xml.Serialization;
using Jalvivex.Common.Utils;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Line;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.HorizontalLine
{
	[DebuggerDisplay("Line with Label Annotation")]
	public class LabelledLineAnnotationSettings : AnnotationSettings, ILabelledLineAnnotationSettings
	{
		/// <summary>
		/// Protected backing fields let subclasses read or set the value directly, which raises no
		/// notification.
		/// </summary>
		protected AnnotationLabelPlacement labelPlacement = AnnotationLabelPlacement.Axis;

		protected bool showLabel = true;

		public virtual AnnotationLabelPlacement LabelPlacement
		{
			get
			{ 
				return labelPlacement;
			}
			set
			{ 
				labelPlacement = value;
				NotifyPropertyChanged(() => LabelPlacement);
			}
		}

		public virtual bool ShowLabel
		{
			get
			{ 
				return showLabel;
			}
			set
			{ 
				showLabel = value;
				NotifyPropertyChanged(() => ShowLabel);
			}
		}
	}
}
