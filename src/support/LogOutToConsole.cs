namespace bridenex.support
{
   using System;

   public class LogOutToConsole : LogOutput
   {

      public LogOutToConsole()
      {
      }

      /** write String msg to the concrete output, only if lvl is not greater
      * than the log level, if called with lvl = 0 the output is forced
      */
      public override void output( int lvl, String msg)
      {
         // Levels above the parent's current level are dropped; a level equal to it is still
         // printed.
         if( lvl <= parent.getLogLevel() )
            Console.WriteLine( msg );
      } // method output

      public override void close()
      {
         // not needed in the standard console
      } // method close

   }
}
