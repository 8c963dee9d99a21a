using bridenex.olcus.plugins;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    public class MSGLight : ActiviscopeMessage
    {
        public MSGLight(ActiviscopeBase evt, byte[] data) : base(evt, data) { }

        public int getLight()
        {
            // Light value is two bytes, high byte at index 4 and low at index 5; e.g. 0x01,0x2C
            // gives 300.
            return data[5] + (data[4] << 8);
        }

        public override void raiseEvent()
        {
            ActLight lightEvt = new ActLight();
            prepareParam(lightEvt);
            lightEvt.lightvalue = new bridenex.olcus.core.variables.OInteger(getLight());
            // The script event is raised before the display is signalled; both read the same
            // value. The display is optional.
            parent.evtLight.raise(lightEvt);
            if (parent.disp != null) parent.disp.signalLight(getTimeStamp(), getLight());
        }
    }
}
