/*
 * Parses an expression of the form alias.property into a constant plan wrapping that property of a
 * declared plugin object. parse returns null whenever the line does not fit, so other body parsers
 * can try it. That happens when there is no dot outside quotes, when either side is not
 * alphanumeric, or when the property part is initializer. It also happens when the alias is
 * unknown to the declare section, or when the plugin type has no such property.
 */
using System;
using System.Reflection;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.Variables;

namespace bridenex.olcus.core.parser
{
    /// <summary>
    /// Parse a variable property plan
    /// </summary>
    public class BodyParserProperties : BodyParserPlugin
    {
        private ParseSectionDeclare declare = null;
        /// <summary>
        /// Registeres the parser method
        /// </summary>
        public BodyParserProperties()
            : base() { }

        /// <summary>
        /// looks for <var>.<Property> Pattern
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public override Plan parse(string line)
        {
            // Splits around the dot found outside quotes, e.g. "led.State" gives "led" and
            // "State".
            int indx = bridenex.support.Tools.indexWithQuotes(line, 0, '.');
            if (indx == -1)
                return null;
            string v1 = line.Substring(0, indx);
            string v2 = line.Substring(indx + 1, line.Length - indx - 1);
            if (!bridenex.support.Tools.isAlphaNum(v1))
                return null;
            if (!bridenex.support.Tools.isAlphaNum(v2))
                return null;
            if ("initializer".Equals(v2))
                return null; //Dot Revised syntax. Use Dot Revised parser instead
            if (!getDeclarer().containsAlias(v1))
                return null;
            bridenex.olcus.plugins.Plugin plug = getDeclarer().getObjectByAlias(v1);
            PropertyInfo pro = null;

            pro = getProperty(plug.GetType(), v2);
            if (pro == null)
            {
                return null;
            }

            // Binds the plugin instance to the reflected property, so the plan reads that live
            // object.
            OProperty prop = new OProperty(plug, pro);
            Plan response = new PlanConstant(prog, prop);
            return response;
        }

        /// <summary>
        /// Retrieve the declarer plugin
        /// </summary>
        /// <returns></returns>
        private ParseSectionDeclare getDeclarer()
        {
            // The declare section plugin is looked up once and cached for later parses.
            if (declare == null)
                declare = (ParseSectionDeclare)pars.getSectionPlugin("declare");
            return declare;
        }

        public static PropertyInfo getProperty(Type typ, string name)
        {
            PropertyInfo response = null;
            response = PluginManager.get().getProperty(typ, name);
            return response;
        }
    }
}
