/*
 * Decides whether a type's reported signature matches the one computed for it. Types from the same
 * assembly as this class pass at once; any other type is instanced as a function plugin, and its
 * getSignature result is compared with createSignature.
 */
using System;
using System.Reflection;
using bridenex.olcus.core.licensing;
using bridenex.olcus.core.pluginmanager;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace bridenex.olcus.core
{
    /// <summary>
    /// Signature routines
    /// </summary>
    public class Signatures
    {
        static string path=null;

        public Signatures()
        {
        }

        public static Boolean checkValid(Type typ)
        {
            if (typeof(Signatures).Assembly == typ.Assembly)
            {
                // We are doing natives here.....
                return true;
            }

            // Any exception while instancing the plugin or comparing is swallowed and yields
            // false. This includes a null signature, which fails on Equals.
            try
            {
                bridenex.olcus.plugins.Plugin plug = PluginManager.get().instanceFunctionPlugin(typ);
                String signature = plug.getSignature();
                if (signature.Equals(createSignature(typ)))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        public static string createSignature(Type typ)
        {
            return License.createSignature(typ);
        }

    }
}
