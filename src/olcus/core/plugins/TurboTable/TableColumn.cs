namespace bridenex.olcus.core.plugins.TurboTable
{
    /// <summary>
    /// Defines a column of the table (an be used to set the column header)
    /// </summary>
    public class TableColumn
    {
        private string name;
        private int width;
        private int align;

        /// <summary>
        /// The constructor stores name, width and align exactly as given; no range check is done on
        /// width or align.
        /// </summary>
        public TableColumn(string name,int width, int align)
        {
            this.name=name;
            this.width=width;
            this.align=align;
        }
        public string  Name
        {
            get { return name; }
            set { name = value; }
        }
        public int  Width
        {
            get { return width; }
            set { width = value; }
        }
        public int  Align
        {
            get { return align; }
            set { align = value; }
        }
    }
}
