/*
 * Checks the read dialog through Form1. It writes each code, opens NacistKartu with the button,
 * presents the card while the dialog is up and compares the shown code. It then checks that a code
 * armed before the dialog opened is released when the dialog closes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZapisovaniKarty.Tests
{
    public class NacistKartuTests
    {
        public NacistKartuTests()
        {
            Helpers.UseUiContext();
        }

        /// <summary>
        /// Opens the dialog through Form1's button, presents the card once the dialog is up, and
        /// returns the code the dialog shows.
        /// </summary>
        private static string ReadWithDialog(Form1 form, StandInReader reader)
        {
            string shown = null;
            bool presented = false;
            DateTime end = DateTime.Now.AddSeconds(10);
            // The ticks run inside the dialog's modal loop, so PerformClick returns only after the
            // dialog has closed and shown has been set.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                NacistKartu dialog = Application.OpenForms.OfType<NacistKartu>().FirstOrDefault();
                if (dialog == null)
                    return;

                string text = dialog.Controls["label_CarovyKod"].Text;
                // The card is presented on the first tick that finds the dialog, so the dialog's
                // own reader receives it.
                if (!presented)
                {
                    reader.Present(Helpers.Card);
                    presented = true;
                }
                else if (text != "" || DateTime.Now > end)
                {
                    shown = text;
                    timer.Stop();
                    dialog.Close();
                }
            };
            timer.Start();
            Helpers.Control<Button>(form, "button_NacistKartu").PerformClick();
            return shown;
        }

        [Fact]
        public void DialogReadsTheWrittenCodes()
        {
            using (StandInReader reader = new StandInReader())
            using (Form1 form = Helpers.ShowForm1())
            {
                Helpers.Control<ComboBox>(form, "comboBox_ID906H_Port").SelectedItem = StandInReader.Port;

                foreach (string code in new[] { "1234", "ABCD1234" })
                {
                    Helpers.WriteCode(form, reader, code);

                    Assert.Equal(code, ReadWithDialog(form, reader));
                }

                // A code armed when the dialog opens is cleared as it closes, and a new one can be
                // armed again.
                Helpers.Control<TextBox>(form, "textBox_CarovyKod").Text = "5678";
                Helpers.Control<Button>(form, "button_ZapsatKartu").PerformClick();
                ReadWithDialog(form, reader);
                // An enabled write button after the dialog shows that the armed code was cleared
                // on close.
                Assert.True(Helpers.Control<Button>(form, "button_ZapsatKartu").Enabled);
            }
        }
    }
}
