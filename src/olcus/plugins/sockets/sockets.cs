/*
 * Exposes socket implementations as plugins built on the serial wrapper base. CommonSocketWrapper
 * keeps a CommonSocket-typed reference to the serial root and routes open, close, address and port
 * calls to it. A root must therefore be set before any of those calls. PlgSocketSim installs a
 * SocketSim as that root in its constructor. Its create shows a dialog and hands it to the
 * simulated socket, and destroy closes the dialog before tearing down the base and closing the
 * socket.
 */
using System.Text;
using bridenex.olcus.serialtools;
using System.Windows.Forms;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins.sockets
{
    public abstract class CommonSocketWrapper : SerialRootWrapper
    {
        /// <summary>
        /// Null until setSerialRoot runs; the methods below dereference it without a check.
        /// </summary>
        private CommonSocket myCommonSocket = null;

        public CommonSocketWrapper()
            : base()
        {
        }

        protected override void setSerialRoot(SerialRoot serRoot)
        {
            base.setSerialRoot(serRoot);
            // Throws InvalidCastException if serRoot is not a CommonSocket.
            this.myCommonSocket = (CommonSocket)serRoot;
        }

        public override void create()
        {
            // The IBM437 encoding is set on the serial root before base.create runs, so a root
            // must already be installed.
            this.getSerialRoot().setLocalEncoding(Encoding.GetEncoding("IBM437"));
            base.create();
        }

        /// <summary>
        /// Goes through the virtual setters, so a subclass's overrides of setAddress and setPort
        /// apply here.
        /// </summary>
        public void initializer(OString addr, OInteger port)
        {
            setAddress(addr);
            setPort(port);
        }

        public override OVoid open()
        {
            this.myCommonSocket.open();
            return OVoid.getVoid();
        }

        public virtual OVoid setAddress(OString address)
        {
            this.myCommonSocket.setAddr(address.get());
            return OVoid.getVoid();
        }

        public virtual OVoid setPort(OInteger port)
        {
            this.myCommonSocket.setPort((int)port.get());
            return OVoid.getVoid();
        }

        /// <summary>
        /// Passes the address and port straight to the socket instead of using the stored setters.
        /// </summary>
        public OVoid open(OString addr, OInteger port)
        {
            this.myCommonSocket.open(addr.get(), (int)port.get());
            return OVoid.getVoid();
        }

        public override OVoid close()
        {
            this.myCommonSocket.close();
            return OVoid.getVoid();
        }

        /// <summary>
        /// Base stop runs first, then the socket is closed.
        /// </summary>
        public override void stop()
        {
            base.stop();
            this.close();
        }
    }

    public class PlgSocketSim : CommonSocketWrapper
    {
        private IPrxDlgSimSocket display = null;
        private SocketSim mySocketClient = null;

        public PlgSocketSim()
            : base()
        {
            // The SocketSim is created before setSerialRoot, so the base class's typed reference
            // points at this same object.
            this.mySocketClient = new SocketSim();
            this.setSerialRoot(mySocketClient);

        }

        private bridenex.olcus.core.variables.OString address=new bridenex.olcus.core.variables.OString("127.0.0.1");
        public bridenex.olcus.core.variables.OString Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        /// <summary>
        /// Default port used by the parameterless open.
        /// </summary>
        private bridenex.olcus.core.variables.OInteger port=new bridenex.olcus.core.variables.OInteger(9999);
        public bridenex.olcus.core.variables.OInteger Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }


        public override void create()
        {
            base.create();
            // base.create runs first, so the encoding is set before the dialog exists. The display
            // must be created before setDisplay hands it to the socket.
            this.display = new IPrxDlgSimSocket(DlgSimSocket.create(this));
            this.display.doShow();
            this.mySocketClient.setDisplay(this.display);
        }

        public OVoid open()
        {
            return open(port);
        }

        /// <summary>
        /// Opens the simulator on the given port with an empty address string.
        /// </summary>
        public OVoid open(OInteger port)
        {
            this.mySocketClient.open("",(int)port.get());
            return OVoid.getVoid();
        }



        /// <summary>
        /// Closes the SocketSim directly.
        /// </summary>
        public override OVoid close()
        {
            this.mySocketClient.close();
            return OVoid.getVoid();
        }

        public override void stop()
        {
            base.stop();
            this.close();
        }

        /// <summary>
        /// The dialog is closed first if create made one, then the base teardown runs, then the
        /// socket is closed.
        /// </summary>
        public override void destroy()
        {
            if (this.display != null)
            {
                this.display.doClose();
            }
            base.destroy();
            this.close();
        }
    }
    
}
