/*
 * Hosts a single control in a top-level window, docked to fill the client area and titled as
 * given. If the control implements IFormInitializer, it gets doFormInit once, from the first timer
 * tick after construction, and doFormClose whenever the form raises FormClosing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace bridenex.olcus.core.gui {
    public class FormWrapper : System.Windows.Forms.Form{
        private System.Windows.Forms.Control ctrl = null;
        private bool isInited = false;
        
        public FormWrapper(System.Windows.Forms.Control ctrl, String title) {
            InitializeComponent();
            // The first tick calls the control's doFormInit once the form shows.
            iniTimer.Enabled = true;
            this.ctrl = ctrl;
            Text = title;
            this.ctrl.Dock = DockStyle.Fill;
            Controls.Add(ctrl);
        }

        public System.Windows.Forms.Control getWrappedControl() {
            return ctrl;
        }
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Benötigte Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormWrapper));
			this.iniTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// iniTimer
			// 
			this.iniTimer.Tick += new System.EventHandler(this.iniTimer_Tick);
			// 
			// FormWrapper
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(668, 406);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormWrapper";
			this.Text = "FormWrapper";
			this.Activated += new System.EventHandler(this.FormWrapper_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormWrapper_FormClosing);
			this.ResumeLayout(false);

		}
		#endregion

        private void FormWrapper_Activated(object sender, System.EventArgs e) {
        }

        private void FormWrapper_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            // Runs on every FormClosing event, before the close takes effect.
            if(typeof(IFormInitializer).IsAssignableFrom(ctrl.GetType()))  ((IFormInitializer)ctrl).doFormClose();
         }
        private IContainer components;
        private Timer iniTimer;

        private void iniTimer_Tick(object sender, System.EventArgs e) {
            // Disabling first keeps the tick from repeating, and isInited limits doFormInit to one
            // call.
            iniTimer.Enabled = false;
            if(!isInited) {
                isInited = true;
                if(typeof(IFormInitializer).IsAssignableFrom(ctrl.GetType()))  ((IFormInitializer)ctrl).doFormInit();
            }
            // The timer has served its only purpose and is released after the first tick.
            iniTimer.Dispose();
        }
    }
}
