namespace bridenex.olcus.plugins
{

    /// <summary>
    /// This class is used inside the event system if the event does not have any
    /// additional information
    /// </summary>
    public class NoEventParams : EventParams
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public NoEventParams() : base()
        {

        }
    }

    /// <summary>
    /// This class is used inside the event system for events with generic
    /// parameters
    /// </summary>
    public class GenericEventParams : EventParams
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public GenericEventParams() : base()
        {

        }
    }
}
