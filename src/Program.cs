using System;
using System.Windows.Forms;

namespace WELDEREN
{
    public static class Program
    {
        public static string[] MyArgs;

        [STAThread]
        static void Main(string[] args)
        {
            MyArgs = args;
            try
            {
                Application.Run(new MainFrm());
            }
            catch (ObjectDisposedException)
            {
                // Mono: Close() inside MainFrm_Load (COMPILE, CMD:, quit) disposes the form Run shows
            }
        }
    }
}
