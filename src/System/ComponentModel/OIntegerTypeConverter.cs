using System;
using System.ComponentModel;
using System.Globalization;
using bridenex.olcus.core.variables;

namespace System.ComponentModel
{
    /// <summary>
    /// Converts Integers to OIntegers
    /// </summary>
    public class OIntegerTypeConverter : TypeConverter
    {
        // Returns whether this converter can convert an object of one type to the type of this converter.
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only long and string are accepted. Other sources, including int, are left to the
            // base converter.
            if (sourceType == typeof(long))
                return true;
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        // Returns whether this converter can convert the object to the specified type, using the specified context.
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(long))
                return true;
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        // Converts the given object to the type of this converter, using the specified context and culture information.
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A boxed int is not a long, so an int value falls through to the base converter,
            // which throws NotSupportedException.
            if (value is long)
            {
                return new OInteger((long)value);
            }
            if (value is string)
            {
                // long.Parse throws FormatException on invalid text and OverflowException outside
                // the long range. A null value is not a string and also goes to the base
                // converter.
                return new OInteger(long.Parse((string)value));
            }
            return base.ConvertFrom(context, culture, value);
        }

        // Converts the given value object to the specified type, using the specified context and culture information.
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Values that are not OInteger, or other destination types, are handled by the base
            // converter.
            if (value is OInteger)
            {
                if (destinationType == typeof(long))
                    return (value as OInteger).get();
                if (destinationType == typeof(string))
                    return (value as OInteger).get().ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
