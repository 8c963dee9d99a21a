/*
 * Finds member nodes in XML documentation files for reflected properties, methods, types, fields
 * and plugin events. Each lookup builds a documentation ID with a P:, M:, T: or F: prefix and the
 * full type name. It lowercases the ID, compares it with each member's name attribute and returns
 * the first match. When nothing matches, it throws. Only one loaded document is cached, keyed by
 * assembly, so lookups that alternate between assemblies reload the file each time. get() returns
 * a shared instance, and every constructor call replaces it.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Text;
using bridenex.olcus.plugins;
using bridenex.support;

namespace bridenex.olcus.core
{
    public class XMLDocParser
    {
        /// <summary>
        /// Holds the most recently constructed instance; get() creates one on first use.
        /// </summary>
        private static XMLDocParser hook = null;
        private XmlDocument buffer = null;
        private Assembly buffercontent = null;

        public XMLDocParser()
        {
            hook = this;
        }

        public static XMLDocParser get()
        {
            if (hook == null)
                new XMLDocParser();
            return hook;
        }

        private XmlDocument getXmlDocument(Type tp)
        {
            // With the default setting and an assembly named Foo, the path is "xmldocs/Foo.XML";
            // it is built even when the cache is used.
            String docpath = Config.get().getValue("XMLDocPath", "xmldocs/") + tp.Assembly.GetName().Name +
                                ".XML";
            if (buffercontent != tp.Assembly) // yes !: refference comparison
            {
                // If loading throws, buffer and buffercontent both stay unchanged, so the next
                // call for this assembly tries the file again.
                buffer = fileToXmlDocument(docpath);
                buffercontent = tp.Assembly;
            }
            return buffer;
        }

        protected XmlDocument fileToXmlDocument(String fname)
        {
            XmlDocument rv = new XmlDocument();
            try
            {
                rv.Load(fname);
            }
            catch (Exception e)
            {
                // Any load failure, such as a missing file or malformed XML, becomes one exception
                // that names the file and keeps the original as its inner exception.
                throw new Exception("Parsing of " + fname + " documentation file failed. Xml error:" + e.Message, e);
            }
            return rv;
        }

        #region XmlNode Members

        public XmlNode getDescFromDocument(PropertyInfo prop)
        {
            XmlDocument doc = getXmlDocument(prop.DeclaringType);

            StringBuilder fullname = new StringBuilder();
            fullname.Append("P:");
            fullname.Append(prop.DeclaringType.FullName);
            fullname.Append(".");
            fullname.Append(prop.Name);
            // Matching is case-insensitive on the whole id "P:Namespace.Type.Prop".
            String pathstart = fullname.ToString().ToLower();

            // The path is read from the document node, so the file's root element must be doc.
            XmlNodeList nl = doc.SelectNodes("doc/members/member");
            if (nl.Count == 0)
                throw new Exception("The path doc/members/member could not be located in this xml document");

            foreach (XmlNode n in nl)
            {
                XmlAttribute att = n.Attributes["name"];
                if (att.Value.ToLower().Equals(pathstart))
                {
                    return n;
                }
            }

            // The message uses the short type name, not the full one used for matching.
            throw new Exception("No XML Help Definition could be found for the property " + prop.DeclaringType.Name +
                                "." + prop.Name);
        }

        /// <summary>
        /// Overloads are told apart by their parameter types, e.g. Run(string, int) on Foo.Bar
        /// gives "m:foo.bar.run(system.string,system.int32)".
        /// </summary>
        public XmlNode getDescFromDocument(MethodInfo meth)
        {
            XmlDocument doc = getXmlDocument(meth.DeclaringType);
            StringBuilder fullname = new StringBuilder();
            fullname.Append("M:");
            fullname.Append(meth.DeclaringType.FullName);
            fullname.Append(".");
            fullname.Append(meth.Name);
            // Parameterless methods carry no parentheses, as in the doc ID. Generic or nested
            // parameter types have FullName forms that may not match the doc ID text.
            if (meth.GetParameters().Length > 0)
            {
                fullname.Append("(");
                bool first = true;
                foreach (ParameterInfo param in meth.GetParameters())
                {
                    if (!first)
                        fullname.Append(",");
                    fullname.Append(param.ParameterType.FullName);
                    first = false;
                }
                fullname.Append(")");
            }
            String pathstart = fullname.ToString().ToLower();

            XmlNodeList nl = doc.SelectNodes("doc/members/member");
            if (nl.Count == 0)
                throw new Exception("The path doc/members/member could not be located in this xml document");

            foreach (XmlNode n in nl)
            {
                XmlAttribute att = n.Attributes["name"];
                if (att.Value.ToLower().Equals(pathstart))
                {
                    return n;
                }
            }

            throw new Exception("No XML Help Definition could be found for the method " + meth.DeclaringType.Name +
                                "." + meth.Name);
        }

        /// <summary>
        /// Unlike the property and method lookups, the ID's case is lowered inside the loop on each
        /// comparison.
        /// </summary>
        public XmlNode getDescFromDocument(Type typ)
        {
            XmlDocument doc = getXmlDocument(typ);
            // Types use the "T:" prefix.
            String pathstart = "T:" + typ.FullName;

            XmlNodeList nl = doc.SelectNodes("doc/members/member");
            if (nl.Count == 0)
                throw new Exception("The path doc/members/member could not be located in this xml document");

            foreach (XmlNode n in nl)
            {
                XmlAttribute att = n.Attributes["name"];
                if (att.Value.ToLower().Equals(pathstart.ToLower()))
                {
                    return n;
                }
            }

            throw new Exception("No XML Help definition could be found for the type " + typ.Name);
        }

        public XmlNode getDescFromDocument(FieldInfo fi)
        {
            XmlDocument doc = getXmlDocument(fi.DeclaringType);
            // Field IDs take the form "F:Namespace.Type.Field".
            String pathstart = "F:" + fi.DeclaringType.FullName + "." + fi.Name;

            XmlNodeList nl = doc.SelectNodes("doc/members/member");
            if (nl.Count == 0)
                throw new Exception("The path doc/members/member could not be located in this xml document");

            foreach (XmlNode n in nl)
            {
                XmlAttribute att = n.Attributes["name"];
                if (att.Value.ToLower().Equals(pathstart.ToLower()))
                {
                    return n;
                }
            }

            throw new Exception("No XML Help definition could be found for the type " + fi.DeclaringType.Name);
        }

        /// <summary>
        /// Builds a description for a plugin event. It starts from the documentation of the event's
        /// parameter type and adds one eparam child for each parameter field. Each child carries
        /// the field's name and type name and its summary text.
        /// </summary>
        public XmlNode getDescFromDocument(Event evt)
        {
            Type typ = evt.getEventParameterType();
            // A deep clone keeps the appended eparam nodes out of the cached document, and the
            // clone's OwnerDocument is still that document, so CreateElement below works.
            XmlElement rv = getDescFromDocument(typ).CloneNode(true) as XmlElement;
            foreach (FieldInfo efield in evt.getParameters())
            {
                XmlElement node = rv.OwnerDocument.CreateElement("eparam");
                rv.AppendChild(node);
                node.SetAttribute("name", efield.Name);
                node.SetAttribute("type", efield.FieldType.Name.Substring(1)); // remove the O from the typename
                // An undocumented field makes this call throw; only a field that has a member node
                // but no summary gets the fallback text.
                XmlNode desc = getDescFromDocument(efield).SelectSingleNode("summary");
                if (desc == null)
                    node.InnerText = "no description available";
                else
                    node.InnerText = desc.InnerText;
            }

            return rv;
        }

        #endregion
    }
}
