/*
 * Renders plugin documentation as HTML-like markup. Each member's XML documentation node comes
 * from the base HelpGenerator lookups; its children are walked one by one and emitted as bold
 * headings and italic labelled lines separated by <br/> breaks. getFullHelp stitches a plugin's
 * summary, usable properties, usable methods and any events into one section. saveReference
 * concatenates that section for every function plugin under a versioned title and writes the
 * result to a file. The prefix is prepended to child lines so output can be indented; the public
 * overrides all pass an empty prefix.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Reflection;
using System.Xml;

using bridenex.olcus.plugins;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.parser;

namespace bridenex.olcus.core.DocumentationTools
{
    public class MarkupHelpGenerator : HelpGenerator<string>
    {
		/// <summary>
		/// The heading shows the prefix, the property name and the script type name from
		/// OVariable.getVariableName, followed by one line per documentation child. The code reads
		/// node.ChildNodes directly and so relies on getPropertyData returning a node; nothing here
		/// catches a failure as getHelpForType does.
		/// </summary>
		protected string getHelpForProperty( string prefix, PropertyInfo prop )
		{
			StringBuilder sb = new StringBuilder();

			XmlNode node = getPropertyData( prop );

			sb.AppendLine( "<br/>" + prefix + "<b>  - " + prop.Name + ":" + OVariable.getVariableName( prop.PropertyType ) + "</b><br/>" );

			XmlNodeList nodes = node.ChildNodes;
			xmlNodesToString( sb, prefix, nodes );

			return sb.ToString();					
		}

		/// <summary>
		/// Handles three shapes of child element. A param element prints 'Parameter' and its name
		/// attribute. An eparam element prints its name and, in parentheses, its type attribute.
		/// Any other element uses its own element name as the label. Names are compared
		/// case-insensitively, and an element lacking an attribute it needs throws when .Value is
		/// read.
		/// </summary>
		protected void xmlNodesToString( StringBuilder sb, string prefix, XmlNodeList nodes )
		{
			foreach( XmlNode n in nodes )
			{
				if( "param".Equals( n.Name.ToLower() ) )
				{
					sb.AppendLine( prefix + "    <i>Parameter</i> '" + n.Attributes["name"].Value + "' : " + filterWhiteSpace( n.InnerText ) );
					sb.AppendLine( "<br/>" );
				}					
				else if( "eparam".Equals( n.Name.ToLower() ) )
				{
					sb.AppendLine( prefix + "    <i>" + n.Attributes["name"].Value + "</i> (" + n.Attributes["type"].Value + ") : " + filterWhiteSpace( n.InnerText ) );
					sb.AppendLine( "<br/>" );
				}	
				else
				{
					sb.AppendLine( prefix + "<i>" + n.Name + "</i>: " + filterWhiteSpace( n.InnerText ) );
					sb.AppendLine( "<br/>" );				
				}
			}
		}

		/// <summary>
		/// Unlike the property heading, the prefix is applied only to child lines, not to the
		/// heading. The parameter list text comes from BodyParserFunctions.methodTypesToString.
		/// </summary>
		public string getHelpForMethod( string prefix, MethodInfo meth )
		{
			StringBuilder sb = new StringBuilder();

			XmlNode node = getMethodData( meth );
			
			sb.AppendLine( "<br/><b>  - " + meth.Name + "(" + BodyParserFunctions.methodTypesToString( meth ) + ")</b><br/>" );

			XmlNodeList nodes = node.ChildNodes;
			xmlNodesToString( sb, prefix, nodes );
			
			return sb.ToString();	
		}

		/// <summary>
		/// Events are headed by evt.getName() with no type text; the children are formatted like
		/// any other member's.
		/// </summary>
		public string getHelpForEvent( string prefix, Event evt )
		{
			StringBuilder sb = new StringBuilder();

			XmlNode node = getEventData( evt );
			
			sb.AppendLine( "<br/><b>  - " + evt.getName() + "</b><br/>" );

			XmlNodeList nodes = node.ChildNodes;
			xmlNodesToString( sb, prefix, nodes );
			
			return sb.ToString();	
		}
		
		/// <summary>
		/// Returns only the whitespace-filtered text of the type's summary element. Any failure,
		/// such as no documentation node or no summary child, falls back to the fixed text below.
		/// </summary>
		public override string getHelpForType( Type typ )
		{
			try 
			{
				XmlNode node = getTypeData( typ );

				XmlNode summary = node.SelectSingleNode( "summary" );
				return filterWhiteSpace( summary.InnerText );
			} 
			catch( Exception )
			{
				// NOP
			}
			return "No description available";
		}
		
		/// <summary>
		/// Section order is fixed: a versioned h2 title, the type summary, Properties, Methods,
		/// then Events. The Properties and Methods headings are written even when their lists are
		/// empty, while Events appears only when the plugin has at least one event.
		/// </summary>
		public override string getFullHelp( Type typ )
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append( "<h2>Plugin " + typ.Name + " Version: " + PluginManager.getPluginVersion( typ ) + "</h2>" );
			
			sb.AppendLine();
			sb.AppendLine( getHelpForType( typ ) );
			sb.AppendLine( "<br/>" );
			sb.AppendLine();
		
			sb.AppendLine( "<h3>Properties:</h3><br/>" );
			foreach( PropertyInfo prop in PluginManager.getUsableProperties( typ ) )
			{
				sb.Append( getHelpForProperty( "", prop ) );
				sb.AppendLine();	
			}
		
			sb.AppendLine( "<h3>Methods:</h3><br/>" );
			foreach( MethodInfo meth in PluginManager.getUsableMethods( typ ) )
			{
				sb.Append( getHelpForMethod( "", meth ) );
				sb.AppendLine();	
			}			
		
			List< Event > events = PluginManager.getEvents( typ );
			if( events.Count > 0 )
			{
				sb.AppendLine( "<h3>Events:</h3><br/>" );
				foreach( Event evt in events )
				{
					sb.Append( getHelpForEvent( "", evt ) );
					sb.AppendLine();	
				}						
			}
			
			sb.AppendLine();
			sb.AppendLine();
			
			return sb.ToString();
		}


		/// <summary>
		/// Delegates with an empty prefix, so callers going through the base class get unindented
		/// output.
		/// </summary>
		public override string getHelpForMethod( MethodInfo mi )
		{
			return getHelpForMethod( "", mi );
		}

		public override string getHelpForProperty( PropertyInfo pi )
		{
			return getHelpForProperty( "", pi );
		}

		public override string getHelpForEvent( Event evt )
		{
			return getHelpForEvent( "", evt );
		}

		/// <summary>
		/// Builds the whole reference in memory before the file is created. File.CreateText
		/// replaces any existing file, and the finally block closes the writer even if the write
		/// throws.
		/// </summary>
		public override void saveReference( string filename )
		{
			StringBuilder pluginInfos = new StringBuilder();
			pluginInfos.AppendLine( "<h1>Olcus " + Maintenance.get().getVersion() + " Plugin Reference Manual</h1>" );
		
			foreach( Type typ in PluginManager.get().getFunctionPlugins() )
			{
				pluginInfos.Append( getFullHelp( typ ) ); 
			}

			// File
			System.IO.StreamWriter sw = System.IO.File.CreateText( filename );
			try
			{
				sw.WriteLine( pluginInfos.ToString() );
			}
			finally
			{
				sw.Close();
			}
		}
	}
}
