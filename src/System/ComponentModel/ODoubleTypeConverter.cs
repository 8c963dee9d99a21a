/*
 * Lets the component model turn a double, float or string into an ODouble, and an ODouble back
 * into any of those three types. Every other source or destination type is passed to the base
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using bridenex.olcus.core.variables;

namespace System.ComponentModel
{
	/// <summary>
	/// Converts Quantities to and from other Formats.
	/// </summary>
	public class ODoubleTypeConverter:TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(double))
				return true;
			if (sourceType == typeof(float))
				return true;
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(double))
				return true;
			if (destinationType == typeof(float))
				return true;
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is double)
			{
				return new ODouble((double)value);
			}
			if (value is float)
				return new ODouble((double)(float)value);
			
			if (value is string)
				return new ODouble(double.Parse(value as string));

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (value is ODouble)
			{
				if (destinationType == typeof(double))
					return ((ODouble)value).get();
				if (destinationType == typeof(float))
					return (float)((ODouble)value).get();
				if (destinationType == typeof(string))
					return ((ODouble)value).get().ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
