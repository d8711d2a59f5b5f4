/*
 * Runs the message loop on an STA thread until fPrinc closes.
 */
using System;
using System.Windows.Forms;

namespace timeRemaining
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new fPrinc());
        }
    }
}
