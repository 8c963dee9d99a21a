/*
 * UserControl that wraps an open and a save file dialog so callers get the chosen path as a plain
 * string. Each requester sets the dialog title, shows it modally and returns the file name. It
 * returns an empty string when the dialog does not end with OK. The same dialog instances are used
 * on every call.
 */
using System;
using System.Windows.Forms;

namespace bridenex.olcus.plugins
{
    public class Requesters : UserControl
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stays null because InitializeComponent never creates it, so Dispose only disposes the
        /// base control.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;

        /// <summary>
        /// The open dialog starts with FileName "openFileDialog1", which it shows until a file is
        /// picked.
        /// </summary>
        void InitializeComponent()
        {
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // Requesters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Requesters";
            this.Size = new System.Drawing.Size(211, 38);
            this.ResumeLayout(false);
        }
        

        public Requesters()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Factory that only constructs the control and lays out its dialogs.
        /// </summary>
        public static Requesters create()
        {
            return new Requesters();
        }

        public String getFileOpenRequester(String title)
        {
            openFileDialog1.Title=title;
            // Cancel or closing the dialog gives "", so callers must treat an empty string as "no
            // file chosen".
            if (openFileDialog1.ShowDialog()!=System.Windows.Forms.DialogResult.OK)
            {
                return "";
            }
            else
            {
                return openFileDialog1.FileName;
            }
        }

        public string getFileSaveRequester(String title)
        {
            saveFileDialog1.Title = title;
            if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return "";
            }
            else
            {
                return saveFileDialog1.FileName;
            }
        }
    }
}
