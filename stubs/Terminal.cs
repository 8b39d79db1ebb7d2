// Stand-in for the time-attendance terminal, which is a device: it listens on TCP port 9747 at
// the address it is given and answers the program's 9-byte requests
// [command, block, 0, 0, 0, 0, 0, checksum, 9] from records held in memory.
// Command 7 sends block `block` (32 records of 16 bytes), after a status byte '1' when more blocks
// follow or '2' for the last one; the last block ends with '@', the sum of all record bytes and
// their count, both mod 256. Command 8 clears the records and answers '1'.
// Start: terminal.exe address records-file [address records-file ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ethdataaktar.stubs {
  public class Terminal {
    public readonly List<byte[]> Records;
    private readonly TcpListener listener;

    public Terminal( IPAddress address, List<byte[]> records ) {
      Records = records;
      listener = new TcpListener( address, 9747 );
    }

    /// <summary>
    /// Reads one record a line: its 16 byte values in decimal.
    /// </summary>
    public static List<byte[]> Read( string file ) {
      return File.ReadAllLines( file ).Where( l => l.Trim() != "" )
        .Select( l => l.Split( new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries ).Select( byte.Parse ).ToArray() )
        .ToList();
    }

    public void Start() {
      listener.Start();
      new Thread( Serve ) { IsBackground = true }.Start();
    }

    public void Stop() {
      listener.Stop();
    }

    private void Serve() {
      while( true ) {
        TcpClient client;
        try {
          client = listener.AcceptTcpClient();
        }
        catch( SocketException ) {
          return;
        }
        using( client ) {
          try {
            NetworkStream stream = client.GetStream();
            byte[] request = new byte[9];
            while( ReadRequest( stream, request ) ) {
              byte[] reply = Answer( request );
              stream.Write( reply, 0, reply.Length );
            }
          }
          catch( IOException ) { }
        }
      }
    }

    private static bool ReadRequest( NetworkStream stream, byte[] request ) {
      int got = 0;
      while( got < request.Length ) {
        int n = stream.Read( request, got, request.Length - got );
        if( n == 0 ) {
          return false;
        }
        got += n;
      }
      return true;
    }

    private byte[] Answer( byte[] request ) {
      lock( Records ) {
        if( request[0] == 8 ) {
          Records.Clear();
          return new byte[] { ( byte )'1' };
        }
        int first = request[1] * 32;
        bool last = first + 32 >= Records.Count;
        List<byte> reply = new List<byte> { ( byte )( last ? '2' : '1' ) };
        foreach( byte[] record in Records.Skip( first ).Take( 32 ) ) {
          reply.AddRange( record );
        }
        if( last ) {
          reply.Add( ( byte )'@' );
          reply.Add( ( byte )Records.Sum( r => r.Sum( b => b ) ) );
          reply.Add( ( byte )( Records.Count * 16 ) );
        }
        return reply.ToArray();
      }
    }

    static void Main( string[] args ) {
      for( int i = 0; i + 1 < args.Length; i += 2 ) {
        new Terminal( IPAddress.Parse( args[i] ), Read( args[i + 1] ) ).Start();
        Console.WriteLine( "terminal " + args[i] + ": " + args[i + 1] );
      }
      Thread.Sleep( Timeout.Infinite );
    }
  }
}
