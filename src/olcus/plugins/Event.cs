/*
 * Describes a plugin event whose parameters are the public OVariable fields of an EventParams
 * subclass. Raising it calls the registered delegates and, once a code index is bound, runs the
 * code at that index in a new executor. The parent plugin must be set before setEventDelegate or
 * setCodeIDX is called, since both report the event to it as initialised. raise turns every
 * failure into a warning on the parent instead of throwing, and while the program is not running
 * it skips both the delegates and the code.
 */
using System;
using System.Collections.Generic;

using System.Reflection;

namespace bridenex.olcus.plugins
{
    public class Event
    {
		public delegate void EventDelegate( EventParams param );

		private string name = null;
		private int codeIDX = -1;
		private Plugin parent = null;
		private Type eventParamsType = null;
		
		private List<EventDelegate> delegateOverrides = new List<EventDelegate>();
		
		/// <summary>
		/// Three-state cache of the doEventWarnings setting: 0 means not yet read, 1 means on, 2
		/// means off.
		/// </summary>
		static private int doWarnings = 0;
	
		/// <summary>
		/// Validates at construction: the type must derive from EventParams, and every public field
		/// must be an OVariable type, otherwise an exception is thrown.
		/// </summary>
		public Event( string name, Type eventargs )
		{
			this.name = name;
			if( !typeof( EventParams ).IsAssignableFrom( eventargs ) ) 
				throw new Exception( "Invalid event parameter class. The Event's parameters need to be inherited from 'EventParams'." );

			FieldInfo[] parameters = eventargs.GetFields();
			for( int i=0; i<parameters.Length; i++ )
			{
				FieldInfo field = parameters[i];
				if( !typeof( bridenex.olcus.core.variables.OVariable ).IsAssignableFrom( field.FieldType ) )
                    throw new Exception( GetType().Name + " contains Field " + field.Name + " which is of an invalid type (" + field.FieldType.Name + "). Only OVariable types can be used." );
			}

			eventParamsType = eventargs;			
		}

		public List<Type> getParameterTypes()
		{
			List<Type> names = new List<Type>();

			FieldInfo[] parameters = eventParamsType.GetFields();
			for( int i=0; i<parameters.Length; i++ )
			{
				FieldInfo field = parameters[i];
				names.Add( field.FieldType );		
			}
			
			return names;
		}	

		public List<FieldInfo> getParameters()
		{
			List<FieldInfo> names = new List<FieldInfo>();

			FieldInfo[] parameters = eventParamsType.GetFields();
			for( int i=0; i<parameters.Length; i++ )
			{
				FieldInfo field = parameters[i];
				names.Add( field );			
			}
			
			return names;
		}	

		public Type getEventParameterType()
		{
			return eventParamsType;
		}

		/// <summary>
		/// The setting is read once, on the first call; later changes to the configuration are not
		/// picked up.
		/// </summary>
		static public bool isDoWarnings()
		{
			if( doWarnings == 0 )
			{
				if( support.Config.get().getValue( "doEventWarnings", "false" ).Equals( "true" ) )
					doWarnings = 1;
				else
					doWarnings = 2;
			}

			return (doWarnings==1);
		}

		/// <summary>
		/// Tells the parent plugin as setCodeIDX does, so that it starts raising the event.
		/// </summary>
		public void setEventDelegate( EventDelegate dele )
		{
			delegateOverrides.Add( dele );
			parent.eventWasInitialized( this );
		}

		public void clearEventDelegates()
		{
			delegateOverrides.Clear();
		}

		/// <summary>
		/// Checks a caller's type list against the declared field types with the same rule CMDSub
		/// applies to sub parameters.
		/// </summary>
		public bool checkExcpectedParameterTypes( List<Type> paramTypes )
		{
			bool isCompatible = bridenex.olcus.core.commands.CMDSub.checkExcpectedParameterTypes( getParameterTypes(), paramTypes );
			return isCompatible;
		}

		public void setParentPlugin( Plugin plg )
		{
			parent = plg;
		}

		public void setCodeIDX( int jumpTo )
		{
			codeIDX = jumpTo;
			parent.eventWasInitialized( this );
		}

		public string getName()
		{
			return name;
		}

		/// <summary>
		/// The type check is skipped for GenericEventParams events; otherwise the argument must be
		/// the declared type or a subclass of it. Delegates run first, in the order they were
		/// added, and then the bound code. The executor's environment is prepared with the
		/// parameters, and execution starts at codeIDX + 1. If preparation fails, the executor is
		/// stopped and run with -1, and the error reaches the parent only as a warning.
		/// </summary>
		public void raise( EventParams parameters )
		{
			try
			{
				// Verify Settings
				if( eventParamsType != typeof( GenericEventParams ) ) // Be lax about checking if it is a generic event paramater
				{
					if( !eventParamsType.IsAssignableFrom( parameters.GetType() ) ) 
						throw new Exception( "Event " + name + " cannot handle Parameters of the type " + parameters.GetType().Name + " allowed is only " + eventParamsType.Name );
				}

				// Assign EventArgs if no exceptions were thrown
				if( parent.getProgram().isRunning() )
				{
					parameters.setParent( this );

					// Overrides
					foreach( EventDelegate dele in delegateOverrides )
						dele( parameters );

					// Do code
					if( codeIDX != -1 )
					{
						bridenex.olcus.core.executer.Executor exec = parent.getProgram().getExecManager().createExecutor( "event " + name );
						bridenex.olcus.core.executer.SubLocalSpace store;

						try
						{
							store = bridenex.olcus.core.commands.CMDGosub.prepEnviroment( exec, codeIDX, parameters );
						}
						catch( Exception e )
						{
							exec.stop();
							exec.execute( -1 );				
							throw new Exception( "Event Parameters Preparation: " + e.Message );
						}

						exec.execute( codeIDX + 1 );					
					}
					else if( isDoWarnings() ) parent.doWarning( "Event " + name + " was not raised because no sub routine was assigned" );
				}
			}
			catch( Exception e )
			{
				parent.doWarning( "Event " + name + " could not be raised because of an Exception: " + e.Message );
			} 				
		}

		/// <summary>
		/// True only once a code index is bound; registered delegates alone do not count.
		/// </summary>
		public bool isInitialized()
		{
			return !(this.codeIDX == -1);
		}

		public Plugin getParentPlugin()
		{
			return parent;
		}
	}
}
