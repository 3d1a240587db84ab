/*
 * Shows a menu with a logo and three buttons. The camera and laser buttons each open their own
 * form modally, and this menu waits until that form closes. The exit button closes this menu.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HardwareWizard
{
	/// <summary>
	/// Summary description for FrmSelect.
	/// </summary>
	public partial class FrmSelect : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox picBoxLogo;
		private System.Windows.Forms.Button btnCamera;
		private System.Windows.Forms.Button btnLaser;
		private Button btnClose;

		public FrmSelect()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The try/finally makes sure the base form is still disposed even if disposing the
				// designer components throws.
				try
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
				base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSelect));
			this.picBoxLogo = new System.Windows.Forms.PictureBox();
			this.btnCamera = new System.Windows.Forms.Button();
			this.btnLaser = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.picBoxLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// picBoxLogo
			// 
			this.picBoxLogo.Dock = System.Windows.Forms.DockStyle.Top;
			this.picBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("picBoxLogo.Image")));
			this.picBoxLogo.Location = new System.Drawing.Point(0, 0);
			this.picBoxLogo.Name = "picBoxLogo";
			this.picBoxLogo.Size = new System.Drawing.Size(376, 88);
			this.picBoxLogo.TabIndex = 13;
			this.picBoxLogo.TabStop = false;
			// 
			// btnCamera
			// 
			this.btnCamera.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnCamera.Location = new System.Drawing.Point(12, 101);
			this.btnCamera.Name = "btnCamera";
			this.btnCamera.Size = new System.Drawing.Size(352, 49);
			this.btnCamera.TabIndex = 14;
			this.btnCamera.Text = "TruCheck Camera USB";
			this.btnCamera.UseVisualStyleBackColor = true;
			this.btnCamera.Click += new System.EventHandler(this.btnCamera_Click);
			// 
			// btnLaser
			// 
			this.btnLaser.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnLaser.Location = new System.Drawing.Point(12, 161);
			this.btnLaser.Name = "btnLaser";
			this.btnLaser.Size = new System.Drawing.Size(352, 49);
			this.btnLaser.TabIndex = 15;
			this.btnLaser.Text = "TruCheck Laser USB";
			this.btnLaser.UseVisualStyleBackColor = true;
			this.btnLaser.Click += new System.EventHandler(this.btnLaser_Click);
			// 
			// btnClose
			// 
			this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnClose.Location = new System.Drawing.Point(12, 221);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(352, 49);
			this.btnClose.TabIndex = 16;
			this.btnClose.Text = "Exit";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// FrmSelect
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(376, 278);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnLaser);
			this.Controls.Add(this.btnCamera);
			this.Controls.Add(this.picBoxLogo);
			this.Name = "FrmSelect";
			this.Text = "Hardware Wizard";
			((System.ComponentModel.ISupportInitialize)(this.picBoxLogo)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private void btnCamera_Click(object sender, System.EventArgs e)
		{
			FrmCamera frmCamera = null;

			frmCamera = new FrmCamera();
			// ShowDialog blocks until the camera form closes. A form shown modally is not disposed
			// on close, so the next line disposes it.
			frmCamera.ShowDialog();
			frmCamera.Dispose();
		}

		private void btnLaser_Click(object sender, System.EventArgs e)
		{
			FrmLaser frmLaser = null;

			frmLaser = new FrmLaser();
			// This follows the same modal-then-dispose steps as the camera button, here for the
			// laser form.
			frmLaser.ShowDialog();
			frmLaser.Dispose();
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
