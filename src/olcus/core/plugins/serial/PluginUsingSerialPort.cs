/*
 * Base for plugins that use a serial bus plugin: setComDriver stores the driver and registers
 * receiveLine as its line callback, which subclasses override to handle incoming lines.
 */
using System;
using bridenex.olcus.plugins.serial;
using bridenex.olcus.core.variables;
namespace bridenex.olcus.core.plugins.serial
{
    public abstract class PluginUsingSerialPort:bridenex.olcus.plugins.Plugin
    {
        protected SerialPortCommonWrapper myCom = null;
       
        public OVoid setComDriver(OPlugin comDriver)
        {
            // The type check throws before myCom or the callback is changed.
            if (!typeof(SerialPortCommonWrapper).IsAssignableFrom(comDriver.get().GetType()))
                throw new Exception("Please provide only plugins of the type Serial Bus to this method.");
            
            myCom = comDriver.get()as SerialPortCommonWrapper;
            myCom.getSerialRoot().setRecvLineDelegate(new bridenex.olcus.serialtools.SerialRoot.SerialReceiveLine(receiveLine));
          
            return OVoid.getVoid();
        }
        public virtual void receiveLine(string msg)
        {
        }
    }
}
