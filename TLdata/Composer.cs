/*
 * Keeps one fitting setup: a material with its traps, an instrument, a list of distinct exposures
 * and a list of treatments, each treatment grouping glow data that share an exposure and matching
 * temperature data. Every non-fixed parameter is flattened into the unknowns array in one fixed
 * order: the first trap parameters, then instrument parameters, then the remaining trap
 * parameters, then exposure n0 parameters. setUnknowns, setParameters, getUnknownOrder and
 * getUnknownParameter all walk that same order. Adding data and changing traps, the material,
 * treatments or exposures end in resetUnknowns, which resizes and refills the array and refreshes
 * the treatments' functions. getErrWithSetPrm writes a candidate vector back into the parameters
 * and sums the treatments' errors, while the XML methods link treatments and glow data to
 * exposures by list position.
 */
using System;
using System.Collections;
using System.Xml;

namespace TLdata
{

	//********** Composer **************//
	//**********************************//
	public class Composer
	{
		public Material material;
		public Instrument instrument;
		/// <summary>
		/// Distinct exposures, compared with Equals; their order fixes where n0 parameters sit in
		/// unknowns and is the exposureID written to XML.
		/// </summary>
		public ArrayList exposureList;
		/// <summary>
		/// Treatment objects; list position is the treatmentID written to XML and read back by
		/// setFromXML.
		/// </summary>
		public ArrayList treatmentList;
		private string tag = "";
		private string filePath = "";
		// Props of Modification
		private bool isModified = false;
		/// <summary>
		/// Handed to every TempData built in setFromXML and setMaterialFromXML, so setTempProtocol
		/// must run before those calls; until then it is null.
		/// </summary>
		private TLftn.TempProtocol tempProtocol;
		// Unknown
		public double[] unknowns;


		///***************** Constructors ****************/

		public Composer(Material material, Instrument instrument)
		{
			this.material = material;
			this.instrument = instrument;
			exposureList = new ArrayList();
			treatmentList = new ArrayList();
			// Both lists are still empty here, so this first array holds only free trap and
			// instrument parameters.
			resetUnknowns();
		}

		///********************* Settings ****************/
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

		public bool IsModified
		{
			// Reading latches: any treatment reporting a change sets isModified true, and it stays
			// true until false is assigned.
			get {
				for(int i=0; i < treatmentList.Count; i++) {
					if (((Treatment)treatmentList[i]).IsModified) isModified = true;
				}
				return isModified;
			}
			set {
				// Only clearing propagates: assigning false resets every treatment, while true
				// marks just the composer.
				if (value == false) {
					for(int i=0; i < treatmentList.Count; i++) {
						((Treatment)treatmentList[i]).IsModified = value;
					}
				}
				isModified = value;
			}
		}

		public void setTempProtocol (TLftn.TempProtocol tempProtocol)
		{
			this.tempProtocol = tempProtocol;
		}

