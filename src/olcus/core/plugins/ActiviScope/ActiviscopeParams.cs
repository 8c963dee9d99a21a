using bridenex.olcus.core.variables;
using bridenex.olcus.plugins;

namespace bridenex.olcus.core.plugins.ActiviScope
{
    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActiviscopeParams : EventParams {
        /// <summary>
        /// Each subclass inherits the timestamp, so getParams returns it along with the subclass
        /// fields.
        /// </summary>
        public OInteger timestamp = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActError : ActiviscopeParams {
        public OString message = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActTimeStamp : ActiviscopeParams {
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActFilter : ActiviscopeParams {
        public OString filterstatus = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActFilterInt : ActiviscopeParams {
        /// <summary>
        /// Integer form of the filter status, for listeners that want a number instead of text.
        /// </summary>
        public OInteger filterstatus = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActAllMotion : ActiviscopeParams {
        public OString sample = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActAllMotionInt : ActiviscopeParams {
        /// <summary>
        /// Integer form of one motion sample, alongside the string form in ActAllMotion.
        /// </summary>
        public OInteger sample = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActMotion : ActiviscopeParams {
        public OInteger sensorNr = null;
        public OBoolean sensorstate = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActPause : ActiviscopeParams {
        public OBoolean active = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActLight : ActiviscopeParams {
        public OInteger lightvalue = null;
    }

    /// <summary>
    /// params for activiscope events
    /// </summary>
    public class ActTemp : ActiviscopeParams {
        public OInteger tempvalue = null;
    }

    /// <summary>
    /// Holds a delay type and a duration in milliseconds.
    /// </summary>
    public class ActDelay : ActiviscopeParams {
        public OInteger type = null;
        public OInteger miliseconds = null;
    }

}
