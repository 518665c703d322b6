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
    /// Keeps quit messages away from the message loops of the test run: under Mono the one
    /// program's loop can end another's, and here the window thread serves every test.
    /// </summary>
    class QuitFilter : IMessageFilter
    {
        public bool PreFilterMessage(ref Message m)
        {
            const int WM_QUIT = 0x12;
            return m.Msg == WM_QUIT;
        }
    }

    /// <summary>
    /// Shows the programs' forms on a window thread with a message loop, as their Main does, and
    /// reaches their controls and handlers from the test.
    /// </summary>
    static class Ui
    {
        static readonly System.Collections.Generic.List<Form> forms = new System.Collections.Generic.List<Form>();
        static Control marshal;
        static readonly System.Collections.Generic.List<Exception> errors = new System.Collections.Generic.List<Exception>();

        /// <summary>
        /// All forms share one window thread, whose message loop runs for the whole test run: under
        /// Mono the end of one loop can post its quit message to another thread's loop.
        /// </summary>
        static Control WindowThread()
        {
            if (marshal == null)
            {
                ManualResetEvent ready = new ManualResetEvent(false);
                Application.AddMessageFilter(new QuitFilter());
                // An exception in a window's thread fails the test that closes the window, instead
                // of ending the run's message loops.
                Application.ThreadException += (sender, e) => { lock (errors) errors.Add(e.Exception); };
                Thread thread = new Thread(() =>
                {
                    marshal = new Control();
                    marshal.CreateControl();
                    ready.Set();
                    Application.Run(new ApplicationContext());
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                ready.WaitOne();
            }
            return marshal;
        }

        public static T Start<T>(Func<T> create) where T : Form
        {
            T form = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            Do(WindowThread(), () =>
            {
                form = create();
                form.Shown += (sender, e) => shown.Set();
                form.Show();
            });
            Assert.True(shown.WaitOne(20000), typeof(T).Name + " did not open");
            forms.Add(form);
            return form;
        }

        /// <summary>
        /// Closes every form that Start opened; fails if a window's thread met an exception.
        /// </summary>
        public static void StopAll()
        {
            foreach (Form form in forms)
                Do(WindowThread(), () => { if (!form.IsDisposed) form.Close(); });
            forms.Clear();
            lock (errors)
            {
                Exception[] met = errors.ToArray();
                errors.Clear();
                Assert.Empty(met);
            }
        }

        public static void Do(Control control, Action action)
        {
            Get(control, () => { action(); return 0; });
        }

        /// <summary>
        /// Runs on the control's thread; a thread that does not answer fails the test instead of
        /// holding up the run.
        /// </summary>
        public static TResult Get<TResult>(Control control, Func<TResult> function)
        {
            IAsyncResult call = control.BeginInvoke(function);
            Assert.True(call.AsyncWaitHandle.WaitOne(30000), "The window's thread does not answer");
            return (TResult)control.EndInvoke(call);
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