		// add glow data
		public void addData(TLftn.GlowData glowData)
		{
			TLftn.Exposure glowDataExposure = glowData.getExposure();
			TLftn.TempData glowDataTempData = glowData.getTempData();

			// Joins the first treatment whose temperature data is similar or equal and whose
			// exposure is equal, otherwise starts a new treatment. Example: two glows with equal
			// exposures but dissimilar temperature data give two treatments and one exposure
			// entry.
			bool isFirst = true;
			for(int i=0; i<treatmentList.Count; i++) {
				Treatment treatment = (Treatment)treatmentList[i];
				if((glowDataTempData.isSimilar(treatment.tempData) || glowDataTempData.Equals(treatment.tempData)) && glowDataExposure.Equals(treatment.exposure)){
					treatment.dataList.Add(glowData);
					isFirst = false;
					break;
				}
			}
			if(isFirst) {
				Treatment treatment = new Treatment(material, instrument, glowDataExposure, glowDataTempData);
				treatmentList.Add(treatment);
				treatment.dataList.Add(glowData);
			}
			// Add exposure
			isFirst = true;
			// Keeps the exposure list free of duplicates by Equals, so a shared exposure
			// contributes its n0 parameters once.
			for(int i=0; i<exposureList.Count; i++) {
				TLftn.Exposure exposure = (TLftn.Exposure)exposureList[i];
				if(glowDataExposure.Equals(exposure)) {
					isFirst = false;
					break;
				}
			}
			if(isFirst) exposureList.Add(glowDataExposure);
			// A new exposure adds n0 entries, so unknowns are resized and refilled.
			resetUnknowns();
		}

		
		// remove Data
		public void removeData(TLftn.GlowData glowData) {
			TLftn.Exposure glowDataExposure = glowData.getExposure();
			TLftn.TempData glowDataTempData = glowData.getTempData();
			int targetTreatment = -1;

			// When the glow is its treatment's only member the whole treatment is dropped;
			// otherwise only the glow is removed and the method returns, since the exposure is
			// still in use and the unknowns keep their size.
			for(int i=0; i<treatmentList.Count;i++) {
				Treatment treatment = (Treatment)treatmentList[i];
				for(int j=0;j<treatment.dataList.Count;j++) {
					TLftn.GlowData glowData2 = (TLftn.GlowData)treatment.dataList[j];
					if(glowData.Equals(glowData2)){
						if(treatment.dataList.Count == 1) {
							targetTreatment = i;
						}else{
							treatment.dataList.Remove(glowData);
							return; 
						}
					}
				}
				if(targetTreatment >= 0){
					treatmentList.Remove(treatment);
					break;
				}
			}
			// The exposure leaves the list, shrinking the unknowns, only when no remaining
			// treatment has an equal exposure.
			for(int i=0; i< treatmentList.Count;i++) {
				Treatment treatment = (Treatment)treatmentList[i];
				TLftn.Exposure exp = treatment.exposure;
				if(exp.Equals(glowDataExposure))
					return;
			}

			removeExposure(glowDataExposure);
		}

		// remove Treatment (data set) with its glow data
		public void removeTreatment(Treatment treatment)
		{
			// If another treatment still uses an equal exposure, only the refresh in resetUnknowns
			// is needed; otherwise removeExposure drops the exposure and resets.
			treatmentList.Remove(treatment);
			for(int i=0; i< treatmentList.Count;i++) {
				if(((Treatment)treatmentList[i]).exposure.Equals(treatment.exposure))
				{
					resetUnknowns();
					return;
				}
			}
			removeExposure(treatment.exposure);
		}

		/// <summary>
		/// call after changing exposure.n0Param
		/// </summary>
		public void resetMaterial(Material material)
		{
			// Rebuilds each exposure's n0 list with one default parameter per trap of the new
			// material, so earlier n0 values are lost; treatments then rebuild their functions
			// against the new traps before unknowns are resized.
			this.material = material;
			for(int i=0; i<exposureList.Count; i++) {
				TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
				exp.n0List.Clear();
				for(int j=0; j<this.material.getNumberOfTrap(); j++)
					exp.n0List.Add(TLftn.Exposure.getDefaultExpParameter());
			}
			for(int i=0; i<treatmentList.Count; i++) {
				Treatment treatment = (Treatment)treatmentList[i];
				treatment.material = this.material;
				treatment.createFunctionList();
			}

			resetUnknowns();
		}

		// * changed 06/02 * //
		public void addTrap(int index, Trap trap, ArrayList trap_n0List)
		{
			// Element i of trap_n0List is inserted at index into exposure i's n0 list, so it needs
			// at least one Parameter per listed exposure. Example: index 1 with two exposures
			// inserts trap_n0List[0] and trap_n0List[1] as the second n0 of each exposure.
			material.addTrap(index, trap);
			for(int i=0; i<exposureList.Count; i++) {
				TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
				exp.n0List.Insert(index, (TLftn.Parameter)trap_n0List[i]);
			}
			for(int i=0; i<treatmentList.Count; i++) {
				Treatment treatment = (Treatment)treatmentList[i];
				treatment.createFunctionList();
			}
			resetUnknowns();
		}

