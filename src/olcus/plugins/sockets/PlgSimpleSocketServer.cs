/*
 * Exposes a SimpleSocketServer to scripts. The constructor registers the server as the serial root
 * of the base wrapper. The port is kept as an OInteger, 9999 by default, and can be changed
 * through the Port property, initializer or setPort. open and close drive the server, and destroy
 * closes it before the base cleanup runs.
 */
using bridenex.olcus.plugins;
using System.Windows.Forms;
using bridenex.olcus.serialtools;
using bridenex.olcus.core.variables;

namespace bridenex.olcus.plugins.sockets
{
    public class PlgSimpleSocketServer : CommonSocketWrapper
    {
   
        private SimpleSocketServer mySocketServer = null;

        private OInteger port = new OInteger(9999);

        public PlgSimpleSocketServer() : base()
        {
            
            mySocketServer = new SimpleSocketServer();
            setSerialRoot(mySocketServer);
        }

        public OInteger Port
        {
            get { return port; }
            set { port = value;}
        }

        public override void create()
        {
            base.create();
        }

        /// <summary>
        /// Sets the port only: declarations are read before the program runs, when the server
        /// could not accept, so the script opens it.
        /// </summary>
        public void initializer(OInteger port)
        {
            this.port = port;
        }

        public override OVoid setPort(OInteger port)
        {
            // Copies the value into a new OInteger, whereas initializer and the Port setter keep
            // the caller's object.
            this.port = new OInteger(port.get());
            return OVoid.getVoid();
        }

        public OVoid open()
        {
            
            doMessage("Server is waiting for outside connection from Port " + port.get() + " ...");
            
            // The port value is cast to int for the server; the messages go out before and after
            // this call.
            mySocketServer.open((int)port.get());

            doMessage("Server connection established.");
            return OVoid.getVoid();
        }

        public override OVoid close()
        {
            mySocketServer.close();

            return OVoid.getVoid();
        }

        public override void destroy()
        {
            // Closes the server before the base class cleans up.
            close();
            base.destroy();
        }
    }
}
