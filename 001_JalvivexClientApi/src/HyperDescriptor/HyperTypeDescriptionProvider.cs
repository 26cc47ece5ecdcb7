/*
 * Add puts a new provider in front of the type's current one, and this provider builds one
 * Descriptor per type asked about and caches it. The Descriptor takes the parent's properties once
 * and swaps each one it can match to a PropertyInfo with a getter for a
 * CompiledPropertyDescriptor. That descriptor reads and writes through expression-compiled
 * delegates and asks the parent descriptor for everything else.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Jalvivex.ClientApi.HyperDescriptor
{
	/// <summary>
	/// Makes TypeDescriptor read and write the properties of a type (and of types derived from it)
	/// through compiled delegates instead of reflection, for grids and bindings that read many rows.
	/// </summary>
	public sealed class HyperTypeDescriptionProvider : TypeDescriptionProvider
	{
		private readonly ConcurrentDictionary<Type, ICustomTypeDescriptor> descriptors = new ConcurrentDictionary<Type, ICustomTypeDescriptor>();

		private HyperTypeDescriptionProvider(TypeDescriptionProvider parent) : base(parent)
		{
		}

		public static void Add(Type type)
		{
			// The current provider becomes the parent, so any metadata this class does not replace
			// still comes from it.
			TypeDescriptor.AddProvider(new HyperTypeDescriptionProvider(TypeDescriptor.GetProvider(type)), type);
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			// The cache is keyed by type alone and the instance is dropped, so every instance of a
			// type shares the descriptor built on the first request.
			return descriptors.GetOrAdd(objectType, type => new Descriptor(base.GetTypeDescriptor(type, null)));
		}

		private sealed class Descriptor : CustomTypeDescriptor
		{
			private readonly PropertyDescriptorCollection properties;

			public Descriptor(ICustomTypeDescriptor parent) : base(parent)
			{
				properties = new PropertyDescriptorCollection(base.GetProperties().Cast<PropertyDescriptor>().Select(Compile).ToArray(), true);
			}

			public override PropertyDescriptorCollection GetProperties() => properties;

			/// <summary>
			/// A null filter gives all properties; otherwise a property must match every given
			/// attribute.
			/// </summary>
			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) =>
				new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().Where(p => attributes == null || attributes.All(p.Attributes.Matches)).ToArray(), true);

			/// <summary>
			/// A property the type declares plainly gets compiled accessors; any other keeps its descriptor.
			/// </summary>
			private static PropertyDescriptor Compile(PropertyDescriptor property)
			{
				// Among public, non-indexed instance properties of that name, one declared on
				// ComponentType itself wins: when a derived class hides an inherited property with
				// new, both share the name and the derived one is taken.
				var info = property.ComponentType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.Name == property.Name && p.GetIndexParameters().Length == 0).OrderBy(p => p.DeclaringType == property.ComponentType ? 0 : 1).FirstOrDefault();
				return info?.GetMethod == null ? property : new CompiledPropertyDescriptor(property, info);
			}
		}

		private sealed class CompiledPropertyDescriptor : PropertyDescriptor
		{
			private readonly PropertyDescriptor parent;
			private readonly Func<object, object> getter;
			private readonly Action<object, object> setter;

			public CompiledPropertyDescriptor(PropertyDescriptor parent, PropertyInfo info) : base(parent)
			{
				this.parent = parent;
				var component = Expression.Parameter(typeof(object));
				var value = Expression.Parameter(typeof(object));
				var property = Expression.Property(Expression.Convert(component, info.DeclaringType), info);
				getter = Expression.Lambda<Func<object, object>>(Expression.Convert(property, typeof(object)), component).Compile();
				if (info.SetMethod != null && info.SetMethod.IsPublic && !parent.IsReadOnly)
				{
					// A null value for a value-type property fails in this conversion, since null
					// cannot be unboxed.
					setter = Expression.Lambda<Action<object, object>>(Expression.Assign(property, Expression.Convert(value, info.PropertyType)), component, value).Compile();
				}
			}

			public override Type ComponentType => parent.ComponentType;
			public override bool IsReadOnly => setter == null;
			public override Type PropertyType => parent.PropertyType;
			public override bool CanResetValue(object component) => parent.CanResetValue(component);
			public override void ResetValue(object component) => parent.ResetValue(component);
			public override bool ShouldSerializeValue(object component) => parent.ShouldSerializeValue(component);
			public override object GetValue(object component) => getter(component);

			public override void SetValue(object component, object value)
			{
				setter(component, value);
				// The compiled setter raises no change event of its own, so handlers added through
				// AddValueChanged are told here.
				OnValueChanged(component, EventArgs.Empty);
			}
		}
	}
}
