/*
 * Holds the steps that the UI tests share: installing the WinForms context, showing Form1 and
 * letting it handle its pending messages, finding controls by name, and writing one code by arming
 * it and presenting the fixed card.
 */
using System.Threading;
using System.Windows.Forms;

namespace ZapisovaniKarty.Tests
{
    static class Helpers
    {
        public const string Card = "0123456789ABCDEF";

        /// <summary>
        /// Program's Application.Run gives the UI thread this context; ID906H posts tags to it.
        /// </summary>
        internal static void UseUiContext()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        internal static Form1 ShowForm1()
        {
            Form1 form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        internal static T Control<T>(Form form, string name) where T : Control
        {
            // The string indexer searches only the form's direct children.
            return (T)form.Controls[name];
        }

        internal static void WriteCode(Form1 form, StandInReader reader, string code)
        {
            // The count is taken before arming, so the wait ends as soon as one new history entry
            // appears. If none appears, PumpUntil gives up after ten seconds and the caller's
            // asserts fail.
            int written = Control<ListBox>(form, "listBox_History").Items.Count;
            Control<TextBox>(form, "textBox_CarovyKod").Text = code;
            Control<Button>(form, "button_ZapsatKartu").PerformClick();
            reader.Present(Card);
            StandInReader.PumpUntil(() => Control<ListBox>(form, "listBox_History").Items.Count > written);
        }
    }
}
