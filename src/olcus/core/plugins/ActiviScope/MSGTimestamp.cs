using System;
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    /// <summary>
    /// a message that carries only a timestamp
    /// </summary>
    public class MSGTimestamp:ActiviscopeMessage
    {
        public MSGTimestamp(ActiviscopeBase evt, Byte[] data) : base(evt, data)
        { }

        /// <summary>
        /// is called when the event for time stamp should be raised
        /// </summary>
        public override void raiseEvent()
        {
            // Timestamp events carry only the common parameters set by prepareParam.
            ActTimeStamp player = new ActTimeStamp();
            prepareParam(player);
            
            parent.evtTimeStamp.raise(player);
        }
    }
}
