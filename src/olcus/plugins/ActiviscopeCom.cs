/*
 * Runs the Activiscope commands over a serial plugin. Each command goes out as one text line, and
 * each received line is parsed into a typed message and passed to the base's handleMessage.
 * setComDriver accepts a serial plugin and registers receiveLine as its line callback. When no
 * driver is set, open creates and wires a PlgSerialPort, then applies fixed settings: 115200 baud,
 * 8 data bits, no parity, one stop bit, no handshake and Unix newlines.
 */
using System;
using System.Text;

using bridenex.olcus.core.gui;
using bridenex.olcus.core.plugins.ActiviScope;
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;
using bridenex.olcus.plugins.serial;
using bridenex.support;

namespace bridenex.olcus.plugins
{
	/// <summary>
	/// Description of ActiviscopeCom.
	/// </summary>
	public class ActiviscopeCom:ActiviscopeBase
	{
		protected SerialPortCommonWrapper myCom=null;
		OString port=new OString("COM1:");
	
		public ActiviscopeCom()
		{
		}
		
		public OVoid setComDriver(OPlugin comDriver)
		{
			if (!typeof(SerialPortCommonWrapper).IsAssignableFrom(comDriver.get().GetType()))
	     		throw new Exception("Please provide only plugins of the type Serial Bus to this method.");
			myCom=(SerialPortCommonWrapper)comDriver.get();
			myCom.getSerialRoot().setRecvLineDelegate(new bridenex.olcus.serialtools.SerialRoot.SerialReceiveLine(receiveLine));;
			return OVoid.getVoid();
		}
		
		public OString Port
		{
			set { port=value;}
			get { return port;}
		}
		
		public OVoid open()
		{
			if (myCom==null)
			{
				myCom=new PlgSerialPort();
				myCom.setProgram(program);
				program.addObject(myCom);
				myCom.create();
				setComDriver(new OPlugin(myCom));
			}
			myCom.Port=port;
			myCom.Baud=new OInteger(115200);
			myCom.Databits=new OInteger(8);
			myCom.Parity=new OString("none");
			myCom.StopBits=new ODouble(1);
			myCom.Handshake=new OString("none");
			myCom.setNewLineUnix();
			myCom.open();
			return OVoid.getVoid();
		}
		
		override protected void postCommand(char cmd, byte[] data)
		{// form the message...
			StringBuilder sb=new StringBuilder();
			sb.Append(cmd);
			// A line consists of the command character, the payload length in decimal, and then
			// the payload as hex text. For example, command 'p' with data {1} begins "p1".
			sb.Append(data.Length);
			sb.Append(Tools.byteArrayToHexString(data));
			myCom.getSerialRoot().writeLine(sb.ToString());
		}

		public void receiveLine(string msg)
		{
			// A parse failure becomes an MSGError that carries the exception text. That way a
			// message still reaches handleMessage instead of the exception propagating to the
			// caller of receiveLine.
			ActiviscopeMessage recMsg=null;
            try
			{
				recMsg=parseData(msg);
			}
			catch (Exception e)
			{
				MSGError newMsg=new MSGError(this,null);
				newMsg.msg="Parsing Exception: "+e.Message;
				recMsg=newMsg;
			}
			handleMessage(recMsg);
		}
		
		/// <summary>
		/// Two checks apply. The header digit must equal the expected payload size, and the hex
		/// body must hold that many bytes at two characters each. For example, 'V' needs "V3"
		/// followed by six hex characters.
		/// </summary>
		void checkLen(byte sublen,byte len,string rmsg)
		{
			if (sublen!=len)
				throw new Exception("Invalid Message Lenght. Expected "+sublen+" reported "+len);
			if (rmsg.Length/2!=sublen)
				throw new Exception("Invalid Message Lenght. Expected "+len+" encountered "+rmsg.Length/2);
		}
		
		private ActiviscopeMessage parseData(string msg)
		{
			string amsg=msg.ToUpper();
			char chr=amsg[0];
			byte len=0;
			try
			{
				// The header's second character must be a single decimal digit. If it is not a
				// digit, len stays 0, and checkLen then rejects the message, because no expected
				// size is 0.
				len=byte.Parse(amsg.Substring(1,1));
			}
			catch (Exception) {} // The argument is provided inside the message body.
			string rmsg=msg.Substring(2);
			
			switch (chr)
			{
				case 'V':
					checkLen(3,len,rmsg);
					return new MSGVersion(this,(Tools.hexStringToByte(rmsg)));
				case 'E':
					checkLen(6,len,rmsg);
					return new MSGError(this,(Tools.hexStringToByte(rmsg)));
				case 'C':
					checkLen(4,len,rmsg);
					return new MSGTimestamp(this,(Tools.hexStringToByte(rmsg)));
				case 'F':
					checkLen(8,len,rmsg);
					return new MSGFilter(this,(Tools.hexStringToByte(rmsg)));
				case 'R':
					checkLen(8,len,rmsg);
					return new MSGSample(this,(Tools.hexStringToByte(rmsg)));
				case 'P':
					checkLen(5,len,rmsg);
					return new MSGPause(this,(Tools.hexStringToByte(rmsg)));
				case 'L':
					checkLen(6,len,rmsg);
					return new MSGLight(this,(Tools.hexStringToByte(rmsg)));
				case 'T':
					checkLen(6,len,rmsg);
					return new MSGTemperature(this,(Tools.hexStringToByte(rmsg)));
				case 'D':
					checkLen(7,len,rmsg);
					byte[] parms=Tools.hexStringToByte(rmsg);
					// Payload byte 4 tells a temperature delay reply (0) from a light delay reply
					// (1).
					if (parms[4]==0)
						return new MSGDelayTemp(this,parms);
					else if (parms[4]==1)
						return new MSGDelayLight(this,parms);
					else
						throw new Exception("Unknown delay type encountered.");
			}
			throw new Exception("Unknown messagetype:'"+chr+"'");
		}
	
		
		public override void stop()
		{
			base.stop ();
			if (myCom!=null)
				myCom.close();
		}
		
		/// <summary>
		/// Base cleanup destroys and clears the display first, so the stop call that follows only
		/// closes the serial port.
		/// </summary>
		public override void destroy()
		{
			base.destroy();
			stop();
		}
	}
}
