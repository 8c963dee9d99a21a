/*
 * A small input control that turns the text in its box into a byte array, reading it as hex digits
 * or as a string depending on the entry chosen in a two-item drop-down. Callers set the starting
 * text and format with setText and setFormat and read the bytes with getData, which reports each
 * failure as an exception carrying a message meant for the user.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using bridenex.support;

namespace bridenex.olcus.core
{
	/// <summary>
	/// Summary description for DataInput.
	/// </summary>
	public class DataInput : UserControl
	{
		private TextBox txtData;
		private ComboBox cmbType;

		private System.ComponentModel.IContainer components = null;

		public DataInput()
		{
			InitializeComponent();

			// InitializeComponent must run first because it fills the drop-down, and selecting
			// index 0 on an empty list would throw; HEX is therefore the default format.
			cmbType.SelectedIndex = 0;
		}

		public byte [] getData()
		{
			byte [] data = null;

			if ( cmbType.SelectedIndex == 0 )
			{
				try
				{
					// The filtered text is written back into the box, so the user sees exactly
					// what was converted.
					txtData.Text = Tools.filter( txtData.Text, "0123456789abcdefABCDEF" );
					data = Tools.hexStringToByte( txtData.Text );
				}
				catch ( Exception )
				{
					// Any conversion error is replaced by one display message, and the original
					// exception is dropped.
					throw new Exception( "Invalid data format. Please enter HexCode like this : 'AB0042AC'" );				
				}
			}

			if ( cmbType.SelectedIndex == 1 )
			{
				try
				{
					data = Tools.stringToByteArray( txtData.Text );
				}
				catch ( Exception )
				{
					throw new Exception( "Invalid data format. Please enter HexCode like this : 'AB0042AC'" );				
				}				
			}

			// Reached with null when neither entry is selected (for example index -1) or when a
			// helper returned null.
			if ( data == null )
				throw new Exception( "Unsupported data format selected." );

			return data;
		}

		public void setText( string text )
		{
			txtData.Text = text;
		}
		
		public void setFormat( int formatIndex )
		{
			// Valid values are -1, 0 (HEX) and 1 (String); other values make the ComboBox throw
			// ArgumentOutOfRangeException.
			cmbType.SelectedIndex = formatIndex;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtData = new System.Windows.Forms.TextBox();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// txtData
			// 
			this.txtData.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
			this.txtData.Location = new System.Drawing.Point(77, 3);
			this.txtData.Name = "txtData";
			this.txtData.Size = new System.Drawing.Size(183, 20);
			this.txtData.TabIndex = 6;
			// 
			// cmbType
			// 
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Items.AddRange(new object[] {
            "HEX",
            "String"});
			this.cmbType.Location = new System.Drawing.Point(2, 3);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(69, 21);
			this.cmbType.TabIndex = 5;
			// 
			// DataInput
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtData);
			this.Controls.Add(this.cmbType);
			this.Name = "DataInput";
			this.Size = new System.Drawing.Size(263, 28);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
