using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RapMan.Tests
{
    /// <summary>
    /// Drives the program as a user would: the main window runs as Program starts it, and each
    /// dialog that opens is answered in turn by the next of the given answers.
    /// </summary>
    static class Ui
    {
        public static void Run(Action<RapMan> script, params Action<Form>[] answers)
        {
            Exception error = null;
            string template = Program.strExportTemplate;
            bool html = Program.isHTML;
            Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
            Thread thread = new Thread(() =>
            {
                Program.IsLoggedIn = false;
                RapMan main = new RapMan();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != main && f.Visible);
                    if (top == null || queue.Count == 0) return;
                    // The answer runs after this tick, so that timer ticks on in any dialog it opens.
                    Action<Form> answer = queue.Dequeue();
                    top.BeginInvoke((Action)(() => Catch(() => answer(top), ref error)));
                };
                main.Shown += (s, e) =>
                {
                    Catch(() => script(main), ref error);
                    timer.Stop();
                    if (!main.IsDisposed) main.Close();
                };
                timer.Start();
                Application.Run(main);
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            bool ended = thread.Join(60000);
            Program.strExportTemplate = template;
            Program.isHTML = html;
            Assert.True(ended, "the program did not end");
            if (error != null) throw new Exception("failed in the program's thread", error);
            Assert.True(queue.Count == 0, "a dialog that was to open did not");
        }

        static void Catch(Action action, ref Exception error)
        {
            try { action(); }
            catch (Exception ex) { if (error == null) error = ex; }
        }

        public static Action<Form> LogIn(string password)
        {
            return f =>
            {
                Assert.IsType<Login>(f);
                Get<TextBox>(f, "txtLogin").Text = "demo";
                Get<TextBox>(f, "txtPassword").Text = password;
                Get<Button>(f, "btnLogin").PerformClick();
            };
        }

        /// <summary>
        /// Answers a message box with the button of that text, and returns what the box said.
        /// </summary>
        public static string Answer(Form box, string button)
        {
            string said = String.Join("\n", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
            box.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            return said;
        }

        /// <summary>
        /// Answers the save dialog with a file name.
        /// </summary>
        public static void SaveAs(Form dialog, string path)
        {
            dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
        }

        /// <summary>
        /// Posts a request to the stand-in service as the demo account, beside the program.
        /// </summary>
        public static string Service(string sub, params string[] pairs)
        {
            var values = new System.Collections.Specialized.NameValueCollection { { "login", "demo" }, { "password", "secret" } };
            for (int i = 0; i < pairs.Length; i += 2) values[pairs[i]] = pairs[i + 1];
            using (WebClient wc = new WebClient())
                return System.Text.Encoding.UTF8.GetString(wc.UploadValues(ConfigurationManager.AppSettings["ServiceUrl"] + sub, values));
        }

        /// <summary>
        /// Answers the Export Template Editor: stores template and the HTML setting with OK.
        /// </summary>
        public static Action<Form> Edit(string template, bool html)
        {
            return f =>
            {
                Get<TextBox>(f, "txtTemplate").Text = template;
                Get<CheckBox>(f, "chkHTML").Checked = html;
                Get<Button>(f, "btnOK").PerformClick();
            };
        }

        public static T Get<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static void Menu(Form main, string name)
        {
            Get<MenuStrip>(main, "menuStrip1").Items.OfType<ToolStripMenuItem>()
                .SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Name == name).PerformClick();
        }
    }
}
