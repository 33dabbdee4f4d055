using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace PowerControl.Tests
{
    /// <summary>Drives the programs' windows as a user would.</summary>
    public static class Forms
    {
        /// <summary>
        /// Runs a click that opens modal windows, and answers each window as it shows; returns the
        /// captions of the windows shown, with the text of a message box.
        /// </summary>
        public static List<string> Answer(Action click, Action<Form> answer)
        {
            List<string> captions = new List<string>();
            HashSet<Form> known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && known.Add(f)).ToArray())
                    {
                        FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        captions.Add(message == null ? form.Text : form.Text + ": " + message.GetValue(form));
                        form.BeginInvoke(answer, form);
                    }
                };
                timer.Start();
                click();
            }
            return captions;
        }

        public static T Get<T>(object form, string field)
        {
            return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>Clicks a button through the handler that the form wired to it.</summary>
        public static void Click(object form, string handler)
        {
            Service.Call(form, handler, null, EventArgs.Empty);
        }
    }
}