		// * changed 06/02 * //
		public void removeTrap(int index)
		{
			// An index outside the trap list throws from material.removeTrap before any exposure's
			// n0 list is touched, leaving the composer unchanged.
			try{
				material.removeTrap(index);
				for(int i=0; i<exposureList.Count; i++) {
					TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
					exp.n0List.RemoveAt(index);
				}
				for(int i=0; i<treatmentList.Count; i++) {
					Treatment treatment = (Treatment)treatmentList[i];
					treatment.createFunctionList();
				}
				resetUnknowns();
			}catch(ArgumentOutOfRangeException e) {
				throw e;
			}
		}

		/// <summary>
		/// update unknowns and parameter
		/// </summary>
		private void removeExposure(TLftn.Exposure exp)
		{
			// ArrayList.Remove takes out the first entry equal to exp.
			exposureList.Remove(exp);
			resetUnknowns();
		}

		public void resetUnknowns()
		{
			// Allocates a fresh array sized to the current free parameters, fills it from the
			// parameters, then pushes the parameter values into each treatment's functions, a step
			// that setParameters would otherwise perform.
			int dim = getUnknownsDimension();
			unknowns = new double[dim];
			setUnknowns();
			// due to non-SetParam
			adjustFunction();
		}

		private void setUnknowns()
		{
			// unknown: assume all parameters are regulated
			int cnt = 0;
			for(int i=0; i<material.trapList.Count; i++) {
				Trap trap = (Trap)material.trapList[i];
				if(!trap.param[0].isFixed) unknowns[cnt++] = trap.param[0].getRegulatedValue();
			}
			for(int i=0; i<instrument.paramArray.Length; i++) {
				if(!instrument.paramArray[i].isFixed) unknowns[cnt++] = instrument.paramArray[i].getRegulatedValue();
			}
			for(int i=0; i<material.trapList.Count; i++) {
				Trap trap = (Trap)material.trapList[i];
				for(int j=1; j<trap.getNumParameters(); j++)
					if(!trap.param[j].isFixed) unknowns[cnt++] = trap.param[j].getRegulatedValue();
			}
			for(int i=0; i<exposureList.Count; i++) {
				TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
				for(int j=0; j<exp.n0List.Count; j++) {
					TLftn.Parameter param = (TLftn.Parameter)exp.n0List[j];
					if(!param.isFixed)	unknowns[cnt++] = param.getRegulatedValue();
				}
			}
		}

		/// <summary>
		/// unknowns[] -> parameter
		/// </summary>
		private void setParameters()
		{
			//assume all parameters are regulated
			int cnt = 0;
			// Must read in exactly the order setUnknowns writes, or values land on the wrong
			// parameters; unknowns must hold at least one value per free parameter.
			for(int i=0; i<material.trapList.Count; i++) {
				Trap trap = (Trap)material.trapList[i];
				if(!trap.param[0].isFixed) trap.param[0].setValRegVal(unknowns[cnt++]);
			}
			for(int i=0; i<instrument.paramArray.Length; i++) {
				if(!instrument.paramArray[i].isFixed) instrument.paramArray[i].setValRegVal(unknowns[cnt++]);
			}
			for(int i=0; i<material.trapList.Count; i++) {
				Trap trap = (Trap)material.trapList[i];
				for(int j=1; j<trap.getNumParameters(); j++)
					if(!trap.param[j].isFixed) trap.param[j].setValRegVal(unknowns[cnt++]);
			}
			for(int i=0; i<exposureList.Count; i++) {
				TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
				for(int j=0; j<exp.n0List.Count; j++) {
					TLftn.Parameter param = (TLftn.Parameter)exp.n0List[j];
					if(!param.isFixed)	param.setValRegVal(unknowns[cnt++]);
				}
			}
			// Refreshes the treatment functions so that getAllError sees the new values.
			adjustFunction();
		}

		/// <summary>
		/// update kinetics function (setting parameter)
		/// </summary>
		private void adjustFunction() 
		{
			for(int i=0; i<treatmentList.Count; i++) {
				Treatment treatment = (Treatment)treatmentList[i];
				treatment.adjustFunctionList();
			}
		}


