using System;
using System.ComponentModel;
using bridenex.olcus.core.Variables;

/// <summary>
/// Olcus core functionality
/// </summary>
namespace bridenex.olcus.core.variables
{
    /// <summary>
    /// A boolean representation
    /// </summary>
    [TypeConverter(typeof(OBooleanTypeConverter))]
    public class OBoolean : OVariable
    {
        /// <summary>
        /// The internal boolean storage
        /// </summary>
        private bool data = false;

        /// <summary>
        /// Initialize as false
        /// </summary>
        public OBoolean()
            : base()
        {
            this.data = false;
        }

        /// <summary>
        /// Initialize the boolean with a value
        /// </summary>
        /// <param name="init"></param>
        public OBoolean(bool init)
        {
            this.data = init;
        }

        /// <summary>
        /// Get the value
        /// </summary>
        public bool get()
        {
            return data;
        }

        /// <summary>
        /// Set the new data with a C# boolean
        /// </summary>
        /// <param name="to"></param>
        public void set(bool to)
        {
            data = to;
        }
        /// <summary>
        /// Set the value from a variable of any type
        /// </summary>
        /// <param name="source"></param>
        public override void set(OVariable source)
        {
            Type cls = source.GetType();
            // The exact runtime type is compared, so subclasses of the numeric types fall through
            // to the later branches or to the final exception.
            if (typeof(OBoolean).Equals(cls))
            {
                OBoolean transfer = (OBoolean)source;
                set(transfer.get());
            }
            else if (typeof(OInteger).Equals(cls))
            {
                OInteger transfer = (OInteger)source;
                set(transfer.get() == 1);
            }
            else if (typeof(OLong).Equals(cls))
            {
                OLong transfer = (OLong)source;
                set(transfer.get() == 1);
            }
            else if (typeof(OFloat).Equals(cls))
            {
                OFloat transfer = (OFloat)source;
                set(transfer.get() == 1);
            }
            else if (typeof(ODouble).Equals(cls))
            {
                ODouble transfer = (ODouble)source;
                set(transfer.get() == 1);
            }
            else if (source is OProperty)
            {
                set(((OProperty)source).get());
            }
            else if (typeof(OString).Equals(cls))
            {
                OString transfer = (OString)source;
                // Lowercasing first lets "TRUE", "On" and "off" pass the keyword check below.
                String val = transfer.get().ToLower();
                // The string is accepted when it matches one of true, false, on or off; anything
                // else throws.
                if (bridenex.support.Tools.indexWithQuotesIsolated("true false on off",0,val) == -1)
                {
                    throw new Exception("The source String is not compatible with boolean. (does not contain true or false)");
                }
                set(val.Equals("true") || val.Equals("on"));
            }
            else
            {
                throw new Exception(cls + " cannot be converted to String");
            }
        }

        /// <summary>
        /// Checks if this boolean equals another boolean
        /// </summary>
        /// <param name="result"></param>
        /// <param name="var"></param>
        public override void oEquals(OBoolean result, OVariable var)
        {
            // The cast throws if the other operand is not an OBoolean, so comparisons with mixed
            // types are not supported here.
            OBoolean other = (OBoolean)var;
            result.set(other.get().Equals(this.get()));
        }

        /// <summary>
        /// Bitwise and
        /// </summary>
        /// <param name="result"></param>
        /// <param name="var"></param>
        public override void and(OBoolean result, OVariable var)
        {
            OBoolean other = (OBoolean)var;
            result.set(other.get() && this.get());
        }

        /// <summary>
        /// Bitwise or
        /// </summary>
        /// <param name="result"></param>
        /// <param name="var"></param>
        public override void or(OBoolean result, OVariable var)
        {
            OBoolean other = (OBoolean)var;
            result.set(other.get() || this.get());
        }

        /// <summary>
        /// Bitwise xor
        /// </summary>
        /// <param name="result"></param>
        /// <param name="var"></param>
        public override void xor(OBoolean result, OVariable var)
        {
            OBoolean other = (OBoolean)var;
            result.set(other.get() ^ this.get());
        }


        /// <summary>
        /// Return the value as a parseble string representation
        /// 
        /// </summary>
        /// <returns></returns>
        public override string getValueAsString()
        {
            if (data)
                return "true";
            else
                return "false";
        }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This gives "True" or "False" with capitals, unlike getValueAsString, which returns
            // the lowercase parseable form.
            return "" + data;
        }

        
    }
}
