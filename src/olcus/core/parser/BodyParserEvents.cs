/*
 * Recognises "object.event" where object is an alias from the declare section. It turns such text
 * into a constant plan holding an OEvent that wraps the plugin's event. Any mismatch returns null.
 * The declare section is fetched from the parser on first use and cached. getProperty only
 * forwards to the PluginManager singleton.
 */
using System;
using System.Reflection;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.Variables.Planners;
using bridenex.support;

namespace bridenex.olcus.core.parser
{
    /// <summary>
    /// parses object.event references into event constants
    /// </summary>
    public class BodyParserEvents : BodyParserPlugin
    {
        public override Plan parse(string line)
        {
            // The dot found here splits the text, e.g. "dev.tick" gives objName "dev" and evtName
            // "tick".
            int dot = Tools.indexWithQuotes(line, 0, '.');
            if (dot == -1) return null;

            String objName = line.Substring(0, dot);
            String evtName = line.Substring(dot + 1, line.Length - dot - 1);

            if (!Tools.isAlphaNum(objName)) return null;
            if (!Tools.isAlphaNum(evtName)) return null;
            // The name "initializer" is never treated as an event.
            if ("initializer".Equals(evtName)) return null;
            if (!getDeclarer().containsAlias(objName)) return null;

            bridenex.olcus.plugins.Plugin plg = getDeclarer().getObjectByAlias(objName);
            // The event name is looked up in lowercase, so "dev.Tick" and "dev.tick" resolve the
            // same way.
            bridenex.olcus.plugins.Event evt = plg.getEvent(evtName.ToLower());
            if (evt == null) return null;

            OEvent oevt = new OEvent(evt);
            // The event is fixed when parsing and wrapped as a constant plan.
            Plan p = new PlanConstant(prog, oevt);
            return p;
        }

        /// <summary>
        /// Cached after the first successful lookup, and retried on later calls while it is still
        /// null. The cast throws InvalidCastException if the "declare" section is not a
        /// ParseSectionDeclare.
        /// </summary>
        private ParseSectionDeclare getDeclarer()
        {
            if (declare == null) declare = (ParseSectionDeclare)pars.getSectionPlugin("declare");
            return declare;
        }

        public static PropertyInfo getProperty(System.Type typ, string name)
        {
            PropertyInfo pi = null;
            pi = bridenex.olcus.core.pluginmanager.PluginManager.get().getProperty(typ, name);
            return pi;
        }

        private ParseSectionDeclare declare = null;
    }
}
