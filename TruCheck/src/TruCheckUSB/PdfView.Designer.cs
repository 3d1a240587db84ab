using System;
using Microsoft.Win32;
using Forms = System.Windows.Forms;

namespace TruCheckUSB
{
    // Component to handle displaying PDFs using the Adobe Acrobat engine.
    public partial class PdfView : Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private AxAcroPDFLib.AxAcroPDF axAcroPDF1;
        private bool pdfFunctioningProperly;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PdfView));
            this.axAcroPDF1 = new AxAcroPDFLib.AxAcroPDF();
            ((System.ComponentModel.ISupportInitialize)(this.axAcroPDF1)).BeginInit();
            this.SuspendLayout();
            // 
            // axAcroPDF1
            // 
            this.axAcroPDF1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axAcroPDF1.Enabled = true;
            this.axAcroPDF1.Location = new System.Drawing.Point(0, 0);
            this.axAcroPDF1.Name = "axAcroPDF1";
            this.axAcroPDF1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axAcroPDF1.OcxState")));
            this.axAcroPDF1.Size = new System.Drawing.Size(150, 150);
            this.axAcroPDF1.TabIndex = 0;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.axAcroPDF1);
            this.Name = "PdfView";
            ((System.ComponentModel.ISupportInitialize)(this.axAcroPDF1)).EndInit();
            this.ResumeLayout(false);

        }

        public bool AcrobatPresent
        {
            get { return this.pdfFunctioningProperly; }
        }

        public PdfView()
        {
            this.pdfFunctioningProperly = false;
            if (!ApplicationInfo.DontInitPDF)
            {
                try
                {
                    InitializeComponent();
                    this.pdfFunctioningProperly = true;
                }
                catch (System.Exception)
                {//Acrobat reader not installed, or screwed up so downgrade operation to not call it
                    CleanUpAcrobat();
                }
            }
        }

        public void CleanUpAcrobat()
        {
            if (axAcroPDF1 != null)
            {
                this.pdfFunctioningProperly = false;
				((System.ComponentModel.Component)axAcroPDF1).Dispose();
                System.Windows.Forms.Application.DoEvents();
                axAcroPDF1 = null;
                
            }
        }

        public bool LoadPDF(string reportPath)
        {
            return axAcroPDF1 != null && this.pdfFunctioningProperly && axAcroPDF1.LoadFile(reportPath);
        }

        public void PrintWithDialog()
        {
            if (axAcroPDF1 != null && this.pdfFunctioningProperly)
            {
                axAcroPDF1.printWithDialog();
            }
        }

        public void PrintAutomatically()
        {
            if (axAcroPDF1 != null && this.pdfFunctioningProperly)
            {
                axAcroPDF1.printAllFit(true);
            }
        }

        public void HidePDF()
        {
            if (axAcroPDF1 != null && this.pdfFunctioningProperly)
            {
                axAcroPDF1.Hide();
            }
        }

        public void ShowPDF()
        {
            if (axAcroPDF1 != null && this.pdfFunctioningProperly)
            {
                axAcroPDF1.Show();
            }
        }
       
    }

}
