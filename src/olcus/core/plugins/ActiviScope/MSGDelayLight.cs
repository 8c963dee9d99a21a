/*
 * Delay message variant that reports type ID 2 in its ActDelay events.
 */
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    public class MSGDelayLight : MSGDelay
    {
        public MSGDelayLight(ActiviscopeBase evt, byte[] data)
            : base(evt, data)
        {
        }

        public override int getTypeID()
        {
            // Placed in ActDelay.type by MSGDelay.raiseEvent.
            return 2;
        }
    }
}
