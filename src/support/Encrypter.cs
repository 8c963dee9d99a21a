namespace bridenex.support
{
   using System;
   using System.Text;

   public class Encrypter
   {
      /** Number of available keys */
      private const int maxKeysets = 64;

      /** Buffer that holds all pregenerated keys */
      private object[] cryptBuffer = null;

      /** Random number generator to pick a key */
      private static Random rnd = null;

      private static Encrypter globalHook = null;

      /** Constructor reserves space for keys and fills up the array with keys on demand      */
      public Encrypter()
      {
         rnd = new Random();
         cryptBuffer = new object[ maxKeysets ];
         globalHook = this;
      } // Encrypter

      public static Encrypter get()
      {
         if( globalHook == null )
            new Encrypter();
         return globalHook;
      } // get

      /** creates a specific key by the offset idx */
      private byte[] createKey( int idx )
      {
         byte[] key = new byte[ 128 ];

         for( int ii = 0; ii < 128; ii++ )
         {
            if( ii % 1 == 0 )
               key[ ii ] = (byte) ( ii * idx * 1337 % 255 );
            else
               key[ ii ] = (byte) ( ii * idx * 4217 % 255 );

            if( key[ ii ] == 0 || key[ ii ] == 255 )
               key[ ii ] =( byte ) ( 42 + ii );
         }
         for( int ii = 0; ii < 127; ii++ )
         {
            if( key[ ii ] == key[ ii + 1 ] )
               key[ ii ] = (byte) ( key[ ii + 1 ] * idx * 4316 % 255 );
         }
         return key;
      } // createKey

      /** gets the key from offset idx, if idx not set creates on the fly */
      private byte[] getKey( int idx )
      {
         if( cryptBuffer[ idx ] == null )
            cryptBuffer[ idx ] = createKey( idx );

         return ( byte[] ) cryptBuffer[ idx ];
      } // getKey

      /** encrypt, target is String to encrypt */
      public string encrypt( string target )
      {
         // zufaelligen Schluessel auswaehlen
         int keyidx = rnd.Next( maxKeysets );
         byte[] encdata = new byte[ target.Length + 1 ];
         encdata[ 0 ] = (byte) keyidx;
         byte[] key = getKey( keyidx );

         // die interne Position im  Schluessel
         int offset = keyidx % 42;
         for( int ii = 0; ii < target.Length; ii++ )
         {
            encdata[ 1 + ii ] = (byte) ( target[ ii ] ^ key[ offset ] );
            offset++;
            if( offset > 127 )
               offset = 0;
         }
         // anders darf ich den Ausgabecharset hier nicht einstellen
         return Convert.ToBase64String( encdata, 0, encdata.Length );
      } // encrypt

      /** decrypt an encrypted String, target is String encoded with encryt */
      public string decrypt( string target )
      {
         byte[] decdata = Convert.FromBase64String( target );
         int keyidx = decdata[ 0 ];
         byte[] key = getKey( keyidx );
         StringBuilder sb = new StringBuilder( decdata.Length - 1 );
         int offset = keyidx % 42;
         for( int ii = 1; ii < decdata.Length; ii++ )
         {
            sb.Append( (char) ( decdata[ ii ] ^ key[ offset ] )  );
            offset++;
            if( offset > 127 )
               offset = 0;
         }
         return sb.ToString();
      } // decrypt

   } // Encrypter
} // bridenex.support
