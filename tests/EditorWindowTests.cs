extern alias Editor;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Editor::GarriVel.AlienLights;
using Microsoft.Win32;

namespace AlienLights.Tests
{
    /// <summary>
    /// What the tests of the Editor's window share: a Predator computer without Getting Started at
    /// start, a folder of their own, and a timer on the window's message loop that hands each modal
    /// dialog once to Answer, as a user would answer it.
    /// </summary>
    public abstract class EditorWindowTests : IDisposable
    {
        protected const string ActiveThemeKey = @"Software\Cyberel\Cyberel AlienFX\ActiveTheme";

        protected readonly string m_Folder;
        private readonly HashSet<Form> m_Answered = new HashSet<Form>();
        private readonly Timer m_Answerer = new Timer();

        protected EditorWindowTests()
        {
            m_Folder = Path.Combine(Path.GetTempPath(), GetType().Name + "." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_Folder);
            Registry.LocalMachine.CreateSubKey(@"Software\Cyberel\Cyberel AlienFX").SetValue("Model", "Predator");
            ApplicationSettings.ShowGettingStartedDialog = false;
            // Every main form reads the model's LEDs again into the shared data set.
            ThemeManager.DSSystemLeds.Clear();

            m_Answerer.Interval = 50;
            m_Answerer.Tick += AnswerDialogs;
            m_Answerer.Start();
        }

        public void Dispose()
        {
            m_Answerer.Dispose();
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Answers one modal dialog that has just opened.
        /// </summary>
        protected abstract void Answer(Form form);

        private void AnswerDialogs(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                if (form.Modal && m_Answered.Add(form))
                    Answer(form);
        }

        protected static void SetActiveTheme(string file)
        {
            Registry.CurrentUser.CreateSubKey(ActiveThemeKey).SetValue("Theme", file);
        }

        protected string CopyOfDefaultTheme(string name)
        {
            string file = Path.Combine(m_Folder, name);
            File.Copy(Path.Combine(TestHelpers.BinFolder, "Themes", "Cyberel.ath"), file, true);
            return file;
        }

        protected static IEnumerable<string> Texts(Control control)
        {
            return new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(Texts));
        }

        protected static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
