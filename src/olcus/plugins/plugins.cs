using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins {
    /// <summary>
    /// implementation of a plugin.
    /// </summary>
    public abstract class Plugin {
        public string Alias {
            get { return alias; }
            set { alias = value; }
        }

        /// <summary>
        /// Default alias is "anon" plus the tick count, so two plugins created in the same tick can
        /// share an alias until setAlias is called.
        /// </summary>
        private String alias = "anon" + Environment.TickCount;
        protected bridenex.olcus.core.Program program = null;
        private Dictionary<String, Event> events = null;
        private bool creationDone = false;
        /** 
          * This is true if the plugin is loaded in the olcus IDE.
          */
        protected bool designTime = false;


        public Plugin(){
            events = new Dictionary<string, Event>();
        }

        /**
         * called by the program plugin in design mode. Creating GUIs etc. should be avoided.
         */
        public void setDesignTime() {
            designTime = true;
        }

        public void creationFinished() {
            creationDone = true;
        }

        /**
         * return the plugin version as string. defaults to major.minor of assembly version.
         */
        public virtual String getVersion() {
            return GetType().Assembly.GetName().Version.Major + "." + GetType().Assembly.GetName().Version.Minor;
        }

        /**
         * returns a description of supported signed 'ols-files. defaults to 'none'.
         */
        public virtual String getSignature() { return "none"; }

        /**
         * called when the plugin is loaded and can therefore be used to add methods to Program etc.
         * Use it as if it was the constructor of the class.
         */
        public virtual void create() { }

        /** 
         * prints a warning with Plugin identification
         */
        public void doWarning(String warning) {
            // The message is prefixed as alias(typeName):, for example "anon123(Math):text".
            getProgram().doWarning(getAlias() + "(" + getTypeName() + "):" + warning);
        }

        /**
         * prints a message with Plugin identification
         */
        public void doMessage(String message) { getProgram().doMessage(getAlias() + "(" + getTypeName() + "):" + message); }

        public ArrayList getEvents() {
            ArrayList ret = new ArrayList();
            // Returns a new list each call; changes to it do not touch the plugin's own event
            // table.
            ret.AddRange(events.Values);
            return ret;
        }

        public virtual void eventWasInitialized(Event evt) {

        }

        public virtual bool checkLicense() { return true; }
        
        /**
         * called to create a new event. The event is registered under its lower case name.
         */
        public Event createEvent(String name, Type eventParamType) {
            // Once creationFinished has run, the event table is fixed; events must be made in the
            // constructor or in create().
            if(creationDone) throw new Exception("'"+name+"': No Events may be created outside of the contstructor of a plugin. Please move the method call into the constructor, or the create Method.");
            Event evt = new Event(name, eventParamType);
            evt.setParentPlugin(this);
            // Keys are lower-cased, so "getData" and "getdata" collide and Dictionary.Add throws
            // on the second registration.
            events.Add(name.ToLower(), evt);
            return evt;
        }

        /**
         * returns the event specified by the name. null if the event does not exist.
         */
        public Event getEvent(String name) {
            // Lookup lower-cases the name to match how createEvent stored it; an unknown name
            // gives null rather than throwing.
            String nm = name.ToLower();
            if (!events.ContainsKey(nm)) return null;
            return events[nm];
        }

        public void setEventDelegate(String name, Event.EventDelegate overrider) {
            // getEvent returns null for an unknown name, so a misspelt name fails here on the null
            // event.
            Event evt = getEvent(name);
            evt.setEventDelegate(overrider);
        }

        /**
         * is called after creation if all plugins are initialized and the lexer/parser ran. can be used to connect two plugins.
         */
        public virtual void init() { }
        
        /** 
         * gets called before the script is stopped (request to stop is done).
         */
        public virtual void preStop(){}

        /**
         * stops the plugin
         */
        public virtual void stop() { }
        
        public virtual void destroy() { }
        
        public void setProgram(bridenex.olcus.core.Program prg) {
            program = prg;
        }

        public bridenex.olcus.core.Program getProgram() { return program; }

        public String getAlias() { return alias;}
        public void setAlias(String alias) { this.alias = alias; }
        
        protected OVoid aVoid() {
            return OVoid.getVoid();
        }

        public virtual Image getIcon() {
            return bridenex.olcus.core.Properties.Resources.bridenexLogo_transp_small;
        }


        public  String getTypeName() { return typeNameToName(GetType()); }

        public static String typeNameToName(Type  typ) {
            String name = typ.Name;
            // Strips a leading "plg" in any case, so PlgSerialPort is shown as "SerialPort".
            if (name.ToLower().StartsWith("plg")) name = name.Substring(3);
            return name;
        }
    }


    public abstract class SerialRootWrapper : Plugin {
        public abstract OVoid open();

        public abstract OVoid close();


        private bridenex.olcus.serialtools.SerialRoot serialRoot = null;

        protected Event getData = null;
        protected Event getRaw = null;
        protected Event getLine = null;

        private OString newLineMarker = new OString("unix");
        public SerialRootWrapper() {
            // Events are created in the constructor because createEvent refuses once creation is
            // finished.
            getData = createEvent("getdata", typeof(GetDataArgs));
            getRaw  = createEvent("getRaw", typeof(GetRawArgs));
            getLine = createEvent("getLine", typeof(GetLineArgs));

        }

        protected virtual void setSerialRoot(bridenex.olcus.serialtools.SerialRoot serRoot) { serialRoot = serRoot; }

        public override void create() {
            // create() needs setSerialRoot to have run and program to be set; otherwise these
            // dereferences fail.
            serialRoot.setCheckShutdown(new bridenex.olcus.serialtools.SerialRoot.SerialCheckShutdown(program.isRunning));
            base.create();
        }

        public bridenex.olcus.serialtools.SerialRoot getSerialRoot() { return serialRoot; }

        public override void eventWasInitialized(Event evt) {
            // A receive delegate is attached only when the script initializes the matching event,
            // so unused events add no receive callbacks.
            if (evt == getData) serialRoot.setRecvDataDelegate(new bridenex.olcus.serialtools.SerialRoot.SerialReceiveData(raiseGetData));
            if (evt == getRaw) serialRoot.setRecvRawDelegate(new bridenex.olcus.serialtools.SerialRoot.SerialReceiveRaw(raiseGetRaw));
            if (evt == getLine) serialRoot.setRecvLineDelegate(new bridenex.olcus.serialtools.SerialRoot.SerialReceiveLine(raiseGetLine));
        }


        public void raiseGetData(String data) {
            GetDataArgs args = new GetDataArgs();
            args.data = new OString(data);
            getData.raise(args);
        }

        public void raiseGetLine(String line) {
            GetLineArgs args = new GetLineArgs();
            args.line = new OString(line);
            getLine.raise(args);
        }

        public void raiseGetRaw(byte[] data) {
            GetRawArgs args = new GetRawArgs();
            args.data = new OArray(data);
            getRaw.raise(args);
        }

        public override string getVersion() {
            return bridenex.olcus.core.Maintenance.get().getVersion();
        }

        public OString NewLineMarker {
            set {
                OString lineMarker = null;
                // The value is only checked here: "unix" maps to a lone LF and "windows" to CR LF,
                // and any other name throws before anything is stored.
                if ("unix".Equals(value.get().ToLower())) {
                    lineMarker =  new OString("\x0A");
                }
                if ("windows".Equals(value.get().ToLower())) {
                    lineMarker = new OString("\x0D\x0A");
                }

                if (lineMarker == null) throw new Exception("Unkown new line marker '" + value.get() + "'. Possible values 'windows' and 'unix'");
                // The stored marker keeps the name the script passed, not the control characters,
                // so the getter returns "unix" or "windows".
                newLineMarker = value;
                serialRoot.setNewLine(lineMarker.get());
            }
            get { return newLineMarker;  }
        }

        public OVoid setNewLine(OString newLine) {
            serialRoot.setNewLine(newLine.get()); return OVoid.getVoid();
        }

        public OVoid setNewLineUnix() { serialRoot.setNewLineUnix(); return OVoid.getVoid(); }

        public OVoid setNewLineWindows() { serialRoot.setNewLineWindows(); return OVoid.getVoid(); }

        public OVoid setReadTimeOut(OInteger timeout) { serialRoot.setReadTimeout((int)timeout.get()); return OVoid.getVoid(); }

        public OVoid writeLine(OString str) { serialRoot.writeLine(str.get()); return OVoid.getVoid(); }

        public OVoid write(OString str) { serialRoot.write(str.get()); return OVoid.getVoid(); }

        /// <summary>
        /// The cast to byte keeps only the low 8 bits; for example 300 is sent as 44.
        /// </summary>
        public OVoid writeByte(OInteger by) { serialRoot.writeByte((byte)by.get()); return OVoid.getVoid(); }

        public OVoid writeWord(OInteger word) { serialRoot.writeWord((int)word.get()); return OVoid.getVoid(); }

        public OVoid writeLong(OInteger by) { serialRoot.writeLong((int)by.get()); return OVoid.getVoid(); }

        public OString readLineAsync() { return new OString(serialRoot.readLineAsyncInternal());  }

        public virtual OString readline() { return new OString(serialRoot.readLineInternal()); }

        public OInteger readByteAsync() { return new OInteger(serialRoot.readByteAsyncInternal());  }

        public OInteger readByte() { return new OInteger(serialRoot.readByteInternal()); }

        public OInteger readWordAsync() { return new OInteger(serialRoot.readWordAsyncInternal()); }

        public OInteger readWord() { return new OInteger(serialRoot.readWordInternal()); }

        public OInteger readLongAsync() { return new OInteger(serialRoot.readLongAsyncInternal()); }

        public OInteger readLong() { return new OInteger(serialRoot.readLongInternal());  }

        public OVoid flush() { serialRoot.flush(); return OVoid.getVoid(); }

        public OVoid setAutoFlush(OBoolean auto) { serialRoot.setAutoFlush(auto.get()); return OVoid.getVoid(); }

    }
}
