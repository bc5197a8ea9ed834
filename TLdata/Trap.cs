/*
 * Describes one trap: a kinetic model and seven parameters, of which only the first
 * getNumParameters are active (2, 2, 3, 4 or 7 depending on the model). setDefault rebuilds all
 * seven with the energy free and the others fixed, then applies model-specific changes. createFtn
 * builds a new glow function from an n0 parameter and the active values, while adjustFtn pushes
 * the same values into an existing function. changeKineticModel carries the energy and s over to
 * the new model and converts some values between model pairs, and the XML methods write and read
 * only the active parameters.
 */
using System;
using System.Xml;

namespace TLdata
{
	//********** trap **************//
	public class  Trap
	{
		public TLftn.KineticModel kineticModel;
		/// <summary>
		/// Always seven entries, enough for the largest model; entries past getNumParameters are
		/// kept but unused.
		/// </summary>
		public TLftn.Parameter[] param = new TLftn.Parameter[7];
		///*** Constructors ***/

		public Trap() : this(TLftn.KineticModel.GA) {}
		public Trap(TLftn.KineticModel kineticModel)
		{
			this.kineticModel = kineticModel;
			setDefault();
		}
		public Trap(TLftn.KineticModel kineticModel, double energyLevel)
		{
			this.kineticModel = kineticModel;
			setDefault();
			param[0].val = energyLevel;
		}

		/// <summary>
		/// Builds a new Parameter from each source entry, so the copy owns its own array and
		/// Parameter objects.
		/// </summary>
		public Trap(Trap trap)
		{
			this.kineticModel = trap.kineticModel;
			for(int i=0; i<param.Length; i++)
				param[i] = new TLftn.Parameter(trap.param[i]);
		}

		/// <summary>
		/// Replaces this trap's Parameter objects in place; references to the old ones, such as
		/// those Composer.getUnknownOrder compares by identity, stop matching.
		/// </summary>
		public void setTrap(Trap trap){
			this.kineticModel = trap.kineticModel;
			for(int i=0; i<param.Length; i++)
				param[i] = new TLftn.Parameter(trap.param[i]);
		}


		///*** Setting ***/
		public void setDefault()
		{
			param[0] = new TLftn.Parameter(1.5, 0.7, 2, 0.3, 3.5,
				false,  "Energy(eV)");
			param[1] = new TLftn.Parameter(1E+17, 1E+11, 1E+21, 1E+04, 1E+27,
				true, "s");
			param[2] = new TLftn.Parameter(1.0, 1E-05, 1E+05, 1E-10, 1E+08,
				true, "R");
			param[3] = new TLftn.Parameter(1E+11, 1E+08, 1E+14, 1E+05, 1E+17,
				true, "N");
			param[4] = new TLftn.Parameter(1E-10, 1E-13, 1E-07, 1E-15, 1E-04,
				true, "Am");
			param[5] = new TLftn.Parameter(1E+09, 1E+05, 1E+13, 1E+03, 1E+15,
				true, "m0");
			param[6] = new TLftn.Parameter(100, 1.0, 10000, 1E-03, 1E+10,
				true, "nc0");
			
			// O2K starts the energy at 2.0 and relabels s; GOK relabels s and turns the third
			// parameter into a free b.
			switch (kineticModel) {
				case TLftn.KineticModel.O1K:
					break;
				case TLftn.KineticModel.O2K:
					param[0].val = 2.0;
					param[1].tag = "s'";
					break;
				case TLftn.KineticModel.GOK:
					param[1].tag = "s\"";
					param[2].setParameter(1.5, 0.7, 5.0, 0.0,7.0, false,  "b");
					break;
				case TLftn.KineticModel.GA:
					break;
				case TLftn.KineticModel.FI:
					break;
				default:
					break;
			}
		}

		public int getNumParameters()
		{
			// Decides how many leading entries of param are active; FI and any unlisted model use
			// all seven.
			switch (kineticModel) {
				case TLftn.KineticModel.O1K:
					return 2;
				case TLftn.KineticModel.O2K:
					return 2;
				case TLftn.KineticModel.GOK:
					return 3;
				case TLftn.KineticModel.GA:
					return 4;
				default:
					return 7;
			}
		}

