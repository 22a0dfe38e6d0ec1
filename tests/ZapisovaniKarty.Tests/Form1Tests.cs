/*
 * Runs Form1 against the StandInReader process and checks three things: the port list and the
 * restored saved port, that choosing a port saves it to the settings, and that armed codes are
 * written onto the presented card and can be read back block by block. Tests run one at a time
 * because they share the fixed port path, the user settings and Application.OpenForms. The
 * constructor gives each test the UI synchronization context before any form is made.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZapisovaniKarty.Tests
{
    public class Form1Tests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts on the WinForms context.
        /// </summary>
        public Form1Tests()
        {
            Helpers.UseUiContext();
        }

        [Fact]
        public void StartListsPortsAndRestoresTheSavedOne()
        {
            // The test expects empty files at these paths to show up among the port names, so the
            // saved port below can be found in the list.
            string[] madePorts = { "/dev/ttyUSB98", "/dev/ttyUSB99" };
            foreach (string port in madePorts)
                File.WriteAllText(port, "");
            try
            {
                Properties.Settings.Default.CteckaKaret_Port = madePorts[1];
                using (Form1 form = Helpers.ShowForm1())
                {
                    ComboBox ports = Helpers.Control<ComboBox>(form, "comboBox_ID906H_Port");
                    Assert.Equal(SerialPort.GetPortNames(), ports.Items.Cast<string>());
                    Assert.Equal(madePorts[1], ports.Text);
                }

                // A saved port that is not in the list must leave the combo box text empty.
                Properties.Settings.Default.CteckaKaret_Port = "/dev/ttyUSB97";
                using (Form1 form = Helpers.ShowForm1())
                    Assert.Equal("", Helpers.Control<ComboBox>(form, "comboBox_ID906H_Port").Text);
            }
            finally
            {
                // The files are deleted even when an assertion fails, so they do not leak into
                // later runs.
                foreach (string port in madePorts)
                    File.Delete(port);
            }
        }

        [Fact]
        public void ChoosingThePortSavesIt()
        {
            // The setting is cleared and saved first, so the Reload below can only find the port
            // if selecting it saved it.
            Properties.Settings.Default.CteckaKaret_Port = "";
            Properties.Settings.Default.Save();

            using (StandInReader reader = new StandInReader())
            using (Form1 form = Helpers.ShowForm1())
            {
                // Setting SelectedItem from code runs the same selection handling as a user's
                // choice.
                Helpers.Control<ComboBox>(form, "comboBox_ID906H_Port").SelectedItem = StandInReader.Port;

                // Reload rereads the persisted values, so the assert checks what was saved rather
                // than what is in memory.
                Properties.Settings.Default.Reload();
                Assert.Equal(StandInReader.Port, Properties.Settings.Default.CteckaKaret_Port);
            }
        }

        [Fact]
        public void WritesCodesOntoThePresentedCard()
        {
            using (StandInReader reader = new StandInReader())
            using (Form1 form = Helpers.ShowForm1())
            {
                Helpers.Control<ComboBox>(form, "comboBox_ID906H_Port").SelectedItem = StandInReader.Port;
                ListBox history = Helpers.Control<ListBox>(form, "listBox_History");

                // A character above code 255 is refused with a warning once the card is presented,
                // and nothing enters the history.
                Helpers.Control<TextBox>(form, "textBox_CarovyKod").Text = "č123";
                Helpers.Control<Button>(form, "button_ZapsatKartu").PerformClick();
                string caption = null;
                // The warning box is modal and blocks the handler that shows it. This timer keeps
                // ticking inside the box's message loop, finds the box as the only open form that
                // is not Form1, records its caption and closes it.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => !(open is Form1));
                    if (box != null)
                    {
                        caption = box.Text;
                        timer.Stop();
                        box.Close();
                    }
                };
                timer.Start();
                // The timer is started before the card is presented because the box appears while
                // the tag is being handled.
                reader.Present(Helpers.Card);
                StandInReader.PumpUntil(() => caption != null);
                Assert.Equal("Varování", caption);
                Assert.Empty(history.Items);

                foreach (string code in new[] { "1234", "ABCD1234" })
                {
                    Helpers.WriteCode(form, reader, code);

                    Assert.Equal(code, history.Items[0]);
                    Assert.Equal("", Helpers.Control<TextBox>(form, "textBox_CarovyKod").Text);

                    byte[] expected = new byte[8];
                    // The code is right-aligned with zero padding. For example, "1234" gives
                    // 0,0,0,0,'1','2','3','4', so block 0 is all zeros, while "ABCD1234" fills
                    // both blocks.
                    Encoding.ASCII.GetBytes(code).CopyTo(expected, 8 - code.Length);
                    ulong card = Convert.ToUInt64(Helpers.Card, 16);
                    // The blocks are read back through a separate ID906H, not through the form.
                    Assert.Equal(expected.Take(4), StandInReader.Send('R', card, 0, null).ReadData);
                    Assert.Equal(expected.Skip(4), StandInReader.Send('R', card, 1, null).ReadData);
                }

                // Only the two valid codes count; the refused one added nothing.
                Assert.Equal(2, history.Items.Count);
            }
        }
    }
}
