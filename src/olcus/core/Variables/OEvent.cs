/*
 * Wraps a plugin Event as a script variable, so an event can be held, compared and shown as
 * alias.name text. Assignment from any other variable is refused. isEvent and
 * checkEventAndComplain let callers verify that the held event belongs to a given plugin type and
 * has a given name.
 */
using System;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.variables
{
	public class OEvent:OVariable
	{

		private Event data = null;
		
		public OEvent(){
            data = null;
		}
		
        public OEvent(bridenex.olcus.plugins.Event plg){
            data = plg;
        }
	
        public Event get(){
            return data;
        }
		
        public void set(Event plg){
            data = plg;
        }

        public override void set(OVariable source) {
            // Every conversion into an event is rejected, whatever the source type.
            throw new Exception(source.GetType().Name+" cannot be converted");
        }

		/// <summary>
		/// Equal to
		/// </summary>
		/// <param name="result">the result OBoolean</param>
		/// <param name="var">the variable to comapre with</param>
		public override void oEquals(OBoolean result, OVariable var){
			OEvent right = (OEvent ) var;
			result.set(this.get().Equals(right.get()));
		}

        public override string getValueAsString() {
            return this.data.getParentPlugin().getAlias()+"."+this.data.getName();
        }
		
        public override string ToString() {
            return getValueAsString();
        }

        public bool isEvent(Type plugin, String eventname) {
            if(!plugin.IsAssignableFrom(get().getParentPlugin().GetType())) return false;
            // The expected name is lower-cased before comparing, so "Tick" matches only when
            // getName() returns "tick".
            if(!eventname.ToLower().Equals(get().getName())) return false;

            return true;
        }

        public void checkEventAndComplain(Type plugin, String eventname) {
            if(!isEvent(plugin, eventname)) throw new Exception("Invalid event type. '" + plugin.Name+"."+eventname+"' Event expected.");
        }
	}
}
