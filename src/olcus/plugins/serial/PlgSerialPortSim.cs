/*
 * Serial plugin backed by a simulated port. The constructor registers the port as the serial root,
 * and create attaches a display dialog to it before the base setup runs. Both stop and destroy
 * close the port. Only destroy closes the dialog, and destroy does not call the base destroy.
 */
using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins.serial
{
    public class PlgSerialPortSim : SerialPortCommonWrapper
    {
        serialtools.SerialPortSim mySerialPort = null;
        IPrxDlgSimSerialPort myDisplay = null;
        
        public PlgSerialPortSim() {
            mySerialPort = new serialtools.SerialPortSim();
            setSerialRoot(mySerialPort);
        }

        public override void create() {
            myDisplay = new IPrxDlgSimSerialPort( DlgSimSerialPort.create(this));
            mySerialPort.setDisplay(myDisplay);
            // The dialog is shown before base.create runs.
            myDisplay.doShow();
            base.create();
        }
        public override void stop() {
            base.stop();close();
        }

        public override void destroy() {
            // The dialog exists only after create, so destroy can run safely without it.
            if (myDisplay != null)
                myDisplay.doClose();
            close();
        }//Notice no return plan can be returned from here

        public override OVoid open() {
            mySerialPort.open();
            return OVoid.getVoid();
        }
        public override OVoid close() {
            mySerialPort.close();
            return OVoid.getVoid();
        }

    }
}
