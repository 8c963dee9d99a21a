/*
 * Exposes a table as a script plugin. Scripts define columns, add or select a row for their
 * execution context, fill its cells by column index or case-insensitive title, and save the
 * contents as semicolon-separated lines to a file or to a file-writer plugin. The column and row
 * lists are guarded by locking the lists themselves, and each change raises the colsChanged and
 * TableChanged flags, which are exposed as properties. The current row is kept in the caller's
 * Context under a key built for this instance, so addRow or setRow must come before setValue.
 * connectEvent turns the table into a log of another plugin's event, with one row for each raised
 * event.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using bridenex.olcus.core.variables;
using bridenex.olcus.core;
using bridenex.olcus.core.plugins.TurboTable;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Threading;
using bridenex.olcus.decoupler;

namespace bridenex.olcus.plugins
{
    public class PlgTurboTable : Plugin
    {
        public PlgTurboTable()
        {
            // Registers the parameterless windowClosed event that raiseCloseEvent fires.
            evtTableWindowClosed = createEvent("windowClosed", typeof(NoEventParams));

            // Appending this instance's hash code gives each table its own context key, so two
            // tables used from one context keep separate current rows as long as their hash codes
            // differ.
            this.myTableRowKey = PlgTurboTable._TableRowKey + this.GetHashCode();
        }

        public override void create()
        {
            base.create();
            // The proxy wraps a new window bound to this plugin; init calls create again whenever
            // that window has been disposed.
            table = new IPrxGfxTurboTable(new GfxTurboTable(this));
        }

        public override string getVersion()
        {
            return Maintenance.get().getVersion();
        }

        public override void stop()
        {
            // table stays null until create has run, so autosave is only stopped when a proxy
            // exists.
            if (table != null)
                table.deactivateAutoSave();

            base.stop();
        }

        public override void destroy()
        {
            // stop runs first so that autosave ends before the window is killed.
            this.stop();
            table.kill();
            base.destroy();
        }

        public OVoid setTitle(OString str)
        {
            table.setTitle(str.get());
            return OVoid.getVoid();
        }

        public void initializer(ArrayList columns)
        {
            // Only the titles are kept here; init turns them into columns after it has reset the
            // column list.
            iniColumns = new ArrayList();
            foreach (OVariable var in columns)
            {
                // The exact runtime type is compared, so subclasses of OString are refused as
                // well.
                if (!var.GetType().Equals(typeof(OString))) // In case constructor doesn't perform the parameter checking.
                    throw new Exception("Variable type " + var.GetType().Name + " is invalid for table column initialization.");

                OString str = (OString)var;

                iniColumns.Add(str.get());
            }
        }

        private void addColumn(string title, int width, int align)
        {
            // This is the same lock that every read or change of the column list in this class
            // takes.
            lock (cols)
            {
                cols.Add(new TableColumn(title, width, align));
                this.colsChanged = true;
                this.TableChanged = true;
            }
        }

        public override void init()
        {
            base.init();
            // Fresh lists drop all columns and rows from a previous run, and they do so before the
            // window is shown and cleared.
            cols = new List<TableColumn>();
            rows = new List<TableRow>();

            // If the proxy's window is disposed, create builds a new one so that showYourself has
            // a live window.
            if (this.table.myIsDisposed())
                create();
            
            table.showYourself();
            table.clear();

            if (iniColumns != null)
            {
                foreach (string col in iniColumns)
                {
                    // Initializer columns get the defaults of width 128 and alignment 1, which
                    // setColAlign's message calls left.
                    addColumn(col, 128, 1);
                }
            }
        }

        public OVoid addColumn(OString str)
        {
            addColumn(str.get(), 128, 1);
            return OVoid.getVoid();
        }

        public OVoid addRow(Context cont)
        {
            TableRow row = new TableRow();
            // The new row is appended and becomes this context's current row, so the following
            // setValue calls in the same context fill it.
            lock (rows)
            {
                rows.Add(row);
                cont.setLocalInternal(myTableRowKey, row);
            }
            return OVoid.getVoid();
        }

        public OVoid setValue(Context cont, OString column, OString val)
        {
            // An unknown title throws inside identifyColumn, before any current row is checked.
            int col = identifyColumn(column.get());

            return setValue(cont, new OInteger(col), val);

        }

        private int identifyColumn(string col)
        {
            // Titles match case-insensitively and the first match wins, e.g. 'price' finds the
            // column 'Price'.
            string lowCol = col.ToLower();
            int res = -1;

            lock (cols)
                for (int i = 0; i < cols.Count; i++)
                {
                    if (cols[i].Name.ToLower().Equals(lowCol))
                    {
                        res = i;
                        break;
                    }
                }
            if (res == -1)
                throw new Exception("No column titled '" + col + "' could be found in this table.");
            return res;
        }

        public OVoid setValue(Context cont, OInteger column, OString val)
        {
            // The current row comes from the context, where addRow or setRow stored it.
            if (!cont.existsLocalInternal(myTableRowKey))
                throw new Exception("Please use the addRow, or setRow command first. No active row set.");

            lock (rows)
            {
                TableRow row = (TableRow)cont.getLocalInternal(myTableRowKey);

                // An index past the row's last cell pads the row with empty cells, e.g. index 5 on
                // an empty row gives six cells. A negative index makes the list indexer throw.
                row.setValue(column.getInt(), val.get());
                this.TableChanged = true;
            }

            return OVoid.getVoid();
        }

        public OVoid setRow(Context cont, OInteger row)
        {
            int rw = row.getInt();
            lock (rows)
            {
                // Selects an existing row as current, e.g. setRow(0) followed by setValue
                // overwrites cells of the first row.
                if ((rw < 0) || (rw >= rows.Count))
                    throw new Exception("Table Row index out of range. (0-" + rows.Count + ")");

                TableRow tr = rows[rw];
                cont.setLocalInternal(myTableRowKey, tr);
            }

            return OVoid.getVoid();
        }

        public OVoid setColSize(OInteger column, OInteger size)
        {
            int col = column.getInt();
            lock (cols)
            {
                if ((col < 0) || (col >= cols.Count))
                    throw new Exception("Table Column index out of range. (0-" + cols.Count + ")");

                // The value -1 passes this check; it is the width that autoSizeCol and autoSize
                // store.
                if ((size.get() < -1) || (size.get() > 20000))
                    throw new Exception("Invalid column size (0-20000)");

                cols[col].Width = size.getInt();
                this.colsChanged = true;
                this.TableChanged = true;
            }

            return OVoid.getVoid();
        }

        public OVoid setColAlign(OInteger column, OInteger align)
        {
            int col = column.getInt();
            lock (cols)
            {
                if ((col < 0) || (col >= cols.Count))
                    throw new Exception("Table Column index out of range. (0-" + cols.Count + ")");

                // The alignment codes are 1 left, 2 right and 3 center.
                if ((align.get() < 1) || (align.get() > 3))
                    throw new Exception("Invalid alignment value (1 - left 2 - right 3 - center)");

                cols[col].Align = align.getInt();
                this.colsChanged = true;
                this.TableChanged = true;
            }

            return OVoid.getVoid();
        }

        public OVoid setColAlign(OString column, OInteger align)
        {
            return setColAlign(new OInteger(identifyColumn(column.get())), align);
        }

        public OVoid setColSize(OString column, OInteger size)
        {
            int col = identifyColumn(column.get());

            return setColSize(new OInteger(col), size);
        }

        public OVoid autoSizeCol(OInteger column)
        {
            // Width -1 is the same value that autoSize stores for every column.
            this.setColSize(column, new OInteger(-1));
            return OVoid.getVoid();
        }

        public OVoid autoSizeCol(OString column)
        {
            int col = identifyColumn(column.get());

            return this.autoSizeCol(new OInteger(col));
        }

        public OVoid autoSize()
        {
            lock (cols)
            {
                // Every column is marked under one lock, and the change flags are raised only
                // once.
                foreach(TableColumn col in cols)
                    col.Width = -1;

                this.colsChanged = true;
                this.TableChanged = true;
            }
            
            return OVoid.getVoid();
        }

        public OVoid setDockMode(OBoolean mode)
        {
            this.table.setDockMode(mode.get());
            return OVoid.getVoid();
        }

        public void saveColumnsToStream(StreamWriter sw)
        {
            StringBuilder sb = new StringBuilder();
            lock (cols)
            {
                foreach (TableColumn col in cols)
                {
                    // Column titles are joined with ';' into the header line, e.g. the columns
                    // Name and Age give 'Name;Age'.
                    if (sb.Length > 0)
                        sb.Append(";");

                    sb.Append(col.Name);
                }
            }

            sw.WriteLine(sb.ToString());
        }

        public void saveToStream(StreamWriter sw)
        {
            saveColumnsToStream(sw);
            // The header comes first, then one line per row, written while rows is locked so that
            // no row is added in the middle of the write.
            lock (rows)
                foreach (TableRow tr in rows)
                {
                    this.saveRowToStream(sw, tr);
                }
        }

        public void saveRowToStream(StreamWriter sw, TableRow tr)
        {
            StringBuilder sb = new StringBuilder();
            // lastCol is true only before the first cell, so ';' goes between cells: cells a and b
            // give 'a;b', and a row without cells gives an empty line. Each row is written with
            // its own cell count, which can be shorter than the header.
            bool lastCol = true;
            foreach (string col in tr.Cols)
            {
                if (!lastCol)
                    sb.Append(";");

                lastCol = false;

                sb.Append(col);
            }

            sw.WriteLine(sb.ToString());
        }

        public OVoid saveToFile(OString fileName)
        {
            saveToFile(fileName.get());
            return OVoid.getVoid();
        }

        public OVoid saveTableToFileWriter(OPlugin fileWriter)
        {
            // The wrapped plugin's runtime type is checked before the cast, so other plugins get
            // this message rather than an invalid-cast error.
            if (!typeof(PlgFileWriter).IsAssignableFrom(fileWriter.get().GetType()))
                throw new Exception("Sorry, but only FileWriters are accepted as a parameter for this method.");

            PlgFileWriter writer = (PlgFileWriter)fileWriter.get();

            // Writes into the file writer's stream without closing it.
            saveToStream(writer.getStream());

            return OVoid.getVoid();
        }

        public OVoid saveRowToFileWriter(Context cont, OPlugin fileWriter)
        {
            if (!typeof(PlgFileWriter).IsAssignableFrom(fileWriter.get().GetType()))
                throw new Exception("Sorry, but only FileWriters are accepted as a parameter for this method.");

            PlgFileWriter writer = (PlgFileWriter)fileWriter.get();

            lock (rows)
            {
                // Writes only this context's current row, as set by addRow or setRow.
                saveRowToStream(writer.getStream(), (TableRow)cont.getLocalInternal(myTableRowKey));
            }

            return OVoid.getVoid();
        }

        public void saveToFile(String filename)
        {

            // An existing file is kept as filename.bak, replacing any older backup. Saving t.csv
            // twice therefore leaves the first save in t.csv.bak.
            if (File.Exists(filename))
            {
                string oldFile = filename + ".bak";
                if (File.Exists(oldFile))
                    File.Delete(oldFile);

                File.Move(filename, oldFile);
            }

            // The writer is closed even when saveToStream throws.
            using (StreamWriter sw = new StreamWriter(filename))
                saveToStream(sw);
        }

        public OVoid activateAutosave(OString filename, OInteger interval)
        {
            // Autosave runs in the proxy, so it needs one to exist.
            if (this.table == null)
                throw new Exception("Table is not visible. Autosafe cannot be activated.");

            this.table.activateAutoSave(filename.get(), interval.getInt());

            return OVoid.getVoid();
        }

        public OVoid deactivateAutosave()
        {
            if (this.table != null)
            {
                this.table.deactivateAutoSave();
            }

            return this.aVoid();
        }

        public OVoid setFocusLastLine(OBoolean doFocus)
        {
            lock (rows)
            {
                this.focusLastLine = doFocus.get();
            }

            return this.aVoid();
        }

        public OVoid connectEvent(OEvent evt)
        {
            Event target = evt.get();
            // stop and init reset the table to empty columns and rows. After that, one column is
            // added for each parameter field, titled with the field's name.
            this.stop();
            this.init();

            this.setTitle(new OString(target.getParentPlugin().getAlias() + "'s event " + evt.get().getName()));

            foreach (System.Reflection.FieldInfo info in target.getParameters())
                this.addColumn(new OString(info.Name));

            // From now on each raised event calls eventRelayer with its parameters.
            target.setEventDelegate(new Event.EventDelegate(this.eventRelayer));

            return OVoid.getVoid();
        }

        protected void eventRelayer(EventParams parameters)
        {
            try
            {
                // A dummy context holds the current row for each relayed event, apart from any
                // script context.
                Context outerCont = Context.createDummyContext(this.program);
                this.addRow(outerCont);

                List<OVariable> parms = parameters.getParams();

                // Parameter i fills column i with its string form, which matches the field order
                // that connectEvent used for the columns.
                for (int i = 0; i < parms.Count; i++)
                    this.setValue(outerCont, new OInteger(i), new OString(parms[i].ToString()));
            }
            catch (Exception ex)
            {
                // Failures only go to the debug output and are not passed on to the code that
                // raised the event.
                System.Diagnostics.Debug.WriteLine("EventRelayer:" + ex.Message);
            }
        }

        public void raiseCloseEvent()
        {
            this.evtTableWindowClosed.raise(new NoEventParams());
        }

        private string myTableRowKey = null;

        private IPrxGfxTurboTable table = null;

        private ArrayList iniColumns = null;


        public const string _TableRowKey = "PlgTurboTable_CurRow";

        public bool TableChanged
        {
            get
            {
                bool res = false;
                // Access to tableChanged goes through tableChangeSync, which is separate from the
                // locks on the lists.
                Monitor.Enter(tableChangeSync);
                res = tableChanged;
                Monitor.Exit(tableChangeSync);
                return res;
            }
            set
            {
                Monitor.Enter(tableChangeSync);
                tableChanged = value;
                Monitor.Exit(tableChangeSync);
            }
        }

        private List<TableColumn> cols = new List<TableColumn>();

        /// <summary>
        /// Returns the live list, not a copy; this class reads and changes its contents only under
        /// lock(cols).
        /// </summary>
        public List<TableColumn> Cols
        {
            get { return cols; }
            set { cols = value; }
        }

        /// <summary>
        /// Starts true, so a new table counts as changed.
        /// </summary>
        private bool tableChanged = true;

        private object tableChangeSync = new Object();

        /// <summary>
        /// setFocusLastLine sets this under the rows lock.
        /// </summary>
        public bool focusLastLine = true;

        private List<TableRow> rows = new List<TableRow>();

        /// <summary>
        /// Returns the live list, not a copy; this class reads and changes its contents only under
        /// lock(rows).
        /// </summary>
        public List<TableRow> Rows
        {
            get { return rows; }
            set { rows = value; }
        }

        /// <summary>
        /// Starts true and is raised again by every column change, together with TableChanged.
        /// </summary>
        private bool colsChanged = true;

        public bool ColsChanged
        {
            get { return colsChanged; }
            set { colsChanged = value; }
        }

        /// <summary>
        /// Created in the constructor and raised by raiseCloseEvent.
        /// </summary>
        public Event evtTableWindowClosed = null;
    }
}
