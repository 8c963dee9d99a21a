using System;
using System.Reflection;

namespace bridenex.olcus.decoupler
{
    /// <summary>
    /// Holds one reflective call: target, method and arguments are set by the caller, and the
    /// result or the exception comes back in the same object, so one instance must not be shared by
    /// concurrent callers.
    /// </summary>
    public  class DecoupCall
    {
        public object obj = null;
        public MethodInfo method = null;
        public object[] parms = null;
        public object retr = null;
        public Exception exception = null;

        /// <summary>
        /// Actual execute meant to be called later
        /// </summary>
        public void execute()
        {
            try
            {
                retr = method.Invoke(obj, parms);
            }
            catch (TargetInvocationException e)
            {
                // Catching here keeps the exception from escaping on the UI thread; it is stored
                // for checkException to rethrow on the calling thread, unwrapped from the
                // reflection call so that the caller sees the real message.
                exception = e.InnerException;
            }
            catch (Exception e)
            {
                exception = e;
            }
        }

        /// <summary>
        /// Init fields before submiting
        /// </summary>
        public void init()
        {
            // Clears results left by an earlier use, so a reused instance does not report a stale
            // value or exception.
            retr = null;
            exception = null;
        }

        /// <summary>
        /// set return object
        /// </summary>
        public void setRetr(object ret)
        {
            retr = ret;
        }

        /// <summary>
        /// Get the return Object
        /// </summary>
        public object getRetr()
        {
            return retr;
        }

        /// <summary>
        /// Check to see if a method threw an exception
        /// </summary>
        public void checkException()
        {
            if (null != exception)
                throw exception;
        }
    }
}
