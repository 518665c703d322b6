using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a form's message loop on its own thread, as the program's Main does, and reaches its
    /// controls and handlers from the test.
    /// </summary>
    static class Ui
    {
        static readonly System.Collections.Generic.List<Thread> threads = new System.Collections.Generic.List<Thread>();
        static readonly System.Collections.Generic.List<Form> forms = new System.Collections.Generic.List<Form>();

        public static T Start<T>(Func<T> create) where T : Form
        {
            T form = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                form = create();
                form.Shown += (sender, e) => shown.Set();
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(shown.WaitOne(20000), typeof(T).Name + " did not open");
            threads.Add(thread);
            forms.Add(form);
            return form;
        }

        /// <summary>
        /// Closes every form that Start opened and waits until their threads end, so that the end
        /// of one message loop cannot reach the forms of the next test.
        /// </summary>
        public static void StopAll()
        {
            foreach (Form form in forms)
                if (!form.IsDisposed)
                    try { form.Invoke(new Action(form.Close)); } catch (InvalidOperationException) { }
            foreach (Thread thread in threads)
                thread.Join(10000);
            forms.Clear();
            threads.Clear();
        }

        public static void Do(Control control, Action action)
        {
            control.Invoke(action);
        }

        public static TResult Get<TResult>(Control control, Func<TResult> function)
        {
            return (TResult)control.Invoke(function);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);
        }

        /// <summary>
        /// Calls an event handler of the form on its own thread, as a click does.
        /// </summary>
        public static void Raise(Form form, string handler)
        {
            MethodInfo method = form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
            form.BeginInvoke(new Action(() => method.Invoke(form, new object[] { form, EventArgs.Empty })));
        }

        public static void WaitUntil(Func<bool> condition, string what, int milliseconds = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting until " + what);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits for an open form that matches, shown by any thread.
        /// </summary>
        public static Form WaitForForm(Func<Form, bool> match, string what, int milliseconds = 30000)
        {
            Form found = null;
            WaitUntil(() => (found = OpenForms().FirstOrDefault(form => form.IsHandleCreated && form.Visible && match(form))) != null, what, milliseconds);
            return found;
        }

        public static Form[] OpenForms()
        {
            while (true)
            {
                try
                {
                    return Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Closes a dialog as its user does, with the button that carries the given result. Two
        /// programs share this process, and under Mono a dialog of one disables those of the
        /// other, so a disabled dialog gets the button's result directly.
        /// </summary>
        public static void Press(Form dialog, DialogResult result)
        {
            dialog.Invoke(new Action(() =>
            {
                Button button = AllControls(dialog).OfType<Button>().First(b => b.DialogResult == result || b.Text.Replace("&", "") == result.ToString());
                if (button.CanSelect)
                    button.PerformClick();
                else
                    dialog.DialogResult = result;
            }));
        }

        /// <summary>
        /// Types into the dialog's text field that follows the given label and clicks the button.
        /// </summary>
        public static void Enter(Form dialog, string text, string button)
        {
            dialog.Invoke(new Action(() =>
            {
                AllControls(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = text;
                AllControls(dialog).OfType<Button>().Single(b => b.Text == button).PerformClick();
            }));
        }

        public static Control[] AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c))).ToArray();
        }
    }
}
