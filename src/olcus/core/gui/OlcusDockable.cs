using System.Drawing;
using System.Windows.Forms;
using bridenex.olcus.core;
using bridenex.olcus.core.gui;
using bridenex.olcus.plugins;
using WeifenLuo.WinFormsUI.Docking;

namespace bridenex.olcus.core.gui
{
	/// <summary>
	/// Summary description for OlcusDockable.
	/// </summary>
	public class OlcusDockable : DockContent
	{
		private System.ComponentModel.IContainer components = null;

		public OlcusDockable()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// With no GUI hook the window only becomes visible; with one it docks into the hook's
		/// panel as a document tab.
		/// </summary>
		public virtual void show()
		{
			if( GuiHook.get() == null )
				this.Visible = true;
			else
				this.Show( GuiHook.get().getDockPanel(), DockState.Document );				
		}


		/// <summary>
		/// Hiding keeps the window and its state, whereas close goes through the normal Close path
		/// and its FormClosing handlers.
		/// </summary>
		public virtual void hide()
		{
			this.Visible = false;
		}

		public virtual void close()
		{
			this.Close();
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
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Text = "OlcusDockable";
		}
		#endregion
	}
}
