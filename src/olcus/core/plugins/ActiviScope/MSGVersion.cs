/*
 * Version message decoding a device type and a two-part version from its first three payload
 * bytes; raising it does nothing.
 */
using System;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    /// <summary>
    /// Message carrying the device type and version.
    /// </summary>
    public class MSGVersion : ActiviscopeMessage
    {
        public MSGVersion(ActiviscopeBase evt, byte[] data)
            : base(evt, data)
        {

        }
        public override void raiseEvent()
        {

        }



        public String getVersion()
        {
            // For data {2, 1, 5} this gives "DevType2Version 1.5".
            return "DevType" + data[0] + "Version " + data[1] + "." + data[2];
        }
    }
}
