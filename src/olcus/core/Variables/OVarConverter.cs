/*
 * Caches, for each registered variable type, which types it can be assigned to and its numeric
 * strength, then uses these tables to answer compatibility queries, choose the stronger of two
 * types and convert values. Both tables are built by trial: dummy instances are created through
 * PluginManager and an assignment is attempted, so they reflect what each type's set accepts. One
 * lazily created instance is shared through get(). refresh() reloads the type list first because
 * both mapping steps iterate over it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.pluginmanager;

namespace bridenex.olcus.core.variables
{
	internal class OVarConverter
	{
		public Hashtable getCompatabilityList()
		{
			return variableCompatability;
		}

		private List<Type> variableList = null;
		private Hashtable variableCompatability = null;
		private Hashtable variableStrength = null;

		public OVarConverter()
		{
			refresh();
		}

		public void refresh()
		{
			getVariableList();
			mapCompatability();
			mapStrength();			
		}

		private static OVarConverter hook = null;

		public static OVarConverter get()
		{
			if( null == hook ) hook = new OVarConverter();
			return hook;	
		}

		private void getVariableList()
		{
			variableList = PluginManager.get().getVariableTypes();			
		}

		/// <summary>
		/// Strength is whatever strenght() returns on a freshly instanced variable. Hashtable.Add
		/// throws if the same type appears twice in the list.
		/// </summary>
		private void mapStrength()
		{
			variableStrength = new Hashtable();
			
			foreach( Type var in variableList )
			{
				OVariable inst = (OVariable) PluginManager.get().instanceClass( var );
				variableStrength.Add( var, inst.strenght() );	
			}		
		}
		
		/// <summary>
		/// For every ordered pair of types, including a type paired with itself, records true only
		/// if dst.set(src) finished without an exception. OString sources are replaced with
		/// parsable text, "true" for an OBoolean target and "0" for any other, so string
		/// conversions are tested with a real value.
		/// </summary>
		private void mapCompatability()
		{
			variableCompatability = new Hashtable();

			foreach( Type srcVar in variableList )
			{
				Hashtable list = new Hashtable();

				foreach( Type dstVar in variableList )
				{
					bool canConvert = false;

					try
					{
						// Create Dummy instances
						OVariable src = (OVariable) PluginManager.get().instanceClass( srcVar );
						if( src.GetType().Equals( typeof( OString ) ) )
						{
							if( dstVar.Equals( typeof( OBoolean ) ) ) 
								src = new OString( "true" );
							else
								src = new OString( "0" );
						}
						OVariable dst = (OVariable) PluginManager.get().instanceClass( dstVar );
				
						// Try to assign
						dst.set( src );
						canConvert = true;
					}
					catch( Exception ) 
					{
					}

					// Add result
					list.Add( dstVar, canConvert );								
				}

				// Add result
                variableCompatability.Add( srcVar, list );			
			}		
		}
		
		
		public bool isCompatible( OVariable srcVar, OVariable dstVar )
		{
			return isCompatible( srcVar.GetType(), dstVar.GetType() );
		}

		public bool isCompatible( Plan srcVar, Plan dstVar )
		{
			return isCompatible( srcVar.getVarType(), dstVar.getVarType() );
		}

		/// <summary>
		/// A source or destination type missing from the table answers false instead of throwing.
		/// </summary>
		public bool isCompatible( Type srcVar, Type dstVar )
		{
			Hashtable list = (Hashtable) variableCompatability[srcVar];
		
			// check just to make sure
			if( null == list ) return false;
			if( null == list[dstVar] ) return false;

			// Return answer
			return (bool)list[dstVar];
		}

		public int getStrength( Type varA )
		{
			if( variableStrength[varA] == null ) throw new Exception("Unknown variable type '" + varA.Name + "'" );
			return (int) variableStrength[varA];
		}
	
		public Type determineStrongerType( OVariable A, OVariable B )
		{
			return determineStrongerType( A.GetType(), B.GetType() );
		}

		public Type determineStrongerType( Plan A, Plan B )
		{
			return determineStrongerType( A.getVarType(), B.getVarType() );
		}

		/// <summary>
		/// Returns null when neither direction converts; otherwise the higher strength wins. On
		/// equal strength, the target of a working conversion is preferred. For example, if A
		/// converts to B, B is returned; if only B converts to A, A is returned. getStrength throws
		/// for a type absent from the strength table.
		/// </summary>
		public Type determineStrongerType( Type varA, Type varB )
		{
			if( !( isCompatible( varA, varB ) || isCompatible( varB, varA ) ) )
				return null;
			
			int strA = getStrength( varA );		
			int strB = getStrength( varB );
		
			if( strA > strB ) return varA;
			if( strA < strB ) return varB;
		
			if( isCompatible( varA, varB ) )
				return varB;
			else if( isCompatible( varB, varA ) )
				return varA;
		
			return null;
		}
		

		public void throwIncompatibleTypeException( Type varA, Type varB )
		{
			throw new Exception( "Incompatible variable types '" + varA.Name + "' and '" + varB.Name + "'" );
		}

		private void incompException( OVariable var, string op, string extra )
		{
			throw new Exception( "Variables " + GetType().Name + " and " + var.GetType().Name + " are incompatible for an " + extra + " operation." );
		}

		/// <summary>
		/// When the type already matches, the same object is returned, not a copy. Otherwise a new
		/// target instance is filled through set, which throws for an unsupported conversion.
		/// </summary>
		public OVariable convert( OVariable varA, Type target )
		{
			if( varA.GetType() == target )
				return varA;	
			
			OVariable convVar = (OVariable)PluginManager.get().instanceClass( target );
			convVar.set( varA );
			
			return convVar;
		}
		
	} // class
} // namespace bridenex.olcus.core.variables