		///*** Object Creation ***/
		public TLftn.TLglow createFtn(TLftn.Parameter paramN0, TLftn.TempData tempData)
		{
			// Each model's constructor takes n0 followed by exactly its active parameters in index
			// order.
			TLftn.TLglow ftn;
			switch (kineticModel) {
				case TLftn.KineticModel.O1K:
					ftn = new TLftn.TLglow1OK(paramN0.val, param[0].val, param[1].val, tempData);
					break;
				case TLftn.KineticModel.O2K:
					ftn = new TLftn.TLglow2OK(paramN0.val, param[0].val, param[1].val, tempData);
					break;
				case  TLftn.KineticModel.GOK:
					ftn = new TLftn.TLglowGOK(paramN0.val, param[0].val, param[1].val, param[2].val, tempData);
					break;
				case  TLftn.KineticModel.GA:
					ftn = new TLftn.TLglowGA(paramN0.val, param[0].val, param[1].val, param[2].val, param[3].val, tempData);
					break;
				default:
					ftn = new TLftn.TLglowFI(paramN0.val, param[0].val, param[1].val, param[2].val, param[3].val, param[4].val, param[5].val, param[6].val, tempData);
					break;
			}
			
			return ftn;
		}

		// for speedup
		public void adjustFtn(TLftn.TLglow tlglow, TLftn.Parameter paramN0)
		{
			// Must pass the same argument layout as createFtn for the same model, because it
			// updates a function built that way.
			switch (kineticModel) {
				case TLftn.KineticModel.O1K:
					tlglow.setParameters(paramN0.val, param[0].val, param[1].val);
					break;
				case TLftn.KineticModel.O2K:
					tlglow.setParameters(paramN0.val, param[0].val, param[1].val);
					break;
				case  TLftn.KineticModel.GOK:
					tlglow.setParameters(paramN0.val, param[0].val, param[1].val, param[2].val);
					break;
				case  TLftn.KineticModel.GA:
					tlglow.setParameters(paramN0.val, param[0].val, param[1].val, param[2].val, param[3].val);
					break;
				default:
					tlglow.setParameters(paramN0.val, param[0].val, param[1].val, param[2].val, param[3].val, param[4].val, param[5].val, param[6].val);
					break;
			}
		}

		///*** Change Kinetic Model ***/
		public void changeKineticModel(TLftn.KineticModel kineticModel)
		{
			// Nothing changes when the model is the same; otherwise the new model's defaults are
			// set and then partly overwritten from a copy of the old trap.
			if(this.kineticModel != kineticModel) {
				Trap preTrap = new Trap(this);
				this.kineticModel = kineticModel;
				this.setDefault();

				//ActivationEnery, s DEFAULT
				param[0].setParameter(preTrap.param[0]);
				// The energy parameter is copied whole; for s only value, range and scale are
				// carried, so the new model's label and fixed flag remain.
				param[1].setParameter(preTrap.param[1].val, preTrap.param[1].minVal, preTrap.param[1].maxVal, preTrap.param[1].isLogScale);

				// Energy shifts: leaving O2K subtracts 0.5 and entering O2K adds 0.5. Example: an
				// O1K energy of 1.5 becomes 2.0 under O2K and returns to 1.5 going back.
				switch (preTrap.kineticModel) {
					case TLftn.KineticModel.O1K:
						switch (kineticModel) {
							case TLftn.KineticModel.O1K:
								break;
							case TLftn.KineticModel.O2K:
								param[0].val = param[0].val + 0.5;
								break;
							case TLftn.KineticModel.GOK: // not used so far
								break;
							case TLftn.KineticModel.GA:
								break;
							case TLftn.KineticModel.FI:
								break;
							default:
								break;
						}
						break;
					case TLftn.KineticModel.O2K:
						param[0].val = param[0].val - 0.5;
						switch (kineticModel) {
							case TLftn.KineticModel.O1K:
								break;
							case TLftn.KineticModel.O2K:
								break;
							case TLftn.KineticModel.GOK:
								break;
							case TLftn.KineticModel.GA:
								break;
							case TLftn.KineticModel.FI:
								break;
							default:
								break;
						}
						break;
					case TLftn.KineticModel.GOK:
						switch (kineticModel) {
							case TLftn.KineticModel.O1K:
								break;
							case TLftn.KineticModel.O2K:
								param[0].val = param[0].val + 0.5;
								break;
							case TLftn.KineticModel.GOK:
								break;
							case TLftn.KineticModel.GA:
								// b maps to 10^(b − 2.2); for example, the default b of 1.5 gives
								// about 0.2.
								param[2].val = Math.Pow(10, preTrap.param[2].val - 2.2);
								break;
							case TLftn.KineticModel.FI:  // not used
								double val = Math.Pow(10,preTrap.param[2].val - 2.2);
								if(val < param[2].minVal) val = param[2].minVal;
								param[2].val = val;
								break;
							default:
								break;
						}
						break;
					case TLftn.KineticModel.GA:
						switch (kineticModel) {
							case TLftn.KineticModel.O1K:
								break;
							case TLftn.KineticModel.O2K:
								param[0].val = param[0].val + 0.5;
								break;
							case TLftn.KineticModel.GOK: // not used
								// Inverse mapping log10(value) + 2.2, raised to param[2]'s minimum
								// when it falls below; for example, 1.0 gives 2.2.
								double val = Math.Log10(preTrap.param[2].val) + 2.2;
								if(val < param[2].minVal) val = param[2].minVal;
								param[2].val = val;
								break;
							case TLftn.KineticModel.FI:
								break;
							default:
								break;
						}
						break;
					case TLftn.KineticModel.FI:
						switch (kineticModel) {
							case TLftn.KineticModel.O1K:
								break;
							case TLftn.KineticModel.O2K:
								param[0].val = param[0].val + 0.5;
								break;
							case TLftn.KineticModel.GOK:
								double val = Math.Log10(preTrap.param[2].val) + 2.2;
								if(val < param[2].minVal) val = param[2].minVal;
								param[2].val = val;
								break;
							case TLftn.KineticModel.GA:
								break;
							default:
								break;
						}
						break;
					default:
						break;
				}
			}
		}

