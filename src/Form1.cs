/*
 * A form with no controls of its own, whose appearance comes from its embedded resources, applied
 * on construction.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WELDEREN
{
    public class Form1 : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// ApplyResources sets this form's properties from the "$this" resource entries.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.SuspendLayout();
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Form1";
            this.ResumeLayout(false);

        }

        public Form1()
        {
            InitializeComponent();
        }
    }
}