		/// <summary>
		///  search Parameter
		/// </summary>
		public int getUnknownOrder(TLftn.Parameter param)
		{
			// Returns the zero-based position of param in unknowns, matching by reference, so it
			// must be the very object held by a trap, the instrument or an exposure; fixed or
			// absent parameters give -1.
			if(param.isFixed) return -1;

			int cnt = -1;
			for(int i=0; i<material.trapList.Count; i++) {
				Trap trap = (Trap)material.trapList[i];
				if(!trap.param[0].isFixed) {
					cnt++;
					if(trap.param[0] == param) return cnt;
				}
			}
			for(int i=0; i<instrument.paramArray.Length; i++) {
				if(!instrument.paramArray[i].isFixed) {
					cnt++;
					if(instrument.paramArray[i] == param ) return cnt;
				}
			}
			for(int i=0; i<material.trapList.Count; i++) {
				Trap trap = (Trap)material.trapList[i];
				for(int j=1; j<trap.getNumParameters(); j++)
					if(!trap.param[j].isFixed) {
						cnt++;
						if(trap.param[j] == param) return cnt;
					}
			}
			for(int i=0; i<exposureList.Count; i++) {
				TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
				for(int j=0; j<exp.n0List.Count; j++) {
					TLftn.Parameter p = (TLftn.Parameter)exp.n0List[j];
					if(!p.isFixed) {
						cnt++;
						if(p == param) return cnt;
					}

				}
			}
			return -1;
		}

		public TLftn.Parameter getUnknownParameter(int order)
		{
			// Inverse of getUnknownOrder: walks the same order and returns the parameter at
			// position order, or null when order lies outside the array.
			if(order < 0 || order >= getUnknownsDimension()) return null;

			int cnt = -1;
			for(int i=0; i<material.trapList.Count; i++) {
				Trap trap = (Trap)material.trapList[i];
				if(!trap.param[0].isFixed) {
					cnt++;
					if (cnt == order) return trap.param[0];
				}
			}
			for(int i=0; i<instrument.paramArray.Length; i++) {
				if(!instrument.paramArray[i].isFixed) {
					cnt++;
					if (cnt == order) return instrument.paramArray[i];
				}
			}
			for(int i=0; i<material.trapList.Count; i++) {
				Trap trap = (Trap)material.trapList[i];
				for(int j=1; j<trap.getNumParameters(); j++)
					if(!trap.param[j].isFixed) {
						cnt++;
						if (cnt == order) return trap.param[j];
					}
			}
			for(int i=0; i<exposureList.Count; i++) {
				TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
				for(int j=0; j<exp.n0List.Count; j++) {
					TLftn.Parameter param = (TLftn.Parameter)exp.n0List[j];
					if(!param.isFixed) {
						cnt++;
						if (cnt == order) return param;
					}
				}
			}
			return null;
		}
	

		private int getUnknownsDimension()
		{
			// Counts the same free parameters as setUnknowns in a different grouping (all active
			// trap parameters via the material, then exposure n0 entries, then the instrument);
			// the total must equal what setUnknowns writes.
			int cnt = 0;

			cnt += material.getUnknownsDimension();
			for(int i=0; i<exposureList.Count; i++) {
				TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
				cnt += exp.getUnknownsDimension();
			}
			for(int i=0; i<instrument.paramArray.Length; i++) {
				if(!instrument.paramArray[i].isFixed) cnt++;
			}
			
			return cnt;
		}


		/// <summary>
		/// Calculation, unknowns[] -> Error
		/// </summary>
		public double getAllError()
		{
			// The total is the plain sum of each treatment's error, and 0 when there are no
			// treatments.
			double err = 0;
			for(int i=0; i<treatmentList.Count; i++) {
				Treatment treatment = (Treatment)treatmentList[i];
				err += treatment.getAllError();
			}
			return err;
		}

		public double getErrWithSetPrm(double[] ukn)
		{
			// Keeps the caller's array itself, not a copy, so later changes to that array alter
			// unknowns too until the next resetUnknowns replaces it.
			unknowns = ukn;
			setParameters();
			return getAllError();
		}

		public override string ToString()
		{
			string str = "Instrument\r\n" + instrument;
			str += "Material\r\n" + material;
			str += "Exposure\r\n";
			for(int i=0; i<exposureList.Count; i++) str += exposureList[i];
			return str;
		}