		public string getKineticModelStr()
		{
			return getKineticModelStr(this.kineticModel);
		}

		public static string getKineticModelStr(TLftn.KineticModel km)
		{
			switch (km) {
				case TLftn.KineticModel.O1K:
					return "1st order Kinetics";
				case TLftn.KineticModel.O2K:
					return "2nd order Kinetics";
				case TLftn.KineticModel.GOK:
					return "General order K.";
				case TLftn.KineticModel.GA:
					return "General Approx.";
				case TLftn.KineticModel.FI:
					return "Full Iteration";
				default:
					return "Unknown";
			}
		}


		/// <summary>
		/// Inverse of getKineticModelStr; any other text gives FI.
		/// </summary>
		public static TLftn.KineticModel getKineticModel(string str)
		{
			// Uses exact, case-sensitive string comparison against the display strings.
			if(str.Equals(getKineticModelStr(TLftn.KineticModel.O1K)))
				return TLftn.KineticModel.O1K;
			else if(str.Equals(getKineticModelStr(TLftn.KineticModel.O2K)))
				return TLftn.KineticModel.O2K;
			else if(str.Equals(getKineticModelStr(TLftn.KineticModel.GOK)))
				return TLftn.KineticModel.GOK;
			else if(str.Equals(getKineticModelStr(TLftn.KineticModel.GA)))
				return TLftn.KineticModel.GA;
			else return TLftn.KineticModel.FI;
		}


		/*************************** XML ***********************/
		public override string ToString()
		{
			string str = this.getKineticModelStr() + "\r\n";
			for(int i=0; i<this.getNumParameters(); i++)
				str += param[i];
			return str;
		}


		public XmlElement ToXML(XmlDocument doc)
		{
			XmlElement elem = doc.CreateElement("trap");
			// The model is stored by its display string, which setFromXML turns back into a model
			// through getKineticModel.
			elem.SetAttribute("kind", this.getKineticModelStr());
			
			// Only active parameters are written.
			for(int i=0; i<this.getNumParameters(); i++)
				elem.AppendChild(this.param[i].ToXML(doc));
			
			return elem;
		}

		public void setFromXML(XmlElement trapElement)
		{
			// first, transform pram style
			string str = trapElement.Attributes[0].InnerText;
			// Takes the model from the first attribute whatever its name, so kind must be the
			// element's first attribute.
			this.kineticModel = getKineticModel(str);
			// Defaults come first so inactive entries and tags are set before any parameter is
			// read.
			this.setDefault(); // set default value & tag

			// second, get elements
			XmlNodeList list = trapElement.SelectNodes("parameter");
			// Parameter elements overwrite entries 0, 1, 2 and so on in document order; more than
			// seven would run past the array.
			for(int i=0; i<list.Count; i++) {
				this.param[i].setParameter((XmlElement)list.Item(i));
			}
		}

	}
}
