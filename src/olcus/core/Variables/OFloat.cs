/*
 * Holds a numeric script variable in a double field and implements the arithmetic, comparison and
 * conversion operations of OVariable for it. set(OVariable) copies values from other variable
 * kinds by checking their exact runtime type. The binary operations instead require the other
 * operand to already be an OFloat. parse checks and converts raw text, always with a fixed en-us
 * culture.
 */
using System;

namespace bridenex.olcus.core.variables
{
	/// <summary>
	/// Summary description for OFloat.
	/// </summary>
	public class OFloat : OVariable
	{
		protected double data = 0;

		public OFloat () : base()
		{}
		/// <summary>
		/// Only digits and '.' pass the check, so input with a sign, an exponent or spaces throws
		/// before parsing. With en-us, '.' is always the decimal separator, so "3.5" gives 3.5 on
		/// any machine.
		/// </summary>
		public static float parse (string toParse)
		{
			if (!bridenex.support.Tools.checkContainsOnly(toParse, "0123456789."))
				throw new Exception("Invalid float value!");

			return float.Parse(toParse, System.Globalization.CultureInfo.CreateSpecificCulture("en-us"));
		}

		public OFloat(double init)
		{
			data = init;
		}

		public double get()
		{
			return data;
		}
		public void set(double num)
		{
			this.data = num;
		}

		public override void set(OVariable source)
		{
			System.Type	type = source.GetType();

			// Type.Equals matches the exact class only. A subclass of one of these types fails
			// these branches and reaches the OProperty test or the exception.
			if (typeof(OFloat).Equals(type))
				set(((OFloat)source).get());
			else if (typeof(ODouble).Equals(type))
				set(((ODouble)source).get());
			else if (typeof(OInteger).Equals(type))
				set(((OInteger)source).get());
			else if (typeof(OLong).Equals(type))
				set(((OLong)source).get());
			else if (typeof(OString).Equals(type))
				set(double.Parse(((OString)source).get(), System.Globalization.CultureInfo.CreateSpecificCulture("en-us")));
			else if (typeof(OBoolean).Equals(type))
			{
				// false becomes 0 and true becomes 1.
				OBoolean bool0 = (OBoolean)source;
				if (bool0.get() == false)
					set(0);
				else
					set(1);
			}
			else if (source is bridenex.olcus.core.Variables.OProperty)
			{
				set((source as bridenex.olcus.core.Variables.OProperty).get());
			}
			else
				throw new Exception(type + " cannot be converted to " + this.GetType());
		}
		public override int strenght()
		{
			return 25;
		}

		public override void add(OVariable var)
		{
			// The cast throws InvalidCastException unless var is an OFloat, so callers must
			// convert operands first. The same holds for every operation below.
			OFloat toAdd= (OFloat)var;
			this.data += toAdd.get();
		}
		public override void sub(OVariable var)
		{
			OFloat toAdd= (OFloat)var;
			this.data -= toAdd.get();
		}
		public override void mul(OVariable var)
		{
			OFloat toAdd= (OFloat)var;
			this.data *= toAdd.get();
		}
		public override void div(OVariable var)
		{
			OFloat toAdd= (OFloat)var;
			// Double division does not throw on zero: 1.0 / 0 gives Infinity and 0.0 / 0 gives
			// NaN.
			this.data /= toAdd.get();
		}

		public override void oEquals (OBoolean result, OVariable var)
		{
			OFloat toAdd= (OFloat)var;
			// double.Equals treats NaN as equal to NaN, unlike the == operator.
			result.set(this.get().Equals(toAdd.get()));
		}

		public override void isGreater (OBoolean result, OVariable var)
		{
			OFloat toAdd= (OFloat)var;
			result.set(this.get() > toAdd.get());
		}
		public override void isLess (OBoolean result, OVariable var)
		{
			OFloat toAdd= (OFloat)var;
			result.set(this.get() < toAdd.get());
		}
		public override void isGreaterOrEqual (OBoolean result, OVariable var)
		{
			OFloat toAdd= (OFloat)var;
			result.set(this.get() >= toAdd.get());
		}
		public override void isLessOrEqual (OBoolean result, OVariable var)
		{
			OFloat toAdd= (OFloat)var;
			result.set(this.get() <= toAdd.get());
		}

		public override string getValueAsString()
		{
			// Concatenation formats with the current culture, so the text can differ from the
			// en-us form that parse and set read.
			return this.data + "";
		}

		public override string ToString()
		{
			return data.ToString();
		}
	}
}
