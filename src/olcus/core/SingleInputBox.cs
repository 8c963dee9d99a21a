/*
 * A one-line text-entry window with an OK button that callers poll instead of blocking on. It
 * starts hidden, and setVisible shows it. poll returns null until the user presses Return in the
 * text box or clicks OK, and after that it returns the text as it stands at each call. The done
 * flag is never cleared, so hiding the window with kill does not reset it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace bridenex.olcus.core {
	/// <summary>
	///		Zusammenfassung für SingleInputBox.
	/// </summary>
	public class SingleInputBox : System.Windows.Forms.Form	{
		private System.Windows.Forms.TextBox txtBox;
		private System.Windows.Forms.Button button1;
		/// <summary>
		///		Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Becomes true on Return or OK and is never cleared, which is what makes poll return the
		/// text.
		/// </summary>
		private bool done = false;

		public SingleInputBox() {
			//
			// Erforderlich für Windows Form-Designer-Unterstützung
			//
			InitializeComponent();
			// Keeps the form hidden after construction until setVisible(true) is called.
			this.Visible = false;
		}

		/// <summary>
		///		Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.txtBox = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// txtBox
			//
			this.txtBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.txtBox.Location = new System.Drawing.Point(4, 4);
			this.txtBox.Name = "txtBox";
			this.txtBox.Size = new System.Drawing.Size(280, 20);
			this.txtBox.TabIndex = 0;
			this.txtBox.Text = "";
			this.txtBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtBox_KeyUp);
			//
			// button1
			//
			this.button1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.button1.Location = new System.Drawing.Point(288, 4);
			this.button1.Name = "button1";
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			//
			// SingleInputBox
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(364, 30);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.txtBox);
			this.Name = "SingleInputBox";
			this.Text = "Please Input text:";
			this.ResumeLayout(false);

		}
		#endregion

		public string poll() {
			if (!done) return null;
			return this.txtBox.Text;
		}
		public void setTitle(string title) {
			this.Text  = title;
		}

		public void setVisible(bool visi) {
			this.Visible = visi;
		}

		public static SingleInputBox create() {
			return new SingleInputBox();
		}

		/// <summary>
		/// kill only hides the window; it neither disposes it nor clears done.
		/// </summary>
		public void kill() {
			this.Visible = false;
		}

		/// <summary>
		/// Only Return counts as confirming; the check runs on key release.
		/// </summary>
		private void txtBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == Keys.Return)
				done = true;
		}

		private void button1_Click(object sender, System.EventArgs e) {
			done = true;
		}

	}
}
