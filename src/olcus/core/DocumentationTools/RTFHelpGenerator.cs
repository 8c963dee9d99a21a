/*
 * Renders plugin documentation as RTF. It reads XML help nodes through getTypeData,
 * getPropertyData, getMethodData and getEventData, and writes each child node as an italic label
 * followed by whitespace-filtered text. The overloads that take a builder append into a shared
 * RTFBuilder and return its whole text so far, not just the part they added. The parameterless
 * overrides create a fresh builder, pass it to those overloads and return it. getFullHelp chains
 * the type summary with the properties, methods and events that PluginManager lists, and
 * saveReference runs getFullHelp for every function plugin into one builder before writing it to a
 * file.
 */
using System;
using System.Reflection;
using bridenex.olcus.core.pluginmanager;
using System.IO;
using bridenex.olcus.plugins;
using System.Xml;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.parser;
using RTF;
using bridenex.olcus.core.variables;
using System.Drawing;
using bridenex.support;
using bridenex.olcus.core;

namespace bridenex.olcus.core.DocumentationTools
{
    public class RTFHelpGenerator: HelpGenerator<RTFBuilder>
    {
      
        /// <summary>
        /// Writes a blank line, then a bold heading such as "Name:TypeName", then the help
        /// children. The returned string is the entire builder content, including anything appended
        /// before this call.
        /// </summary>
        protected String getHelpForProperty(RTFBuilder sb, PropertyInfo prop)
        {
            XmlNode xmlFunctionNode = getPropertyData(prop);
            sb.AppendLine();
            sb.FontStyle(FontStyle.Bold).
                AppendLine(prop.Name + ":" + OVariable.getVariableName(prop.PropertyType));
            
            // A property with no XML data gets the "No help data available!" node from
            // getPropertyData.
            XmlNodeList childNodes = xmlFunctionNode.ChildNodes;
            xmlNodesToString(sb, childNodes);
            return sb.ToString();
        
        }
        protected void xmlNodesToString(RTFBuilder sb,XmlNodeList nodes)
        {
            // The node name, compared in lower case, picks the layout: "param" becomes "Parameter
            // 'x' : text", "eparam" becomes "x (type) : text", and anything else becomes "tag:
            // text".
            foreach (XmlNode childNode in nodes)
            {
                // param definition
                if ("param".Equals(childNode.Name.ToLower()))
                {
                    sb.FontStyle(FontStyle.Italic).Append("Parameter");
                   
                    sb.Append(" '");
                    // A param node needs a name attribute; without one the indexer yields null and
                    // reading Value throws.
                    sb.Append(childNode.Attributes["name"].Value);
                    sb.Append("' : ");
                    sb.Append(filterWhiteSpace(childNode.InnerText));
                    sb.AppendLine();
                   
                }
                // value definition
                else if ("eparam".Equals(childNode.Name.ToLower()))
                {
                    // An eparam node needs both a name and a type attribute for the same reason.
                    sb.FontStyle(FontStyle.Italic).Append(childNode.Attributes["name"].Value);
                    sb.Append(" (");
                    sb.Append(childNode.Attributes["type"].Value);
                    sb.Append(") : ");
                    sb.Append(filterWhiteSpace(childNode.InnerText));
                    sb.AppendLine();

                }
                else
                {
                    // Text or comment children also land here, labelled with node names such as
                    // "#text".
                    sb.FontStyle(FontStyle.Italic).Append(childNode.Name);
                    sb.Append(": ");
                    sb.Append(filterWhiteSpace(childNode.InnerText));
                    sb.AppendLine();
                }

            }
        }
        public String getHelpForMethod(RTFBuilder sb,MethodInfo meth)
        {
            XmlNode xmlFunctionNode = getMethodData(meth);
            sb.AppendLine();
            // The heading shows the method name with its parameter types, as formatted by
            // BodyParserFunctions.methodTypesToString.
            sb.FontStyle(FontStyle.Bold).AppendLine(meth.Name + "(" + BodyParserFunctions.methodTypesToString(meth) + ")");

            XmlNodeList childNodes = xmlFunctionNode.ChildNodes;
            xmlNodesToString(sb, childNodes);
            return sb.ToString();
        }
        public String getHelpForEvent(RTFBuilder sb,Event evt)
        {
            // Unlike properties and methods, an event gets no leading blank line before its
            // heading.
            XmlNode xmlFunctionNode = getEventData(evt);

            sb.FontStyle(FontStyle.Bold).
                AppendLine(evt.getName());

            XmlNodeList childNodes = xmlFunctionNode.ChildNodes;
            xmlNodesToString(sb, childNodes);
            return sb.ToString();
        }
        public void getHelpForType(RTFBuilder sb,Type tp)
        {
            // Any failure here, including a missing summary child that makes the selected node
            // null, is caught and replaced by "No description available".
            try
            {
                XmlNode xmlPluginNode = getTypeData(tp);
                XmlNode xmlFunctionNodeSummary = xmlPluginNode.SelectSingleNode("summary");

                sb.AppendLine(filterWhiteSpace(xmlFunctionNodeSummary.InnerText));
            }
            catch (Exception)
            {
                sb.AppendLine("No description available");
            }
            
        }

       
        public String getFullHelp(RTFBuilder sb, Type typ)
        {
            
            // The title uses size 30 and includes the version reported by PluginManager.
            sb.FontSize(30).Append("Plugin " + typ.Name+ " Version: "+PluginManager.getPluginVersion(typ));
            sb.AppendLine();
            
            getHelpForType(sb, typ);
            sb.AppendLine();
            sb.AppendLine();
            // Each section heading uses size 20, and every entry is followed by a blank line.
            sb.FontSize(20).AppendLine("Properties:");
            foreach (PropertyInfo prop in PluginManager.getUsableProperties(typ))
            {
                // The returned string is ignored here; only what gets appended to sb matters.
                getHelpForProperty(sb, prop);
                sb.AppendLine();
            }

            sb.FontSize(20).AppendLine("Methods:");
            foreach (MethodInfo meth in PluginManager.getUsableMethods(typ))
            {
                getHelpForMethod(sb, meth);
                sb.AppendLine();

            }
            sb.FontSize(20).AppendLine("Events:");
            foreach (Event evt in PluginManager.getEvents(typ))
            {
                getHelpForEvent(sb,evt);
                sb.AppendLine();
            }

            sb.AppendLine();
            sb.AppendLine();
            


            return sb.ToString();
        }
        /// <summary>
        /// Each parameterless override returns a new builder that holds the help for one item only.
        /// </summary>
        public override RTF.RTFBuilder getHelpForType(Type tp)
        {
            RTFBuilder fb = new RTFBuilder(); 
            getHelpForType(fb,tp);
            return fb;
        }
        public override RTF.RTFBuilder getHelpForMethod(MethodInfo mi)
        {
            RTFBuilder fb = new RTFBuilder(); 
            getHelpForMethod(fb, mi);
            return fb;
        }
        public override RTF.RTFBuilder getHelpForProperty(PropertyInfo pi)
        {
            RTFBuilder fb = new RTFBuilder(); 
            getHelpForProperty(fb, pi);
            return fb;
        }
        public override RTF.RTFBuilder getHelpForEvent(Event evt)
        {
            RTFBuilder fb = new RTFBuilder(); 
            getHelpForEvent(fb, evt);
            return fb;
        }
        public override RTF.RTFBuilder getFullHelp(Type tp)
        {
            RTFBuilder fb = new RTFBuilder(); 
            getFullHelp(fb, tp);
            return fb;
        }

        public override void saveReference(string filename)
        {
            RTFBuilder sb = new RTFBuilder();
            // The manual title carries the version from Maintenance, followed by the full help of
            // each function plugin in the order PluginManager returns them.
            sb.FontSize(30).Append("Olcus "+Maintenance.get().getVersion()+" Plugin Reference Manual");
            sb.AppendLine();
            sb.AppendLine();
            foreach (Type typ in PluginManager.get().getFunctionPlugins())
                getFullHelp(sb,typ);
            // File.CreateText replaces an existing file, and the finally block closes the writer
            // even if writing throws.
            StreamWriter strWriter = File.CreateText(filename);
            try
            {
                strWriter.WriteLine(sb.ToString());
            }
            finally
            {
                strWriter.Close();
            }
        }
    }
}
