using System.Windows.Forms;
using System.Drawing;

namespace WELDEREN
{
    partial class EditText
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Timer timer1;
        private ImageButton ibAbort;
        private ImageButton ibOK;
        private ImageButton ibTitle;
        private ImageButton ibDetails;
        private ImageButton ibString;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditText));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // EditText
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "EditText";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "EditText";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EditText_KeyPress);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EditText_KeyDown);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
