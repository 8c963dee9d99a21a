/*
 * Loads one license file and records the most recently constructed server in a static field, so
 * that other code can reach its License through get(); get throws if no server has been
 * constructed yet.
 */
using System;


using System.Windows.Forms;



using System.Management;

namespace bridenex.olcus.core.licensing{
	public class LicenseServer{
		
		private License lic = null;
		private static LicenseServer globalHook = null;
		
		public LicenseServer(string filename){
			lic=new License();
			lic.loadFromFile(filename);
			LicenseServer.globalHook=this;
		}

		public License getLicense(){
			return this.lic;
		}

		public static License get(){
			if(LicenseServer.globalHook==null)throw new Exception("License server not initialized");
			
			return LicenseServer.globalHook.getLicense();
		}

	}
}
