/*
 * Forwards each call of the IDlgSimSerial interface to a DlgSimSerialPort by describing it as a
 * DecoupCall and handing it to DecouplerManager.relInvoke, instead of calling the dialog directly.
 * A DecoupCall carries the target object, the reflected MethodInfo and the argument array. The
 * static create sends the factory call the same way with a null target, while every instance
 * method uses the target given to the constructor. Results come back as object and are cast to the
 * declared return type.
 */
using System;
using bridenex.olcus.decoupler;
using bridenex.olcus.plugins.serial;

public class IPrxDlgSimSerialPort : bridenex.olcus.serialtools.IDlgSimSerial {

    /// <summary>
    /// Stays null until the constructor sets it, and every instance method passes it as the call
    /// target.
    /// </summary>
    private DlgSimSerialPort target = null;

    public IPrxDlgSimSerialPort(DlgSimSerialPort targetObj) {
        target = targetObj;
    }

    public static bridenex.olcus.plugins.serial.DlgSimSerialPort create(bridenex.olcus.plugins.serial.PlgSerialPortSim serial){
        object[] pars = new object[1];
        pars[0] = serial;
        
        DecoupCall dc = new DecoupCall();
        dc.obj = null;
        // GetMethod matches the name and the exact parameter type list, so it returns null when no
        // public method has that signature.
        dc.method = typeof(bridenex.olcus.plugins.serial.DlgSimSerialPort).GetMethod("create", new Type[] { typeof(bridenex.olcus.plugins.serial.PlgSerialPortSim) });
        dc.parms = pars;
        // A null target marks a static call, and the returned object is cast to the dialog type.
        return (bridenex.olcus.plugins.serial.DlgSimSerialPort)DecouplerManager.relInvoke(dc);
    }

    public void doShow() {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        // An empty Type array selects the parameterless overload of the method.
        dc.method = typeof(DlgSimSerialPort).GetMethod("doShow", new Type[] {});
        dc.parms = new object[] {};
        DecouplerManager.relInvoke(dc);
    }

    public void doClose() {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(DlgSimSerialPort).GetMethod("doClose", new Type[] { });
        dc.parms = new object[] { };
        DecouplerManager.relInvoke(dc);

    }

    public void displayFifo() {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(DlgSimSerialPort).GetMethod("displayFifo", new Type[] { });
        dc.parms = new object[] { };
        DecouplerManager.relInvoke(dc);

    }

    public void writeData(byte[] data, int start, int len) {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(DlgSimSerialPort).GetMethod("writeData", new Type[] { typeof(byte[]), typeof(int), typeof(int) });
        // The two ints are boxed into the argument array in the same order as the parameter types
        // listed above.
        dc.parms = new object[] { data, start, len };
        DecouplerManager.relInvoke(dc);
    }

    public int getBytesToRead() {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(DlgSimSerialPort).GetMethod("getBytesToRead", new Type[] { });
        dc.parms = new object[] { };
        // An unboxing cast, so it throws if the result is null or is not a boxed int.
        return (int)DecouplerManager.relInvoke(dc);
    }

    public bool readData(byte[] data, int offset, int count) {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(DlgSimSerialPort).GetMethod("readData", new Type[] { typeof(byte[]), typeof(int), typeof(int) });
        dc.parms = new object[] { data, offset, count };
        return (bool)DecouplerManager.relInvoke(dc);
    }

    public string readLine() {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(DlgSimSerialPort).GetMethod("readLine", new Type[] { });
        dc.parms = new object[] { };
        return (string)DecouplerManager.relInvoke(dc);
    }

    public void setPort(String port) {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(DlgSimSerialPort).GetMethod("setPort", new Type[] { typeof(string) });
        dc.parms = new object[] { port };
        DecouplerManager.relInvoke(dc);
    }

    public void setNewLine(String newLine) {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        dc.method = typeof(DlgSimSerialPort).GetMethod("setNewLine", new Type[] { typeof(string) });
        dc.parms = new object[] { newLine };
        DecouplerManager.relInvoke(dc);
    }

    public void setTimeout(int to) {
        DecoupCall dc = new DecoupCall();
        dc.obj = target;
        // typeof(Int32) is the same type as int, so this finds setTimeout(int).
        dc.method = typeof(DlgSimSerialPort).GetMethod("setTimeout", new Type[] { typeof(Int32) });
        dc.parms = new object[] { to };
        DecouplerManager.relInvoke(dc);
    }
}
