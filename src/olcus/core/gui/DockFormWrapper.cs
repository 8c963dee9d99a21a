/*
 * Hosts any control in a dockable window, filling its client area and using the given title for
 * both caption and tab. A 200 ms timer started in InitializeComponent fires once after
 * construction. On that tick, a control implementing IFormInitializer gets doFormInit, and when
 * the form is closing it gets doFormClose. The timer disables and disposes itself on its first
 * tick, so initialization runs once.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace bridenex.olcus.core.gui
{
    /// <summary>
    /// Wraps a control into a dockable window. If the control implements
    /// IFormInitializer it is informed shortly after showing and on closing.
    /// </summary>
    public class DockFormWrapper : DockContent
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer tmrInit;
        private Control ctrl = null;
        private bool isInited = false;

        public DockFormWrapper(Control ctrl, string title)
        {
            InitializeComponent();
            this.ctrl = ctrl;
            this.Text = title;
            this.TabText = title;
            // Fill docking makes the wrapped control resize with the window.
            this.ctrl.Dock = DockStyle.Fill;
            this.Controls.Add(ctrl);
        }

        public Control getWrappedControl()
        {
            return ctrl;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DockFormWrapper));
            this.tmrInit = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tmrInit
            // 
            this.tmrInit.Enabled = true;
            this.tmrInit.Interval = 200;
            this.tmrInit.Tick += new System.EventHandler(this.tmrInit_Tick);
            // 
            // DockFormWrapper
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(668, 406);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DockFormWrapper";
            this.TabText = "FormWrapper";
            this.Text = "FormWrapper";
            this.Activated += new System.EventHandler(this.DockFormWrapper_Activated);
            this.VisibleChanged += new System.EventHandler(this.DockFormWrapper_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DockFormWrapper_FormClosing);
            this.ResumeLayout(false);
        }

        private void DockFormWrapper_Activated(object sender, EventArgs e)
        {
        }

        private void DockFormWrapper_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (typeof(IFormInitializer).IsAssignableFrom(ctrl.GetType()))
                ((IFormInitializer)ctrl).doFormClose();
        }

        private void DockFormWrapper_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void tmrInit_Tick(object sender, EventArgs e)
        {
            // Stopping the timer and the isInited flag both keep doFormInit to a single call.
            tmrInit.Enabled = false;
            if (!isInited)
            {
                isInited = true;
                if (typeof(IFormInitializer).IsAssignableFrom(ctrl.GetType()))
                    ((IFormInitializer)ctrl).doFormInit();
            }
            tmrInit.Dispose();
        }
    }
}
