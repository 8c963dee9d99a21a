using System;
using System.Collections;

using bridenex.olcus.core;
using bridenex.olcus.core.gui;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.plugins.ActiviScope;

namespace bridenex.olcus.plugins
{
	/// <summary>
	/// Subclasses supply the transport through postCommand and pass each parsed reply to
	/// handleMessage. Every command method below posts a request and then blocks until a matching
	/// reply arrives.
	/// </summary>
	public abstract class ActiviscopeBase : Plugin
	{
		public Event evtError=null;
		public Event evtTimeStamp=null;
		public Event evtFilter=null;
		public Event evtFilterInt=null;
		public Event evtAllMotion=null;
		public Event evtAllMotionInt=null;
		public Event evtMotion=null;
		public Event evtPauseStatus=null;
		public Event evtLight=null;
		public Event evtTemp=null;
		public Event evtDelay=null;
		const int timeout=6000;
		
		public IPrxActiviscopeDisplay disp=null;
		
		public ActiviscopeBase()
		{
			evtError=createEvent("error",typeof(ActError));
			evtTimeStamp=createEvent("timestamp",typeof(ActTimeStamp));
			evtFilter=createEvent("filter",typeof(ActFilter));
			evtFilterInt=createEvent("filterint",typeof(ActFilterInt));
			evtAllMotion=createEvent("allmotion",typeof(ActAllMotion));
			evtAllMotionInt=createEvent("allmotionint",typeof(ActAllMotionInt));
			evtMotion=createEvent("motion",typeof(ActMotion));
			evtPauseStatus=createEvent("pause",typeof(ActPause));
			evtLight=createEvent("light",typeof(ActLight));
			evtTemp=createEvent("temp",typeof(ActTemp));
			evtDelay=createEvent("delay",typeof(ActDelay));
		}
		
		/// <summary>
		/// Holds only the most recent message of each concrete message type, keyed by its runtime
		/// type.
		/// </summary>
		Hashtable messageStorage=new Hashtable();
		protected void registerMessageType(ActiviscopeMessage msg)
		{
			lock (messageStorage)
			{
				Type typ=msg.GetType();
				// Hashtable.Add throws on an existing key, so the older entry is removed first.
				if (messageStorage.Contains(typ))
					messageStorage.Remove(typ);
				messageStorage.Add(typ,msg);
			}
		}
		
		public ActiviscopeMessage getLastMessageType(Type typ)
		{
			ActiviscopeMessage ret=null;
			lock (messageStorage)
				if (messageStorage.Contains(typ))
					ret=(ActiviscopeMessage)messageStorage[typ];
			return ret;
		}
		
		
		/// <summary>
		/// Events are raised before the message is stored, so pollMessage sees a reply only after
		/// its handlers have run. If raising fails, the message is not stored and the failure
		/// becomes a warning instead of reaching the receive path.
		/// </summary>
		protected void handleMessage(ActiviscopeMessage msg)
		{
			try
			{
				msg.raiseEvent();
				registerMessageType(msg);
			}
			catch (Exception e)
			{
				doWarning("Message Handler failed:"+e.Message);
			}
		}

		abstract protected void postCommand(char cmd, byte[] data);		
		
				
		/// <summary>
		/// Posts the command, then waits for a stored message of this type whose uid differs from
		/// the one stored before posting (or for the first one, when none was stored), so a reply
		/// that comes in at once is not taken for the old one; checking every 150 ms for up to the
		/// timeout (6000 ms). If the program stops running, the loop ends and returns whatever is
		/// stored at that moment.
		/// </summary>
		private ActiviscopeMessage pollMessage(Type typ, char cmd, byte[] data)
		{
			ActiviscopeMessage lastMsg=getLastMessageType(typ);
			postCommand(cmd,data);
			ActiviscopeMessage curMsg=null;
			
			long breakTime=Environment.TickCount+timeout;
			
			while ((program.isRunning())&& ((curMsg=getLastMessageType(typ))==null || (lastMsg!=null && curMsg.uid==lastMsg.uid))
				&& (Environment.TickCount<breakTime))
				System.Threading.Thread.Sleep(150);
			
			if (Environment.TickCount>=breakTime)
				throw new Exception("Timeout waiting for "+typ.Name+" event.");
			return curMsg;
		}

		// COMMANDS //
		public OString getHardwareVersion()
		{
			MSGVersion msg=(MSGVersion)pollMessage(typeof(MSGVersion),'v',new byte[]{});
			return new OString(msg.getVersion());
		}
		
		public OInteger getTimeStamp()
		{
			MSGTimestamp msg=(MSGTimestamp)pollMessage(typeof(MSGTimestamp),'c',new byte[]{});
			return new OInteger(msg.getTimeStamp());
		}
	
		public OInteger setFilter(OInteger filterMask)
		{
			MSGFilter msg=(MSGFilter)pollMessage(typeof(MSGFilter),'f', ActiviscopeMessage.IntToBytes(filterMask.getInt()));
			return new OInteger(msg.getFilterInt());
		}
		public OString setFilter(OString filterMask)
		{
			MSGFilter msg=(MSGFilter)pollMessage(typeof(MSGFilter),'f', ActiviscopeMessage.StringToBytes(filterMask.get()));
			return new OString(msg.getFilter());
		}
		
		public OInteger getSampleInt()
		{
			MSGSample msg=(MSGSample)pollMessage(typeof(MSGSample),'r', new byte[]{});
			return new OInteger(msg.getSampleInt());
		}
		public OString getSample()
		{
			MSGSample msg=(MSGSample)pollMessage(typeof(MSGSample),'r', new byte[]{});
			return new OString(msg.getSample());
		}
		
