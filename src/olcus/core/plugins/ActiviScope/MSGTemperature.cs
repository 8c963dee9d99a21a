/*
 * Handles a temperature message from the ActiviScope device. It reads a 16-bit big-endian value
 * from bytes 4 and 5 of the payload. It then raises the plugin's temperature event with that value
 * and the common timestamp, and passes both to the display when one is attached.
 */
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    public class MSGTemperature : ActiviscopeMessage
    {
        public MSGTemperature(ActiviscopeBase evt, byte[] data)
            : base(evt, data)
        {
        }

        /// <summary>
        /// retrieves the temperature
        /// </summary>
        /// <returns>temperature</returns>
        public int getTemp()
        {
            // Big-endian: data[4]=0x01 and data[5]=0x2C give 256+44=300. The payload needs at
            // least six bytes.
            return (data[5]+(data[4]<<8));
        }

        /// <summary>
        /// is called when the temperature should be raised
        /// </summary>
        public override void raiseEvent()
        {
            ActTemp player = new ActTemp();
            prepareParam(player);

            player.tempvalue=new bridenex.olcus.core.variables.OInteger(getTemp());
            parent.evtTemp.raise(player);
            // The display is optional; the event is raised either way.
            if (parent.disp != null) parent.disp.signalTemp(getTimeStamp(), getTemp());
        }
    }
}
