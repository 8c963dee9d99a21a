/*
 * Gathers hardware identifiers for four key sources, indexed 0 to 3 in the order of types, and
 * matches license key values against them. Each identifier is stored as "header:value", and
 * checkInfo strips the header before comparing. The CPU, mainboard and drive lists are read once
 * through WMI or kernel32 and then cached in static fields for the rest of the process. The
 * ComboBox helpers fill pickers using the same indices and values.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;

using System.IO;
using bridenex.support;
using System.Management;

namespace bridenex.olcus.core.licensing
{
	public class SysInfo
	{
		
		#region system information
			/// <summary>
			/// These index positions match the cases in getInfo and the numeric type attribute that
			/// License parses.
			/// </summary>
			static string[] types = {"GLOBAL","CPU","MAINBOARD","DRIVE"};

			public static void initializeReturnTypes(ComboBox cmb){
				foreach(string s in types){
					cmb.Items.Add(s);
				}
				
			}

			public static void fillLicenseKeys(ComboBox cmb,int idx){
				cmb.Items.Clear();
				cmb.Items.AddRange(getInfo(idx).ToArray());
			}

			public static string getTypeByIDX(int idx){
				return types[idx];
			}
		

			public static ArrayList getInfo(int idxType){
				switch(idxType){
					case 0 : return getGlobal();
					case 1 : return getCpuID();
					case 2 : return getMainboardID();
					case 3 : return getDriveSerials();
					default: throw new Exception("Unknown system ID type");
				}	
			}


			/// <summary>
			/// For example, a license key "1234" matches a cached entry "lwC:1234" once the header
			/// is removed.
			/// </summary>
			public static bool checkInfo(string item,int idxType){
				ArrayList al = getInfo(idxType);
				foreach(string systemkey in al){
					if(item.Equals(removeHeader(systemkey)))return true;
				}
				return false; 
			}

			/// <summary>
			/// Cuts at the first colon only, so a value that itself contains colons keeps them.
			/// </summary>
			public static string removeHeader(string toRemove){
				int index = toRemove.IndexOf(':');
				if(index==-1)return toRemove;
				return toRemove.Substring(index+1);
			}



			private static ArrayList getGlobal(){
				ArrayList al = new ArrayList();
				al.Add("glo:global");
				return al;
			}
			private static ArrayList cpuID=null;		
			/// <summary>
			/// Entries are numbered by processor, e.g. "cpu0:" followed by its id. Because the
			/// cache is filled once, hardware changes are not picked up while the process runs.
			/// </summary>
			public  static ArrayList getCpuID(){
				if(null==cpuID){
					cpuID = new ArrayList();					
					SelectQuery Vsq = new SelectQuery("Win32_processor");
					ManagementObjectSearcher Vmos = new ManagementObjectSearcher(Vsq);
					int count = 0;
					foreach(ManagementObject Vmo in Vmos.Get()){
						cpuID.Add("cpu"+count+":"+Vmo["processorId"].ToString());
						count++;
					}
				}
					
				return cpuID;
			}

			private static ArrayList mainboardID=null;
			public static ArrayList getMainboardID(){
				if(mainboardID==null){
					mainboardID= new ArrayList();
					StringBuilder sb = new StringBuilder();
					SelectQuery Vsq = new SelectQuery("Win32_BaseBoard");
					ManagementObjectSearcher Vmos = new ManagementObjectSearcher(Vsq);
					foreach(ManagementObject Vmo in Vmos.Get()){
						mainboardID.Add("mb:"+Vmo["SerialNumber"].ToString());
					}
				}
				return mainboardID;
			}

			private static ArrayList driveSerials=null;
			/// <summary>
			/// Takes only the first character of each logical drive, so "C:\" yields "lwC:"
			/// followed by that volume's serial.
			/// </summary>
			public static ArrayList getDriveSerials(){
				if(driveSerials==null){
					driveSerials=new ArrayList();
					string[] drives=Directory.GetLogicalDrives();
					for(int i=0;i<drives.Length;i++){
						string drive=drives[i];
						driveSerials.Add("lw"+drive.Substring(0,1)+":"+getVolumeSerial(drive.Substring(0,1)));
					}
				}

				return driveSerials;
			}


			[DllImport("kernel32.dll")] 
			private static extern long GetVolumeInformation(
				string PathName, 
				StringBuilder VolumeNameBuffer,
				UInt32 VolumeNameSize,
				ref UInt32 VolumeSerialNumber,
				ref UInt32 MaximumComponentLength,
				ref UInt32 FileSystemFlags, 
				StringBuilder FileSystemNameBuffer,
				UInt32 FileSystemNameSize); 

			/// <summary>
			/// Appends ":\" to the letter to form a root path such as "C:\", then returns the
			/// volume serial number as unsigned decimal text.
			/// </summary>
			public static string getVolumeSerial(string strDriveLetter) 
			{ 
				UInt32 serNum=0; 
				UInt32 maxCompLen=0; 
				StringBuilder VolLabel = new StringBuilder(256); // Label 
				UInt32 VolFlags=0; 
				StringBuilder FSName = new StringBuilder(256); // File System Name 
				strDriveLetter +=":\\"; 
				long Ret = GetVolumeInformation(strDriveLetter,VolLabel,(UInt32)VolLabel.Capacity, ref serNum, ref maxCompLen, ref VolFlags, FSName, (UInt32)FSName.Capacity); 
				return Convert.ToString(serNum); 
			} 
			#endregion
		
	}
}
