/*
 * Converts an XML node and all its descendants into a matching Windows Forms tree, labelling each
 * node with its name and value.
 */
using System.Windows.Forms;
using System.Xml;

namespace bridenex.support
{
	public class XmlTools
	{
		
		
		public static TreeNode xmlToTreeNode(XmlNode node) {
			TreeNode t = new TreeNode(node.Name+":"+node.Value);
			addXmlToTreeNode(node,t);
			return t;
		}

		public static void addXmlToTreeNode(XmlNode node, TreeNode tnode) {
			XmlNodeList childs = node.ChildNodes;

			foreach (XmlNode child in childs) {
				TreeNode n = new TreeNode(child.Name+":"+child.Value);
				addXmlToTreeNode(child,n);
				// Children are filled recursively before being attached to the parent.
				tnode.Nodes.Add(n);
			}
		}
	}
}
