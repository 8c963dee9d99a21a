/*
 * Runs one array operation chosen by ArrayCmdType: length, get, assign, remove or contains. The
 * constructor stores plans for destination, array, index and value. Each execute resolves those
 * plans against the executor, requires the array plan to yield an OArray, and writes the outcome
 * into the destination, whose expected type depends on the operation.
 */
using System;
using bridenex.olcus.core.Variables.Planners;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.commands
{
    /// <summary>
    /// Add to the array, extract from the array, get the length of the array
    /// </summary>
    public class CMDArray : Command
    {


        /// <summary>
        /// none is the default and makes execute throw; each other member selects one branch of
        /// execute.
        /// </summary>
        public enum ArrayCmdType
        {
            none,
            doExtract,
            doLen,
            doAssign,
            doRemove,
            doContains
        }

        private Plan dest = null;
        private Plan arr = null;
        private Plan idx = null;
        private Plan value = null;
        private ArrayCmdType cmdType = ArrayCmdType.none;


        /// <summary>
        /// Short form with no index or value plan, as the length operation needs.
        /// </summary>
        public CMDArray(Plan Destination,Plan array,ArrayCmdType cmd) : this (Destination,array,null,null,cmd)
        {
        }

        /*
         * Constructors for the varios operation types
         */

        public CMDArray(Plan destination,Plan array ,Plan idx ,Plan val,ArrayCmdType cmd)
        {
            this.dest = destination;
            this.arr = array;
            this.idx = idx;
            this.value = val;
            this.cmdType = cmd;
            // Only length, get and assign are given a command name here.
            if (cmdType == ArrayCmdType.doLen)
                this.name = "array.len";
            if (cmdType == ArrayCmdType.doExtract)
                this.name = "array.get";
            if (cmdType == ArrayCmdType.doAssign)
                this.name = "array.add";
        }

        /// <summary>
        /// Executes the arrray command in the exec
        /// </summary>
        /// <param name="exec"></param>
        public override void execute(bridenex.olcus.core.executer.Executor exec)
        {
            OVariable destVar = dest.retrieveVariable(exec);
            OVariable arrVar = arr.retrieveVariable(exec);
            // The check compares exact types, so a subclass of OArray is rejected too.
            if (!arrVar.GetType().Equals(typeof(OArray)))
            {
                throw new Exception("The array microcode will only work on variables of the type array");
            }
            OArray arrayArr = (OArray)arrVar;
            if (cmdType == ArrayCmdType.doLen)
            {
                // Counts keys, not a highest index: keys "0" and "5" give 2.
                OInteger biDest = (OInteger)destVar;
                biDest.set(arrayArr.get().Keys.Count);
            }
            else if (cmdType == ArrayCmdType.doAssign)
            {
                OString bsIdx = (OString)idx.retrieveVariable(exec, typeof(OString));
                OVariable bValue = value.retrieveVariable(exec);
                // The element keeps a copy of the value, not the caller's variable object.
                OVariable bCopy = (OVariable)OVariable.instanceClass(bValue.GetType());
                bCopy.set(bValue);
                arrayArr.set(bsIdx.get(), bCopy);

                // The destination also receives the assigned value, converted through OString.set.
                OString biDest = (OString)destVar;
                biDest.set(bValue);
            }
            else if (cmdType == ArrayCmdType.doExtract)
            {
                OString bsIdx = (OString)idx.retrieveVariable(exec, typeof(OString));
                // OArray.get hands back the element wrapped in a new OString, so destVar is set
                // from that string copy.
                destVar.set(arrayArr.get(bsIdx.get()));
            }
            else if (cmdType == ArrayCmdType.doRemove)
            {
                OString bsIdx = (OString)idx.retrieveVariable(exec, typeof(OString));
                Boolean response = arrayArr.removeFromArray(bsIdx.get());
                // Reports whether the key existed before removal; contains below reports whether
                // it exists now.
                OBoolean destBo = (OBoolean)destVar;
                destBo.set(response);
            }
            else if (cmdType == ArrayCmdType.doContains)
            {
                OString bsIdx = (OString)idx.retrieveVariable(exec, typeof(OString));
                Boolean response = arrayArr.contains(bsIdx.get());
                OBoolean destBo = (OBoolean)destVar;
                destBo.set(response);
            }
            else
                throw new Exception("Improperly initialized array command. Commandtype " + cmdType + " is invalid.");

        }

        
    }
}
