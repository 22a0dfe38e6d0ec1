/*
 * Runs a serial card reader at 9600 baud, 8 data bits, no parity and one stop bit. Incoming bytes
 * are split into tag frames and command replies. A tag frame is parsed into a 64-bit ID and raised
 * as OnIdTag through the SynchronizationContext captured at construction. A reply to a command
 * sent by Posli fills ReadData and VysledekOperace, then sets OperaceDokoncena. The receive
 * handler, the Mono poll timer and Close share the instance lock. OperaceDokoncena is only ever
 * set true here, so a caller waiting for a reply has to clear it before each send.
 */
using System;
using System.IO.Ports;
using System.Globalization;
using System.Threading;
using System.Linq;

class ID906H : IDisposable
{
    public SerialPort serialPort;
    private string portName = "COM1";
    /// <summary>
    /// Number of ID bytes in a tag frame, at two hex digits per byte: the default 4 allows 8
    /// digits, and 8 allows 16 digits, which is a full ulong.
    /// </summary>
    private int bytesCount = 4;
    /// <summary>
    /// Hex digits collected so far for the tag frame being parsed.
    /// </summary>
    private string rxdata;
    /// <summary>
    /// Parser state, kept across DataReceived calls so that a frame split over several chunks
    /// continues where it stopped.
    /// </summary>
    private Stavy stav;
    /// <summary>
    /// Reply bytes gathered from earlier chunks until the reply is complete.
    /// </summary>
    private byte[] odpoved = new byte[0];
    private SynchronizationContext context;
    /// <summary>
    /// Only created on Mono; PollSerialPort also checks it for null to tell whether the port is
    /// still meant to be read.
    /// </summary>
    private Timer pollTimer;

    public enum StavyKomunikace
    {
        OK = 0,
        Chyba = 1,
    }

    public delegate void IdTagEventHandler(object source, ulong IdTag);

    public event IdTagEventHandler OnIdTag;

    /// <summary>
    /// The last ID parsed, written on the receive thread.
    /// </summary>
    public ulong IdTag;
    public bool OperaceDokoncena;
    /// <summary>
    /// 1 on a read reply or a write reply with OK, -1 on a write reply without OK, 0 on any other
    /// command letter.
    /// </summary>
    public int VysledekOperace;
    public byte[] ReadData;
    private uint crc;

    private enum Stavy
    {
        Klid = 0,
        PrijataHlavicka = 1,
        PrijataData = 2,
    }

    public ID906H()
    {
        // A context captured on a UI thread makes OnIdTag run on that thread; the plain fallback
        // context posts to the thread pool instead.
        context = SynchronizationContext.Current;
        if (context == null)
        {
            context = new SynchronizationContext();
        }
    }

    public string ComPort
    {
        set
        {
            portName = value;

            // The port is only reopened if one was created before; otherwise the name is just
            // stored for the next Open.
            if (serialPort != null)
            {
                Close();
                Open();
            }
        }
        get { return portName; }
    }

    public int BytesCount
    {
        set { bytesCount = value; }
        get { return bytesCount; }
    }

    public void Dispose()
    {
        if (serialPort != null)
            Close();
    }

    public void Open(string ComPort)
    {
        portName = ComPort;
        Open();
    }

    public void Open()
    {
        // Closing first releases any earlier port, and init drops a half-parsed frame so it is not
        // continued on the new port.
        Close();
        init();

        // An empty name leaves the reader closed without raising an error.
        if (portName != "")
        {
            try
            {
                serialPort = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
                serialPort.DataReceived += new
                    SerialDataReceivedEventHandler(serialPort_DataReceived);
                serialPort.Open();

                // Mono's SerialPort never raises DataReceived, so there the open port is polled.
                if (Type.GetType("Mono.Runtime") != null)
                    pollTimer = new Timer(PollSerialPort, null, 5, 5);
            }
            catch (Exception ex)
            {
                // Clearing the field keeps Dispose and the ComPort setter from treating the failed
                // port as open.
                serialPort = null;
                throw new Exception("Unable to open serial port [" + portName + "]", ex);
            }
        }
    }

