/*
 * Defines three script commands. A label does nothing when run and only carries its name. A goto
 * moves the executor's instruction pointer to the index of the named label. An assignment writes
 * the source plan's variable into the destination plan's variable. A goto with a constant target
 * resolves its label once in initialize; any other goto looks the label up by name on every run.
 */
using System;
using bridenex.olcus.core.executer;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.commands
{
	/// <summary>
	/// Description of CMDLabel.
	/// </summary>
	public class CMDLabel : Command
	{
		String lblName=null;
		public CMDLabel(String name)
		{
			this.name="label";
			this.lblName=name;
		}
		
		public override void execute (Executor exec)
		{
		}

		public String getlblName()
		{ return lblName;}
	}
	
	/// <summary>
	/// Description of CMDGoto.
	/// </summary>
	public class CMDGoto:Command
	{
		Plan target=null;
		int quickIDX=-1;
		public CMDGoto(Plan target)
		{
			this.target=target;
			name="goto";
		}
		public void initialize()
		{
			if (target is PlanConstant)
			{
				// A constant target does not depend on an executor, so its name is read with null
				// and looked up once. As a result, an unknown label fails here rather than at run
				// time.
				quickIDX=getIDXFromLabelName(getName(null));
				if (quickIDX==-1)
					throw new Exception("The target "+getName(null)+" for this goto command could not be found.");
			}
		}
		
		public String getName(Executor exec)
		{ 
			OString res=new OString();
			res.set(target.retrieveVariable(exec));
			return res.get();
		}
		
		public int getIDXFromLabelName(String name)
		{
			Label lbl=prog.getLabelByName(name);
			if (null!=lbl)
				return lbl.getInstructionPointerIndex();
			return -1;
		}
		
		public override void execute (Executor exec)
		{
			int target=quickIDX;
			if (target==-1)
			{
				target=getIDXFromLabelName(getName(exec));
			}
			if (target==-1)
				throw new Exception("Invalid label name "+getName(exec));
			exec.setInstructionPoint(target);
		}
		
		public override String getDesc(Executor exec)
		{
			// For a goto whose target is not constant, quickIDX stays -1, so the description reads
			// like ">#-1(name)".
			return ">#"+quickIDX+"("+target.getAsString(exec)+")";
		}
	}

	/// <summary>
	/// Description of CMDAssignment.
	/// </summary>
	public class CMDAssignment:Command
	{
		public Plan source=null;
		public Plan dest=null;
		
		public CMDAssignment(Plan source,Plan destination)
		{
			this.source=source;
			this.dest=destination;
			name="ass";
		}
		
		public override void execute (Executor exec)
		{
			OVariable srcData=source.retrieveVariable(exec);
			OVariable dstData=dest.retrieveVariable(exec);
			dstData.set(srcData);
		}
		
		public override String getDesc(Executor exec)
		{
			return dest.getAsString(exec)+" = "+source.getAsString(exec);
		}

	}


}
