/*
 * A Windows Forms timer that keeps the ImageButton passed to its constructor in MyButton.
 */
using System.Windows.Forms;
using System.Threading;

namespace WELDEREN
    {
    public class ImageTimer : System.Windows.Forms.Timer
        {
        public ImageButton MyButton;

        public ImageTimer(ImageButton btn)
            {
            this.MyButton = btn;
            }
        }

    }
