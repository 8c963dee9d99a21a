using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace bridenex.olcus.core.variables
{
    /// <summary>
    /// An array of variables (hash table)
    /// </summary>
    public class OArray : OVariable
    {
        /// <summary>
        /// Contians consecutive bytes indexed
        /// </summary>
        /// <param name="bdata"></param>
        public OArray(byte[] bdata) : this()
        {
            for (int i = 0; i < bdata.Length; i++)
            {
                // The keys are the decimal strings "0","1",... so that getArrayAsBytes can read
                // them back in order.
                this.addToArray("" + i, new OInteger(bdata[i]));
            }
        }

        public byte[] getArrayAsBytes()
        {
            // The length comes from the key count, so keys must be exactly 0..n-1; any other key
            // leads to an exception here.
            byte[] ret = new byte[data.Keys.Count];
            for (int i = 0; i < ret.Length;i++)
            {
                OVariable curI = (OVariable)data["" + i];
                if (curI == null)
                    throw new Exception("No data found and index " + i + " please make sure that the array uses linear indexing. 0,1,2,3,..");
                int val = 0;
                try
                {
                    OString str = new OString();
                    // Each value is converted through its string form, so an OString holding "12"
                    // is accepted as well.
                    str.set(curI);
                    val = int.Parse(str.get());
                }
                catch (Exception)
                {
                    throw new Exception("Data at index " + i + " could not be converted into a valid integer. Please make sure to use only valid integer variables");
                }
                // Only values from 0 to 255 fit in a byte; for example 256 or -1 throws.
                if (val < 0 || val > 255)
                {
                    throw new Exception("Integer at index " + i + "=" + val + " is out of range. (0-255)");
                }
                ret[i] = (byte)val;
            }
            return ret;
        }


        /// <summary>
        /// Contains the store data
        /// </summary>
        private Hashtable data = null;

        /// <summary>
        /// Initialize a blank array
        /// </summary>
        public OArray()
            : base()
        {
            this.data = new Hashtable();
        }
        /// <summary>
        /// Pass an existing hashtable for initialization
        /// </summary>
        /// <param name="init"></param>
        public OArray(Hashtable init)
            : base()
        {
            // The hashtable passed in is stored as it is, not copied, so later changes made by the
            // caller show up in this array.
            this.data = init;
        }

        /// <summary>
        /// Get the internal store hashtable
        /// </summary>
        /// <returns></returns>
        public Hashtable get()
        {
            return this.data;
        }

        /// <summary>
        /// Access one member of the array
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public OVariable get(string idx)
        {
            if(!data.ContainsKey(idx))
                throw new Exception("No data available for index '"+idx+"'");
            // The entry is returned as a new OString copy, not as the stored variable, so changing
            // the result does not change the array.
            OString v = new OString();
            v.set((OVariable)data[idx]);
            return v;
        }
        /// <summary>
        /// Remove an entry from this array
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public Boolean removeFromArray(string idx)
        {
            Boolean response = data.ContainsKey(idx);
            if (response == true)
                data.Remove(idx);
            return response;
        }
        /// <summary>
        /// Check if an entry to this array exists
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public Boolean contains(string idx)
        {
            return data.ContainsKey(idx);
        }

        /// <summary>
        /// Add an entry to this array
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="dat"></param>
        public void addToArray(string idx, OVariable dat)
        {
            if (!typeof(OVariable).IsAssignableFrom(dat.GetType()))
                throw new Exception("Please deposit only object of the type oVariable into an oArray");
            set(idx, dat);
        }
        /// <summary>
        /// Add an entry to this array
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="dat"></param>
        public void set(string idx, OVariable dat)
        {
            if (data.ContainsKey(idx))
            {
                data.Remove(idx);
            }
            // Assigning through the indexer after the remove replaces any existing entry.
            data[idx] = dat;
        }
        /// <summary>
        /// Set the value of this array from another (hashtable clone)
        /// </summary>
        /// <param name="source"></param>
        public override void set(OVariable source)
        {
            Type cls = source.GetType();
            if (typeof(OArray).Equals(cls))
            {
                OArray source2 = (OArray)source;
                Hashtable transfer = source2.get();
                // This is a shallow clone: the table is new, but both arrays still share the
                // element variables.
                data = (Hashtable)transfer.Clone();
            }
            else
                throw new Exception(cls + " cannot be converted to " + GetType());
        }

        
        /// <summary>
        /// The strenght of this variable for arithmetic operations.
        /// </summary>
        /// <returns></returns>
        public override int strenght()
        {
            return 10;
        }

        /// <summary>
        /// Operator override to check equality
        /// </summary>
        /// <param name="result"></param>
        /// <param name="var"></param>
        public override void oEquals(OBoolean result, OVariable var)
        {
            OArray other = (OArray)var;
            // Hashtable.Equals compares references, so two arrays are equal only when they share
            // the same table.
            result.set(this.get().Equals(other.get()));
        }

        /// <summary>
        /// Global string value accessor
        /// </summary>
        /// <returns></returns>
        public override string getValueAsString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(getName());
            builder.Append("[");
            builder.Append(data.Keys.Count);
            builder.Append("]");
            builder.Append("{");
            Boolean startup = true;
            // Hashtable order is not defined, so the order of the entries in this text can vary.
            foreach (string k in data.Keys)
            {
                if (!startup)
                    builder.Append(";");
                startup = false;
                builder.Append(k);
                builder.Append("=");
                OVariable v = (OVariable)data[k];
                builder.Append(v.getValueAsString());
            }
            builder.Append("}");
            return builder.ToString();
        }
        /// <summary>
        /// To string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return getValueAsString();
        }



    }
}