		public void setFromXML(XmlElement composerElement)
		{
			tag = composerElement.GetAttribute("tag");
			filePath = composerElement.GetAttribute("filePath");
			instrument.setFromXML((XmlElement)composerElement.SelectSingleNode("instrument"));
			material.setFromXML((XmlElement)composerElement.SelectSingleNode("material"));

			// exposures
			exposureList.Clear();
			// Exposures are rebuilt in document order; the reader ignores their ID attribute and
			// relies on that order, which ToXML writes to match.
			XmlNodeList list = composerElement.SelectNodes("exposure");
			for(int i=0; i<list.Count; i++ ) {
				TLftn.Exposure exp = new TLftn.Exposure();
				XmlElement expElem = (XmlElement)list.Item(i);
				exp.setFromXML(expElem);
				exposureList.Add(exp);
			}
			// treatment
			treatmentList.Clear();
			XmlNodeList tList = composerElement.SelectNodes("treatment");
			for(int i=0; i<tList.Count; i++ ) {
				XmlElement tElement = (XmlElement)tList.Item(i);
				// exposureID is a position in the exposure list just rebuilt, so it must lie
				// within that list's range.
				int exposureIndex = Convert.ToInt32(tElement.GetAttribute("exposureID"));
				TLftn.TempData tempData = new TLftn.TempData(tempProtocol);
				// Without a tempData element the treatment keeps an empty TempData built on
				// tempProtocol; ToXML writes tempData only for treatments without glow data.
				XmlElement tempDataEl = (XmlElement)tElement.SelectSingleNode("tempData");
				// When tempDat is null, there is no use in XML
				if(tempDataEl != null) {
					tempData.setFromXML(tempDataEl);
					tempData.setIsEditable(true);
				}
				
				Treatment tm = new Treatment(material, instrument, (TLftn.Exposure)exposureList[exposureIndex], tempData);
				treatmentList.Add(tm);
			}

			// glowData
			XmlNodeList gList = composerElement.SelectNodes("glow");
			for(int i=0; i<gList.Count; i++) {
				XmlElement gElem = (XmlElement) gList.Item(i);
				int expIndex = Convert.ToInt32(gElem.GetAttribute("exposureID"));
				int tIndex = Convert.ToInt32(gElem.GetAttribute("treatmentID"));

				// Each glow is appended to the treatment at treatmentID, and that treatment adopts
				// the glow's temperature data, so with several glows the last one's data wins.
				TLftn.GlowData glow = new TLftn.GlowData((TLftn.Exposure)exposureList[expIndex], new TLftn.TempData(tempProtocol));
				TLftn.TempProtocol tp = null;// not use 06/18
				glow.setFromXML(gElem, ref tp);
				Treatment tm2 = (Treatment) treatmentList[tIndex];
				tm2.dataList.Add(glow);
				tm2.tempData = glow.getTempData();
			}
			// Functions are built only after all glows are attached and the treatments'
			// temperature data are final.
			for(int i=0; i<treatmentList.Count; i++) {
				Treatment tm = (Treatment) treatmentList[i];
				tm.createFunctionList();
			}

			// Sizes unknowns for the loaded traps and exposures and pushes the loaded values into
			// the new functions.
			resetUnknowns();


		}


