/*
 * Starts the Windows Forms message loop with the service view form as the main window, after
 * turning on visual styles and GDI+ text rendering.
 */
using System;
using System.Windows.Forms;

namespace ServiceManager {
    static class Program{

        //-----------------------------------------------------------------------------
        // Start Main
        //------------
        [STAThread]
        static void Main(){
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ServceViewForm());
        } //Main
        //-----------------------------------------------------------------------------
        // End Main
        //-----------

    } //Program
}
