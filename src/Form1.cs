/*
 * Pulls stored records from a list of network terminals over TCP and files them as text.
 * Form1_Load reads pt601tr.ini for the main and backup folders and the terminal ip/id rows, and
 * refuses to start if a gecici.txt is left over. The button starts timer1, and each tick does one
 * exchange with the terminal at grid row nbag: it asks for block datasayisi with command 7 and
 * gathers 16-byte records into data until a status 50 reply. It then checks two checksums, writes
 * the records to gecici.txt and sends a command 8 frame; on a status 49 reply it appends them to
 * datalar.txt and to monthly backup files. The aynit flag decides whether the next tick goes on
 * with the same terminal or moves to the next row.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace ethdataaktar {
  public partial class Form1 : Form {
    public int dgv1col;
    public int dgv1row;
    public string aktifip;//terminal ip
    public int ilk;
    public int tools;
    public byte chksum;
    public byte datasum;
    public byte bsay;
    public byte satir;
    /// <summary>
    /// Nine-byte request frame: byte 0 is the command, byte 1 the block number, bytes 2–6 zero,
    /// byte 7 the sum of bytes 0–6 modulo 256, and byte 8 is 9, as timer1_Tick fills it.
    /// </summary>
    public byte[] ethtx9 = new byte[9];
    public byte[] ethtx36 = new byte[36];
    public byte[] ethtx128 = new byte[128];
    public byte sifres;
    public string sifreg = "";
    public string sifree = "";
    public int ethhata;
    public int dgw1r;
    public int dgw1c;
    public int dgw1e;
    public int dgw2r;
    public int dgw2c;
    public int dgw2e;
    public int dgw3r;
    public int dgw3c;
    public int dgw3e;
    public int dgw5r;
    public int dgw5c;
    public int dgw5e;
    public int row1;
    public int col1;
    public int row2;
    public int col2;
    public int row3;
    public int col3;
    public int row5;
    public int col5;
    /// <summary>
    /// 1 while a terminal still has blocks to send, so the next tick keeps nbag and asks for the
    /// following block; 0 makes the next tick reset the buffer and move to the next grid row.
    /// </summary>
    public int aynit;
    /// <summary>
    /// Current grid row and also the index into tcpClient; it starts at -1 so that the first tick's
    /// increment lands on row 0.
    /// </summary>
    public int nbag;
    public int turb;
    public int resimi;
    public int datasay;
    public int datatop;
    public string directorym;
    public string sifrekir;
    /// <summary>
    /// Record bytes gathered for the current terminal. Form1_Load and every new terminal replace it
    /// with 65540 spaces, so that length is the limit timer1_Tick checks before each 16-byte copy.
    /// </summary>
    public byte[] data = new byte[3040000];
    public int transferhata;
    public int transferaktif;
    public int tusaktif;
    /// <summary>
    /// Block number sent in byte 1 of the request; it goes up once per status 49 reply and, being a
    /// byte, wraps from 255 to 0.
    /// </summary>
    public byte datasayisi;
    public int netaktif;
    /// <summary>
    /// Count of bytes stored in data, which is also the next write position.
    /// </summary>
    public long datau;
    public byte path;
    public byte[] bytes;
    public byte[] bytes1;
    public byte[] sendBytes;
    public string tps;
    public string tpse = "";
    public string tpsonl;
    public string returndata;
    public string space;
    public string kayityolum;
    public string yedekyolum;
    public int onl;
    public long sira;
    public int terminalid;
    public int ilk512;
    public int yuzde;
    public int yuzdes;
    public int eskisatir;
    public long iii;
    /// <summary>
    /// One connection slot per grid row, indexed by nbag; a slot found null or disconnected is
    /// reopened on the next tick.
    /// </summary>
    private TcpClient[] tcpClient = new TcpClient[99];
    public Form1() {
      InitializeComponent();
    }

    private void button1_Click( object sender, EventArgs e ) {

    }

    private void Form1_Load( object sender, EventArgs e ) {
      tpse = "0";
      // Working folder with a trailing backslash; the ini, gecici.txt and the log files are all
      // resolved against it.
      directorym = Directory.GetCurrentDirectory();
      if( directorym.Substring( directorym.Length - 1, 1 ) != "\\" ) {
        directorym += "\\";
      }
      // A leftover gecici.txt means records were taken from a terminal but not filed, so the
      // program logs to hata.txt and quits rather than overwrite them.
      if( File.Exists( directorym + "gecici.txt" ) ) {
        StreamWriter lof = File.AppendText( directorym + "hata.txt" );
        lof.WriteLine( "Transfger işlemi yarıda kesilmiş geçici.txt dosyasını kontrol ediniz..." );
        lof.Close();
        Application.Exit();
        return;
      }
      transferhata = 0;
      tusaktif = 1;
      onl = 1;
      turb = 0;
      datasayisi = 0;
      datasay = 0;
      aynit = 0;
      data = Encoding.ASCII.GetBytes( new string( ' ', 65540 ) );
      datau = 0;
      nbag = -1;


      // Output files of an earlier run are removed before this run starts.
      if( File.Exists( directorym + "hata.txt" ) ) {
        File.Delete( directorym + "hata.txt" );
      }

      if( File.Exists( directorym + "ok.txt" ) ) {
        File.Delete( directorym + "ok.txt" );
      }

      if( File.Exists( directorym + "ad.txt" ) ) {
        File.Delete( directorym + "ad.txt" );
      }

      string opt;
      opt = directorym + "pt601tr.ini";


      if( File.Exists( opt ) && File.ReadAllText( opt ).Trim() != "" ) {
        StreamReader sd = new StreamReader( opt );
        int nn = 0;
        int say = 1;

        dataGridView1.Rows.Clear();

        while( sd.Peek() >= 0 ) {
          string record = sd.ReadLine();

          if( record == "" ) {
            break;
          }

          if( say == 2 ) {
            yedekyolum = record;
          }

          if( say == 1 ) {
            kayityolum = record;
          }

          if( say > 2 ) {
            string[] row = record.Split( ' ' );
            string value = row[0].Trim();

            // nn tracks the index of the row just added, since the first two ini lines add no row.
            dataGridView1.Rows.Add( 1 );

            dataGridView1[0, nn].Value = value;

            value = row[1].Trim();
            dataGridView1[1, nn].Value = value;

            nn++;
          }
          say++;
        }
        sd.Close();

        // Both folders get a trailing backslash because file names are appended to them directly.
        if( kayityolum.Substring( kayityolum.Length - 1, 1 ) != "\\" ) {
          kayityolum = kayityolum + "\\";
        }
        if( yedekyolum.Substring( yedekyolum.Length - 1, 1 ) != "\\" ) {
          yedekyolum = yedekyolum + "\\";
        }
      }
      else {
        // Without a usable ini the error is logged, an empty pt601tr.ini is created and the
        // program exits.
        StreamWriter log = File.AppendText( directorym + "hata.txt" );
        log.WriteLine( "pt601tr.ini dosyası bulunamadı" );
        log.Close();
        File.Create( directorym + "pt601tr.ini" );
        Application.Exit();
      }
    }

    /// <summary>
    /// Sends the frame chosen by dd and reads one reply. Case 4 reads into bytes1, and case 5 only
    /// sends. Errors are swallowed: case 1 then leaves a blank reply, and the others the earlier one.
    /// </summary>
    private void gonder( int dd ) {
      if( dd == 1 ) {
        try {
          NetworkStream stream = tcpClient[nbag].GetStream();
          sendBytes = ethtx9;
          stream.Write( sendBytes, 0, sendBytes.Length );
          space = new string( ' ', tcpClient[nbag].ReceiveBufferSize );
          bytes = Encoding.ASCII.GetBytes( space );
          // The buffer is filled with spaces before reading, so bytes that did not arrive read as
          // 32. The parser treats 32 as the end of the data.
          int n = stream.Read( bytes, 0, tcpClient[nbag].ReceiveBufferSize ), r = 1, got = n;
          // A block reply can arrive in pieces, so it is read on, record by record from offset r,
          // until the parser's end is in: a space or a whole '@' trailer at a record start, or r
          // at 513 for status 49, whose 32 records end there, or past 513, the parser's last start.
          while( sendBytes[0] == 7 && ( bytes[0] == 49 || bytes[0] == 50 ) && got > 0 && r < ( bytes[0] == 49 ? 513 : 514 ) ) {
            if( r + 16 <= n && bytes[r] != 32 && bytes[r] != 64 ) { r += 16; }
            else if( r < n && bytes[r] == 32 || r + 2 < n && bytes[r] == 64 ) { break; }
            else { got = stream.Read( bytes, n, bytes.Length - n ); n += got; }
          }
        }
        catch { bytes = new byte[] { 32 }; }
      }
      if( dd == 2 ) {
        try {
          NetworkStream stream = tcpClient[nbag].GetStream();
          sendBytes = ethtx36;
          stream.Write( sendBytes, 0, sendBytes.Length );
          space = new string( ' ', tcpClient[nbag].ReceiveBufferSize );
          bytes = Encoding.ASCII.GetBytes( space );
          stream.Read( bytes, 0, tcpClient[nbag].ReceiveBufferSize );
        }
        catch { }
      }
      if( dd == 3 ) {
        try {
          NetworkStream stream = tcpClient[nbag].GetStream();
          sendBytes = ethtx128;
          stream.Write( sendBytes, 0, sendBytes.Length );
          space = new string( ' ', tcpClient[nbag].ReceiveBufferSize );
          bytes = Encoding.ASCII.GetBytes( space );
          stream.Read( bytes, 0, tcpClient[nbag].ReceiveBufferSize );
        }
        catch { }
      }
      if( dd == 4 ) {
        try {
          NetworkStream stream = tcpClient[nbag].GetStream();
          sendBytes = ethtx9;
          stream.Write( sendBytes, 0, sendBytes.Length );
          space = new string( ' ', tcpClient[nbag].ReceiveBufferSize );
          bytes1 = Encoding.ASCII.GetBytes( space );
          stream.Read( bytes1, 0, tcpClient[nbag].ReceiveBufferSize );

        }
        catch { }
      }
      if( dd == 5 ) {
        try {
          NetworkStream stream = tcpClient[nbag].GetStream();
          sendBytes = ethtx9;
          stream.Write( sendBytes, 0, sendBytes.Length );
          space = new string( ' ', tcpClient[nbag].ReceiveBufferSize );
          // Setting bytes to null means no earlier reply is left in place after a send-only call.
          bytes = null;
        }
        catch { }
      }
    }
    /// <summary>
    /// Runs one request/reply step for the current terminal. The timer is switched off first so no
    /// tick starts while this one blocks on the network; paths that go on re-enable it, and paths
    /// that end the run leave it off.
    /// </summary>
    private void timer1_Tick( object sender, EventArgs e ) {
      timer1.Enabled = false;
      // The bar cycles 1, 2, 3, 4, 1 to show activity; at 4 it wraps to 0 before the step.
      if( progressBar1.Value == 4 ) {
        progressBar1.Value = 0;
      }
      progressBar1.Value = progressBar1.Value + 1;

      // Starting a new terminal: the buffer, byte count, block number and trailer checksum are
      // cleared, then the next row is taken.
      if( aynit != 1 ) {
        data = Encoding.ASCII.GetBytes( new string( ' ', 65540 ) );
        datau = 0;

        datasayisi = 0;
        chksum = 0;
        nbag++;

        // RowCount includes the grid's trailing new-row placeholder, so RowCount - 1 is the number
        // of real rows; past the last one the run ends with the timer off and button1 disabled.
        if( nbag >= dataGridView1.RowCount - 1 ) {
          nbag = 0;

          timer1.Enabled = false;
          label1.Text = "TRANSFER TAMAMLANDI...";
          button1.Enabled = false;
          progressBar1.Value = 4;

          Application.DoEvents();

          return;
        }



        tpsonl = Convert.ToString( dataGridView1[0, nbag].Value );
        // A row without an IP is skipped; aynit is still not 1, so the next tick moves past it.
        if( tpsonl == "" ) {
          timer1.Enabled = true;
          return;
        }

        // The id is padded to two characters and then cut to two, so "7" gives 7 and "123" gives
        // 12.
        string tpt = Convert.ToString( dataGridView1[1, nbag].Value );

        if( tpt.Length == 1 ) {
          tpt = "0" + tpt;
        }

        tpt = tpt.Substring( 0, 2 );
        terminalid = Convert.ToInt16( tpt );
      }

      // Connections use port 9747 with a 516-byte receive buffer, which gonder uses as its read
      // size.
      if( tcpClient[nbag] == null || !tcpClient[nbag].Connected ) {
        tcpClient[nbag] = new TcpClient();

        try {
          tcpClient[nbag].Connect( tpsonl, 9747 );
          tcpClient[nbag].ReceiveBufferSize = 516;
        }
        catch {
          // On failure the slot is cleared and the tick returns; with aynit 0 the next tick tries
          // the next row, with aynit 1 it retries this one.
          tcpClient[nbag].Close();
          tcpClient[nbag] = null;
          listBox2.Items.Add( "terminal ID " + terminalid + " bağlantı kurulamıyor..." );
          timer1.Enabled = true;
          return;
        }
      }

      bool hatali = false;
      bool bitir = false;
      bool tamam = false;
      long i;
      byte chksum1 = 0;

      // Request for block datasayisi with command 7; for block 3 the checksum byte is (7 + 3) %
      // 256 = 10.
      ethtx9[0] = 7;
      ethtx9[1] = datasayisi;
      ethtx9[2] = 00;
      ethtx9[3] = 00;
      ethtx9[4] = 00;
      ethtx9[5] = 00;
      ethtx9[6] = 00;
      ethtx9[8] = 9;
      ethtx9[7] = Convert.ToByte( ( ethtx9[0] + ethtx9[1] + ethtx9[2] + ethtx9[3] + ethtx9[4] + ethtx9[5] + ethtx9[6] ) % 256 );
      gonder( 1 );

      // Status 49 means a block with more to follow and 50 the last block; any other value,
      // including the single space gonder leaves after an error, drops this terminal.
      if( bytes[0] == 49 || bytes[0] == 50 ) {
        // A space right after the status means the block holds no records, which counts as an
        // error.
        if( bytes[1] != 32 ) {

          // Records are 16 bytes from offset 1, so starts run 1, 17, … 513. A space at a start
          // ends the block; "@" marks the trailer whose next two bytes are the data checksum and
          // the byte count modulo 256.
          for( i = 1; i < 514; i += ( 16 ) ) {
            byte m = bytes[i];

            if( m == 32 ) {
              break;
            }
            else if( m == 64 ) {
              chksum = bytes[( i + 1 )];
              datasum = bytes[( i + 2 )];
              break;
            }

            // The copy stops as an error if the record would run past the reply or past the
            // buffer.
            if( i + 15 >= bytes.Length || datau + 16 > data.Length ) {
              hatali = true;
              break;
            }

            data[datau] = bytes[i]; datau++; // DAY
            data[datau] = bytes[( i + 1 )]; datau++; // MOUNTH
            data[datau] = bytes[( i + 2 )]; datau++; // YEAR
            data[datau] = bytes[( i + 3 )]; datau++; // HOUR
            data[datau] = bytes[( i + 4 )]; datau++;    //MINUTE

            data[datau] = bytes[( i + 5 )]; datau++;// 00

            data[datau] = bytes[( i + 6 )]; datau++; //SIRANO
            data[datau] = bytes[( i + 7 )]; datau++;
            data[datau] = bytes[( i + 8 )]; datau++;
            data[datau] = bytes[( i + 9 )]; datau++;
            data[datau] = bytes[( i + 10 )]; datau++;
            data[datau] = bytes[( i + 11 )]; datau++;


            data[datau] = bytes[( i + 12 )]; datau++;// 000
            data[datau] = bytes[( i + 13 )]; datau++;
            data[datau] = bytes[( i + 14 )]; datau++;


            data[datau] = bytes[( i + 15 )]; datau++;// 00
          }

          if( hatali ) {
            aynit = 0;
          }
          else if( bytes[0] == 49 ) {
            // On status 49 the block number goes up and aynit becomes 1, so the next tick asks
            // this terminal for the following block without clearing data.
            datasayisi++;

            timer1.Enabled = true;
            transferhata = 0;
            aynit = 1;
          }
          else {
            // Two checks over all gathered data: the byte count modulo 256 against datasum (20
            // records give 320 bytes, and 320 % 256 = 64), then the byte sum modulo 256 against
            // chksum.
            long chksum2 = datau % 256;

            if( datasum != chksum2 ) {
              hatali = true;
            }
            else {
              chksum1 = 0;

              i = 0;
              while( i < datau ) {
                chksum1 = ( byte )( chksum1 + data[i] );
                i++;
              }

              if( chksum != chksum1 ) {
                hatali = true;
              }
              else {
                // gecici.txt holds the decoded records until they are filed; if one already
                // exists, the terminal is not touched further and the run stops.
                if( File.Exists( directorym + ( "gecici.txt" ) ) == false ) {
                  StreamWriter sw1 = new StreamWriter( directorym + ( "gecici.txt" ) );

                  i = 0;
                  while( i < datau ) {
                    byte y, a, g, s, ss, dd, t, b, n, m, k, v, rr;
                    byte cc, x, z;
                    g = data[i];         a = data[i + 1];      y = data[i + 2];      s = data[i + 3];      ss = data[i + 4];
                    dd = data[i + 5];    t = data[i + 6];      b = data[i + 7];      n = data[i + 8];      m = data[i + 9];
                    k = data[i + 10];    v = data[i + 11];     rr = data[i + 12];    cc = data[i + 13];    x = data[i + 14];
                    z = data[i + 15];
                    string sayi;
                    long sira;
                    string sayisa;

                    // Records whose year, month, day and hour are all zero are left out.
                    if( y != 0 || a != 0 || g != 0 || s != 0 ) {
                      sayi = "00000";
                      // Bytes 6–10 form a 40-bit big-endian sequence number; the long literals
                      // keep the products from overflowing int. For example, bytes 0,0,0,1,2 give
                      // 258.
                      sira = t * 4294967296 + b * 16777216L + n * 65536 + m * 256 + k;

                      // The hidden textBox1 sets how many low digits of the number are kept and
                      // zero-padded; its default "10" keeps ten digits, and text outside 1–13
                      // keeps the whole number padded to at least five.
                      switch( textBox1.Text ) {
                        case "1":
                          sayi = "0";
                          sira %= 10;
                          break;
                        case "2":
                          sayi = "00";
                          sira %= 100;
                          break;
                        case "3":
                          sayi = "000";
                          sira %= 1000;
                          break;
                        case "4":
                          sayi = "0000";
                          sira %= 10000;
                          break;
                        case "5":
                          sayi = "00000";
                          sira %= 100000;
                          break;
                        case "6":
                          sayi = "000000";
                          sira %= 1000000;
                          break;
                        case "7":
                          sayi = "0000000";
                          sira %= 10000000;
                          break;
                        case "8":
                          sayi = "00000000";
                          sira %= 100000000;
                          break;
                        case "9":
                          sayi = "000000000";
                          sira %= 1000000000;
                          break;
                        case "10":
                          sayi = "0000000000";
                          sira %= 10000000000;
                          break;
                        case "11":
                          sayi = "00000000000";
                          sira %= 100000000000;
                          break;
                        case "12":
                          sayi = "000000000000";
                          sira %= 1000000000000;
                          break;
                        case "13":
                          sayi = "0000000000000";
                          sira %= 10000000000000;
                          break;
                      }

                      // Each line reads "000,number,id,20YY/MM/DD,HH:MM:00"; with ten digits,
                      // number 258 and id 7 it starts "000,0000000258,7,".
                      sayisa = "000," + sira.ToString( sayi ) + "," + terminalid.ToString( "0" ) + ",20" + y.ToString( "00" ) + "/" + a.ToString( "00" ) + "/" + g.ToString( "00" ) + "," + s.ToString( "00" ) + ":" + ss.ToString( "00" ) + ":00";

                      listBox1.Items.Add( sayisa );
                      sw1.WriteLine( sayisa );
                    }
                    i += 16;
                  }
                  sw1.Close();

                  aynit = 0;
                  StreamReader dnm = new StreamReader( directorym + ( "gecici.txt" ) );

                  // Lines are counted back from the file, so the filing below runs only if at
                  // least one record was written.
                  int sayac = 0;
                  while( dnm.Peek() >= 0 ) {
                    dnm.ReadLine();
                    sayac++;
                  }
                  dnm.Close();

                  if( sayac > 0 ) {
                    aynit = 0;
                    transferhata = 0;

                    // Command 8 frame, checksum byte 8, sent only once the records are in
                    // gecici.txt. Only a status 49 reply lets them be filed; otherwise bitir halts
                    // the run and gecici.txt stays, which makes Form1_Load exit on the next start.
                    ethtx9[0] = 8;
                    ethtx9[1] = 0;
                    ethtx9[2] = 00;
                    ethtx9[3] = 00;
                    ethtx9[4] = 00;
                    ethtx9[5] = 00;
                    ethtx9[6] = 00;
                    ethtx9[8] = 9;
                    ethtx9[7] = Convert.ToByte( ( ethtx9[0] + ethtx9[1] + ethtx9[2] + ethtx9[3] + ethtx9[4] + ethtx9[5] + ethtx9[6] ) % 256 );
                    gonder( 1 );
                    if( bytes[0] != 49 ) {
                      listBox2.Items.Add( "terminal ID " + terminalid + " silmede hata oluştu geçici.txt kontrol ediniz..." );
                      bitir = true;
                    }
                    else {
                      string dosya1;
                      long satir1 = 0;

                      // All records are appended to datalar.txt in the main folder, creating the
                      // folder when the file is absent.
                      dosya1 = kayityolum + "datalar.txt";

                      if( File.Exists( dosya1 ) ) {
                        StreamReader st = new StreamReader( dosya1 );
                        while( st.Peek() >= 0 ) {
                          st.ReadLine();
                          satir1 = satir1 + 1;
                        }
                        st.Close();
                      }
                      else {
                        if( !Directory.Exists( kayityolum ) ) {
                          Directory.CreateDirectory( kayityolum );
                        }
                      }
                      StreamWriter tw = File.AppendText( dosya1 );
                      StreamReader ta = new StreamReader( directorym + ( "gecici.txt" ) );
                      iii = 0;
                      while( ta.Peek() >= 0 ) {
                        sira = satir1 + iii + 1;

                        iii++;
                        string kayit = ta.ReadLine();
                        tw.WriteLine( kayit );
                      }

                      tw.Close();
                      ta.Close();


                      // yedek dosyalarına yazar
                      int sayis;
                      string dosya2;
                      string tzm;
                      string num;


                      StreamReader sty = new StreamReader( directorym + ( "gecici.txt" ) );

                      tzm = sty.ReadLine();

                      string tzm1, tzm2;
                      // Every line ends in "YYYY/MM/DD,HH:MM:00", so the month and year are
                      // taken from the end and the backup file is named "MM-YYYY".
                      tzm1 = tzm.Substring( tzm.Length - 14, 2 );
                      tzm2 = tzm.Substring( tzm.Length - 19, 4 );
                      num = tzm1 + "-" + tzm2;
                      sty.Close();



                      dosya2 = yedekyolum + ( num ) + ".txt";
                      string kb1 = ( num );
                      sayis = 0;
                      // sayis counts the lines already in this month's backup; when the file is
                      // absent the backup folder is created instead.
                      if( File.Exists( dosya2 ) ) {

                        StreamReader st = new StreamReader( dosya2 );
                        while( st.Peek() >= 0 ) {
                          st.ReadLine();
                          sayis++;
                        }
                        st.Close();
                      }
                      else {
                        if( !Directory.Exists( yedekyolum ) ) {
                          Directory.CreateDirectory( yedekyolum );
                        }
                      }

                      StreamReader sm = new StreamReader( directorym + ( "gecici.txt" ) );

                      // Each line goes to the backup file of its own month; when a line's
                      // month-year differs from the one before, writing moves to that month's
                      // file.
                      while( sm.Peek() >= 0 ) {

                        StreamWriter sw = File.AppendText( dosya2 );

                        string bir;

                        bir = sm.ReadLine();

                        tzm1 = bir.Substring( bir.Length - 14, 2 );
                        tzm2 = bir.Substring( bir.Length - 19, 4 );
                        num = tzm1 + "-" + tzm2;

                        if( num == kb1 ) {
                          sira = sayis + 1;
                          sayis++;
                          sw.WriteLine( bir );
                          sw.Close();
                        }
                        else {
                          sw.Close();
                          kb1 = ( num );
                          dosya2 = yedekyolum + ( num ) + ".txt";
                          sayis = 0;

                          sw = File.AppendText( dosya2 );
                          sira = sayis + 1;
                          sayis++;
                          sw.WriteLine( bir );
                          sw.Close();
                        }
                      }
                      sm.Close();


                      // Removing gecici.txt marks the records as filed; an exception in an earlier
                      // step leaves it in place.
                      File.Delete( directorym + ( "gecici.txt" ) );

                      // The connection is closed only while turb is 0; the next tick that uses
                      // this slot reconnects.
                      if( turb == 0 ) {
                        tcpClient[nbag].Close();
                      }

                      tamam = true;
                    }
                  }
                  else {
                    // With no usable records the command 8 frame is not sent; the file is just
                    // removed.
                    if( turb == 0 ) {
                      tcpClient[nbag].Close();
                    }
                    File.Delete( directorym + ( "gecici.txt" ) );
                    tamam = true;
                  }
                }
                else {
                  bitir = true;
                }
              }
            }
          }
        }
        else { // hatalı
          hatali = true;
        }
      }
      else { // hatalı
        // Unknown status: the connection is dropped and aynit 0 sends the next tick to the next
        // row.
        if( turb == 0 ) {
          tcpClient[nbag].Close();
        }

        tusaktif = 0;
        aynit = 0;
      }

      // Checksum, bounds or empty-block errors drop the connection and move on; the gathered data
      // is discarded by the next tick's reset.
      if( hatali ) {
        if( turb == 0 ) {
          tcpClient[nbag].Close();
        }

        aynit = 0;
        tusaktif = 0;
      }

      // Returning here without re-enabling the timer halts the whole run.
      if( bitir ) {
        if( turb == 0 ) { tcpClient[nbag].Close(); }
        aynit = 0;

        listBox2.Items.Add( "TERMİNAL ID " + terminalid + "Hata oluştu  geçici.txt kontrol ediniz..." );

        tusaktif = 0;

        return;
      }

      if( tamam ) {
        listBox2.Items.Add( "TERMİNAL ID " + terminalid + " data transferi tamamlandı..." );
      }
      // Re-armed for the next block, the next terminal, or the end-of-list check.
      timer1.Enabled = true;
    }

    /// <summary>
    /// Starts a run: both lists are cleared and nbag set to -1 with aynit 0, so the first tick
    /// begins at grid row 0. DoEvents lets the label repaint before the first tick.
    /// </summary>
    private void button1_Click_1( object sender, EventArgs e ) {
      if( progressBar1.Value == 4 ) {
        progressBar1.Value = 0;
      }
      progressBar1.Value = progressBar1.Value + 1;
      listBox1.Items.Clear();
      listBox2.Items.Clear();
      timer1.Enabled = true;
      label1.Text = "LÜTFEN BEKLEYİNİZ";

      aynit = 0;
      nbag = -1;
      Application.DoEvents();
    }

    private void button2_Click( object sender, EventArgs e ) {
      Application.Exit();
    }
  }
}
