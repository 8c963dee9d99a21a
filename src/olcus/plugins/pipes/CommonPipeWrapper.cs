using bridenex.olcus.core.plugins.pipes;
using bridenex.olcus.serialtools;
using bridenex.support;
using bridenex.olcus.core.variables;

/// <summary>
/// Plugins of OLCUS ala pipes, serial, csv...
/// </summary>
namespace bridenex.olcus.plugins.pipes
{
    /// <summary>
    /// Common pipe functionality
    /// </summary>
    public abstract class CommonPipeWrapper : SerialRootWrapper
    {
        private PipesCommon myPipeCommon = null;
        private OString pipename = new OString(@"\\.\pipe\myNamedPipe");
        /// <summary>
        /// Accessor methode to property
        /// </summary>
        public OString PipeName
        {
            get { return pipename; }
            set { pipename = value; }
        }

        /// <summary>
        /// Sets the connecteion source
        /// </summary>
        protected override void setSerialRoot(SerialRoot pipRoot)
        {
            base.setSerialRoot(pipRoot);
            // The root passed in must be a PipesCommon, otherwise the cast throws; open, close and
            // stop all depend on this field.
            myPipeCommon = (PipesCommon)pipRoot;
        }

        /// <summary>
        /// Opens the connection
        /// </summary>
        /// <returns></returns>
        public override OVoid open()
        {
            // The pipe name is read at every open, so changing PipeName takes effect on the next
            // open.
            myPipeCommon.setPipeName(PipeName.get());
            myPipeCommon.open();
            return OVoid.getVoid();
        }

        /// <summary>
        /// Closes the connection
        /// </summary>
        /// <returns></returns>
        public override OVoid close()
        {
            myPipeCommon.close();
            return OVoid.getVoid();
        }

        /// <summary>
        /// Creates the connection but does not open it yet.
        /// </summary>
        public override void create()
        {
            base.create();
        }

        /// <summary>
        /// Stops the connection
        /// </summary>
        public override void stop()
        {
            // The base stop runs first and the pipe is closed afterwards.
            base.stop();
            myPipeCommon.close();
        }

        /// <summary>
        /// Closes and disposes
        /// </summary>
        public override void destroy()
        {
            // destroy goes through stop, so the pipe is closed before the base teardown.
            stop();
            base.destroy();
        }
    }
}
