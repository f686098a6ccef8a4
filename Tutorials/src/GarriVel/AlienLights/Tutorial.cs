// Placeholder for the tutorial programs that the Editor's Getting Started dialog starts
// (AlienFx_basic.exe, AlienFx_advanced.exe, AlienFx_switch.exe, MainForm.ShowGettingStartedForm).
// The tutorials themselves are missing art: each shows a blank window named after its file.
using System;
using System.IO;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
    static class Tutorial
    {
        [STAThread]
        static void Main()
        {
            Form blank = new Form();
            blank.Text = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            Application.Run(blank);
        }
    }
}
