/*
 * Script command that writes the logical negation of its operand into the destination, which must
 * resolve to an OBoolean or the cast throws. A non-boolean operand is first converted into a new
 * OBoolean through set, so the operand variable itself is left unchanged.
 */
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.commands
{
    public class CMDNot : Command
    {
		private Plan dest = null;
		private Plan o1 = null;

		public CMDNot( Plan destination, Plan o1 )
		{
			dest = destination;
			this.o1 = o1;
			
			// Set commands name
			name = "not";
		}	
	
		public override void execute( bridenex.olcus.core.executer.Executor exec )		
		{
			OBoolean nowTrue = (OBoolean)dest.retrieveVariable( exec );
			OVariable tmpVar = o1.retrieveVariable( exec );
			
			// Saftey
			if( !tmpVar.GetType().Equals( typeof( OBoolean ) ) )
			{
				OVariable srcVar = tmpVar;
				
				// Retreive WORKING variable from PLAN
				tmpVar = (OVariable)OVariable.instanceClass( typeof( OBoolean ) );
				tmpVar.set( srcVar );			
			}

			OBoolean src = (OBoolean) tmpVar;

			// Perform Working
			nowTrue.set( !src.get() );
			
		}	
    }
}
