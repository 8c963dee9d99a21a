/*
 * Holds a script variable as a signed 64-bit value. It can take a value from other variable kinds
 * and do arithmetic and comparisons against another variable. set(OVariable) picks a conversion by
 * the source's exact runtime type. Arithmetic and comparisons cast the operand to OInteger, so the
 * operand must be an OInteger or a subclass; anything else throws InvalidCastException. OLong
 * shares the same storage and methods, and only checks for OLong and OInteger sources first.
 */
using System;
using System.ComponentModel;
using bridenex.olcus.core.Variables;


namespace bridenex.olcus.core.variables
{
    [TypeConverter(typeof (OIntegerTypeConverter))]
    public class OInteger : OVariable
    {
        /// <summary>
        /// Shared storage for OInteger and OLong, which is why it is protected; a new instance
        /// starts at 0.
        /// </summary>
        protected long data = 0;


        public OInteger()
        {
        }

        public OInteger(long init)
        {
            data = init;
        }


        public long get()
        {
            return data;
        }

        /// <summary>
        /// Narrows the stored long to int; outside a checked context, values beyond int range wrap,
        /// e.g. 4294967297 becomes 1.
        /// </summary>
        public int getInt()
        {
            return (int) data;
        }

        public void set(long num)
        {
            data = num;
        }

        public override void set(OVariable source)
        {
            Type type = source.GetType();
            // Matching is by exact type, not by inheritance, so a subclass of a listed type does
            // not enter its branch.
            if (typeof (OInteger).Equals(type))
            {
                OInteger el = (OInteger) source;
                set(el.get());
                // optimized variation for the most used type
            }
            else if (typeof (ODouble).Equals(type))
            {
                // The value is narrowed through int before it is stored, so anything outside int
                // range does not survive even though data is a long.
                ODouble el = (ODouble) source;
                set((int) el.get());
            }
            else if (typeof (OFloat).Equals(type))
            {
                OFloat el = (OFloat) source;
                set((int) el.get());
            }
            else if (typeof (OLong).Equals(type))
            {
                OLong el = (OLong) source;
                set((int) el.get());
            }
            else if (typeof (OString).Equals(type))
            {
                // int.Parse throws FormatException for text that is not an integer and
                // OverflowException beyond int range, so "3.5" or "5000000000" fails here.
                OString el = (OString) source;
                set(int.Parse(el.get()));
            }
                //0 or 1 will be returned. never less, never more
            else if (typeof (OBoolean).Equals(type))
            {
                OBoolean el = (OBoolean) source;
                if (!el.get())
                    set(0);
                else
                    set(1);
            }
            else if (source is OProperty)
            {
                set((source as OProperty).get());
            }
            else
                throw new Exception(type + " cannot be converted to " + GetType());
        }

        public override int strenght()
        {
            return 10;
        }

        public override void add(OVariable var)
        {
            // Overflow is not checked here, so outside a checked context the sum wraps around the
            // long range.
            OInteger cast = (OInteger) var;
            data += cast.get();
        }

        public override void sub(OVariable var)
        {
            OInteger cast = (OInteger) var;
            data -= cast.get();
        }

        public override void mul(OVariable var)
        {
            OInteger cast = (OInteger) var;
            data *= cast.get();
        }

        public override void div(OVariable var)
        {
            OInteger cast = (OInteger) var;
            // A zero divisor throws DivideByZeroException, because this is integer division.
            data /= cast.get(); // intergers loose precision 3/2=1; of course
        }

        public override void oEquals(OBoolean result, OVariable var)
        {
            OInteger cast = (OInteger) var;
            // Compares the two long values, so an OLong and an OInteger holding the same number
            // are equal.
            result.set(get().Equals(cast.get()));
        }

        public override void isGreater(OBoolean result, OVariable var)
        {
            OInteger cast = (OInteger) var;
            result.set(get() > cast.get());
        }

        public override void isLess(OBoolean result, OVariable var)
        {
            OInteger cast = (OInteger) var;
            result.set(get() < cast.get());
        }

        public override void isGreaterOrEqual(OBoolean result, OVariable var)
        {
            OInteger cast = (OInteger) var;
            result.set(get() >= cast.get());
        }

        public override void isLessOrEqual(OBoolean result, OVariable var)
        {
            OInteger cast = (OInteger) var;
            result.set(get() <= cast.get());
        }

        public override String getValueAsString()
        {
            // Gives the same text as ToString, e.g. -42 gives "-42".
            return "" + data;
        }

        public override String ToString()
        {
            return data.ToString();
        }
    }

    /// <summary>
    /// Reuses OInteger's long storage, arithmetic and conversions, and differs only in how set
    /// handles its source.
    /// </summary>
    [TypeConverter(typeof (OIntegerTypeConverter))]
    public class OLong : OInteger
    {
        public OLong()
        {
        }

        public OLong(long init)
        {
            data = init;
        }

        public override void set(OVariable source)
        {
            Type type = source.GetType();
            // OLong and OInteger sources are copied as a full long here, so they avoid the int
            // narrowing that other kinds go through in the base class.
            if (typeof (OLong).Equals(type))
            {
                OLong el = (OLong) source;
                set(el.get());
            }
            else if (typeof (OInteger).Equals(type))
            {
                OInteger el = (OInteger) source;
                set(el.get());
            }
            else
                base.set(source);
        }
    }
}
