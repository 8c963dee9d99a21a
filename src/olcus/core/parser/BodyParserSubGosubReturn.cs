/*
 * Parser plugin for sub, gosub, return and new lines, and for names local to the sub being parsed.
 * doSub checks the previous command, turns the sub's parameters into sub-local plans, registers
 * the CMDSub and stores it in lastSub. new adds further locals to lastSub. return finds the
 * nearest earlier CMDSub, emits CMDReturn and clears the local aliases. subLocalAlias is the
 * shared scope: it is reset when a sub starts and when a return is parsed, so locals resolve only
 * for lines between those two points.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using bridenex.support;

using bridenex.olcus.core;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.executer;

using bridenex.olcus.core.Variables;
using bridenex.olcus.core.Variables.Planners;


using bridenex.olcus.core.pluginmanager;

using bridenex.olcus.core.variables;
using System.Reflection;

namespace bridenex.olcus.core.parser
{
    public class BodyParserSubGosubReturn : BodyParserPlugin
    {
		public Dictionary< string, Plan > subLocalAlias = new Dictionary<string,Plan>(); 
		public CMDSub lastSub = null;
		
		public override void init()
		{
		
		}

        /// <summary>
        /// Keywords are matched case-insensitively as prefixes of the line, and a line matching
        /// none of them yields null.
        /// </summary>
        public override Plan parse(string line)
        {
			Plan ret = null;
		
			// A local's name is tried first, so one beginning with sub, gosub, return or new
			// still resolves.
			ret = checkForSubLocalVariable( line );
			if( ret != null ) return ret;

			// Check for Sub      
			string lineLower = line.ToLower();			
			
			if( lineLower.StartsWith( "sub" ) )
			{
				ret = doSub( line );			
			}
			else if( lineLower.StartsWith( "gosub" ) )
			{
				ret = doGosub( line );			
			}
			else if( lineLower.StartsWith( "return" ) )
			{
				ret = doReturn( line );
			}   
			else if( lineLower.StartsWith( "new" ) )
			{
				ret = doNew( line );			
			}

			return ret;      
        }
		
		/// <summary>
		/// Names are trimmed and lower-cased, as createSubLocalVar stores them, so 'Count ' and
		/// 'count' find the same alias.
		/// </summary>
		public Plan checkForSubLocalVariable( string line )
		{
			string name = line.Trim().ToLower();		

			if( subLocalAlias.ContainsKey( name ) ) 
			{

				return subLocalAlias[name];
			}
			

			return null;		
		}

		/// <summary>
		/// Expects exactly one colon outside quotes, separating the name from the type text; the
		/// type text is mapped by ParseSectionGlobal.determineVarType. A name that is already
		/// registered makes Dictionary.Add throw.
		/// </summary>
		public Plan createSubLocalVar( CMDSub subcmd, string line )
		{
			string s = line.Trim();
			ArrayList array  = Tools.tokenizeWithQuotes( s, ':' );
			
			if( array.Count != 2 ) 
				throw new Exception( "Invalid parameter '" + s + "'" );

			string paramName = ((string)array[0]).Trim().ToLower();	
			Type paramType = ParseSectionGlobal.determineVarType( (string)array[1] );

			if( paramType == null )
				throw new Exception( "Invalid variable type '" + s + "'" );
				
			Plan plan = new PlanSubLocal( prog, subcmd, paramName, paramType );
			subLocalAlias.Add( paramName.Trim().ToLower(), plan );
			
			return plan;
		}
		
		/// <summary>
		/// Subs must sit at top level: when more than one command already exists, the last one must
		/// be a CMDEnd or CMDReturn or a subclass of either. The first parameter is the sub's name,
		/// lower-cased and unquoted, and each remaining parameter is a name:type declaration. All
		/// parameter locals are created before subInitDone is called.
		/// </summary>
		public Plan doSub( string line )
		{
			// Exceptions
			if( !pars.checkBraceEnd( line ) ) return null;
		
			// Peek previous preceded with a return or end
			if( prog.getCode().Count > 1 )
			{			
				Type cmdType = prog.getLastCommand().GetType();
				if( !(typeof( CMDEnd ).IsAssignableFrom( cmdType ) || typeof( CMDReturn ).IsAssignableFrom( cmdType )) )
					throw new Exception( "No preceding End command found. Subs may not be specified inside of another sub or programbody." );
			}
				
			// Parse name and encode
			subLocalAlias = new Dictionary<string,Plan>();
			
			Type retType = typeof( OVoid );
				
			ArrayList subparams = Parser.extractParamsArray( Parser.extractParams(line) );
			if( subparams.Count < 1 ) 
				throw new Exception( "The sub needs at least a name. (insufficient parameters)" );	

			// Resolve sub name
			string subName = ((string)subparams[0]).Trim().ToLower();			
			CMDSub subcmd = new CMDSub( Tools.unquote( subName ) );
			
			// Resolve arg names
			for( int i=1; i<subparams.Count; i++ )
			{
				String arg = (string) subparams[i];
				Plan plan = createSubLocalVar( subcmd, arg );			
			}
			
			subcmd.subInitDone(); // Freeze sublocal variable list
			
			// Register
			prog.addCommand( line, subcmd );			
			prog.registerSub( subcmd );
			lastSub = subcmd;
			
			return Plan.getVoid();
		}
		
		/// <summary>
		/// Scans backwards from the last command for the nearest command whose exact type is
		/// CMDSub. Arguments are parsed only when an unquoted '(' is present, and at most one value
		/// is accepted; with none, the void plan is returned.
		/// </summary>
		public Plan doReturn( string line )
		{
			// Exceptions
			if( !pars.checkBraceEnd( line ) ) return null;
			
			// Locate sub	
			int scanIDX = prog.getCode().Count-1;
			CMDSub subStart = null;

			while( scanIDX > -1 && subStart == null )
			{
				if( prog.getCode()[scanIDX].GetType().Equals( typeof( CMDSub ) ) )
				{
					subStart = (CMDSub)prog.getCode()[scanIDX];			
				}
				
				scanIDX--;
			}

			if( scanIDX < 0 )
				throw new Exception( "No preceding SUB command could be found for this return statement." );
			
			// Parse arguments			
			List<Plan> retparams = null;
			if( Tools.indexWithQuotes( line, 0, "(") != -1 )
					retparams = bodypars.parseParameters( Parser.extractParams(line) );
			else	retparams = new List<Plan>();

			// Arguments
			if( retparams.Count > 1 )
				throw new Exception( "Invalid number of parameters for return (only one allowed)" );
				
			Plan value = Plan.getVoid();
			if( retparams.Count == 1 )
				value = retparams[0];
			
			prog.addCommand( line, new CMDReturn( value ) );
			// Once the return is emitted, later lines can no longer resolve this sub's locals.
			subLocalAlias = new Dictionary<string, Plan>();
			
			return Plan.getVoid();
		}
		
		/// <summary>
		/// The sub name is resolved as a label plan, and each argument is parsed as a full
		/// expression through pars.parseLine. The temporary OString plan receives the sub's
		/// returned value and is what the gosub expression evaluates to.
		/// </summary>
		public Plan doGosub( string line )
		{			
			// Exceptions
			if( !pars.checkBraceEnd( line ) ) return null;
			
			// Prepare return value			
			Plan retValue = new PlanTemp( prog, typeof( OString ) );

			// Parse args
			ArrayList subparams = Parser.extractParamsArray( Parser.extractParams(line) );
			if( subparams.Count < 1 ) 
				throw new Exception( "No parameters found. We need at least a name for the gosub command." );	
			
			// Resolve name	
			string subName = ((string)subparams[0]).Trim().ToLower();
			Plan subPlan = BodyParserCoreFunctions.parseLabel( pars, subName );
			
			// Resolve arguments
			List<Plan> args = new List<Plan>();
			for( int i=1; i<subparams.Count; i++ )
			{
				args.Add( pars.parseLine( (string)subparams[i] ) ) ;
			}
			
			// Create command
			CMDGosub gosubcmd = new CMDGosub( subPlan, args );
			gosubcmd.setRetValue( retValue );
			prog.addCommand( line, gosubcmd );			

			return retValue;
		}
		
		/// <summary>
		/// The new local is attached to lastSub, the sub most recently parsed by doSub.
		/// </summary>
		public Plan doNew( string line )
		{
			// Exceptions
			if( !pars.checkBraceEnd( line ) ) return null;
			
			// Parse args
			string body = Parser.extractParams(line);
			
			// Create variable
			Plan plan = createSubLocalVar( lastSub, body );
		
			return plan;
		}
    }
}
