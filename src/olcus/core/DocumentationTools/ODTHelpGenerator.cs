using AODL.Document.TextDocuments;
using AODL.Document.Content;
using AODL.Document.Content.Text;

namespace bridenex.olcus.core.DocumentationTools
{
    /// <summary>
    /// The ODT help generator is for creating documentation files for the Olcus plugins
    /// in the odt format. It uses the abstract help generator and implements its functions
    /// on behalf to the ODT format.
    /// </summary>
    public class ODTHelpGenerator : HelpGenerator<AODL.Document.TextDocuments.TextDocument>
    {
        /// <summary>
        /// The type description paragraph is taken from the plain string generator, so the text and
        /// ODT outputs describe a type with the same wording.
        /// </summary>
        private StrHelpGenerator str = new StrHelpGenerator();

        /// <summary>
        /// Called as an auxilliary function. It is not in the interface.
        /// </summary>
        /// <param name="document">The document the help is appended to.</param>
        /// <param name="meth">The method to describe.</param>
        public void getHelpForMethod(AODL.Document.TextDocuments.TextDocument document, System.Reflection.MethodInfo meth )
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The children of this XML node are the documentation elements (summary, param and
            // others) rendered below.
            System.Xml.XmlNode xn = this.getMethodData(meth);
            // The bold heading is the method name followed by its parameter types in parentheses.
            bridenex.support.ODTTools.addODFParagraphBoldPrefix(document, meth.Name, "(" + bridenex.olcus.core.parser.BodyParserFunctions.methodTypesToString(meth) + ")");
            System.Xml.XmlNodeList nodes = xn.ChildNodes;
            addXmlDataToDocument(document, nodes);
            // The empty paragraph separates this entry from the next.
            bridenex.support.ODTTools.addODFParagraph(document, "");
        }

        /// <summary>
        /// Called as an auxilliary function. It is not in the interface.
        /// </summary>
        /// <param name="document">The document the help is appended to.</param>
        /// <param name="prop">The property to describe.</param>
        public void getHelpForProperty(AODL.Document.TextDocuments.TextDocument document, System.Reflection.PropertyInfo prop )
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Xml.XmlNode xn = this.getPropertyData(prop);
            bridenex.support.ODTTools.addODFParagraphBoldPrefix(document, prop.Name, bridenex.olcus.core.variables.OVariable.getVariableName(prop.PropertyType));
            System.Xml.XmlNodeList nodes = xn.ChildNodes;
            addXmlDataToDocument(document, nodes);
            bridenex.support.ODTTools.addODFParagraph(document, "");

        }

