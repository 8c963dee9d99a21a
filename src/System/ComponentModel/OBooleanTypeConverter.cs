/*
 * Lets the component model convert between bool, string and the OBoolean wrapper type, on top of
 * the stock BooleanConverter. CanConvertFrom and CanConvertTo accept those three types and pass
 * any other type to the base class. ConvertFrom builds a new OBoolean from a bool or a string, and
 * ConvertTo unwraps an OBoolean into a bool or its text form. Every value is reported valid, and
 * the standard values offered are two fresh OBoolean instances, true and false. Each can-convert
 * and convert call writes the type names involved to the debug output.
 */
using System;
using System.ComponentModel;
namespace System.ComponentModel {
	public class OBooleanTypeConverter : BooleanConverter {
		public override	bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			System.Diagnostics.Debug.WriteLine("CanConvertFrom" + sourceType.Name);
			if (sourceType == typeof(bool))
				return true;
			if (sourceType == typeof(string))
				return true;
			if (sourceType == typeof(bridenex.olcus.core.variables.OBoolean))
				return true;							
			return base.CanConvertFrom(context, sourceType);
		}
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			System.Diagnostics.Debug.WriteLine("CanConvertTo" + destinationType.Name);
			if (destinationType == typeof(bool))
				return true;
			if (destinationType == typeof(string))
				return true;
			if (destinationType == typeof(bridenex.olcus.core.variables.OBoolean))
				return true;							
			return base.CanConvertTo(context, destinationType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			System.Diagnostics.Debug.WriteLine("convertFrom" + value.GetType().Name);
			if (value is bool)
				return new bridenex.olcus.core.variables.OBoolean((bool)value);
			// Only the text "true" in any letter case gives a true OBoolean, because the string is
			// lower-cased and compared exactly. For example "TRUE" gives true, while "1", "yes" or
			// " true" with a leading space give false.
			if (value is string)
				return new bridenex.olcus.core.variables.OBoolean(value.ToString().ToLower().Equals("true"));
																	
			return base.ConvertFrom(context, culture, value);
		}
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
			System.Diagnostics.Debug.WriteLine("convertTo" + value.GetType().Name + ":" +  destinationType.Name);
			// A value that is not an OBoolean, such as a plain bool, goes straight to
			// BooleanConverter, so only OBoolean values are unwrapped by the branches below.
			if (!(value is bridenex.olcus.core.variables.OBoolean))
				return base.ConvertTo(context, culture, value, destinationType);
			if (destinationType == typeof(bool))
				return ((bridenex.olcus.core.variables.OBoolean) value).get();
			// Appending an empty string turns the result of get() into its text form.
			if (destinationType == typeof(string))
				return ((bridenex.olcus.core.variables.OBoolean) value).get() + "";
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool IsValid(ITypeDescriptorContext context, object value) {
			// Any value, whatever its type, passes validation here.
			return true;
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}
		/// <summary>
		/// Each call builds new OBoolean instances, so the standard values are never the same
		/// objects the caller holds.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			bridenex.olcus.core.variables.OBoolean[] vals = new bridenex.olcus.core.variables.OBoolean[] {
        new bridenex.olcus.core.variables.OBoolean(true),
        new bridenex.olcus.core.variables.OBoolean(false)
		};
		return new TypeConverter.StandardValuesCollection(vals);
		}
	}
}
