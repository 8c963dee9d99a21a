using System;
using System.Linq;
using System.Text;
using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;
using bridenex.support;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    /// <summary>
    /// abstract message that can be received from the 
    /// activiscope device
    /// </summary>
    public abstract class ActiviscopeMessage
    {
        /// <summary>
        /// is called when the event should be raised
        /// </summary>
        public abstract void raiseEvent();

        /// <summary>
        /// Parent of the message
        /// </summary>
        protected ActiviscopeBase parent = null;

        /// <summary>
        /// Creates a new message
        /// </summary>
        /// <param name="parent">activiscope base plugin</param>
        /// <param name="dat">the received message</param>
        public ActiviscopeMessage(ActiviscopeBase parent, byte[] dat)
        {
            setParent(parent);
            data = dat;
            // TickCount has millisecond resolution, so messages created within the same tick share
            // a uid.
            uid = System.Environment.TickCount;
        }

        /// <summary>
        /// id of the message (tick count at creation)
        /// </summary>
        public long uid=0;

        /// <summary>
        /// sets the parent of the message
        /// </summary>
        /// <param name="ab">AS core plugin</param>
        public void setParent(ActiviscopeBase ab)
        {
            parent = ab;
        }

        /// <summary>
        /// the bytes received
        /// </summary>
        public byte[] data=null;

        /// <summary>
        /// the timestamp in the message 
        /// </summary>
        /// <returns>timestamp</returns>
        public uint getTimeStamp()
        {
            if (data == null) { return 0; }
            String ss = Tools.byteArrayToHexString(data);
            if (ss.StartsWith("a")) Console.WriteLine("A");
            // Reads the first four bytes as a big-endian timestamp, so data must hold at least
            // four bytes or this throws; a null array gives 0.
            return bytesToInt(data[0], data[1], data[2], data[3]);
        }

        /// <summary>
        /// converts four bytes to a unsigned (big endian)
        /// </summary>
        /// <param name="b1">first byte</param>
        /// <param name="b2">second byte</param>
        /// <param name="b3">third byte</param>
        /// <param name="b4">fourth byte</param>
        /// <returns></returns>
        public uint bytesToInt(byte b1,byte b2,byte b3,byte b4)
        {
            // Big-endian: b1 is the most significant byte. For example 0x00,0x00,0x01,0x02 gives
            // 258.
            uint x;
            x = b4;
            x += (((uint)b3) << 8);
            x += (((uint)b2) << 16);
            x += (((uint)b1) << 24);
            return x;
        }

        /// <summary>
        /// converts a byte to a string of 1s and 0s
        /// </summary>
        /// <param name="b1">byte to convert</param>
        /// <returns>string representation</returns>
        public static string byteToString(byte b1)
        {
            // Masks from bit 7 down to bit 0, so the result is always eight characters, for
            // example 5 gives "00000101".
            byte b = 128;
            StringBuilder sb = new StringBuilder();
            while (b > 0)
            {
                if ((b1 & b) > 0) sb.Append("1");
                else sb.Append("0");
                b >>= 1;
            }
            return sb.ToString();
        }

        /// <summary>
        /// calculates the byte from a mixture of bits
        /// </summary>
        /// <param name="bt">string of 1s and 0s</param>
        /// <returns>byte representation</returns>
        public static byte stringToByte(string bt)
        {
            // Reads exactly eight characters, with the first as the highest bit: "00000101" gives
            // 5. Shorter strings throw, and any character other than '1' counts as 0.
            byte b = 128;
            byte i = 0;
            byte b1 = 0;
            while (i < 8)
            {
                if (bt.Substring(i, 1).Equals("1")) b1 |= b;
                i++;
                b >>= 1;
            }
            return b1;
        }

        /// <summary>
        /// converts 4 bytes to a string of 1s and 0s
        /// </summary>
        /// <param name="b1">first byte</param>
        /// <param name="b2">second byte</param>
        /// <param name="b3">third byte</param>
        /// <param name="b4">fourth byte</param>
        /// <returns>binary string representation of four bytes</returns>
        public static string bytesToString(byte b1, byte b2, byte b3, byte b4)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(byteToString(b1));
            sb.Append(byteToString(b2));
            sb.Append(byteToString(b3));
            sb.Append(byteToString(b4));
            return sb.ToString();
        }

        /// <summary>
        /// converts a 32 bit like string to a four byte array
        /// </summary>
        /// <param name="bits">bit string</param>
        /// <returns>a four byte array</returns>
        public static byte[] StringToBytes(string bits)
        {
            // Needs at least 32 characters; each 8-character slice becomes one byte in order, so
            // the first slice is the most significant.
            byte[] retval = new byte[4];
            retval[0] = stringToByte(bits.Substring(0, 8));
            retval[1] = stringToByte(bits.Substring(8, 8));
            retval[2] = stringToByte(bits.Substring(16, 8));
            retval[3] = stringToByte(bits.Substring(24, 8));
            return retval;
        }

        /// <summary>
        /// converts a integer to a four byte array
        /// </summary>
        /// <param name="bits">the integer</param>
        /// <returns>four byte representation</returns>
        public static byte[] IntToBytes(int bits)
        {
            // Little-endian, the opposite order to bytesToInt: 258 gives {0x02,0x01,0x00,0x00}.
            byte[] retval = new byte[4];
            retval[0] = (byte)bits;
            retval[1] = (byte)(bits>>8);
            retval[2] = (byte)(bits>>16);
            retval[3] = (byte)(bits>>24);
            return retval;
        }

        /// <summary>
        /// converts a integer to a two byte array
        /// </summary>
        /// <param name="word">the integer</param>
        /// <returns>two byte array</returns>
        public static byte[] wordToBytes(int word)
        {
            // Keeps only the low 16 bits, low byte first: 258 gives {0x02,0x01}.
            byte[] retval = new byte[2];
            retval[0] = (byte)word;
            retval[1] = (byte)((word >> 8));
            return retval;
        }

        /// <summary>
        /// add common values to the parameters that are sent with
        /// the event
        /// </summary>
        /// <param name="param"></param>
        protected void prepareParam(ActiviscopeParams param)
        {
            // Every raised event carries the timestamp taken from the first four bytes of the
            // message.
            param.timestamp = new OInteger(getTimeStamp());
        }
    }
}
