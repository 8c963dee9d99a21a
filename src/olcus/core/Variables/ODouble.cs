/*
 * A double-valued script variable: assignment from an exact ODouble or OFloat copies the raw
 * value, and every other source type is left to the inherited OFloat conversion.
 */
using System;
using System.ComponentModel;

namespace bridenex.olcus.core.variables
{
	[TypeConverter( typeof( System.ComponentModel.ODoubleTypeConverter ) )]
    public class ODouble : OFloat
    {
			
		public ODouble() : base() 
		{
		}

		public ODouble( double init ) : base()
		{
			data = init;		
		}

		public override void set( OVariable source )
		{
			Type sourceType = source.GetType();		
		
			if( typeof( ODouble ).Equals( sourceType ) )
			{
				ODouble odata = (ODouble) source;
				set( odata.get() );
			} 
			else if( typeof( OFloat ).Equals( sourceType ) )
			{
				OFloat odata = (OFloat) source;
				set( odata.get() );
			}
			else 
				base.set( source );		
		}
		
	}
}
