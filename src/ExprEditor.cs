/*
 * A fixed-size dialog, centred on its parent, for editing one expression: a read-only box shows
 * the field's name above a multi-line text box with both scroll bars, and OK or Cancel close it
 * with their own DialogResult.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WELDEREN
{
    /// <summary>
    /// The scene editor's dialog for one expression field: ExprName names the field, ExprEdit holds
    /// its text; OK returns DialogResult.OK.
    /// </summary>
    public class ExprEditor : Form
    {
        public TextBox ExprName;
        public TextBox ExprEdit;
        private Button btnOK;
        private Button btnCancel;

        public ExprEditor()
        {
            ExprName = new TextBox();
            ExprName.ReadOnly = true;
            ExprName.SetBounds(8, 8, 584, 20);
            ExprEdit = new TextBox();
            ExprEdit.Multiline = true;
            // With AcceptsReturn set, Enter inside the expression inserts a new line instead of
            // pressing the AcceptButton.
            ExprEdit.AcceptsReturn = true;
            ExprEdit.ScrollBars = ScrollBars.Both;
            ExprEdit.SetBounds(8, 36, 584, 300);
            btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(416, 344, 84, 28);
            btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            // Both buttons end at x 592, as the text boxes do (8 + 584), which leaves an 8-pixel
            // margin in the 600-wide client area.
            btnCancel.SetBounds(508, 344, 84, 28);
            Text = "Expression";
            ClientSize = new Size(600, 380);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { ExprName, ExprEdit, btnOK, btnCancel });
        }
    }
}
