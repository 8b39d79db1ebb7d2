/*
 * Tests for Form1 that drive its window directly. Each test gets a fresh temporary folder as the
 * current directory and writes pt601tr.ini there: the record folder, the backup folder, then one
 * "address id" line per terminal. Tests start stub Terminals or Faulty listeners on loopback
 * addresses, click buttons, and pump the message loop until the form shows its result. Files, grid
 * rows and list messages are then checked. Every started listener is registered in stops so that
 * Dispose can shut it down before removing the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using ethdataaktar.stubs;
using Xunit;

namespace ethdataaktar.tests {
  public class Form1Tests : IDisposable {
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder.
    /// </summary>
    private readonly string folder = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) );
    private readonly List<Action> stops = new List<Action>();

    public Form1Tests() {
      Directory.CreateDirectory( Path.Combine( folder, "kayit" ) );
      Directory.CreateDirectory( Path.Combine( folder, "yedek" ) );
      // The form's relative paths resolve here, which is why the assertions can read hata.txt,
      // gecici.txt and pt601tr.ini through FilePath.
      Directory.SetCurrentDirectory( folder );
    }

    public void Dispose() {
      // Listeners are stopped first so their blocked AcceptTcpClient calls throw and the
      // background threads end; only then are the forms disposed and the folder deleted.
      stops.ForEach( stop => stop() );
      foreach( Form form in Application.OpenForms.Cast<Form>().ToList() ) {
        form.Dispose();
      }
      Directory.Delete( folder, true );
    }

    private string FilePath( string name ) {
      return Path.Combine( folder, name );
    }

    private Form1 Start( params string[] terminals ) {
      File.WriteAllLines( FilePath( "pt601tr.ini" ), new[] { FilePath( "kayit" ), FilePath( "yedek" ) }.Concat( terminals ) );
      Form1 form = new Form1();
      form.Show();
      return form;
    }

    private static void Pump( Func<bool> done ) {
      // Pump gives up silently after 30 seconds, so a condition that never becomes true only shows
      // up as a failing assertion. DoEvents lets the form's queued UI work run on the test thread.
      DateTime end = DateTime.Now.AddSeconds( 30 );
      while( !done() && DateTime.Now < end ) {
        Application.DoEvents();
        Thread.Sleep( 5 );
      }
    }

    private static ListBox.ObjectCollection Messages( Form1 form ) {
      return ( ( ListBox )form.Controls["listBox2"] ).Items;
    }

    private static void Download( Form1 form ) {
      ( ( Button )form.Controls["button1"] ).PerformClick();
      Pump( () => form.Controls["label1"].Text == "TRANSFER TAMAMLANDI..." );
    }

    private static byte[] Record( int day, int month, int minute, long card, byte b14 = 0 ) {
      // Record layout as the saved lines show it: day, month, year 26, hour 8, minute, then the
      // card in bytes 6–10, big-endian. Record(3,5,15,12345) is saved as
      // "…0000012345,…,2026/05/03,08:15:00".
      return new byte[] { ( byte )day, ( byte )month, 26, 8, ( byte )minute, 0,
        ( byte )( card >> 32 ), ( byte )( card >> 24 ), ( byte )( card >> 16 ), ( byte )( card >> 8 ), ( byte )card,
        0, 0, 0, b14, 0 };
    }

    private Terminal Terminal( string address, List<byte[]> records ) {
      Terminal terminal = new Terminal( IPAddress.Parse( address ), records );
      terminal.Start();
      stops.Add( terminal.Stop );
      return terminal;
    }

    /// <summary>
    /// A terminal that answers each request with reply(command), sent in two pieces, and keeps the
    /// commands it got. It takes one connection and resets it after the given number of answers.
    /// </summary>
    private List<byte> Faulty( string address, Func<byte, byte[]> reply, int answers = int.MaxValue ) {
      List<byte> commands = new List<byte>();
      // All terminals listen on port 9747, so each test uses different loopback addresses.
      TcpListener listener = new TcpListener( IPAddress.Parse( address ), 9747 );
      listener.Start();
      stops.Add( listener.Stop );
      new Thread( () => {
        try {
          using( TcpClient client = listener.AcceptTcpClient() ) {
            // The listener stops after one accept, so a reconnect attempt is refused.
            listener.Stop();
            // Linger with zero timeout turns the close into a reset rather than an orderly
            // shutdown.
            client.LingerState = new LingerOption( true, 0 );
            NetworkStream stream = client.GetStream();
            byte[] request = new byte[9];
            // The loop stops once `answers` commands have been recorded; with answers = 1 the
            // connection is reset right after the first reply.
            while( commands.Count < answers && stream.Read( request, 0, 9 ) == 9 ) {
              lock( commands ) { commands.Add( request[0] ); }
              byte[] answer = reply( request[0] );
              // The reply is split in half with a 50 ms gap, so the reader must keep reading until
              // it has the whole reply.
              stream.Write( answer, 0, answer.Length / 2 );
              Thread.Sleep( 50 );
              stream.Write( answer, answer.Length / 2, answer.Length - answer.Length / 2 );
            }
          }
        }
        catch( Exception ) { }
      } ) { IsBackground = true }.Start();
      return commands;
    }

    private static byte[] LastBlock( byte[] record, int checksum, int length ) {
      // 50 is the '2' last-block status and 64 the '@'. For one record, the correct trailer is the
      // record's byte sum and a length of 16.
      return new byte[] { 50 }.Concat( record ).Concat( new byte[] { 64, ( byte )checksum, ( byte )length } ).ToArray();
    }

    [Fact]
    public void Start_lists_the_terminals_and_clears_an_old_error_log() {
      File.WriteAllText( FilePath( "hata.txt" ), "eski" );
      Form1 form = Start( "127.0.0.1 1", "127.0.0.2 12" );

      DataGridView grid = ( DataGridView )form.Controls["dataGridView1"];
      Assert.Equal( new[] { "127.0.0.1", "1", "127.0.0.2", "12" },
        grid.Rows.Cast<DataGridViewRow>().Where( r => !r.IsNewRow ).SelectMany( r => new[] { r.Cells[0].Value, r.Cells[1].Value } ) );
      Assert.False( File.Exists( FilePath( "hata.txt" ) ) );
    }

    [Fact]
    public void Start_without_settings_logs_it_and_creates_them() {
      // Empty settings, as an earlier start creates them, count as none.
      File.WriteAllText( FilePath( "pt601tr.ini" ), "" );
      new Form1().Show();

      Assert.Equal( "pt601tr.ini dosyası bulunamadı", File.ReadAllText( FilePath( "hata.txt" ) ).Trim() );

      File.Delete( FilePath( "pt601tr.ini" ) );
      new Form1().Show();

      Assert.Equal( "pt601tr.ini dosyası bulunamadı", File.ReadAllText( FilePath( "hata.txt" ) ).Trim() );
      Assert.Equal( 0, new FileInfo( FilePath( "pt601tr.ini" ) ).Length );
    }

    [Fact]
    public void Start_after_an_interrupted_transfer_keeps_the_note_and_the_recovery_copy() {
      // The leftover gecici.txt must survive the start unchanged, and a note must be logged to
      // hata.txt.
      File.WriteAllText( FilePath( "gecici.txt" ), "000,0000012345,1,2026/05/03,08:15:00\n" );
      Start( "127.0.0.1 1" );

      Assert.Equal( "Transfger işlemi yarıda kesilmiş geçici.txt dosyasını kontrol ediniz...", File.ReadAllText( FilePath( "hata.txt" ) ).Trim() );
      Assert.Equal( "000,0000012345,1,2026/05/03,08:15:00\n", File.ReadAllText( FilePath( "gecici.txt" ) ) );
    }

    [Fact]
    public void Download_saves_every_terminal_by_month_and_clears_it() {
      // More than 11 blocks over May and June, a byte 14 unlike byte 12, and a byte 7 of 200.
      List<byte[]> many = new List<byte[]> { Record( 3, 5, 15, 12345, b14: 5 ), Record( 4, 5, 0, 3355443201 ) };
      // Records 0–199 fall in May and 200–399 in June. Four hundred records make 13 blocks of 32,
      // the last holding 384–399.
      for( int i = 2; i < 400; i++ ) {
        // Record 399 is day 1+399%28 = 8, June, minute 39, card 1399, which gives saved[399].
        many.Add( Record( 1 + i % 28, i < 200 ? 5 : 6, i % 60, 1000 + i ) );
      }
      Terminal first = Terminal( "127.0.0.11", many );
      Terminal second = Terminal( "127.0.0.12", new List<byte[]> { Record( 2, 6, 5, 2000 ) } );
      // Replies that come in pieces.
      byte[] record = Record( 5, 6, 30, 4000 );
      // Command 7 gets a correct one-record last block; any other command, namely the clear, is
      // answered with '1'.
      List<byte> third = Faulty( "127.0.0.13", c => c == 7 ? LastBlock( record, record.Sum( b => b ), 16 ) : new byte[] { 49 } );
      Form1 form = Start( "127.0.0.11 12", "127.0.0.12 2", "127.0.0.13 4", "127.0.0.14 3" );

      Download( form );

      string[] saved = File.ReadAllLines( FilePath( "kayit/datalar.txt" ) );
      // 400 + 1 + 1 lines. May has 200 records; June has 200 + 1 + 1 = 202.
      Assert.Equal( 402, saved.Length );
      Assert.Equal( "000,0000012345,12,2026/05/03,08:15:00", saved[0] );
      // 3355443201 is 200·2^24 + 1, so byte 6 is 0 and byte 7 is 200.
      Assert.Equal( "000,3355443201,12,2026/05/04,08:00:00", saved[1] );
      Assert.Equal( "000,0000001399,12,2026/06/08,08:39:00", saved[399] );
      Assert.Equal( "000,0000002000,2,2026/06/02,08:05:00", saved[400] );
      Assert.Equal( "000,0000004000,4,2026/06/05,08:30:00", saved[401] );
      Assert.Equal( new[] { "05-2026.txt:200", "06-2026.txt:202" },
        Directory.GetFiles( FilePath( "yedek" ) ).OrderBy( f => f ).Select( f => Path.GetFileName( f ) + ":" + File.ReadAllLines( f ).Length ) );
      Assert.Empty( first.Records );
      Assert.Empty( second.Records );
      // The pieced replies were accepted, because the clear command 8 followed the block request.
      Assert.Equal( new byte[] { 7, 8 }, third );
      Assert.False( File.Exists( FilePath( "gecici.txt" ) ) );
      Assert.Equal( new object[] { "TERMİNAL ID 12 data transferi tamamlandı...", "TERMİNAL ID 2 data transferi tamamlandı...",
        "TERMİNAL ID 4 data transferi tamamlandı...", "terminal ID 3 bağlantı kurulamıyor..." }, Messages( form ).Cast<object>() );
    }

    [Fact]
    public void Download_drops_a_terminal_whose_trailer_does_not_match_or_that_is_lost() {
      byte[] record = Record( 3, 5, 15, 12345 );
      int sum = record.Sum( b => b );
      // The byte sum is off by one.
      List<byte> badSum = Faulty( "127.0.0.21", c => LastBlock( record, sum + 1, 16 ) );
      // The length byte says 32 although only 16 record bytes were sent.
      List<byte> badLength = Faulty( "127.0.0.22", c => LastBlock( record, sum, 32 ) );
      // Lost after its first block, before the program asks for the next one.
      List<byte> lost = Faulty( "127.0.0.23", c => new byte[] { 49 }.Concat( Enumerable.Repeat( record, 32 ).SelectMany( r => r ) ).ToArray(), 1 );
      Form1 form = Start( "127.0.0.21 1", "127.0.0.22 2", "127.0.0.23 3" );

      Download( form );

      Assert.Equal( "TRANSFER TAMAMLANDI...", form.Controls["label1"].Text );
      // Each rejected terminal receives only command 7; no clear is sent. No file is written and
      // no message is listed, yet the label still reports completion.
      Assert.Equal( new byte[] { 7 }, badSum );
      Assert.Equal( new byte[] { 7 }, badLength );
      Assert.Equal( new byte[] { 7 }, lost );
      Assert.False( File.Exists( FilePath( "kayit/datalar.txt" ) ) );
      Assert.Empty( Messages( form ) );
    }

    [Fact]
    public void Download_keeps_the_recovery_copy_when_the_terminal_is_not_cleared() {
      byte[] record = Record( 3, 5, 15, 12345 );
      // The clear is answered with '0' instead of '1'.
      Faulty( "127.0.0.31", c => c == 7 ? LastBlock( record, record.Sum( b => b ), 16 ) : new byte[] { 48 } );
      Form1 form = Start( "127.0.0.31 1" );

      ( ( Button )form.Controls["button1"] ).PerformClick();
      // The label is not waited for here; the test waits until two messages are listed.
      Pump( () => Messages( form ).Count == 2 );

      Assert.Equal( "terminal ID 1 silmede hata oluştu geçici.txt kontrol ediniz...", Messages( form )[0] );
      Assert.Equal( "000,0000012345,1,2026/05/03,08:15:00", File.ReadAllText( FilePath( "gecici.txt" ) ).Trim() );
      Assert.False( File.Exists( FilePath( "kayit/datalar.txt" ) ) );
    }

    [Fact]
    public void Exit_button_ends_the_program() {
      Form1 form = Start( "127.0.0.1 1" );

      ( ( Button )form.Controls["button2"] ).PerformClick();

      // Clicking button2 disposes the form and leaves no open forms.
      Assert.True( form.IsDisposed );
      Assert.Empty( Application.OpenForms.Cast<Form>() );
    }
  }
}
