/*
 * Shows a borderless, topmost status window with a text line and a progress bar that other threads
 * can drive. Each public method checks InvokeRequired and reruns itself on the form's thread.
 * Message and ShowAsDialog wait for that call and PerformStep does not. CloseDialog ends the modal
 * ShowAsDialog by setting DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TruCheckUSB.TruCheckRemote
{
	internal class FrmStatus : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ProgressBar progressBar;
        
        /// <summary>
        /// Only the Message setter writes this; the constructor sets the label directly, so the
        /// getter gives null until Message is assigned.
        /// </summary>
        private string message;

        public FrmStatus(string msg)
        {
            InitializeComponent();
            lblStatus.Text = msg;
        }

        public string Message
        {
            set
            {
                message = value;
                SetMessage();
            }
            get { return message; }
        }

        /// <summary>
        /// Maximum and StepSize touch the progress bar on the calling thread, with no marshaling.
        /// </summary>
        public int Maximum
        {
            set
            {
                progressBar.Maximum = value;
            }
            get
            {
                return progressBar.Maximum;
            }
        }

        public int StepSize
        {
            set
            {
                progressBar.Step = value;
            }
            get
            {
                return progressBar.Step;
            }
        }

        public void SetMessage()
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(SetMessage));
            }
            else
            {
                this.lblStatus.Text = message;
            }
        }

        public void PerformStep()
        {
            try
            {
                if (InvokeRequired)
                {
                    // Queued without waiting, so a worker reporting progress does not stall; any
                    // exception here, for example on a disposed form, is caught and not rethrown.
                    BeginInvoke(new MethodInvoker(PerformStep));
                }
                else
                {
                    if (!this.IsDisposed)
                    {
                        this.progressBar.PerformStep();
                    }
                }
            }
            catch (Exception ex) 
            {
                IDisposable toDispose = ex as IDisposable;
                if (toDispose != null)
                {
                    toDispose.Dispose();
                }
            }
        }

        public void ShowAsDialog()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(ShowAsDialog));
            }
            else
            {
                if (!this.IsDisposed)
                {
                    // Blocks until the dialog is closed, as CloseDialog does by setting
                    // DialogResult; through Invoke, a caller on another thread blocks too.
                    ShowDialog(this.Parent);
                }
            }
        }

        public void CloseDialog()
        {
            try
            {
                // An ObjectDisposedException from a form torn down between the IsDisposed check
                // and Invoke is caught below.
                if (InvokeRequired)
                {
                    if (this != null && !this.IsDisposed)
                    {
                        Invoke(new MethodInvoker(CloseDialog));
                    }
                }
                else
                {
                    // Resetting the bar first leaves it empty if the form is shown again; setting
                    // DialogResult then closes the modal dialog.
                    progressBar.Value = 0;
                    DialogResult = DialogResult.OK;
                }
            }
            catch (ObjectDisposedException ex)
            {
                IDisposable toDispose = ex as IDisposable;
                if (toDispose != null)
                {
                    toDispose.Dispose();
                }
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        protected void InitializeComponent()
		{
            this.panelMain = new System.Windows.Forms.Panel();
            this.lblStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelMain.Controls.Add(this.lblStatus);
            this.panelMain.Controls.Add(this.progressBar);
            this.panelMain.Location = new System.Drawing.Point(2, 2);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(509, 96);
            this.panelMain.TabIndex = 1;
            // 
            // lblStatus
            // 
            this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblStatus.Location = new System.Drawing.Point(-1, 2);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(509, 53);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "Status";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(6, 56);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(496, 33);
            this.progressBar.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(513, 100);
            this.panel1.TabIndex = 2;
            // 
            // FrmStatus
            // 
            this.ClientSize = new System.Drawing.Size(513, 100);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmStatus";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FrmStatus";
            this.TopMost = true;
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
                try
                {
                    DisposeComponents();
                }
                finally
                {
				    // In finally so the base disposal runs even if disposing the components
				    // throws.
				    base.Dispose(true);
                }
			}
            else
            {
                base.Dispose(false);
            }
		}

        
    }
}
