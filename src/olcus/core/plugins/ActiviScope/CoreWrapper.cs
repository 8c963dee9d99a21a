/*
 * Lets callers reach an ActiviscopeDisplay indirectly, decodes Activiscope messages into plugin
 * events, and supports plugin documentation and GUI/parser glue. The proxy packs each call's
 * arguments into a DecoupCall with the target method found by reflection, and hands it to
 * DecouplerManager.relInvoke. The message classes read a 32-bit field from bytes 4 to 7 of their
 * raw data and raise events on their parent. The sample message also compares its bits with the
 * previous sample to raise one event per changed sensor. A TypeConverter renders OArray values as
 * string arrays, and StrHelpGenerator turns XML descriptions of plugin types into a plain-text
 * reference file.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using System.Reflection.Emit;




using WeifenLuo.WinFormsUI.Docking;

using bridenex.olcus.plugins;

using bridenex.olcus.decoupler;

using bridenex.olcus.core;
using bridenex.olcus.core.parser;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.DocumentationTools;
using bridenex.olcus.core.pluginmanager;
using bridenex.olcus.core.plugins.ActiviScope;


/// <summary>
/// Each method builds an object[] in declared parameter order, resolves the ActiviscopeDisplay
/// method by name and exact parameter types, and passes both to DecouplerManager.relInvoke. Only
/// create returns the result of that call.
/// </summary>
public class IPrxActiviscopeDisplay {
	/// <summary>
	/// Receiver of every instance call. It is assigned once in the constructor and never changed.
	/// </summary>
	private ActiviscopeDisplay target = null;

	public IPrxActiviscopeDisplay(ActiviscopeDisplay targetObj) {
		this.target = targetObj;
	}

	public void init() {
		object[] parms = new object[0] ;
		DecoupCall deccall = new DecoupCall();
		deccall.obj = target;
		// An empty Type array selects the parameterless overload of the method named here.
		deccall.method = typeof(ActiviscopeDisplay).GetMethod("init", new System.Type[0]);
		deccall.parms = parms;
		DecouplerManager.relInvoke(deccall);
	}

	public void showme() {
		object[] parms = new object[0] ;
		DecoupCall deccall = new DecoupCall();
		deccall.obj = target;
		deccall.method = typeof(ActiviscopeDisplay).GetMethod("showme", new System.Type[0]);
		deccall.parms = parms;
		DecouplerManager.relInvoke(deccall);
	}

	public void killme() {
		object[] parms = new object[0] ;
		DecoupCall deccall = new DecoupCall();
		deccall.obj = target;
		deccall.method = typeof(ActiviscopeDisplay).GetMethod("killme", new System.Type[0]);
		deccall.parms = parms;
		DecouplerManager.relInvoke(deccall);
	}

	public void signal(uint timestamp,  int id,  bool status) {
		object[] parms = new object[3] ;
		parms[0] = timestamp;
		parms[1] = id;
		parms[2] = status;
		DecoupCall deccall = new DecoupCall();
		deccall.obj = target;
		// The Type array must match the boxed values in parms position by position, so uint, int
		// and bool here correspond to parms[0..2].
		deccall.method = typeof(ActiviscopeDisplay).GetMethod("signal", new System.Type[]{typeof(uint), typeof(int), typeof(bool)});
		deccall.parms = parms;
		DecouplerManager.relInvoke(deccall);
	}

	public void signalTemp(uint timestamp,  int temp) {
		object[] parms = new object[2] ;
		parms[0] = timestamp;
		parms[1] = temp;
		DecoupCall deccall = new DecoupCall();
		deccall.obj = target;
		deccall.method = typeof(ActiviscopeDisplay).GetMethod("signalTemp", new System.Type[]{typeof(uint), typeof(int)});
		deccall.parms = parms;
		DecouplerManager.relInvoke(deccall);
	}

	public void signalLight(uint timestamp,  int light) {
		object[] parms = new object[2] ;
		parms[0] = timestamp;
		parms[1] = light;
		DecoupCall deccall = new DecoupCall();
		deccall.obj = target;
		deccall.method = typeof(ActiviscopeDisplay).GetMethod("signalLight", new System.Type[]{typeof(uint), typeof(int)});
		deccall.parms = parms;
		DecouplerManager.relInvoke(deccall);
	}

	public static bridenex.olcus.core.plugins.ActiviScope.ActiviscopeDisplay create() {
		object[] parms = new object[0] ;
		DecoupCall deccall = new DecoupCall();
		deccall.obj = null;
		// A static method is invoked, so obj stays null. The untyped result of relInvoke is cast
		// back to ActiviscopeDisplay.
		deccall.method = typeof(ActiviscopeDisplay).GetMethod("create", new System.Type[0]);
		deccall.parms = parms;
		return (bridenex.olcus.core.plugins.ActiviScope.ActiviscopeDisplay) DecouplerManager.relInvoke(deccall);
	}

	public void destroy() {
		object[] parms = new object[0] ;
		DecoupCall deccall = new DecoupCall();
		deccall.obj = target;
		deccall.method = typeof(ActiviscopeDisplay).GetMethod("destroy", new System.Type[0]);
		deccall.parms = parms;
		DecouplerManager.relInvoke(deccall);
	}

}

namespace bridenex.olcus.core.plugins.ActiviScope {
	/// <summary>
	/// Bytes 4 to 7 of the message hold a 32-bit motion sample in which each bit is one sensor's
	/// state.
	/// </summary>
	public class MSGSample : ActiviscopeMessage {
		public MSGSample(bridenex.olcus.plugins.ActiviscopeBase evt,  byte[] data) : base(evt, data) {
		}

		public string getSample() {
			return bytesToString(this.data[4], this.data[5], this.data[6], this.data[7]);
		}

		public uint getSampleInt() {
			return bytesToInt(this.data[4], this.data[5], this.data[6], this.data[7]);
		}

		/// <summary>
		/// The sample is first raised whole, as a string event and as an integer event. It is then
		/// compared bit by bit with the parent's last sample message. With no earlier sample, no
		/// per-sensor events are raised. Example: last = 5 (0101) and this = 6 (0110). Bit 0
		/// differs, so sensor 0 is reported off. Bit 1 differs, so sensor 1 is reported on. Bit 2
		/// is set in both and raises nothing.
		/// </summary>
		public override void raiseEvent() {
			ActAllMotion alle = new ActAllMotion();
			this.prepareParam(alle);
			ActAllMotionInt alle2 = new ActAllMotionInt();
			this.prepareParam(alle2);
			alle.sample = new OString(this.getSample());
			alle2.sample = new OInteger(this.getSampleInt());
			this.parent.evtAllMotion.raise(alle);
			this.parent.evtAllMotionInt.raise(alle2);
			MSGSample last = (MSGSample) this.parent.getLastMessageType(typeof(MSGSample));
			if(last == null) return;
			uint laststate = last.getSampleInt();
			uint thisstate = this.getSampleInt();
			// The mask starts at bit 0 and moves one bit left per pass. sensIndex therefore always
			// equals the bit position being tested, which covers 32 sensors.
			uint testbit = 1;
			for(int sensIndex = 0; sensIndex < 32; sensIndex++)
			{
				uint lastValBit = laststate & testbit;
				uint thisValBit = thisstate & testbit;
				if(lastValBit != thisValBit) this.raiseSingleMotionEvent(sensIndex, thisValBit);
				testbit <<= 1;
			}
		}

		/// <summary>
		/// newstate is the masked bit, not 0 or 1. For sensor 3 it is 8, so the state is derived by
		/// testing for non-zero.
		/// </summary>
		private void raiseSingleMotionEvent(int index,  uint newstate) {
			bool nstate = (newstate != 0);
			ActMotion motevt = new ActMotion();
			this.prepareParam(motevt);
			motevt.sensorNr = new OInteger(index);
			motevt.sensorstate = new OBoolean(nstate);
			this.parent.evtMotion.raise(motevt);
			// The display is optional. When one is attached, it receives the same timestamp,
			// sensor index and new state as the motion event.
			if(this.parent.disp != null) this.parent.disp.signal(this.getTimeStamp(), index, nstate);
		}

	}

	public class MSGPause : ActiviscopeMessage {
		public MSGPause(bridenex.olcus.plugins.ActiviscopeBase evt,  byte[] data) : base(evt, data) {
		}

		/// <summary>
		/// Only a state byte (4) of exactly 1 means paused. Every other value, including 2, reports
		/// inactive.
		/// </summary>
		public override void raiseEvent() {
			ActPause bevt = new ActPause();
			this.prepareParam(bevt);
			bevt.active = new OBoolean(this.data[4] == 1);
			this.parent.evtPauseStatus.raise(bevt);
		}

	}

	/// <summary>
	/// Bytes 4 to 7 carry the filter status. Unlike samples, every filter message is raised as both
	/// a string event and an integer event, with no comparison to earlier messages.
	/// </summary>
	public class MSGFilter : ActiviscopeMessage {
		public MSGFilter(bridenex.olcus.plugins.ActiviscopeBase evt,  byte[] data) : base(evt, data) {
		}

		public string getFilter() {
			return bytesToString(this.data[4], this.data[5], this.data[6], this.data[7]);
		}

		public uint getFilterInt() {
			return bytesToInt(this.data[4], this.data[5], this.data[6], this.data[7]);
		}

		public override void raiseEvent() {
			ActFilter fev = new ActFilter();
			this.prepareParam(fev);
			fev.filterstatus = new OString(this.getFilter());
			ActFilterInt fev2 = new ActFilterInt();
			this.prepareParam(fev2);
			fev2.filterstatus = new OInteger(this.getFilterInt());
			this.parent.evtFilter.raise(fev);
			this.parent.evtFilterInt.raise(fev2);
		}

	}

}

namespace System.ComponentModel {

	/// <summary>
	/// Lets property grids and other TypeDescriptor users show an OArray as a string array.
	/// </summary>
	public class OArrayTypeConverter : TypeConverter {
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context,  Type sourceType) {
			if(sourceType == typeof(string[])) return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context,  Type destinationType) {
			if(destinationType == typeof(string[])) return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context,  System.Globalization.CultureInfo culture,  object value) {
			if(value is string[]) {
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context,  System.Globalization.CultureInfo culture,  object value,  Type destinationType) {
			// Only OArray to string[] is handled here. Every other combination is left to the base
			// converter.
			if(value is bridenex.olcus.core.variables.OArray) {
				if(destinationType == typeof(string[])) {
					List<string> str = new List<string>();
					bridenex.olcus.core.variables.OArray ostr = (value as bridenex.olcus.core.variables.OArray);
					// Each element is added in the enumeration order of the collection returned by
					// get(), as its getValueAsString text.
					foreach (bridenex.olcus.core.variables.OVariable v in ostr.get().Values) str.Add(v.getValueAsString());
					return str.ToArray();
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

	}

}

namespace bridenex.olcus.core.DocumentationTools {

	/// <summary>
	/// Builds indented plain-text help from the XML node data returned for properties, methods,
	/// events and types. The prefix argument is prepended to lines so that nested output can be
	/// indented.
	/// </summary>
	public class StrHelpGenerator : HelpGenerator<string> {
		protected string getHelpForProperty(string prefix,  System.Reflection.PropertyInfo prop) {
			StringBuilder ret = new StringBuilder();
			XmlNode propConfig = this.getPropertyData(prop);
			// The header shows the property name and the variable name of its declared type. The
			// XML child nodes then follow as detail lines.
			ret.AppendLine(prefix + "  - " + prop.Name + ":" + bridenex.olcus.core.variables.OVariable.getVariableName(prop.PropertyType));
			XmlNodeList properties = propConfig.ChildNodes;
			this.xmlNodesToString(ret, prefix, properties);
			return ret.ToString();
		}

		/// <summary>
		/// Node names are matched case-insensitively through ToLower. param nodes need a name
		/// attribute, and eparam nodes need both name and type attributes. Example: with prefix "",
		/// &lt;param name="x"&gt;speed&lt;/param&gt; becomes "    Parameter 'x' : speed" after
		/// whitespace filtering. Unrecognised nodes are written as "Name: text" with only the
		/// prefix and no extra indent.
		/// </summary>
		protected void xmlNodesToString(StringBuilder sb,  string prefix,  XmlNodeList nodes) {
			foreach (XmlNode node  in nodes) {
				if("summary".Equals(node.Name.ToLower())) {
					sb.AppendLine(prefix + "    Summary:" + this.filterWhiteSpace(node.InnerText));
				}
				else {
					if("param".Equals(node.Name.ToLower())) {
						sb.AppendLine(prefix + "    Parameter '" + node.Attributes["name"].Value + "' : " + this.filterWhiteSpace(node.InnerText));
					}
					else {
						if("eparam".Equals(node.Name.ToLower())) {
							sb.AppendLine(prefix + "    " + node.Attributes["name"].Value + "(" + node.Attributes["type"].Value + ") : " + this.filterWhiteSpace(node.InnerText));
						}
						else {
							sb.AppendLine(prefix + node.Name + ": " + this.filterWhiteSpace(node.InnerText));
						}
					}
				}
			}	}

		public string getHelpForMethod(string prefix,  System.Reflection.MethodInfo meth) {
			StringBuilder ret = new StringBuilder();
			XmlNode methConfig = this.getMethodData(meth);
			// The header line is written without the prefix. Only the detail lines from the XML
			// nodes receive it.
			ret.AppendLine("  - " + meth.Name + "(" + BodyParserFunctions.methodTypesToString(meth) + ")");
			XmlNodeList properties = methConfig.ChildNodes;
			this.xmlNodesToString(ret, prefix, properties);
			return ret.ToString();
		}

		public string getHelpForEvent(string prefix,  bridenex.olcus.plugins.Event evt,  bool includename) {
			StringBuilder ret = new StringBuilder();
			XmlNode evtConfig = this.getEventData(evt);
			// Passing includename as false emits only the detail lines, without the "  - name"
			// header.
			if(includename) ret.AppendLine(prefix + "  - " + evt.getName());
			XmlNodeList properties = evtConfig.ChildNodes;
			this.xmlNodesToString(ret, prefix, properties);
			return ret.ToString();
		}

		public string getHelpForEvent(string prefix,  bridenex.olcus.plugins.Event evt) {
			return this.getHelpForEvent(prefix, evt, true);
		}

		/// <summary>
		/// Any exception while reading the type data or its summary node, including a missing node,
		/// produces the fallback text instead.
		/// </summary>
		public override string getHelpForType(Type typ) {
			try {
				XmlNode typeconfig = this.getTypeData(typ);
				XmlNode summary = typeconfig.SelectSingleNode("summary");
				return this.filterWhiteSpace(summary.InnerText);
			}
			catch (System.Exception ) {
				return "No description available";
			}
		}

		/// <summary>
		/// Sections are written in a fixed order: a version header, the type summary, Properties,
		/// then Methods. The Events heading appears only when the type has at least one event,
		/// while Properties and Methods headings are always written even when empty.
		/// </summary>
		public override string getFullHelp(Type typ) {
			StringBuilder ret = new StringBuilder();
			ret.Append("Plugin " + typ.Name + " Version: " + PluginManager.getPluginVersion(typ));
			ret.AppendLine();
			ret.AppendLine(this.getHelpForType(typ));
			ret.AppendLine();
			ret.AppendLine();
			ret.AppendLine("Properties:");
			foreach (PropertyInfo pi in PluginManager.getUsableProperties(typ))
			{
				ret.Append(this.getHelpForProperty("", pi));
				ret.AppendLine();
			}
			ret.AppendLine("Methods:");
			foreach (System.Reflection.MethodInfo mi in PluginManager.getUsableMethods(typ))
			{
				ret.Append(this.getHelpForMethod("", mi));
				ret.AppendLine();
			}
			List<bridenex.olcus.plugins.Event> events = PluginManager.getEvents(typ);
			if(events.Count > 0) {
				ret.AppendLine("Events:");
				foreach (bridenex.olcus.plugins.Event evt in events)
				{
					ret.Append(this.getHelpForEvent("", evt));
					ret.AppendLine();
				}
			}
			ret.AppendLine();
			ret.AppendLine();
			return ret.ToString();
		}

		public override string getHelpForMethod(MethodInfo mi) {
			return this.getHelpForMethod("", mi);
		}

		public override string getHelpForProperty(PropertyInfo pi) {
			return this.getHelpForProperty("", pi);
		}

		public override string getHelpForEvent(bridenex.olcus.plugins.Event evt) {
			return this.getHelpForEvent("", evt);
		}

		/// <summary>
		/// The manual for every function plugin is assembled in memory first, then written in one
		/// call. File.CreateText replaces any existing file, and the finally block closes the
		/// writer even if the write throws.
		/// </summary>
		public override void saveReference(string filename) {
			StringBuilder sb = new StringBuilder();
			sb.Append("Olcus " + Maintenance.get().getVersion() + " Plugin Reference Manual");
			sb.AppendLine();
			sb.AppendLine();
			foreach (Type typ  in PluginManager.get().getFunctionPlugins()){
				sb.Append(this.getFullHelp(typ));
			}
			System.IO.StreamWriter writer = System.IO.File.CreateText(filename);
			try {
				writer.WriteLine(sb.ToString());
			}
			finally {
				writer.Close();
			}
		}

	}

}

namespace bridenex.olcus.core.gui {

	/// <summary>
	/// Callback type that an IGenericDockForm stores through setOnClosingDelegate.
	/// </summary>
	public delegate void CallClosing() ;

	internal interface IFormInitializer {
		void doFormInit() ;
		void doFormClose() ;
	}

	/// <summary>
	/// Abstraction over a dockable form. It exposes its DockPanel and lets callers set title, size,
	/// position and visibility, and register a closing callback.
	/// </summary>
	public interface IGenericDockForm {
		WeifenLuo.WinFormsUI.Docking.DockPanel getDockPanel() ;
		void setTitle(string text) ;
		void setSize(System.Drawing.Size size) ;
		void setPos(System.Drawing.Point pt) ;
		void setVisible(bool vis) ;
		bool getVisible() ;
		void setOnClosingDelegate(CallClosing onClose) ;
	}

}

namespace bridenex.olcus.core.parser {

	/// <summary>
	/// SubChecker and SubEndChecker share one parameter list and differ only in the name of the
	/// first command parameter. flex is an untyped value passed through to the callback unchanged.
	/// </summary>
	public delegate void SubChecker(bridenex.olcus.core.commands.Command cmd, int codepos, int ifignore, bool returnFound, System.Object flex) ;


	public delegate void SubEndChecker(bridenex.olcus.core.commands.Command startcmd, int codepos, int ifignore, bool returnFound, System.Object flex) ;

}
