/*
 * Reads a 16-bit delay from message bytes 5 and 6 and raises an ActDelay event that carries that
 * delay and a type ID chosen by each subclass.
 */
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    public abstract class MSGDelay : ActiviscopeMessage
    {
        public MSGDelay(ActiviscopeBase evt, byte[] data)
            : base(evt, data)
        {
        }

        public int getDelay()
        {
            // Little-endian: for data[5]=0x10 and data[6]=0x02 the delay is 16 + 512 = 528, so the
            // range is 0 to 65535. The data must hold at least 7 bytes.
            return data[5] + ((data[6] << 8));
        }

        public abstract int getTypeID();

        public override void raiseEvent()
        {
            ActDelay d = new ActDelay();
            prepareParam(d);
            d.type = new OInteger(getTypeID());
            d.miliseconds = new OInteger(getDelay());
            parent.evtDelay.raise(d);
        }
    }
}
