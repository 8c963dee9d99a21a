using System;
using bridenex.olcus.core.variables;
namespace bridenex.olcus.plugins.gfx
{
    /// <summary>
    /// Represents the parameters of a pick (touch) event on a graphics area
    /// </summary>
    public class GfxPick : EventParams
    {
        /// <summary>
        /// Device ID
        /// </summary>
        public OString deviceID = null;
        /// <summary>
        /// Touch Area ID
        /// </summary>
        public OString areaID = null;
        /// <summary>
        /// Touch event timestamp
        /// </summary>
        public OInteger timestamp = null;
        /// <summary>
        /// Type of the click event
        /// </summary>
        public OInteger type = null;
        /// <summary>
        /// x coordinat of the contact (from left of the area in pixels)
        /// </summary>
        public OInteger x = null;
        /// <summary>
        /// y coordinat of the contact (from top of the area in pixels)
        /// </summary>
        public OInteger y = null;

    }

    /// <summary>
    /// Represents the parameters of a multi touch event on a graphics area
    /// </summary>
    public class GfxMultiTouch : GfxPick
    {

        /// <summary>
        /// Multi touch contact ID
        /// </summary>
        public OInteger multitouchID = null;
        /// <summary>
        /// Size of the touching medium
        /// </summary>
        public OInteger touchSize = null;

    }
}
