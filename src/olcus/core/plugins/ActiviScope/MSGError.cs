/*
 * Decodes an error message in which data byte 4 is a system state and byte 5 an error code,
 * turning both into readable text. raiseEvent sends that text through the parent's error event.
 */
using System;
using System.Text;
using bridenex.olcus.plugins;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    public class MSGError:ActiviscopeMessage
    {
        public String msg=null;
        public MSGError(ActiviscopeBase evt, Byte[] data)
            : base(evt, data)
        {
            // With null data msg stays null, and raiseEvent then reports "Unknown error".
            // Otherwise data needs at least six bytes.
            if (data == null)
                return;
            Byte sysState = data[4];
            Byte errcode = data[5];
            StringBuilder sb = new StringBuilder();
            sb.Append("Systemstate["+sysState+"]");
            // Bytes 2 and 3 give "Systemstate[2]sampling ErrorCode[3]precondition failed".
            switch (sysState)
            {
                case 0: sb.Append("initializing"); break;
                case 1: sb.Append("idle"); break;
                case 2: sb.Append("sampling"); break;
                default: sb.Append("unkown"); break;
            }
            sb.Append(" ErrorCode["+errcode+"]");
            // Codes above 3 show only the bracketed number.
            switch (errcode)
            {
                case 0: sb.Append("no error"); break;
                case 1: sb.Append("wrong format"); break;
                case 2: sb.Append("not sampling"); break;
                case 3: sb.Append("precondition failed"); break;
            }

            msg = sb.ToString();
            
        }

        public override void raiseEvent()
        {
            ActError evtParms = new ActError();
            prepareParam(evtParms);
            if(msg==null)
                evtParms.message = new OString("Unknown error");
            else
                evtParms.message = new OString(msg);

            parent.evtError.raise(evtParms);
        }
    }
}
