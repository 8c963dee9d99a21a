/*
 * Holds the serial settings a script can set (baud, stop bits, data bits, parity, handshake and
 * port name) and applies them to a serialtools SerialPort only when open is called. The stop bits,
 * parity and handshake setters reject unknown values with an exception, while the other setters
 * store any value. PlgSerialPort creates its port in the constructor, registers it through
 * setSerialRoot, and closes it on close, stop and destroy.
 */
using System;

using bridenex.olcus.core.variables;
using bridenex.olcus.serialtools;
using System.Windows.Forms;
using bridenex.olcus.core;

namespace bridenex.olcus.plugins.serial {
    /// <summary>
    /// Common .NET/Mono - wrapper for the serial port part of the olcus programming language.
    /// </summary>
    public abstract class SerialPortCommonWrapper : SerialRootWrapper {
        /// <summary>
        /// A typed view of the same object the base class holds, assigned in setSerialRoot; the
        /// cast throws if a root of another type is passed.
        /// </summary>
        private SerialPortCommon mySerialCommon = null;
        
        protected override void setSerialRoot(SerialRoot serRoot) {
            base.setSerialRoot(serRoot);
            mySerialCommon = (SerialPortCommon)serRoot;
        }

        // olcus variables //
        protected OInteger baud = new OInteger(9600);
        public OInteger Baud {
            get { return baud; }
            set { baud = value;}
        }

        protected ODouble stopBits = new ODouble(1);
        public ODouble StopBits{
            get { return stopBits; }
            set { 
                double sb = value.get();
                // Exact comparisons are used, which work because 0, 1, 1.5 and 2 are all exactly
                // representable as doubles.
                if(sb != 0 && sb != 1 && sb != 1.5 && sb !=2) throw new Exception("Invalid stopbits setting '" + sb + "'. Possible values are 0, 1, 1.5, 2.");
                stopBits = value; 
            }
        }


        protected OInteger databits = new OInteger(8);
        public OInteger Databits{
            get { return databits; }
            set { databits = value; }
        }

        protected OString parity = new OString("none");
        public OString Parity {
            set {
                String pa = value.get().ToLower();
                // The check is case-insensitive, but the value is stored as typed, so open passes
                // on, for example, "Even" with its original casing.
                if (!"even".Equals(pa) && !"mark".Equals(pa) && !"none".Equals(pa) && !"odd".Equals(pa) && !"space".Equals(pa)) throw new Exception("Invalid partiy setting '" + pa + "'. Valid options are:  even, mark, none, odd, space");
                parity = value;
            }
            get { return parity; }
        }

        protected OString handshake = new OString("none");
        public OString Handshake {
            
            set {
                String sTmp = value.get().ToLower();
                // "both" stands for RTS together with XON/XOFF, as the error text states.
                if (!"none".Equals(sTmp) && !"rts".Equals(sTmp) && !"both".Equals(sTmp) && !"xonxoff".Equals(sTmp))
                    throw new Exception("Invalid Handshake option '" + sTmp + "'. Possible values are none, rts, both (xonxoff and rts), xonxoff");
                handshake = value;
            }
            get { return handshake; }
        }
        //olcus property end

        protected OString port = new OString("com1:");

        public OString Port {
            get { return port; }
            set { port = value; }
        }

    }

    public class PlgSerialPort : SerialPortCommonWrapper {
        SerialPort mySerialPort = null;
        public PlgSerialPort() {
            mySerialPort = new SerialPort();
            // Must happen in the constructor, because the inherited create calls setCheckShutdown
            // on the serial root and would fail on null.
            setSerialRoot(mySerialPort);
        }

        public override void create() {
            base.create();
        }

        public override void stop() {
            base.stop();
            mySerialPort.close();
        }

        public override void destroy() {
            base.destroy();
            mySerialPort.close();
        }

        public override OVoid open() {
            // Stored settings reach the port only here, so property changes made after open take
            // effect only at the next open.
            mySerialPort.setBaud((int)baud.get());
            mySerialPort.setHandshake(handshake.get());
            mySerialPort.setParity(parity.get());
            // Narrowing to float keeps the allowed values 0, 1, 1.5 and 2 exact.
            mySerialPort.setStopBits((float)stopBits.get());
            mySerialPort.setDataBits((int)databits.get());
            // The port name is applied last, right before the port is opened.
            mySerialPort.setPort(port.get());
            mySerialPort.open();
            return OVoid.getVoid();
        }

        public override OVoid close() {
            mySerialPort.close();
            return OVoid.getVoid();
        }
    }
}
