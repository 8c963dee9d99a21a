/*
 * Three EventParams subclasses each carry one public payload field, left null until set: received
 * text, a raw OArray, or a single line.
 */
using bridenex.olcus.core.variables;
using bridenex.olcus.decoupler;

namespace bridenex.olcus.plugins
{
	public class GetDataArgs:EventParams
	{
		public OString data=null;
		
		public GetDataArgs()
		{
		}
	}

	public class GetRawArgs:EventParams
	{
		public OArray data=null;
		
		public GetRawArgs()
		{
		}
	}


	public class GetLineArgs:EventParams
	{
		public OString line=null;
		
		public GetLineArgs()
		{
		}
	}

	
}
