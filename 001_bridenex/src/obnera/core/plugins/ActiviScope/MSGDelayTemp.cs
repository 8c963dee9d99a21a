using bridenex.obnera.core.events;
using bridenex.obnera.core.variables;
using bridenex.obnera.plugins;
using bridenex.obnera.core.variables.tuple;
using bridenex.obnera.core.plugins.base_;

namespace bridenex.obnera.core.plugins.ActiviScope
{
    /// <summary>
    /// Delay message reported with type id 1.
    /// </summary>
    public class MSGDelayTemp : MSGDelay
    {
        public MSGDelayTemp(ActiviscopeBase evt, byte[] data)
            : base(evt, data)
        {
        }

        /// <summary>
        /// Type id written into the raised delay event.
        /// </summary>
        public override int getTypeID()
        {
            return 1;
        }
    }
}
