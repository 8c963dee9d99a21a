/*
 * Script command that adds or subtracts one, in place, on the variable its plan resolves to at
 * execution time. It uses a shared static OInteger(1) as the operand, and Mode.none is rejected
 * only when the command is executed.
 */
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.commands
{
    public class CMDIncDec : Command
    {
		public enum Mode { none, inc, dec };

		private Mode mode = Mode.none;
		private Plan dest = null;

		private static OInteger modInt = new OInteger( 1 );

		public CMDIncDec( Plan destination, Mode mode )
		{
			dest = destination;
			this.mode = mode;
			
			// Set commands name
			name = "" + mode;
		}	
	
		public override void execute( bridenex.olcus.core.executer.Executor exec )		
		{
			OVariable var = dest.retrieveVariable( exec );

			if( mode == Mode.inc )
			{
				var.add( modInt );
			}	
			else if( mode == Mode.dec )
			{
				var.sub( modInt );
			}	
			else
			  throw new System.Exception( "Invalid mode for " + mode + " command.");	

			
		}	
    }
}
