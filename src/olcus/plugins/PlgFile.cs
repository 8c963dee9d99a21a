/*
 * Script-facing file plugin offering existence checks, deletion, sequentially numbered file names
 * and open/save dialogs, each returning its result in the script's variable types.
 */
using System;
using System.Text;
using System.IO;
using bridenex.olcus.core.plugins;
using bridenex.olcus.core.commands;
using bridenex.olcus.core.variables;
using bridenex.olcus.core.plugins.ActiviScope;

namespace bridenex.olcus.plugins
{
    public class PlgFile : Plugin , IPluginInternalMarker 
    {

        public PlgFile() : base ()
        {
            
        }
        
        public override string getVersion()
        {
            return bridenex.olcus.core.Maintenance.get().getVersion();
        }
        public OBoolean exists(OString path)
        {
            bool state=File.Exists(path.get ());
            return new OBoolean(state);
        }
        /// <summary>
        /// Counts up from 0 and returns the first name that does not exist. Below 1000 the number
        /// is padded to three digits via i+1000: i=7 gives "1007", then "007", so "log" becomes
        /// "log007.txt". From 1000 on, the plain digits are used. No separator is inserted after
        /// path.
        /// </summary>
        public OString createSequencedFileName(OString path,OString extention)
        {
            int i=0;
            string ret=null;
            while(ret==null)
            {
                StringBuilder of = new StringBuilder();
                of.Append(path.get());
                if (i < 1000)
                    of.Append((i+1000 + "").Substring(1, 3));
                else
                    of.Append((i + ""));

                of.Append(".");
                of.Append(extention.get ());
                if(!File.Exists(of.ToString()))
                    ret=of.ToString();
                        

                i++;
            }
            return new OString(ret);
        }
        public OString createSequencedFileName(OString path)
        {
            return createSequencedFileName(path,new OString("txt"));
        }
        public OVoid deleteFile(OString path)
        {

            // The explicit check is needed because File.Delete does not throw for a missing file.
            if(!File.Exists(path.get()))
                throw new Exception("Could not delete file '"+path.get()+"' , because it does not exist.");

            File.Delete(path.get());
            return OVoid.getVoid();
        }
        public OString fileOpenDialog(OString title)
        {
            
            // Each dialog call builds a fresh requester proxy and wraps the string it returns.
            IPrxRequesters iPr = new IPrxRequesters(IPrxRequesters.create()); 
            
            string res = iPr.getFileOpenRequester(title.get());
            
            return new OString(res);
            
        }
        public OString fileSaveDialog(OString title)
        {
            IPrxRequesters iPr = new IPrxRequesters(IPrxRequesters.create());

            string res = iPr.getFileSaveRequester(title.get());

            return new OString(res);

        }
    }
}
