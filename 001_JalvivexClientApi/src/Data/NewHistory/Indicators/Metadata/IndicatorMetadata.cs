using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata.Constraints;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Data.NewHistory.Indicators.Metadata
{
	/// <summary>
	/// Provides metadata associated with the indicator.
	/// </summary>
	public abstract class IndicatorMetadata
	{
		protected class ParameterMetadataList : List<ParameterMetadata>
		{
			/// <summary>
			/// Default Add method for integer ranges like time periods and whatnot.
			/// </summary>
			public void Add(int min, int max, int defaultValue)
					=> Add(new ParameterMetadata(ParameterTimePeriodsKey, ParameterTimePeriodsText, new IntRangeParameterConstraint(min, max, defaultValue)));

			/// <summary>
			/// Simple convenience wrapper for ParameterMetadata. Unlike the above Add method,
			/// this one has to specify all keys explicitly.
			/// This one is mostly for integer parameters, use the other overload for double ones.
			/// </summary>
			public void Add(String key, String displayName, int min, int max, int defaultValue) =>
				Add(new ParameterMetadata(key, displayName, new IntRangeParameterConstraint(min, max, defaultValue)));

			public void Add(String key, String displayName, double min, double max, double defaultValue)
				=> Add(new ParameterMetadata(key, displayName, new DoubleRangeParameterConstraint(min, max, defaultValue)));

			/// <summary>
			/// The default value is passed through untouched. It is expected to be a member of
			/// enumType.
			/// </summary>
			public void Add(String key, String displayName, Type enumType, Object defaultValue)
				=> Add(new ParameterMetadata(key, displayName, new EnumParameterConstraint(enumType, defaultValue)));
		}

		protected class TransformProviderList : List<TransformProviderRecord>
		{
			public void Add(Type providerType, DestinationPanelType destinationPanel)
				=> Add(new TransformProviderRecord(providerType, destinationPanel));
		}

		/// <summary>
		/// Results are cached per indicator type for the process lifetime. A type that throws
		/// during lookup is not stored by this code, so it may be retried on the next call.
		/// </summary>
		private static readonly Func<Type, IndicatorMetadata> getMetadataMemoized = Memoization.ThreadsafeMemoize<Type, IndicatorMetadata>(GetMetadataInternal);

		public const String PathMa = "Moving Averages";

		public const String PathOsc = "Oscillators";

		public const String PathOther = "Other";

		public const String ParameterTimePeriodsKey = "TimePeriods";

		public const String ParameterTimePeriodsText = "Time interval";

		readonly string displayName;

		readonly string description;

		readonly IndicatorDataType inputDataType;

		readonly IndicatorDataType outputDataType;

		readonly IEnumerable<TransformProviderRecord> transformProviders;

		readonly String[] treePath;

		readonly IEnumerable<ParameterMetadata> parameters;

		readonly DestinationPanelType destinationPanel;
		
		readonly IndicatorDefaultInputType defaultInput;

		/// <summary>
		/// Creates a new instance of IndicatorMetadata without transform providers.
		/// </summary>
		/// <param name="displayName">Indicator's display name.</param>
		/// <param name="description">Indicator's description.</param>
		/// <param name="inputDataType">Indicator input data type, whether it takes single series, ohlc or ohlcv data.</param>
		/// <param name="outputDataType">Output data type.</param>
		/// <param name="treePath">Specifies whereabouts in the tree tooltip the indicator should be displayed.</param>
		/// <param name="parameters">List of parameters accepted by the indicator and the constraints.</param>
		/// <param name="destinationPanel">Where the indicator should be displayed.</param>
		/// <exception cref="ArgumentException">Indicator can be added and destination is neither <see cref="DestinationPanelType.SameAsSource"/> nor <see cref="DestinationPanelType.SeparatePanel"/></exception>
		protected IndicatorMetadata(
			String displayName,
			String description,
			IndicatorDataType inputDataType,
			IndicatorDataType outputDataType,
			String[] treePath,
			IEnumerable<ParameterMetadata> parameters,
			DestinationPanelType destinationPanel,
			IndicatorDefaultInputType defaultInput)
			: this(displayName, description, inputDataType, outputDataType, new TransformProviderRecord[0], treePath, parameters, destinationPanel, defaultInput)
		{
			// This check runs after the chained constructor has assigned inputDataType, so
			// CanBeAdded reads the real value here. Only addable indicators are limited to
			// SameAsSource or SeparatePanel. Internal-input indicators skip the check.
			if (CanBeAdded && destinationPanel != DestinationPanelType.SameAsSource && destinationPanel != DestinationPanelType.SeparatePanel)
			{
				throw new System.ArgumentException(string.Format("Destination panel type can be either {0} or {1}, you cannot use {2} destinationPanel", DestinationPanelType.SameAsSource, DestinationPanelType.SeparatePanel, destinationPanel));
			}
		}

		protected IndicatorMetadata(
			String displayName,
			String description,
			IndicatorDataType inputDataType,
			IndicatorDataType outputDataType,
			IEnumerable<TransformProviderRecord> transformProviders,
			String[] treePath,
			IEnumerable<ParameterMetadata> parameters,
			IndicatorDefaultInputType defaultInput)
			: this(displayName, description, inputDataType, outputDataType, transformProviders, treePath, parameters, DestinationPanelType.Undefined, defaultInput)
		{
		}

		/// <summary>
		/// Shared by both public constructors. The transform overload always passes Undefined as
		/// the panel, and the other overload passes an empty provider array.
		/// </summary>
		IndicatorMetadata(
			String displayName,
			String description,
			IndicatorDataType inputDataType,
			IndicatorDataType outputDataType,
			IEnumerable<TransformProviderRecord> transformProviders,
			String[] treePath,
			IEnumerable<ParameterMetadata> parameters,
			DestinationPanelType destinationPanel,
			IndicatorDefaultInputType defaultInput)
		{
			// Ohlc and Ohlcv inputs must default to the matching input, Internal input must
			// default to Undefined, and Single input may use any default except Ohlc. Any other
			// pairing throws before fields are assigned, so no partially built metadata exists.
			if (inputDataType == IndicatorDataType.Ohlc && defaultInput != IndicatorDefaultInputType.Ohlc)
			{
				throw new ArgumentException("Indicator with Ohlc input type can only use Ohlc as it's default input, got " + defaultInput.ToString());
			}
			if (inputDataType == IndicatorDataType.Ohlcv && defaultInput != IndicatorDefaultInputType.Ohlcv)
			{
				throw new ArgumentException("Indicator with OhlcV input type can only use OhlcV as it's default input, got " + defaultInput.ToString());
			}
			if (inputDataType == IndicatorDataType.Internal && defaultInput != IndicatorDefaultInputType.Undefined)
			{
				throw new ArgumentException("Indicators with internal input types can't have default input type, got " + defaultInput.ToString());
			}
			if (inputDataType == IndicatorDataType.Single && defaultInput == IndicatorDefaultInputType.Ohlc)
			{
				throw new ArgumentException("Indicator with single input type can't have Ohlc default input type");
			}
			this.displayName = displayName;
			this.description = description;
			this.inputDataType = inputDataType;
			this.outputDataType = outputDataType;
			this.transformProviders = transformProviders;
			this.treePath = treePath;
			this.parameters = parameters;
			this.destinationPanel = destinationPanel;
			this.defaultInput = defaultInput;
		}

		static IndicatorMetadata GetMetadataInternal(Type indicatorType)
		{
			if (indicatorType.IsGenericType)
			{
				indicatorType = indicatorType.GetGenericTypeDefinition();
			}

			// Generic indicators are looked up by their open definition, so every closed form of
			// one generic indicator shares a single metadata instance through the memoized cache.
			var metadataAttr = (IndicatorMetadataAttribute) Attribute.GetCustomAttribute(indicatorType, typeof(IndicatorMetadataAttribute));
			if (metadataAttr == null)
			{
				throw new InvalidOperationException(String.Format("Type {0} doesn't have an attribute of type {1}.", indicatorType, typeof(IndicatorMetadataAttribute)));
			}
			var value = Activator.CreateInstance(metadataAttr.IndicatorMetadataType) as IndicatorMetadata;
			if (value == null)
			{
				throw new InvalidOperationException(String.Format("Unable to obtain {0} from {1}.", typeof(IndicatorMetadata), metadataAttr.IndicatorMetadataType));
			}
			return value;
		}

		public static IndicatorMetadata GetMetadata(Type indicatorType) => getMetadataMemoized(indicatorType);

		/// <summary>
		/// Unlike GetMetadata, this is not cached and does not reduce generic types to their
		/// definition.
		/// </summary>
		public static bool HasMetadata(Type indicatorType)
			=> Attribute.GetCustomAttribute(indicatorType, typeof(IndicatorMetadataAttribute)) != null;

		public string DisplayName => displayName;

		public string Description => description;

		/// <summary>
		/// Data type (or rather, what data does it need to be applied upon) expected by the indicator.
		/// </summary>
		public IndicatorDataType InputDataType => inputDataType;

		/// <summary>
		/// Data type of the output data of the indicator.
		/// </summary>
		public IndicatorDataType OutputDataType => outputDataType;

		/// <summary>
		/// Suggested line color for the indicator.
		/// </summary>
		public virtual Color LineColor => Color.FromArgb(0xFF, 0x62, 0xA7, 0x0F);

		/// <summary>
		/// Suggested fill color for the indicator when cloud histogram option is enabled.
		/// </summary>
		public virtual Color FillColor => Color.FromArgb(0x80, LineColor);

		public String[] TreePath => treePath;

		public IEnumerable<ParameterMetadata> Parameters => parameters;

		/// <summary>
		/// Suggested destination panel where indicators transformed (or not) with this metadata should be displayed.
		/// When a type can be transformed (<seealso cref="CanBeTransformed"/>===true) and there are transforms to other
		/// metadata, this uses the first transform metadata and it's destination panel type.
		/// </summary>
		public DestinationPanelType DestinationPanel => CanBeTransformed && transformProviders.Any() ? transformProviders.First().DestinationPanel : destinationPanel;

		/// <summary>
		/// Input type suggestion for this indicator type.
		/// </summary>
		public IndicatorDefaultInputType DefaultInput => defaultInput;

		public bool CanBeAdded
		{
			get
			{
				// Unknown and unrecognised values throw rather than return false, so an
				// uninitialised input type surfaces on first use. Because the first constructor
				// reads this property, such a type fails at construction.
				switch (inputDataType)
				{
				case IndicatorDataType.Single:
				case IndicatorDataType.Ohlc:
				case IndicatorDataType.Ohlcv:
					return true;
				case IndicatorDataType.Internal:
					return false;
				case IndicatorDataType.Unknown:
					throw new InvalidOperationException("inputDataType is not initialized.");
				default:
					throw new InvalidOperationException(String.Format("inputDataType value {0} is not valid.", inputDataType));
				}
			}
		}

		public bool CanBeTransformed
		{
			get
			{
				// Internal and Ohlc outputs are treated as needing a transform before display.
				// Single and Ohlcv outputs are shown as they are.
				switch (outputDataType)
				{
				case IndicatorDataType.Single:
					return false;
				case IndicatorDataType.Internal:
					return true;
				case IndicatorDataType.Ohlc:
					return true;
				case IndicatorDataType.Ohlcv:
					return false;
				case IndicatorDataType.Unknown:
					throw new InvalidOperationException("outputDataType is not initialized.");
				default:
					throw new InvalidOperationException(String.Format("outputDataType value {0} is not valid.", outputDataType));
				}
			}
		}

		public IEnumerable<TransformProviderRecord> GetTransformers(Type indicatorType)
		{
			// For a closed generic indicator, each provider is closed over the indicator's own
			// type arguments. For example, an indicator of double turns a provider of the open
			// form into a provider of double. Providers must therefore take the same number of
			// type parameters as the indicator.
			if (!indicatorType.IsGenericType)
				return transformProviders;

			var parentGenericArguments = indicatorType.GetGenericArguments();

			return transformProviders
				.Select(childType => new TransformProviderRecord(childType.ProviderType.MakeGenericType(parentGenericArguments), childType.DestinationPanel))
				.ToList();
		}

		public Dictionary<string, object> GetDefaultParameters()
		{
			var result = new Dictionary<string, object>();
			foreach (var parameter in parameters)
			{
				Object defaultValue = null;
				var matched = false;
				// The constraint checks are not exclusive. If a constraint matched more than one,
				// the last match sets the value. Any other constraint type throws instead of
				// yielding a null default.
				var intConstraint = parameter.Constraint as IntRangeParameterConstraint;
				if (intConstraint != null)
				{
					defaultValue = intConstraint.DefaultValue;
					matched = true;
				}
				var doubleConstraint = parameter.Constraint as DoubleRangeParameterConstraint;
				if (doubleConstraint != null)
				{
					defaultValue = doubleConstraint.DefaultValue;
					matched = true;
				}
				var enumConstraint = parameter.Constraint as EnumParameterConstraint;
				if (enumConstraint != null)
				{
					defaultValue = enumConstraint.DefaultValue;
					matched = true;
				}
				if (!matched)
				{
					throw new InvalidOperationException("Unsupported constraint type " + parameter.Constraint);
				}
				// Add throws on a repeated key, so two parameters with the same key in one list
				// make this method fail. The convenience Add(min, max, default) always uses the
				// TimePeriods key, so it can be used at most once per indicator.
				result.Add(parameter.Key, defaultValue);
			}
			return result;
		}
	}
}
