/*
 * Stands for the script's void value: getVoid creates one shared instance on first use, which
 * reports isVoid as true and prints as "void".
 */
using System;

namespace bridenex.olcus.core.variables
{
    public class OVoid : OVariable
    {
        private static OVoid globVoid = null;

        public OVoid():base(){
            
        }

        public static OVoid getVoid()
        {
            if (globVoid == null) globVoid = new OVoid();
            return globVoid;
        }

        public override bool isVoid()
        {
            return true;
        }

        public override String getValueAsString()
        {
            return "void";
        }
    }
}