    public void Close()
    {
        // The lock waits for a poll in progress, so none runs on the port once it is closed.
        lock (this)
        {
            if (pollTimer != null)
            {
                pollTimer.Dispose();
                pollTimer = null;
            }
        }

        if (serialPort != null)
        {
            serialPort.Close();
            serialPort.Dispose();
        }
    }

    private void PollSerialPort(object state)
    {
        lock (this)
        {
            // A timer callback that was already queued when Close disposed the timer finds it null
            // here and reads nothing.
            if (pollTimer != null)
                serialPort_DataReceived(serialPort, null);
        }
    }

    private void init()
    {
        stav = Stavy.Klid;
        rxdata = string.Empty;
    }

    private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        // The serial library raises DataReceived on worker threads; overlapping calls wait here in
        // turn, so each reads what has arrived by then.
        Monitor.Enter(this);

        try
        {
            if (serialPort.IsOpen && serialPort.BytesToRead > 0)
            {
                int count = serialPort.BytesToRead;
                byte[] data = new byte[count];
                serialPort.Read(data, 0, count);

                // A chunk that starts a tag frame, or continues one begun in an earlier chunk, goes
                // to the tag parser; any other chunk is part of a command reply.
                if (data.Count() > 0 && (data[0] == 0x28 || stav != Stavy.Klid))
                {
                    for (int i = 0; i < data.Length; ++i)
                    {
                        switch (stav)
                        {
                            // While idle, every byte except the 0x28 opener is dropped.
                            case Stavy.Klid:
                                if (data[i] == 0x28)
                                {
                                    rxdata = string.Empty;
                                    stav = Stavy.PrijataHlavicka;
                                }
                                break;

                            case Stavy.PrijataHlavicka:
                                char c = ((char)data[i]);
                                // Only uppercase hex digits are kept; once bytesCount * 2 digits
                                // are in, the parser waits for the closing byte. With bytesCount
                                // 8, that happens after the 16th digit.
                                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'F'))
                                {
                                    rxdata += c;

                                    if (rxdata.Length == bytesCount * 2)
                                    {
                                        stav = Stavy.PrijataData;
                                    }
                                }
                                else if (c == 0x29)
                                {
                                    stav = Stavy.PrijataData;
                                    // Stepping back makes the PrijataData case handle this closing
                                    // byte, so an ID shorter than bytesCount * 2 digits is still
                                    // accepted.
                                    i--;
                                }
                                else
                                {
                                    init();
                                    // The frame is abandoned and the byte is checked again while
                                    // idle, so a 0x28 here starts a new frame.
                                    i--;
                                }
                                break;

                            case Stavy.PrijataData:
                                if (data[i] == 0x29)
                                {
                                    // The ID is parsed as hexadecimal, and the posted delegate gets
                                    // it as its state, so a newer tag cannot overwrite it first.
                                    if (ulong.TryParse(rxdata, NumberStyles.HexNumber, null, out IdTag))
                                    {
                                        context.Post(delegate (object tag)
                                        {
                                            PrijatIdTag((ulong)tag);
                                        }, IdTag);
                                    }
                                    // An opener followed at once by the closer leaves rxdata
                                    // empty, TryParse fails and nothing is posted.
                                    init();
                                }
                                else
                                {
                                    // Unlike the header state, this case does not step back, so
                                    // the byte that broke the frame is discarded.
                                    init();
                                }
                                break;
                        }
                    }
                }
                else
                {
                    // A reply can arrive in several chunks, so they are collected until the reply
                    // ends with ETX 0x03 and holds the offsets that its command letter uses below.
                    odpoved = odpoved.Concat(data).ToArray();
                    // A read reply needs at least 15 bytes and any other reply at least 12. For
                    // example, a 12-byte write reply ending in 0x03 is complete, while a read
                    // reply that ends in 0x03 after 12 bytes keeps waiting for more.
                    if (odpoved.Last() != 0x03 || odpoved.Length < (odpoved.Length > 1 && odpoved[1] == 'R' ? 15 : 12))
                        return;

                    data = odpoved;
                    // The buffer is emptied before parsing, so the next reply starts fresh
                    // whatever the parse does.
                    odpoved = new byte[0];

                    try
                    {
                        // Reply layout: the command letter is at offset 1, read data is at offsets
                        // 11 to 14, and a write reply carries 'O','K' at offsets 10 and 11.
                        if (data[1] == 'R')
                        {
                            VysledekOperace = 1;
                            // A new array is made for each read reply, so a caller keeps the array
                            // it got earlier.
                            ReadData = new byte[4] { data[11], data[12], data[13], data[14] };
                        }
                        else if (data[1] == 'W')
                        {
                            if (data[10] != 'O' || data[11] != 'K')
                            {
                                VysledekOperace = -1;
                            }
                            else
                            {
                                VysledekOperace = 1;
                            }
                        }
                        else
                        {
                            VysledekOperace = 0;
                        }
                    }
                    finally
                    {
                        // In the finally block, completion is signalled for every reply taken from
                        // the buffer, even if parsing it throws.
                        OperaceDokoncena = true;
                    }
                }
            }
        }
        finally
        {
            // Released in the finally block, so the early return for an incomplete reply still
            // frees the lock.
            Monitor.Exit(this);
        }
    }

    private void PrijatIdTag(ulong IdTag)
    {
        if (OnIdTag != null) OnIdTag(this, IdTag);
    }

    /// <summary>
    /// Frame layout: 0x02, the command letter, the card number big-endian at offsets 2 to 9, the
    /// block address, then for 'W' the four data bytes. Two zero bytes and 0x03 close the frame,
    /// giving 18 bytes for 'W' and 14 otherwise. For example, card 0x0102030405060708 puts bytes 01
    /// to 08 at offsets 2 to 9. writeData needs at least four bytes for 'W'.
    /// </summary>
    public void Posli(char prikaz, ulong cisloKarty, byte adresaBloku, byte[] writeData)
    {
        serialPort.WriteTimeout = 300;
        serialPort.ReadTimeout = 300;

        byte[] TxBuff = new byte[128];

        crc = 0xffff;

        TxBuff[0] = 0x02;
        TxBuff[1] = Convert.ToByte(prikaz);

        TxBuff[2] = (byte)(cisloKarty >> 56);
        TxBuff[3] = (byte)(cisloKarty >> 48);
        TxBuff[4] = (byte)(cisloKarty >> 40);
        TxBuff[5] = (byte)(cisloKarty >> 32);
        TxBuff[6] = (byte)(cisloKarty >> 24);
        TxBuff[7] = (byte)(cisloKarty >> 16);
        TxBuff[8] = (byte)(cisloKarty >> 8);
        TxBuff[9] = (byte)cisloKarty;

        TxBuff[10] = adresaBloku;

        if (prikaz == 'W')
        {
            TxBuff[11] = writeData[0];
            TxBuff[12] = writeData[1];
            TxBuff[13] = writeData[2];
            TxBuff[14] = writeData[3];

            TxBuff[15] = 0x00;
            TxBuff[16] = 0x00;
            TxBuff[17] = 0x03;

            // A timed-out write is ignored, so no reply arrives and the caller's wait runs out
            // instead.
            try
            {
                serialPort.Write(TxBuff, 0, 18);
            }
            catch (TimeoutException)
            {
            }
        }
        else
        {
            TxBuff[11] = 0x00;
            TxBuff[12] = 0x00;
            TxBuff[13] = 0x03;

            try
            {
                serialPort.Write(TxBuff, 0, 14);
            }
            catch (TimeoutException)
            {
            }
        }
    }

    private void CalcCrc(byte c)
    {
        crc ^= c;

        for (int i = 0; i < 8; i++)
        {
            if (Convert.ToBoolean(crc & 1))
                crc = (crc >> 1) ^ 0x8408;
            else
                crc >>= 1;
        }
    }
}
