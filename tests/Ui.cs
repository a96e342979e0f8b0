/*
 * Runs form code on one background STA thread and answers the modal windows that code opens. Run
 * queues an action to that thread and blocks until it ends. During the action, a 100 ms timer
 * calls Answer, which closes message boxes and file dialogs and passes other modal forms to the
 * test. Field, Call and Click reach private members of forms by reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    /// <summary>
    /// Runs the forms on one thread, and answers the modal boxes they open: a message box is
    /// answered Yes (or OK) and its text kept, a file dialog is confirmed with the name it holds,
    /// and any other dialog goes to the test's handler.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Each queued action runs on the single consumer thread started in the static constructor,
        /// one at a time in the order added.
        /// </summary>
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        /// <summary>
        /// The internal message box class is looked up by name; if it is missing, GetType returns
        /// null and no form matches it.
        /// </summary>
        private static readonly Type messageBoxForm = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");

        static Ui()
        {
            // GetConsumingEnumerable blocks forever waiting for work; IsBackground keeps this
            // thread from holding the process open.
            var thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            // Must be set before Start; dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static List<string> Run(Action action, Action<Form> dialog = null)
        {
            var messages = new List<string>();
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    // The timer is created on the UI thread, so its ticks fire there while the
                    // action's modal loop pumps messages.
                    var timer = new Timer { Interval = 100 };
                    timer.Tick += (sender, e) => Answer(messages, dialog);
                    timer.Start();
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        // Caught here and rethrown on the caller's thread after done is set, with
                        // the original stack trace.
                        error = ex;
                    }
                    timer.Dispose();
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return messages;
        }

        private static void Answer(List<string> messages, Action<Form> dialog)
        {
            // ToArray takes a snapshot, because closing forms changes OpenForms while it is being
            // walked.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToArray())
            {
                if (form.GetType() == messageBoxForm)
                {
                    // Keeps the box's text from its private msgbox_text field before answering
                    // Yes.
                    messages.Add((string)messageBoxForm.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                    form.DialogResult = DialogResult.Yes;
                    form.Close();
                }
                else if (form.GetType().Name == "DialogForm")
                {
                    // Mnemonic ampersands are stripped, so "&Open" matches "Open". Clicking it
                    // lets the dialog accept the file name it holds.
                    Button open = Controls(form).OfType<Button>().FirstOrDefault(button => button.Text.Replace("&", "") == "Open");
                    form.DialogResult = DialogResult.OK;
                    if (open != null)
                    {
                        open.PerformClick();
                    }
                    else
                    {
                        form.Close();
                    }
                }
                else
                {
                    dialog?.Invoke(form);
                }
            }
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            // Walks the tree depth-first, each control before its children.
            return parent.Controls.Cast<Control>().SelectMany(control => new[] { control }.Concat(Controls(control)));
        }

        public static T Field<T>(object owner, string name)
        {
            // Returns only non-public instance fields; a wrong name makes GetField return null and
            // throws NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            try
            {
                // Reflection wraps the target's exception, so the inner one is rethrown with its
                // original stack.
                return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public static void Click(Form form, string button)
        {
            // The button is looked up by the form's private field name, not by its text.
            Field<Button>(form, button).PerformClick();
        }
    }
}
