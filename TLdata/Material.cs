/*
 * Keeps the ordered list of traps for a material plus descriptive text, and reads and writes them
 * as a material XML element. Trap order matters elsewhere: Composer uses it for the order of free
 * parameters and aligns each exposure's n0 list with it by index.
 */
using System;
using System.Collections;
using System.Xml;

namespace TLdata
{

	//********** restingMaterial **************//
	public class Material
	{
		/// <summary>
		/// The initial capacity of 8 only preallocates; the list grows beyond it.
		/// </summary>
		public ArrayList trapList = new ArrayList(8);
		private string tag = "";
		private string filePath = "";
		private string elements;
		private string comment;

		public Material() {}

		// set tag
		public string Tag
		{
			set { tag = value; }
			get { return tag; }
		}

		// File Path
		public string FilePath
		{
			set { filePath = value; }
			get { return filePath; }
		}
		public string Elements
		{
			set { elements = value; }
			get { return elements; }
		}
		public string Comment
		{
			set { comment = value; }
			get { return comment; }
		}

		///********** Add/Remove trap *********/
		public void addTrap(Trap trap)
		{
			trapList.Add(trap);
		}
		public void addTrap(int index, Trap trap)
		{
			// Insert shifts later traps up by one; Composer.addTrap inserts matching n0 entries at
			// the same index to keep them aligned.
			trapList.Insert(index, trap);
		}
		public void removeTrap(Trap trap)
		{
			trapList.Remove(trap);
		}
		public void removeTrap(int index)
		{
			try {
				// An index outside the list throws ArgumentOutOfRangeException, which reaches the
				// caller.
				trapList.RemoveAt(index);
			}catch(ArgumentOutOfRangeException e) {
				throw e;
			}
		}
		public void clearTrap()
		{
			trapList.Clear();
		}

		public int getUnknownsDimension()
		{
			int cnt = 0;
			// Counts only each trap's active parameters, up to getNumParameters, so an inactive
			// entry never enters the unknowns even when it is not fixed.
			for(int i=0; i<trapList.Count; i++) {
				Trap trap = (Trap)trapList[i];
				for(int j=0; j<trap.getNumParameters(); j++)
					if(!trap.param[j].isFixed) cnt++;
			}
			return cnt;
		}

		public int getNumberOfTrap()
		{
			return trapList.Count;
		}

		public override string ToString()
		{ // for debug

			string str = "";
			str += "Tag : " + tag + "\r\n";
			str += "File Path : " + filePath + "\r\n";
			str += "Elements : " + elements + "\r\n";
			if(comment!="")
				str += "Comment : " + comment + "\r\n";
			for(int i=0; i< trapList.Count; i++) {
				str += "Trap" + i + "\r\n" + trapList[i];
			}
			return str;
		}

		/** Writing as XML 06/18 **/
		public XmlElement ToXML(XmlDocument doc)
		{	// Create General Traps Element
			XmlElement elem = doc.CreateElement("material");
			elem.SetAttribute("tag", tag);
			elem.SetAttribute("filePath", filePath);
			elem.SetAttribute("elements", ""+elements);
			elem.SetAttribute("comment", ""+comment);
			for(int i=0; i<trapList.Count; i++)
				elem.AppendChild(((Trap)trapList[i]).ToXML(doc));
			return elem;
		}

		public void setFromXML(XmlElement materialElement)
		{
			// Existing traps are discarded first, so the element fully replaces them; new traps
			// are appended in document order.
			trapList.Clear();
			tag = materialElement.GetAttribute("tag");
			filePath = materialElement.GetAttribute("filePath");
			elements = materialElement.GetAttribute("elements");
			comment = materialElement.GetAttribute("comment");
			XmlNodeList list = materialElement.SelectNodes("trap");
			for(int i=0; i < list.Count; i++) {
				Trap trap = new Trap();
				trap.setFromXML((XmlElement)list.Item(i));
				addTrap(trap);
			}
		}

	}
}
