/*
 * Gives scripts one string-keyed map per plugin instance, holding OString values. create allocates
 * the Hashtable and init empties it, so create must run before init, put, exists or pull. put
 * stores a fresh OString with the value's text and overwrites an existing key. pull throws when
 * the key is absent.
 */
using System;
using System.Windows.Forms;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.variables;
using System.Collections;
using bridenex.olcus.core.commands;
namespace bridenex.olcus.plugins
{
    /// <summary>
    /// The Array plugin implements functions to create and support associative arrays.
    /// </summary>
    public class PlgArray : Plugin
    {
        // contains all the OString values
        private Hashtable arr = null;

        public PlgArray()
            : base()
        {
            
        }

        public override string getVersion() { return bridenex.olcus.core.Maintenance.get().getVersion(); }

        public override void create()
        {
            base.create();
            arr = new Hashtable();
        }

        public override void init()
        {
            base.init();
            arr.Clear();
        }

        public OVoid put(OString index, OString value)
        {
            // Keys are the plain strings from index.get(), so two OString objects with equal text
            // address the same entry.
            if (arr.ContainsKey(index.get()))
                arr[index.get()] = new OString(value.get());
            else
                arr.Add(index.get(), new OString(value.get()));
            return OVoid.getVoid();
        }

        public OBoolean exists(OString index)
        {
            return new OBoolean(arr.ContainsKey(index.get()));
        }

        public OString pull(OString index)
        {
            if (!arr.ContainsKey(index.get()))
                throw new Exception("The index '" + index.get() + "' does not exist in this array.");
            // Returns the copy that put stored, not the caller's variable.
            return (OString) arr[index.get()];
        }

    }
}