		public XmlElement ToXML(XmlDocument doc, bool writePeakDetail)
		{
			XmlElement elem = doc.CreateElement("composer");
			elem.SetAttribute("tag", tag);
			elem.SetAttribute("filePath", filePath);
			elem.AppendChild(instrument.ToXML(doc));
			elem.AppendChild(material.ToXML(doc));
			// exposure
			for(int i=0; i<exposureList.Count; i++) {
				XmlElement expElem = ((TLftn.Exposure)exposureList[i]).ToXML(doc);
				expElem.SetAttribute("ID", ""+i);
				elem.AppendChild(expElem);
			}
			// treatment

			for(int i=0; i<treatmentList.Count; i++) {
				Treatment tm = (Treatment)treatmentList[i];
				// Treatments are matched to exposures by reference here, not by Equals; 999
				// remains when no listed exposure is that same object.
				int exposureIndex = 999;
				for(int j=0; j<exposureList.Count; j++) {
					if(((TLftn.Exposure)exposureList[j]) == tm.exposure) {
						exposureIndex = j;
						break;
					}
				}

				// writePeakDetail chooses between the treatment's own full element and a bare
				// element holding only the index attributes.
				XmlElement tElement;
				// If no include peak, don't write
				if(writePeakDetail) tElement = tm.ToXML(doc);
				else tElement = doc.CreateElement("treatment");
				
				tElement.SetAttribute("treatmentID", ""+i);
				tElement.SetAttribute("exposureID", ""+exposureIndex);
				// trapNum records how many functions the treatment holds.
				tElement.SetAttribute("trapNum", ""+tm.functionList.Count);

				// Temperature data are written here only for treatments without glow data; the
				// others get it back from their glows on reading.
				if(tm.dataList.Count == 0) {
					XmlElement tempElem = tm.tempData.ToXML(doc);
					tElement.AppendChild(tempElem);
				}

				elem.AppendChild(tElement);
			}

			// GlowData
			for(int i=0; i<treatmentList.Count; i++) {
				Treatment tm = (Treatment)treatmentList[i];
				int exposureIndex = 999;
				for(int j=0; j<exposureList.Count; j++) {
					if(((TLftn.Exposure)exposureList[j]) == tm.exposure) {
						exposureIndex = j;
						break;
					}
				}
				// Glow elements follow all treatments, each carrying its treatment's position and
				// exposure index so that setFromXML can reattach it.
				for(int j=0; j<tm.dataList.Count; j++) {
					TLftn.GlowData data = (TLftn.GlowData)tm.dataList[j];
					XmlElement gElem = data.ToXML(doc);
					gElem.SetAttribute("treatmentID", ""+i);
					gElem.SetAttribute("exposureID", ""+exposureIndex);
					elem.AppendChild(gElem);
				}
			}
			return elem;
		}

		/// <summary>
		///  write GlowData, 予備
		/// </summary>
		public XmlElement GlowDataToXML(XmlDocument doc)
		{
			// Needs a first treatment whose data list is non-empty; otherwise the ArrayList
			// indexer throws ArgumentOutOfRangeException.
			XmlElement elem = ((TLftn.GlowData)((Treatment)treatmentList[0]).dataList[0]).ToXML(doc);
			return elem;
		}

		/// <summary>
		/// change restingMaterial, Setting 06/18
		/// </summary>
		public void setMaterialFromXML(XmlElement materialElement)
		{
			Material mat = new Material();
			mat.setFromXML(materialElement);

			// resetMaterial runs first so existing exposures get n0 lists sized to the new traps
			// before any exposure elements overwrite them.
			this.resetMaterial(mat);

			// A single treatment without glow data counts as a placeholder and is discarded
			// together with all exposures.
			if(treatmentList.Count == 1 && ((Treatment)treatmentList[0]).dataList.Count == 0)
			{
				treatmentList.Clear();
				exposureList.Clear();
			}
			// With no treatments left, one exposure sized to the trap count and one editable
			// TempData form a fresh treatment.
			if(treatmentList.Count == 0) {
				TLftn.Exposure exp = new TLftn.Exposure(material.getNumberOfTrap());
				TLftn.TempData td = new TLftn.TempData(tempProtocol);
				td.setIsEditable(true);
				exposureList.Add(exp);
				treatmentList.Add(new Treatment(material, instrument, exp, td));
				resetUnknowns();
			}
			// Exposure elements inside the material element are applied by position, and exposures
			// beyond their count reuse the first. Example: three exposures and one element set all
			// three from that element.
			XmlNodeList expList = materialElement.SelectNodes("exposure");
			if(expList.Count > 0) {
				for(int i=0; i<exposureList.Count; i++) {
					TLftn.Exposure exp = (TLftn.Exposure)exposureList[i];
					if(i<expList.Count) exp.setFromXML((XmlElement)expList.Item(i));
					else exp.setFromXML((XmlElement)expList.Item(0));
				}
				resetUnknowns();
			}
		}

	}
}
