using System;
using System.Globalization;
using System.ComponentModel;

namespace bridenex.olcus.core.variables
{
	[TypeConverter(typeof(OStringTypeConverter))]
	public class OString : OVariable
	{
		private String data =null ;
		
		///<summary>Standard constructor</summary>
		public OString() {
            // Starts as an empty string, not null.
            data = "";
		}
		///<summary>initialize with a given value</summary>
		///<param name="init">the intial valie</param>
		public OString(String init)	{
			data=init;
		}
		///<summary>retrieve contained value</summary>
		///<returns>contained value</returns>
		public String get()	{
			return data;
		}
		///<summary>set a new value</summary>
		///<param name="str">the new value</param>
		public void set(String str)	{
			this.data = str;
		}
        /// <summary>
        /// Matches on the exact runtime type, so subclasses of the listed types throw. Only
        /// OProperty is matched with "is".
        /// </summary>
        public override void set(OVariable source){
            Type st = source.GetType();
            if(typeof(OString).Equals(st)){
                OString Isource = (OString)source;
                set(Isource.get());
            }
            else if(typeof(OInteger).Equals(st)){
                OInteger Isource = (OInteger)source;
                set( ""+Isource.get());
            }
            else if(typeof(OLong).Equals(st)){
                OLong Isource = (OLong)source;
                set( ""+Isource.get());
            }
            else if(typeof(OFloat).Equals(st)){
                // Floats use the invariant culture, so 1.5 always gives "1.5". ODouble goes
                // through string concatenation, which follows the current culture, so a German
                // locale gives "1,5".
                OFloat Isource = (OFloat)source;
                set( Convert.ToString(Isource.get() , CultureInfo.InvariantCulture));
            }
            else if(typeof(ODouble).Equals(st)){
                ODouble Isource = (ODouble)source;
                set( ""+Isource.get());
            }
            else if(typeof(OBoolean).Equals(st)){
                OBoolean Isource = (OBoolean)source;
                // Lowercase "true"/"false", not bool.ToString's "True"/"False".
                if(Isource.get()) set("true");
                else set("false");
            }
            else if(typeof(OArray).Equals(st)){
                OArray a = (OArray)source;
                set(a.getValueAsString()??"");
            }
            else if(source is bridenex.olcus.core.Variables.OProperty){
                set((source as bridenex.olcus.core.Variables.OProperty).get());
            }
            else throw new Exception(st+" cannot be converted to String");
        }

        public override int strenght() {
            return 1000;
        }
        ///<summary>add a value</summary>
		///<param name="var">the value to add</param>
        public override void add(OVariable var) {
            // Only concatenates with another OString. Any other operand type throws
            // InvalidCastException.
            OString right = (OString)var;
            data = data+right.get();
        }
		///<summary>Equal to</summary>
		///<param name="result">the result OBoolean</param>
		///<param name="var">the variable to comapre with</param>
        public override void oEquals(OBoolean result, OVariable var) {
            OString right = (OString)var;
            // Equality is ordinal, but the ordering operators below use culture-sensitive
            // CompareTo, so two strings can be unequal yet compare as 0.
            result.set(this.get().Equals(right.get()));
        }
		///<summary>Less Than</summary>
		///<param name="result">the result OBoolean</param>
		///<param name="var">the variable to comapre with</param>
        public override void isLess(OBoolean result, OVariable var) {
            OString right = (OString)var;
            result.set(this.get().CompareTo(right.get())<0);
        }

		///<summary>Greater Than</summary>
		///<param name="result">the result OBoolean</param>
		///<param name="var">the variable to comapre with</param>
        public override void isGreater(OBoolean result, OVariable var) {
            OString right = (OString)var;
            result.set(this.get().CompareTo(right.get())>0);
        }
		///<summary>Less Than or equal to</summary>
		///<param name="result">the result OBoolean</param>
		///<param name="var">the variable to comapre with</param>
        public override void isLessOrEqual(OBoolean result, OVariable var) {
            OString right = (OString)var;
            result.set(this.get().CompareTo(right.get())<=0);
        }

		///<summary>Greater Than or equal to</summary>
		///<param name="result">the result OBoolean</param>
		///<param name="var">the variable to comapre with</param>
        public override void isGreaterOrEqual(OBoolean result, OVariable var) {
            OString right = (OString)var;
            result.set(this.get().CompareTo(right.get())>=0);
        }
        public override string getValueAsString() {
            // Wrapped in quotes without escaping, so abc gives "abc" with the quotes. ToString
            // returns the raw text.
            return "\""+data+"\"";
        }
        public override string ToString() {
            // Throws if the value was set to null.
            return data.ToString();
        }

	}
}
