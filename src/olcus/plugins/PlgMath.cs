/*
 * Exposes System.Math operations and a random number source to olcus scripts. Each method takes
 * the value out of its OInteger, OLong, OFloat or ODouble argument and returns the result in a new
 * wrapper object. Overloads for each wrapper type let a script call max, min, sign, round and log
 * with different kinds of argument. One Random instance, created in the constructor, serves every
 * call to random.
 */
using System;

using bridenex.olcus.core.variables;


namespace bridenex.olcus.plugins {
    public class PlgMath : Plugin, bridenex.olcus.core.plugins.IPluginInternalMarker {

        /// <summary>
        /// Created once per plugin, so successive random calls continue one sequence instead of
        /// reseeding.
        /// </summary>
        private Random rnd = null;
        public PlgMath() {
            rnd = new Random();
        }
        public override string getVersion() {
            // Reports the core maintenance version instead of the assembly-based default from
            // Plugin.
            return bridenex.olcus.core.Maintenance.get().getVersion();
        }

        /** returns a pseudorandom number in the range 0 ... max (exclusive).*/
        public OInteger random(OInteger range) {
            // Random.Next(max) throws for a negative max and returns 0 when max is 0.
            int max = (int)range.get();
            return new OInteger(rnd.Next(max));
        }

        /** returns the maximum value for 32 bit integers. */
        public OInteger maxInt() { return new OInteger(Int32.MaxValue); }


        /** returns the minimum value for 32 bit integers. */
        public OInteger minInt() { return new OInteger(Int32.MinValue); }

        public OInteger abs(OInteger value ) {
            return new OInteger(Math.Abs(value.get()));
        }

        public ODouble Acos(ODouble value) {
            return new ODouble(Math.Acos(value.get()));
        }

        public ODouble asin(ODouble value) {
            return new ODouble(Math.Asin(value.get()));
        }

        public ODouble atan(ODouble value) {
            return new ODouble(Math.Atan(value.get()));
        }

        /// <summary>
        /// The script passes x first and the call swaps the order; atan2(1, 0) becomes
        /// Math.Atan2(0, 1), which is 0.
        /// </summary>
        public ODouble atan2(ODouble x, ODouble y) {
            // Math.Atan2 takes (y, x).
            return new ODouble(Math.Atan2(y.get(), x.get()));
        }

        public OLong bigMul(OInteger a, OInteger b) {
            // Both values are narrowed to int first, and the full product is kept as a long;
            // 100000 * 100000 gives 10000000000, which would not fit in an int.
            return new OLong(Math.BigMul((int)a.get(), (int)b.get()));
        }

        public ODouble ceiling(ODouble value) {
            return new ODouble(Math.Ceiling(value.get()));
        }

        public ODouble cos(ODouble value) {
            return new ODouble(Math.Cos(value.get()));
        }

        public ODouble cosh(ODouble value) {
            return new ODouble(Math.Cosh(value.get()));
        }

        /// <summary>
        /// Only the remainder is returned and the quotient is discarded, so divRem(7, 3) gives 1; a
        /// zero divisor throws DivideByZeroException.
        /// </summary>
        public OInteger divRem(OInteger a, OInteger b) {
            int remOut = 0;
            Math.DivRem((int)a.get(), (int)b.get(), out remOut);
            return new OInteger(remOut);
        }

        public ODouble exp(ODouble value) {
            return new ODouble(Math.Exp(value.get()));
        }

        public ODouble floor(ODouble value) {
            return new ODouble(Math.Floor(value.get()));
        }

        /// <summary>
        /// Unlike %, the quotient is rounded to the nearest integer: for 10 and 3 the quotient 3.33
        /// rounds to 3, giving 1; for 11 and 3 the quotient 3.67 rounds to 4, giving -1.
        /// </summary>
        public ODouble IEEERemainder(ODouble x, ODouble y) {
            return new ODouble(Math.IEEERemainder(x.get(), y.get()));
        }

        public ODouble log(ODouble value) {
            return new ODouble(Math.Log(value.get()));
        }

        /// <summary>
        /// Computes the logarithm of a in base b, so log(8, 2) is 3.
        /// </summary>
        public ODouble log(ODouble a, ODouble b) {
            return new ODouble(Math.Log(a.get(), b.get()));
        }

        public ODouble log10(ODouble value) {
            return new ODouble(Math.Log10(value.get()));
        }

        public ODouble max(ODouble a, ODouble b) {
            return new ODouble(Math.Max(a.get(), b.get()));
        }

        public OFloat max(OFloat a, OFloat b) {
            return new OFloat(Math.Max(a.get(), b.get()));
        }

        public OInteger max(OInteger a, OInteger b) {
            return new OInteger(Math.Max(a.get(), b.get()));
        }

        public OLong max(OLong a, OLong b) {
            return new OLong(Math.Max(a.get(), b.get()));
        }

        public ODouble min(ODouble a, ODouble b) {
            return new ODouble(Math.Min(a.get(), b.get()));
        }

        public OFloat min(OFloat a, OFloat b) {
            return new OFloat(Math.Min(a.get(), b.get()));
        }

        public OLong min(OLong a, OLong b) {
            return new OLong(Math.Min(a.get(), b.get()));
        }

        public OInteger min(OInteger a, OInteger b) {
            return new OInteger(Math.Min(a.get(), b.get()));
        }

        public ODouble pow(ODouble a, ODouble b) {
            return new ODouble(Math.Pow(a.get(), b.get()));
        }

        /// <summary>
        /// Math.Round accepts only 0 to 15 decimals and throws outside that range; midpoints round
        /// to the even digit.
        /// </summary>
        public ODouble round(ODouble toRound, OInteger numOfDecimals) {
            return new ODouble(Math.Round(toRound.get(), (int)numOfDecimals.get()));
        }

        /// <summary>
        /// Rounds half to even before narrowing to int, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public OInteger round(ODouble toRound) {
            return new OInteger((int)Math.Round(toRound.get()));
        }

        /// <summary>
        /// Math.Sign throws ArithmeticException for NaN.
        /// </summary>
        public OInteger sign(ODouble value) {
            return new OInteger(Math.Sign(value.get()));
        }

        public OInteger sign(OInteger value) {
            return new OInteger(Math.Sign(value.get()));
        }

        public ODouble sin(ODouble value) {
            return new ODouble(Math.Sin(value.get()));
        }

        public ODouble sinh(ODouble value) {
            return new ODouble(Math.Sinh(value.get()));
        }

        public ODouble sqrt(ODouble value) {
            return new ODouble(Math.Sqrt(value.get()));
        }

        public ODouble tan(ODouble value) {
            return new ODouble(Math.Tan(value.get()));
        }

        public ODouble tanh(ODouble value) {
            return new ODouble(Math.Tanh(value.get()));
        }

        /// <summary>
        /// Cuts toward zero, so -2.7 gives -2, where floor gives -3.
        /// </summary>
        public ODouble truncate(ODouble value) {
            return new ODouble(Math.Truncate(value.get()));
        }
    }
}
