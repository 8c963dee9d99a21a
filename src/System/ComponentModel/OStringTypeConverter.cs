/*
 * Lets the .NET component model turn plain strings into OString values and OString values back
 * into strings. The two Can methods report string as supported on top of what TypeConverter itself
 * allows. ConvertFrom wraps an incoming string in a new OString, and ConvertTo unwraps one with
 * get(). Any other type pairing falls through to the TypeConverter base methods.
 */
using System;
using System.Globalization;
using bridenex.olcus.core.variables;

namespace System.ComponentModel
{
    /// <summary>
    /// converts OLCUS String Objects from and to strings
    /// </summary>
    public class OStringTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;
            else return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) return true;
            else return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The `is string` test above guarantees a non-null string here, and each call
                // builds a new OString.
                return new OString(value as string);
            }
            else return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is OString)
            {
                // When an OString is asked for a non-string destination, it falls through to the
                // base conversion below.
                if (destinationType == typeof(string)) return (value as OString).get();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
