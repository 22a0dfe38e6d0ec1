/*
 * Writes a barcode of up to 8 characters onto a card. The write button opens the card reader, and
 * when it reports a tag the text is split into two 4-byte blocks. Each block is written and read
 * back for checking, with retries. On success the code goes to the history list and the reader is
 * closed. The chosen port is saved to settings, and the read button closes the ports and hands the
 * port name to the NacistKartu dialog. zpracovavamKartu blocks re-entry while a card is handled.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Threading;

namespace ZapisovaniKarty
{
    public partial class Form1 : Form
    {
        private SerialPort ScannerSerialPort = null;
        private ID906H id906 = null;
        /// <summary>
        /// Failed attempts on the current card; reset after each card.
        /// </summary>
        private int pocetPokusu = 0;
        /// <summary>
        /// Guards PrijatIdTag: MessageBox and Application.DoEvents pump messages, so another posted
        /// tag event could start inside it.
        /// </summary>
        private bool zpracovavamKartu = false;
        /// <summary>
        /// Longest wait for a reply in 5 ms ticks, reset after each card.
        /// </summary>
        private int nejdelsiCas = 0;

        public Form1()
        {
            InitializeComponent();

            var ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                comboBox_ID906H_Port.Items.Add(port);
            }

            // A single port is picked automatically; otherwise the saved port is used only if it
            // still exists.
            if (ports.Count() == 1)
                comboBox_ID906H_Port.Text = ports[0];
            else if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.CteckaKaret_Port) && ports.Contains(Properties.Settings.Default.CteckaKaret_Port))
                comboBox_ID906H_Port.Text = Properties.Settings.Default.CteckaKaret_Port;
        }

        /// <summary>
        /// With true it only enables the barcode box; with false it also creates and opens the
        /// reader, but only if none exists, so repeated clicks reuse it.
        /// </summary>
        public void OtevriPorty(bool pouzeCteckuCarovychKodu)
        {
            textBox_CarovyKod.Enabled = true;

            if (!pouzeCteckuCarovychKodu)
            {
                try
                {
                    if (id906 == null)
                    {
                        id906 = new ID906H();
                        // Set before Open while no port exists yet, so the setter only stores the
                        // name.
                        id906.ComPort = comboBox_ID906H_Port.Text;
                        // 8 bytes means tag IDs of up to 16 hex digits, the full width of the
                        // ulong passed to Posli.
                        id906.BytesCount = 8;
                        id906.OnIdTag += PrijatIdTag;
                        id906.Open();
                    }
                }
                catch (Exception ex)
                {
                    textBox_CarovyKod.Enabled = false;
                    ErrorLog.WriteException(ex);
                    MessageBox.Show("Nelze otevřít port pro čtečku karet.", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }

            listBox_History.Select();
        }

        /// <summary>
        /// Always closes the card reader; unless only the card reader is asked for, the scanner
        /// port is closed as well.
        /// </summary>
        public void ZavriPorty(bool pouzeCteckaKaret)
        {
            if (!pouzeCteckaKaret)
            {
                if (ScannerSerialPort != null)
                {
                    ScannerSerialPort.Close();
                    ScannerSerialPort.Dispose();
                    ScannerSerialPort = null;
                }
            }

            if (id906 != null)
            {
                id906.Dispose();
                id906 = null;
            }
        }

        /// <summary>
        /// A longer code is refused and the reader stays closed; otherwise the green label and
        /// disabled button show that the form waits for a card.
        /// </summary>
        private void NastavCarovyKod()
        {
            if (!string.IsNullOrWhiteSpace(textBox_CarovyKod.Text))
            {
                textBox_CarovyKod.Text = textBox_CarovyKod.Text.Trim();

                if (textBox_CarovyKod.Text.Length > 8)
                {
                    MessageBox.Show("Čárový kód je delší než 8 znaků. Do čipu je možné uložit pouze 8 znaků, zkraťe čárový kód.", "Varování", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                label_Info.ForeColor = System.Drawing.Color.Green;
                button_ZapsatKartu.Enabled = false;

                OtevriPorty(false);
            }
        }

        /// <summary>
        /// Runs on the UI thread through the reader's posted context, once for each tag frame
        /// received.
        /// </summary>
        private void PrijatIdTag(object source, ulong IdTag)
        {
            if (zpracovavamKartu)
                return;

            zpracovavamKartu = true;

            try
            {
                if (string.IsNullOrWhiteSpace(textBox_CarovyKod.Text))
                {
                    MessageBox.Show("Nejdříve načtěte čárový kód.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Each character is stored in one byte, so one above code 255 cannot be written.
                if (textBox_CarovyKod.Text.Any(znak => znak > 255))
                {
                    MessageBox.Show("Čárový kód obsahuje znak, který do čipu nelze uložit. Opravte čárový kód.", "Varování", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                Cursor = Cursors.WaitCursor;
                Application.DoEvents();

                // The code is padded on the left to 8 characters. For example, "ABC12" becomes
                // "___ABC12", so sektorLow holds {0, 0, 0, 'A'} and sektorHigh holds {'B', 'C',
                // '1', '2'}, with padding stored as zero bytes.
                string cisloZaznamu = textBox_CarovyKod.Text.PadLeft(8, '_');

                byte[] sektorLow = new byte[4];
                byte[] sektorHigh = new byte[4];

                for (int i = 0; i < 4; i++)
                {
                    if (cisloZaznamu[i] != '_')
                        sektorLow[i] = Convert.ToByte(cisloZaznamu[i]);
                }

                for (int i = 4; i < 8; i++)
                {
                    if (cisloZaznamu[i] != '_')
                        sektorHigh[i - 4] = Convert.ToByte(cisloZaznamu[i]);
                }

                Thread.Sleep(150);

                try
                {
                    bool zapisDokoncen = false;

                    // Up to 3 rounds of four steps: write block 0, read it back, write block 1,
                    // read it back. Each step gets up to 3 tries, a failed step ends the round,
                    // and the next round starts again at block 0. That makes up to 36 commands.
                    for (int pokusu = 0; pokusu < 3; pokusu++)
                    {
                        for (int p = 0; p < 3; p++)
                        {
                            // Reset before each send: the reader only ever sets this true, so a
                            // stale true would end the wait at once. A timeout leaves
                            // VysledekOperace at 0, which counts as a failure.
                            id906.OperaceDokoncena = false;
                            id906.VysledekOperace = 0;

                            id906.Posli('W', IdTag, 0, sektorLow);
                            CekaniNaDokonceniOperace(id906);

                            if (id906.VysledekOperace == 1)
                                break;

                            pocetPokusu++;
                        }

                        if (id906.VysledekOperace == 1)
                        {
                            for (int p = 0; p < 3; p++)
                            {
                                id906.OperaceDokoncena = false;
                                id906.VysledekOperace = 0;

                                id906.Posli('R', IdTag, 0, null);
                                CekaniNaDokonceniOperace(id906);

                                if (id906.VysledekOperace == 1)
                                {
                                    byte[] readData = id906.ReadData;

                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (readData[i] != sektorLow[i])
                                        {
                                            // -2 marks a mismatch, so the check after the loop
                                            // fails and the round is retried; the break below
                                            // stops further reads, because the read itself did
                                            // complete.
                                            id906.VysledekOperace = -2;
                                            break;
                                        }
                                    }

                                    break;
                                }

                                pocetPokusu++;
                            }

                            if (id906.VysledekOperace == 1)
                            {
                                for (int p = 0; p < 3; p++)
                                {
                                    id906.OperaceDokoncena = false;
                                    id906.VysledekOperace = 0;

                                    id906.Posli('W', IdTag, 1, sektorHigh);
                                    CekaniNaDokonceniOperace(id906);

                                    if (id906.VysledekOperace == 1)
                                        break;

                                    pocetPokusu++;
                                }

                                if (id906.VysledekOperace == 1)
                                {
                                    for (int p = 0; p < 3; p++)
                                    {
                                        id906.OperaceDokoncena = false;
                                        id906.VysledekOperace = 0;

                                        id906.Posli('R', IdTag, 1, null);
                                        CekaniNaDokonceniOperace(id906);

                                        if (id906.VysledekOperace == 1)
                                        {
                                            byte[] readData = id906.ReadData;

                                            for (int i = 0; i < 4; i++)
                                            {
                                                if (readData[i] != sektorHigh[i])
                                                {
                                                    id906.VysledekOperace = -2;
                                                    break;
                                                }
                                            }

                                            break;
                                        }

                                        pocetPokusu++;
                                    }

                                    if (id906.VysledekOperace == 1)
                                    {
                                        zapisDokoncen = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (!zapisDokoncen)
                    {
                        MessageBox.Show("Během zápisu nastala chyba. Načtěte čip znovu.", "Varovná zpráva", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    textBox_CarovyKod.Text = "";

                    listBox_History.Items.Insert(0, cisloZaznamu.Replace("_", ""));
                    label_Info.ForeColor = System.Drawing.Color.Gray;

                    // Only the card reader is closed, so later tags are ignored until the write
                    // button opens it again.
                    ZavriPorty(true);

                    button_ZapsatKartu.Enabled = true;
                }
                finally
                {
                    Cursor = Cursors.Default;
                    nejdelsiCas = 0;
                    pocetPokusu = 0;
                }
            }
            finally
            {
                zpracovavamKartu = false;
                textBox_CarovyKod.Focus();
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 5 ms; the reply is parsed on the serial thread,
        /// so the wait does not keep it from arriving. tickCount reaches 300 after 301 sleeps,
        /// about 1.5 s, and the wait then ends with OperaceDokoncena still false.
        /// </summary>
        internal void CekaniNaDokonceniOperace(ID906H cardReader)
        {
            int tickCount = 0;

            while (true)
            {
                Thread.Sleep(5);

                if (cardReader.OperaceDokoncena)
                {
                    if (nejdelsiCas < tickCount)
                        nejdelsiCas = tickCount;

                    break;
                }

                if (tickCount == 300)
                    break;

                tickCount++;
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            ZavriPorty(false);
        }

        /// <summary>
        /// The choice is saved and the ports are closed; OtevriPorty(true) opens no reader, so the
        /// new port is first used on the next write click.
        /// </summary>
        private void comboBoxID906H_Port_SelectedValueChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(comboBox_ID906H_Port.Text))
            {
                Properties.Settings.Default.CteckaKaret_Port = comboBox_ID906H_Port.Text;
                Properties.Settings.Default.Save();

                ZavriPorty(false);
                OtevriPorty(true);
            }
        }

        private void button_NacistKartu_Click(object sender, EventArgs e)
        {
            // The card reader port is released before the read dialog opens, because that dialog
            // opens the same port itself.
            ZavriPorty(false);

            NacistKartu frm = new NacistKartu(comboBox_ID906H_Port.Text.Trim(), this);
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Puts the form back into its idle state: empty code, grey hint, write button enabled.
        /// </summary>
        public void ClearCarovyKod()
        {
            textBox_CarovyKod.Text = "";
            label_Info.ForeColor = System.Drawing.Color.Gray;
            button_ZapsatKartu.Enabled = true;
        }

        private void button_ZapsatKartu_Click(object sender, EventArgs e)
        {
            NastavCarovyKod();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            this.ActiveControl = textBox_CarovyKod;
        }

        private void textBox_CarovyKod_KeyPress(object sender, KeyPressEventArgs e)
        {
            // When the setting is on, Enter, such as one sent by a barcode scanner, starts the
            // write as a click would.
            if (Properties.Settings.Default.CatchEnter)
            {
                if (e.KeyChar == (char)Keys.Enter)
                {
                    button_ZapsatKartu.PerformClick();
                }
            }
        }

        private void Form1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Characters that reach the form's own KeyPress are added to the barcode text.
            textBox_CarovyKod.Text += e.KeyChar;
        }

        private void Form1_Activated(object sender, EventArgs e)
        {
            // The task only marshals back with Invoke, so the 50 ms sleep and the focus change run
            // on the UI thread after Activated has returned.
            Task.Factory.StartNew(() =>
            {
                this.Invoke((MethodInvoker)delegate
                {
                    Thread.Sleep(50);
                    this.ActiveControl = textBox_CarovyKod;
                });
            });
        }
    }
}