		public OVoid pauseSampling()
		{
			// Argument 1 requests a pause, and the reply must echo 1 in its state byte (4).
			MSGPause msg=(MSGPause)pollMessage(typeof(MSGPause),'p',new byte[]{1});
			if (msg.data[4]!=1)
				throw new Exception("Device failed to report paused sampling.");
			return OVoid.getVoid();
		}
		
		/// <summary>
		/// Sensor numbers 0–31 are used directly as character positions in the sample and filter
		/// mask strings.
		/// </summary>
		private int getSensorIDX(OInteger sen)
		{
			int idx=sen.getInt();
			if ((idx<0)||(idx>31))
				throw new Exception("Invalid sensor number requested "+idx+" (0-31)");
			return idx;
		}
		
		public OBoolean getSensorStatus(OInteger sensorNo)
		{
			int idx=getSensorIDX(sensorNo);
			OString data=getSample();
			// A '1' at the sensor's position means the sensor is set.
			bool res=('1'==data.get()[idx]);
			return new OBoolean(res);
		}
		
		
		/// <summary>
		/// Enables or disables the filter on one sensor.
		///  WARNING: This is a mass data influence, as the sensors are only
		///  triggered only, if they have to manually be reset prior!. This script
		/// command requires the filter to have been read/set once!
		/// </summary>
		public OVoid setFilter(OInteger sensorNo,OBoolean state)
		{
			// Read-modify-write on the last filter reply. The whole mask is resent, so other
			// sensors keep their last reported state.
			int idx=getSensorIDX(sensorNo);
			MSGFilter filtStatus=(MSGFilter)getLastMessageType(typeof(MSGFilter));
			char[] chars=null;
			if (filtStatus!=null)
				chars=filtStatus.getFilter().ToCharArray();
			else
			{
				// wait, this is a little slopy, because we actually must read it first ;).
				chars=ActiviscopeMessage.bytesToString(0,0,0,0).ToCharArray();
				// With no earlier reply, the mask starts from zero bytes and a warning is issued.
				doWarning("Filter values have to be guessed. It is recommended to initialize the filtering with the setFilterInt(0) command first.");
			}
			
			if (state.get())
				chars[idx]='1';
			else
				chars[idx]='0';

			setFilter(new OString(new string(chars)));
			return OVoid.getVoid();
		}

		/// <summary>
		/// Answers from the stored reply without a device round-trip.
		/// </summary>
		public OBoolean getFilterStatus(OInteger sensorNo)
		{
			int idx=getSensorIDX(sensorNo);
			MSGFilter filtStatus=(MSGFilter)getLastMessageType(typeof(MSGFilter));
			if (filtStatus==null)
				throw new Exception("Currently impossible to determine Filter status, before the filter has been set.");
			char[] chars=filtStatus.getFilter().ToCharArray();
			if (chars[idx]=='1')
				return new OBoolean(true);
			else
				return new OBoolean(false);
		}
		
		public OVoid resumeSampling()
		{
			// Argument 0 requests a resume, and the reply must echo 0.
			MSGPause msg=(MSGPause)pollMessage(typeof(MSGPause),'p',new byte[]{0});
			if (msg.data[4]!=0)
				throw new Exception("Device failed to report paused sampling.");
			return OVoid.getVoid();
		}
		
		public OInteger getLight()
		{
			MSGLight msg=(MSGLight)pollMessage(typeof(MSGLight),'l',new byte[]{});
			return new OInteger(msg.getLight());
		}
		
		public OInteger getTemperature()
		{
			MSGTemperature msg=(MSGTemperature)pollMessage(typeof(MSGTemperature),'t',new byte[]{});
			return new OInteger(msg.getTemp());
		}
		
		public OVoid setTemperatureDelay(OInteger milis)
		{
			// Byte 0 selects the delay kind (0 temperature, 1 light), the same value the parser
			// reads from reply byte 4. Only the first two bytes of the IntToBytes result are
			// sent.
			byte[] data=new byte[]{0,0,0};
			byte[] delay=ActiviscopeMessage.IntToBytes(milis.getInt());
			data[1]=delay[0];
			data[2]=delay[1];
			MSGDelayTemp msg=(MSGDelayTemp)pollMessage(typeof(MSGDelayTemp),'d',data);
			// The device echoes the stored delay, and a mismatch is treated as a failure.
			if (msg.getDelay()!=milis.get())
				throw new Exception("Device failed to report changed temperature delay.");
			return OVoid.getVoid();			
		}
		
		public OVoid setLightDelay(OInteger milis)
		{
			byte[] data=new byte[]{1,0,0};
			byte[] delay=ActiviscopeMessage.IntToBytes(milis.getInt());
			data[1]=delay[0];
			data[2]=delay[1];
			MSGDelayLight msg=(MSGDelayLight)pollMessage(typeof(MSGDelayLight),'d',data);
			if (msg.getDelay()!=milis.get())
				throw new Exception("Device failed to report changed light delay.");
			return OVoid.getVoid();			
		}
		
		public OVoid systemReset()
		{
			// No reply is awaited for a reset.
			postCommand('x',new byte[]{});
			return OVoid.getVoid();
		}
		
		public OVoid debugDisplay()
		{
			// The display is created once and reused on later calls.
			if (disp==null)
			{
				disp=new IPrxActiviscopeDisplay(IPrxActiviscopeDisplay.create());
			}
			disp.showme();
			return OVoid.getVoid();
		}
		
		public override void stop()
		{
			// Stop only hides the display. Destroy releases it and clears the field, so
			// debugDisplay would create a new one.
			if (disp!=null)
				disp.killme();
		}
		
		public override void destroy()
		{
			if (disp!=null)
			{
				disp.destroy();
				disp=null;
			}
			base.destroy ();
		}
		

	}
}
