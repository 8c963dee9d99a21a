/*
 * Abstract base for help generators that build a ResultType for a type, method, property or event,
 * plus full help and a save step, from XML documentation read through the parser that
 * XMLDocParser.get returns. The protected get*Data helpers give subclasses an XmlNode for a
 * member. Whenever the parser throws, they return a fallback data element with a "none" child
 * instead, so a lookup failure never reaches the renderer as an exception.
 */
using System;
using System.Text;
using System.Reflection;
using System.Xml;
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;
using bridenex.olcus.core.DocumentationTools;
using bridenex.olcus.core.Variables.Planners;

namespace bridenex.olcus.core.DocumentationTools
{
	public abstract class HelpGenerator<ResultType>
	{
		XMLDocParser pars=XMLDocParser.get();
		
		public abstract ResultType getHelpForType(Type tp);
		
		public abstract ResultType getHelpForMethod(MethodInfo mi);

		public abstract ResultType getHelpForProperty(PropertyInfo pi);

		public abstract ResultType getHelpForEvent(Event evt);

		public abstract ResultType getFullHelp(Type tp);
		
		public abstract void saveReference(string filename);

		
		/// <summary>
		/// The fallback node belongs to a new, throwaway XmlDocument and is not attached to it.
		/// Adding it to another document requires ImportNode.
		/// </summary>
		XmlNode createNoneAvailabeNode()
		{
			XmlDocument tmp=new XmlDocument();
			XmlElement data=tmp.CreateElement("data");
			XmlElement noneAvail=tmp.CreateElement("none");
			noneAvail.InnerText="No help data available!";
			data.AppendChild(noneAvail);
			return data;
		}
		
		protected XmlNode getMethodData(MethodInfo mi)
		{
			try
			{
				return pars.getDescFromDocument(mi);	
			}
			catch (Exception)
			{
				return createNoneAvailabeNode();
			}
		}
		protected XmlNode getPropertyData(PropertyInfo pi)
		{
			try
			{
				return pars.getDescFromDocument(pi);
			}
			catch (Exception)
			{
				return createNoneAvailabeNode();
			}
		}
		protected XmlNode getEventData(Event mi)
		{
			try
			{
				return pars.getDescFromDocument(mi);
			}
			catch (Exception)
			{
				return createNoneAvailabeNode();
			}
		}
		protected XmlNode getTypeData(Type t)
		{
			try
			{
				return pars.getDescFromDocument(t);
			}
			catch (Exception)
			{
				return createNoneAvailabeNode();
			}
		}
		
		/// <summary>
		/// Drops CR and LF without putting a space in their place, keeps only the last space of
		/// each run of spaces, and then trims. For example, "a\r\n  b " becomes "a b", while
		/// "line\nnext" becomes "linenext". Tabs are kept.
		/// </summary>
		public string filterWhiteSpace(String innerText)
		{
			StringBuilder sb=new StringBuilder();
			for (int i=0;i<innerText.Length;i++)
			{
				bool doAppend=true;                        
				if ("\r\n".IndexOf(innerText[i])>-1) doAppend=false; // remove line expansions
				if ((i<innerText.Length-1)&&(innerText[i].Equals(' ') && innerText[i+1].Equals(' '))) doAppend=false; // remove multiple spaces
				if (doAppend) sb.Append(innerText[i]);
			}
			return sb.ToString().Trim();
		}
	}	

}
