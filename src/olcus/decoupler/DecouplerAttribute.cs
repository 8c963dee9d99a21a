using System;

namespace bridenex.olcus.decoupler
{
    /// <summary>
    /// Names the proxy class (IPrx...) through which other threads call the marked form on the UI
    /// thread.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DecouplerAttribute : Attribute
    {
        public Type proxy = null;

        public DecouplerAttribute(Type proxy)
        {
            this.proxy = proxy;
        }
    }
}
