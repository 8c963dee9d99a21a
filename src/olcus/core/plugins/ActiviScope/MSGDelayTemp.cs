/*
 * Delay message variant that reports type ID 1 in its ActDelay events.
 */
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    public class MSGDelayTemp : MSGDelay
    {
        public MSGDelayTemp(ActiviscopeBase evt, byte[] data)
            : base(evt, data)
        {
        }

        public override int getTypeID()
        {
            // Placed in ActDelay.type by MSGDelay.raiseEvent.
            return 1;
        }
    }
}
