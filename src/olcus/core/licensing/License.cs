/*
 * Holds a license as an XML document whose root element "License" contains nested "licenseNode"
 * elements, each carrying a name, a hardware key type, a key value, an expiration and a signature.
 * New licenses are built with createLicenseNode and signed with validateElement, and existing ones
 * are read with loadFromFile. checkLicensePath walks a dotted path such as "core.plugins" down the
 * node tree. It checks each node on the way against the local hardware key, its recomputed
 * signature and its expiration. licenseToTree mirrors the same tree into a TreeView, tagging each
 * TreeNode with its XML node.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Text;
using bridenex.support;

namespace bridenex.olcus.core.licensing
{
	public class License
	{
		private XmlDocument lic=null;
		private string fname=null;
		private string licenseVersion = "1.02";

		public License()
		{
			lic = new XmlDocument();
			XmlElement root  = lic.CreateElement("License");
			root.SetAttribute("type","Olcus");
			root.SetAttribute("version",licenseVersion);
			lic.AppendChild(root);
		}

		#region license creation
		/// <summary>
		/// Adds a "core" node under the root with a "plugins" child, both of type 0, with key
		/// "global" and no expiry. Their "---" signature cannot equal the Base64 output
		/// checkElement expects until validateElement is run on each node.
		/// </summary>
		public XmlNode createLicenseFile(){
			XmlNode coreLicense=createLicenseNode("core","0","global","null","---");
			
			lic.ChildNodes[0].AppendChild(coreLicense);
			XmlNode pluginsLicense=createLicenseNode("plugins","0","global","null","---");
			coreLicense.AppendChild(pluginsLicense);
			return coreLicense;
		}
		public void saveToFile(string fname){
			lic.Save(fname);
		}
		/// <summary>
		/// fname is stored only after a load succeeds, so refresh reloads the last file that
		/// parsed.
		/// </summary>
		public void loadFromFile(string fname){
			try{
				lic.Load(fname);
				this.fname=fname;
			}catch(Exception e){throw new Exception("License file corrupt: '"+fname+"'",e);}
		}
		public void refresh(){
			this.loadFromFile(fname);
		}
		#endregion

		#region license to tree conversion

		public void licenseToTree(TreeView tv){

			tv.Nodes.Clear();
			
			// Only the first child of the root element becomes the top tree node, and any later
			// top-level nodes are not shown.
			tv.Nodes.Add( licenseToTreeNode(lic.FirstChild.FirstChild) );

		}


		/// <summary>
		/// Recursively builds one TreeNode per element, labelled by its name attribute. Every child
		/// must be an element, because the foreach casts each one to XmlElement.
		/// </summary>
		private TreeNode licenseToTreeNode(XmlNode element){
			XmlElement el = (XmlElement)element;
			TreeNode tn = new TreeNode(el.GetAttribute("name"));
			tn.Tag=element;

			foreach( XmlElement childelement in el.ChildNodes){
				tn.Nodes.Add( licenseToTreeNode(childelement) );
			}
			return tn;
		}

		#endregion


		#region license xmlnode manipulation
		public XmlNode createLicenseNode(string name,string type,string key,string expiration,string license){
			XmlElement el = lic.CreateElement("licenseNode");
			el.SetAttribute("name",name);
			el.SetAttribute("type",type);
			el.SetAttribute("key",key);
			el.SetAttribute("exp",expiration);
			el.SetAttribute("lic",license);
			return el;
		}
		/// <summary>
		/// Signs name, type, key and exp concatenated in the same order checkElement uses. Changing
		/// any of those four attributes therefore requires running this again.
		/// </summary>
		public static void validateElement(XmlElement element){
			string sval =element.GetAttribute("name")+
							element.GetAttribute("type")+
							element.GetAttribute("key")+
							element.GetAttribute("exp");
			element.SetAttribute("lic",evilEncryption(sval));
		}
		#endregion


		#region license check
		/// <summary>
		/// Any failure is rethrown with the whole path in the message; the inner message text is
		/// kept but the original exception is not attached.
		/// </summary>
		public bool checkLicensePath(string path){
			try{
				return checkLicensePath(path,lic.ChildNodes[0].ChildNodes);
			}catch(Exception e){
				throw new Exception("License error for path '"+path+"':"+e.Message);
			}
		}

		/// <summary>
		/// Splits off the first dotted segment; for example, "core.plugins" gives cur "core" and
		/// sub "plugins". It then finds the matching node among startnodes, checks it and recurses
		/// into that node's children with the rest. The path passes only if the node for every
		/// segment passes.
		/// </summary>
		private bool checkLicensePath(string path,XmlNodeList startnodes){
			int dotIndex = path.IndexOf(".");
			string cur=null;
			string sub=null;
			if(dotIndex!=-1){
				cur=path.Substring(0,dotIndex);
				sub=path.Substring(dotIndex+1,path.Length-dotIndex-1);
			}
			else
			{
				cur=path;
				sub="";
			}

			XmlElement nextlicNode = null;
			// If several siblings share the same name, the last one found is used.
			foreach(XmlElement elem in startnodes){
				if(elem.GetAttribute("name").Equals(cur))nextlicNode=elem;
			}

			if(null==nextlicNode)throw new Exception("No license node found for '"+cur+"'");
			try{
				checkElement(nextlicNode);
			}catch(Exception e){
				throw new Exception("License invalid for node '"+cur+"' : "+e.Message);
			}

			if(sub.Equals(""))return true;

			return checkLicensePath(sub,nextlicNode.ChildNodes);
		}
		
		/// <summary>
		/// Returns true or throws, never returning false, so callers depend on the exception to
		/// detect failure. The type attribute selects the SysInfo key source (0 to 3), and key must
		/// equal one local value from that source.
		/// </summary>
		private static bool checkElement(XmlElement element){

			int systemKeyType=-1;
			try{
				systemKeyType = int.Parse(element.GetAttribute("type"));
			}catch(Exception){throw new Exception("Invalid Hardware ID Type "+element.GetAttribute("type"));}
			//Check system hardware key
			if(!SysInfo.checkInfo(element.GetAttribute("key"),systemKeyType)){
				throw new Exception("Key value mismatch. License Key : "+element.GetAttribute("key")+
									" local Key: "+Tools.arrayListToString(SysInfo.getInfo(systemKeyType)));
			}
			//validate license entry
			string sval =element.GetAttribute("name")+
				element.GetAttribute("type")+
				element.GetAttribute("key")+
				element.GetAttribute("exp");
			if(!element.GetAttribute("lic").Equals(evilEncryption(sval))){
				throw new Exception("License manipulation warning.");
			}
			//check expiration date
			string expDate = element.GetAttribute("exp");
			// exp holds either the literal "null" for no expiry or a DateTime.ToBinary value
			// written as decimal text.
			if(!expDate.Equals("null")){
				DateTime expdate = DateTime.FromBinary(Int64.Parse(expDate));
				if(DateTime.Now>expdate)throw new Exception("License has expired. Expiration date: "+expdate.ToShortDateString());
			}
			return true;
		}



		/// <summary>
		/// Derives a deterministic string from id. It fills a permutation table and a per-position
		/// table from id's characters, appends numbers combining them, and returns the text as
		/// Base64. Equal input always yields equal output, which is what checkElement relies on.
		/// </summary>
		private static string evilEncryption(string id){

			
			

			StringBuilder sb = new StringBuilder();
			
			byte[] xorbytes=new byte[256];
			byte[] hashbytes=new byte[256];
			

			for(int i=0,j=0;i<255;i++){
				xorbytes[i]=(byte)j;
				hashbytes[i]= (byte) ((i*id[j]*4242)%255);
				j++;
				if(j>=id.Length)j=0;
			}

			for(int i=3;i<32;i++){
				for(int j=0;j<id.Length-2;j+=2){
					int t1=(id[j]*i)%255;
					int t2=(id[j+1]*i)%255;
					byte b = xorbytes[t1];
					xorbytes[t1]=xorbytes[t2];
					xorbytes[t2]=b;
				}
			}

			
			
			for(int i=0;i<254;i++){
				sb.Append(id[xorbytes[i]]^hashbytes[i]);
				if(i<64)sb.Append((hashbytes[i]*42)%64);
				if((i%7==0)||((xorbytes[i]*i)%42==0))sb.Append(xorbytes[i]);
			}
			return Convert.ToBase64String(Encoding.ASCII.GetBytes(sb.ToString()),0,sb.Length);
		}



		/// <summary>
		/// Builds a label from the type's simple name plus 64 characters of the scrambled full name
		/// and GUID.
		/// </summary>
		public static string createSignature(Type typ){
			string fname = typ.FullName+";"+typ.GUID;
		      
			string cryname = typ.Name+" - "+evilEncryption(fname).Substring(1,64);
			return cryname;
		}
		#endregion
	}
}