        /// <summary>
        /// Each child element becomes one paragraph with an italic prefix. Tag names are compared
        /// in lower case, so "Summary" and "summary" are treated the same. Any other tag uses its
        /// own name as the prefix, so a returns element becomes "returns:". A param or eparam
        /// element must carry a name attribute, and eparam also a type attribute, or the attribute
        /// lookup throws.
        /// </summary>
        private void addXmlDataToDocument(AODL.Document.TextDocuments.TextDocument document, System.Xml.XmlNodeList nodes)
        {
            foreach (System.Xml.XmlNode xn in nodes)
            {
                if ("summary".Equals(xn.Name.ToLower()))
                {
                    bridenex.support.ODTTools.addODFParagraphItalicPrefix(document, "Summary:", " " + filterWhiteSpace(xn.InnerText));
                }
                else if ("param".Equals(xn.Name.ToLower()))
                {
                    bridenex.support.ODTTools.addODFParagraphItalicPrefix(document, "Parameter '" + xn.Attributes["name"].Value + "':", " " + filterWhiteSpace(xn.InnerText));
                }
                else if ("eparam".Equals(xn.Name.ToLower()))
                {
                    // For example, name="x" with type="OInteger" produces the prefix
                    // "x(OInteger):".
                    bridenex.support.ODTTools.addODFParagraphItalicPrefix(document, xn.Attributes["name"].Value + "(" + xn.Attributes["type"].Value + "):", " " + filterWhiteSpace(xn.InnerText));
                }
                else
                    bridenex.support.ODTTools.addODFParagraphItalicPrefix(document, xn.Name + ":", " " + filterWhiteSpace(xn.InnerText));
            }
        }
        /// <summary>
        /// Called as an auxilliary function. It is not in the interface.
        /// </summary>
        /// <param name="document">The document the help is appended to.</param>
        /// <param name="evt">The event to describe.</param>
        public void getHelpForEvent(AODL.Document.TextDocuments.TextDocument document, bridenex.olcus.plugins.Event evt)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            System.Xml.XmlNode xn = this.getEventData(evt);
            bridenex.support.ODTTools.addODFParagraphBoldPrefix(document, evt.getName(), "Event");
            System.Xml.XmlNodeList nodes = xn.ChildNodes;
            addXmlDataToDocument(document, nodes);
            bridenex.support.ODTTools.addODFParagraph(document, "");
        }
        /// <summary>
        /// Called as an auxilliary function. It is not in the interface.
        /// </summary>
        /// <param name="document">The document the help is appended to.</param>
        /// <param name="typ">The plugin type to describe.</param>
        public void getHelpForType(AODL.Document.TextDocuments.TextDocument document,  System.Type typ)
        {
            bridenex.support.ODTTools.addODFParagraph(document, str.getHelpForType(typ));
        }

        /// <summary>
        /// Called as an auxilliary function. It is not in the interface.
        /// </summary>
        /// <param name="document">The document the help is appended to.</param>
        /// <param name="typ">The plugin type to describe.</param>
        public void getFullHelp(AODL.Document.TextDocuments.TextDocument document, System.Type typ )
        {

            // Level 1 is used only for the manual title in saveReference, level 2 for each plugin
            // and level 3 for its sections.
            bridenex.support.ODTTools.addODFHeader(document, 2, "Plugin " + typ.Name + " Version: " + bridenex.olcus.core.pluginmanager.PluginManager.getPluginVersion(typ));

            bridenex.support.ODTTools.addODFParagraph(document, str.getHelpForType(typ));

            // The three section headings are always written, even when the plugin has no
            // properties, methods or events.
            bridenex.support.ODTTools.addODFHeader(document, 3, "Properties");
            foreach (System.Reflection.PropertyInfo prop in bridenex.olcus.core.pluginmanager.PluginManager.getUsableProperties(typ))
            {
                getHelpForProperty(document, prop);
            }
            
            bridenex.support.ODTTools.addODFHeader(document, 3, "Methods");
            foreach (System.Reflection.MethodInfo minfo in bridenex.olcus.core.pluginmanager.PluginManager.getUsableMethods(typ))
            {
                getHelpForMethod(document, minfo);
            }

            bridenex.support.ODTTools.addODFHeader(document, 3, "Events");
            foreach (bridenex.olcus.plugins.Event evt in bridenex.olcus.core.pluginmanager.PluginManager.getEvents(typ))
            {
                getHelpForEvent(document, evt);
            }
        }

        /// <summary>
        /// Each override builds a new document holding only one entry. The public overloads that
        /// take a document append to it instead, which lets saveReference collect every plugin in
        /// one file.
        /// </summary>
        public override AODL.Document.TextDocuments.TextDocument getHelpForType(System.Type tp)
        {
            AODL.Document.TextDocuments.TextDocument doc = new AODL.Document.TextDocuments.TextDocument();
            getHelpForType(doc, tp);
            return doc;
        }
        public override AODL.Document.TextDocuments.TextDocument getHelpForMethod(System.Reflection.MethodInfo mi)
        {
            AODL.Document.TextDocuments.TextDocument doc = new AODL.Document.TextDocuments.TextDocument();
            getHelpForMethod(doc, mi);
            return doc;
        }
        public override AODL.Document.TextDocuments.TextDocument getHelpForProperty(System.Reflection.PropertyInfo pi)
        {
            AODL.Document.TextDocuments.TextDocument doc = new AODL.Document.TextDocuments.TextDocument();
            getHelpForProperty(doc, pi);
            return doc;
        }
        public override AODL.Document.TextDocuments.TextDocument getHelpForEvent(bridenex.olcus.plugins.Event evt)
        {
            AODL.Document.TextDocuments.TextDocument doc = new AODL.Document.TextDocuments.TextDocument();
            getHelpForEvent(doc, evt);
            return doc;
        }
        public override AODL.Document.TextDocuments.TextDocument getFullHelp(System.Type tp)
        {
            AODL.Document.TextDocuments.TextDocument doc = new AODL.Document.TextDocuments.TextDocument();
            getFullHelp(doc, tp);
            return doc;
        }
        /// <summary>
        /// The title is written first, then one full section per function plugin, in the order the
        /// plugin manager returns them.
        /// </summary>
        public override void saveReference(string filename)
        {
            AODL.Document.TextDocuments.TextDocument doc = new AODL.Document.TextDocuments.TextDocument();
            bridenex.support.ODTTools.addODFHeader(doc, 1, "Olcus " + Maintenance.get().getVersion() + " Plugin Reference Manual");

            foreach (System.Type t in bridenex.olcus.core.pluginmanager.PluginManager.get().getFunctionPlugins())
            {
                getFullHelp(doc, t);
            }
            doc.SaveTo(filename);
        }
    }
}
