// Stand-in for Database Monitor, a separate product that Database Manager starts from Home > Monitor:
// it only opens a window saying what it is.
using System;
using System.Windows.Forms;

namespace DatabaseMonitorStandIn
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var form = new Form { Text = "Database Monitor", Width = 420, Height = 160 };
            form.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Text = "Database Monitor (stand-in)\nThe monitoring product is not part of Database Manager." });
            Application.Run(form);
        }
    }
}
