#warning signed
using System.Security.Principal;

namespace bridenex.olcus.plugins.pipes
{
    public class PlgNamedPipeServer : CommonPipeWrapper
    {
        private bridenex.olcus.serialtools.NamedPipeServer myPipeServer = null;
		
		public PlgNamedPipeServer(){
            myPipeServer = new bridenex.olcus.serialtools.NamedPipeServer();
            // Hands the pipe server to the base wrapper, which then drives it.
            this.setSerialRoot(myPipeServer);
		}

        public override void create() {
            base.create();
        }

        /// <summary>
        /// called to deinitilaiuze the object
        /// </summary>
        public override void stop() {
            base.stop();
            myPipeServer.close();
        }
        /// <summary>
        /// Called before deconstruction (after the last one)
        /// </summary>
        public override void destroy() {
            // Goes through stop() so the pipe is closed on destroy even if stop was not called,
            // which means stop may run twice.
            stop();
            base.destroy();
        }
    }
}
