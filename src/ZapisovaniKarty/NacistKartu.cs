using System;
using System.Linq;
using System.Windows.Forms;

namespace ZapisovaniKarty
{
    public partial class NacistKartu : Form
    {
        private ID906H id906 = null;
        private Form1 form1;

        /// <summary>
        /// Opens its own card reader on the port Form1 released, and shows the code of each card
        /// presented.
        /// </summary>
        public NacistKartu(string port, Form1 form1)
        {
            InitializeComponent();

            this.form1 = form1;

            try
            {
                id906 = new ID906H();
                id906.ComPort = port;
                id906.BytesCount = 8;
                id906.OnIdTag += PrijatIdTag;
                id906.Open();
            }
            catch (Exception ex)
            {
                ErrorLog.WriteException(ex);
                MessageBox.Show("Nelze otevřít port pro čtečku karet.", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void PrijatIdTag(object source, ulong IdTag)
        {
            label_CarovyKod.Text = "";

            byte[] sektorLow = NactiBlok(IdTag, 0);
            byte[] sektorHigh = NactiBlok(IdTag, 1);

            if (sektorLow == null || sektorHigh == null)
            {
                MessageBox.Show("Během čtení nastala chyba. Načtěte čip znovu.", "Varovná zpráva", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Form1 writes the code right-aligned in the eight bytes, with zero bytes as padding.
            label_CarovyKod.Text = new string(sektorLow.Concat(sektorHigh).Where(b => b != 0).Select(b => (char)b).ToArray());
        }

        /// <summary>
        /// Reads one four-byte block of the card; null when the reader gives no valid answer.
        /// </summary>
        private byte[] NactiBlok(ulong IdTag, byte adresaBloku)
        {
            id906.OperaceDokoncena = false;
            id906.VysledekOperace = 0;

            id906.Posli('R', IdTag, adresaBloku, null);
            form1.CekaniNaDokonceniOperace(id906);

            return id906.VysledekOperace == 1 ? id906.ReadData : null;
        }

        private void NacistKartu_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (id906 != null)
            {
                id906.Dispose();
                id906 = null;
            }

            // Form1 released its armed reader before this dialog opened, so its code is cleared.
            form1.ClearCarovyKod();
        }
    }
}
