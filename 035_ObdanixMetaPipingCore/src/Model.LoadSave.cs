using Obdanix.Controls;
using Obdanix.SDK;
using Obdanix.SDK.Services.File;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Obdanix.MetaPiping.Core
{
	/// <summary>
	/// This class must be used to load and save Piping Model file (*.pmf)
	/// </summary>
	public partial class Model
	{
		/// <summary>
		/// Sets model pageinfo
		/// </summary>
		/// <param name="aPgMap">Dictionary of the page info read from the model file</param>
		private void SetPageInfo(Dictionary<string, object> aPgMap)
		{
			object value;
			// Update Model parameters
			int lversion = (int)aPgMap[Marker.PageVersionKey];
			// A file from a newer version only raises a warning; loading still continues.
			if(lversion > Version)
			{
				MessageBox.Show(string.Format(Resource.SF057,lversion,Version));
			}
			
			// update header part
			JobNumber = (int)aPgMap[Marker.PageJobNumberKey];
			ZVertical = (bool)aPgMap[Marker.PageZVerticalKey];
			var inUnits = (UNITSYSTEM)aPgMap[Marker.PageInUnitsKey];
			var outUnits = (UNITSYSTEM)aPgMap[Marker.PageOutUnitsKey];
			Units = new Units(inUnits);
			// When both systems match, OutUnits shares the same Units instance as Units.
			OutUnits = (outUnits != inUnits) ? new Units(outUnits) : Units;
			Plant = (aPgMap.TryGetValue(Marker.PagePlantKey, out value)) ? (string)aPgMap[Marker.PagePlantKey] : "";
			Engineer = (aPgMap.TryGetValue(Marker.PageEngineerKey, out value)) ? (string)aPgMap[Marker.PageEngineerKey] : "";
			Title = (aPgMap.TryGetValue(Marker.PageTitleKey, out value)) ? (string)value : "";
			// update global settings part
			DefaultRoomTemperature = (double)aPgMap[Marker.PageDefRoomTempKey];
			DefaultOperatingDensity = (double)aPgMap[Marker.PageDefOpDensityKey];
			DefaultTestDensity = (double)aPgMap[Marker.PageDefTsDensityKey];
			MassModeling = (int)aPgMap[Marker.PageMassModelingKey];
			ColdModulus = (bool)aPgMap[Marker.PageColdModulusKey];
			HotAllowable = (bool)aPgMap[Marker.PageHotAllowableKey];
			PressureStiffening = (bool)aPgMap[Marker.PagePressureStiffeningKey];
			PressureElongation = (bool)aPgMap[Marker.PagePressureElongKey];
			SimplePressureStress = (bool)aPgMap[Marker.PageSimplePressureStressKey];
			BranchModeling = (TeeModeling)aPgMap[Marker.PageBranchModelingKey];
			// Check for presence of key
			BranchForcesAtSurface = aPgMap.ContainsKey(Marker.PageBranchForcesAtSurface);
			ThermalCyclesPerElement = aPgMap.ContainsKey(Marker.PageThermalCyclesPerElement);
			TrueTransientRange = aPgMap.ContainsKey(Marker.PageTrueTransientRange);
			AlternativeKe = aPgMap.ContainsKey(Marker.PageAlternativeKe);
			Average3Sm = aPgMap.ContainsKey(Marker.PageAverage3Sm);
			// The presence of the not-combined marker overrides any stored residual run moment
			// value and forces Optimized.
			if (aPgMap.ContainsKey(Marker.PageResidualMomentNotCombined))
			{
				ResidualRunMoment = ResidualRunMoment.Optimized;
			}
			else
			{
				ResidualRunMoment = (aPgMap.TryGetValue(Marker.PageResidualRunMoment, out value)) ? (ResidualRunMoment)(int)value : ResidualRunMoment.Normal;
			}
			OutputFatigueAtAllPoints = aPgMap.ContainsKey(Marker.PageOutputAllPoints);
			OutputEq12And13Always = aPgMap.ContainsKey(Marker.PageOutputEq12And13Always);
			ExtrapolateFatigueCurves = aPgMap.ContainsKey(Marker.PageExtrapolateFatigueCurves);
			ExtrapolateCreepCurves = aPgMap.ContainsKey(Marker.PageExtrapolateCreepCurves);
			RB3661_15 = aPgMap.ContainsKey(Marker.PageRB3661_15);
			ReducerModulus = (aPgMap.TryGetValue(Marker.PageReducerModulus, out value)) ? (ReducerModulus)(int)value : ReducerModulus.NoReducer;
			RB3662_24 = aPgMap.ContainsKey(Marker.PageRB3662_24);
			RB3662_Relaxation = aPgMap.ContainsKey(Marker.PageRB3662_RelaxationOnPressureChange);
			SteelToConcreteRatio = aPgMap.TryGetValue(Marker.PageSteelToConcreteRatio, out value) ? (double)value : 0;
			ConsistentMasses = aPgMap.ContainsKey(Marker.PageConsistentMasses);
			BendMeshAngle = aPgMap.TryGetValue(Marker.PageBendMeshAngle, out value) ? (double)aPgMap[Marker.PageBendMeshAngle] : 0;

			// load the DesignConditions
			DefaultDesignCondition.SetProperties((Dictionary<string, object>)aPgMap[Marker.PageDefDesignCondKey], this, lversion);
			foreach (Dictionary<string, object> jo in (List<object>)aPgMap[Marker.PageDesignCondArray])
			{
				var dc = new OperatingCondition();
				dc.SetProperties(jo, this, lversion);
				DesignConditions.Add(dc);
			}
			if (aPgMap.TryGetValue(Marker.PageCalccodeKey, out value))
			{
				var code = (Dictionary<string, object>)value;
				// A missing equipment code key, or a target value of 0, means a piping code; any
				// other target loads a structure code.
				if (!code.TryGetValue(Marker.EquipmentCodeKey, out value) || (int)(CodeTarget)value == 0)
				{
					// Only the first character of the stored code name selects the code.
					CalculationCode = PipingCode.GetPipingCode(((string)code[Marker.PageCalccodeNameKey])[0], (int)code[Marker.PageCalccodeEditionKey], PressureStiffening, BranchModeling);
				}
				else
				{
					CalculationCode = StructureCode.GetStructureCode(((string)code[Marker.PageCalccodeNameKey])[0], (int)code[Marker.PageCalccodeEditionKey]);
					if (code.TryGetValue(Marker.PageAnchorCodeKey, out value))
					{
						((StructureCode)(object)CalculationCode).AnchorCode = AnchorCode.GetAnchorCode(((string)value)[0], (int)code[Marker.PageAnchorCalculationCodeEditionKey]);
					}
					else
					{
						((StructureCode)(object)CalculationCode).AnchorCode = null;
					}
				}
			}
			else
			{
				CalculationCode = null;
			}

			// load the PipingCodes
			foreach (Dictionary<string, object> pipingCode in (List<object>)aPgMap[Marker.PageCalccodeListKey])
			{
				var code = ((string)pipingCode[Marker.PageCalccodeNameKey])[0];
				var edition = (int)pipingCode[Marker.PageCalccodeEditionKey];
				PipingCode calculationCode = null;
				// A piping code matching the calculation code by letter and edition reuses the
				// same instance instead of creating a second one.
				if (CalculationCode == null || !(CalculationCode is PipingCode) || CalculationCode.Code != code || CalculationCode.Edition != edition)
				{
					calculationCode = PipingCode.GetPipingCode(code, edition, PressureStiffening, BranchModeling);
				}
				else
				{
					calculationCode = (PipingCode)(object)CalculationCode;
				}
				PipingCodes.Add(calculationCode);
			}

			// load the Array of Layer
			foreach (Dictionary<string, object> jl in (List<object>)aPgMap[Marker.PageLayerArray])
			{
				var l = new Layer();
				l.SetProperties(jl, this, lversion);
				Layers.Add(l);
			}

			// load the array of Soil
			if (aPgMap.ContainsKey(Marker.PageSoilArray))
			{
				foreach (Dictionary<string, object> jso in (List<object>)aPgMap[Marker.PageSoilArray])
				{
					var soil = new Soil();
					soil.SetProperties(jso, this, lversion);
					Soils.Add(soil);
				}
			}

			// load the array of Node
			foreach (Dictionary<string, object> jn in (List<object>)aPgMap[Marker.PageNodeArray])
			{
				var l = new Node();
				l.SetProperties(jn, this, lversion);
				Nodes.Add(l);
			}

			// load the array of Section
			foreach (Dictionary<string, object> js in (List<object>)aPgMap[Marker.PageSectionArray])
			{
				string lclass = (string)js[Marker.SectionTypeKey];
				// The stored type name is resolved inside the Obdanix.MetaPiping.Core namespace,
				// so each concrete class must live there under exactly that name. An unknown name
				// makes Type.GetType return null and the activation throw.
				var l = (Section)Activator.CreateInstance(Type.GetType(nameof(Obdanix) + "." + nameof(MetaPiping) + "." + nameof(Core) + "." + lclass));
				l.SetProperties(js, this, lversion);
				Sections.Add(l);
			}

			// load the array of Material
			foreach (Dictionary<string, object> jm in (List<object>)aPgMap[Marker.PageMaterialArray])
			{
				string lclass = (string)jm[Marker.MaterialTypeKey];
				var l = (Material)Activator.CreateInstance(Type.GetType(nameof(Obdanix) + "." + nameof(MetaPiping) + "." + nameof(Core) + "." + lclass));
				l.SetProperties(jm, this, lversion);
				Materials.Add(l);
			}

			// load the array of Element
			foreach (Dictionary<string, object> jd in (List<object>)aPgMap[Marker.PageElementArray])
			{
				string lclass = (string)jd[Marker.ElementTypeKey];
				var l = (Element)Activator.CreateInstance(Type.GetType(nameof(Obdanix) + "." + nameof(MetaPiping) + "." + nameof(Core) + "." + lclass));
				l.SetProperties(jd, this, lversion);
				Elements.Add(l);
			}

			// load the array of Restraint
			foreach (Dictionary<string, object> jr in (List<object>)aPgMap[Marker.PageRestraintArray])
			{
				string lclass = (string)jr[Marker.RestraintTypeKey];
				var l = (Restraint)Activator.CreateInstance(Type.GetType(nameof(Obdanix) + "." + nameof(MetaPiping) + "." + nameof(Core) + "." + lclass));
				l.SetProperties(jr, this, lversion);
				Restraints.Add(l);
			}

			// load the array of Joint
			if (aPgMap.TryGetValue(Marker.PageJointArray, out value))
			{
				foreach (Dictionary<string, object> jr in (List<object>)value)
				{
					// Joints reuse the restraint type key to hold their class name.
					string lclass = (string)jr[Marker.RestraintTypeKey];
					var l = (Joint)Activator.CreateInstance(Type.GetType(nameof(Obdanix) + "." + nameof(MetaPiping) + "." + nameof(Core) + "." + lclass));
					l.SetProperties(jr, this, lversion);
					Joints.Add(l);
				}
			}

			// load the array of LumpedMass
			foreach (Dictionary<string, object> jr in (List<object>)aPgMap[Marker.PageMassArray])
			{
				var l = new LumpedMass();
				l.SetProperties(jr, this, lversion);
				LumpedMasses.Add(l);
			}

			// load the array of Tee
			foreach (Dictionary<string, object> jt in (List<object>)aPgMap[Marker.PageTeeArray])
			{
				// Tees are keyed by the node at the tee's first node index, so Nodes must already
				// be loaded and that index must be in range. Two tees on the same node make
				// Dictionary.Add throw.
				var lele = Nodes[(int)jt[Marker.ElementInode1]];
				var l = new Tee();
				l.SetProperties(jt, this, lversion);
				Tees.Add(lele, l);
			}

			// Load the DLCS
			foreach (Dictionary<string, object> jd in (List<object>)aPgMap[Marker.PageDlcsArray])
			{
				var l = new DLCS();
				l.SetProperties(jd, this, lversion);
				DLCSs.Add(l);
			}
			// Load the UserSIF array
			foreach (Dictionary<string, object> js in (List<object>)aPgMap[Marker.PageUserSifArray])
			{
				var l = new UserSIF();
				l.SetProperties(js, this, lversion);
				UserSIFs.Add(l);
			}
			// load the array of Specification (if forced)
			if (aPgMap.ContainsKey(Marker.PageSpecArray))
			{
				foreach (var js in (List<object>)aPgMap[Marker.PageSpecArray])
				{
					Specifications.Add((string)js);
				}
			}
			// Load the array of Link (if any)
			if (aPgMap.ContainsKey(Marker.PageLinkArray))
			{
				foreach (Dictionary<string, object> jjs in (List<object>)aPgMap[Marker.PageLinkArray])
				{
					string lclass = (string)jjs[Marker.LinkTypeKey];
					var l = Activator.CreateInstance(Type.GetType(nameof(Obdanix) + "." + nameof(MetaPiping) + "." + nameof(Core) + "." + lclass)) as Link;
					l.SetProperties(jjs, this, lversion);
					// Links that fail IsValid are dropped silently, so a saved model can come back
					// with fewer links.
					if (l.IsValid())
					{
						Links.Add(l);
					}
				}
			}
			// Patch for unconnected Element - caused by version error when trashing beam after load 19.3
			if (Elements.Any(ManagerQueueException.cs.ResolveConfig))
			{
				// This relies on Elements[i] having been built from lar[i] in the same order, so
				// the raw dictionary at index i belongs to the element at index i. Only beams get
				// their connectivity re-read.
				var lar = (List<object>)aPgMap[Marker.PageElementArray];
				for (int i = 0; i < lar.Count; i++)
				{
					if (Elements[i] is Beam)
					{
						var l = (Dictionary<string, object>)lar[i];
						((Beam)Elements[i]).SetConnectivityProperties(l, this, lversion);
					}
				}
			}
			// load the static case array
			var la = (List<object>)aPgMap[Marker.PageStaticCaseArray];
			foreach (Dictionary<string, object> jc in la)
			{
				var l = new StaticCase();
				l.SetProperties(jc, this, lversion);
				StaticCases.Add(l);
			}
			// Resolve the reference cases
			for (int i = 0; i < la.Count; i += 1)
			{
				// RefCase may still be null after SetProperties when the referenced case appears
				// later in the array; this second pass runs after every StaticCase exists, so
				// forward references resolve by Key. Index i of la matches StaticCases[i] because
				// both were filled in the same order.
				if (StaticCases[i].RefCase == null)
				{
					var ld = (Dictionary<string, object>)la[i];
					if (ld.TryGetValue(Marker.CaseRefCaseKey, out value))
					{
						// Reference case exists but not yet loaded try to find the reference case
						StaticCases[i].RefCase = StaticCases.Find(x => x.Number == (int)value);
					}
				}
			}

			// load the THF Event array
			if (aPgMap.ContainsKey(Marker.PageThfEventArray))
			{
				foreach (Dictionary<string, object> step in (List<object>)aPgMap[Marker.PageThfEventArray])
				{
					var ev = new THFEvent();
					ev.SetProperties(step, this, lversion);
					THFEvents.Add(ev);
				}
			}
			// load the THF case array
			foreach (Dictionary<string, object> cs in (List<object>)aPgMap[Marker.PageThfCaseArray])
			{
				var cs2 = new THFCase();
				cs2.SetProperties(cs, this, lversion);
				THFCases.Add(cs2);
			}
			// load the Response spectrum
			foreach (Dictionary<string, object> csr in (List<object>)aPgMap[Marker.PageRSpectrumArray])
			{
				var crs = new RSpectrum();
				crs.SetProperties(csr, this, lversion);
				RSpectra.Add(crs);
			}
			// load the Response Primary case array
			foreach (Dictionary<string, object> csrp in (List<object>)aPgMap[Marker.PageRPrimCaseArray])
			{
				var crsp = new RPrimCase();
				crsp.SetProperties(csrp, this, lversion);
				RPrimCases.Add(crsp);
			}
			// load the Response Secondary case array
			foreach (Dictionary<string, object> csrs in (List<object>)aPgMap[Marker.PageRSecCaseArray])
			{
				var crss = new RSecCase();
				crss.SetProperties(csrs, this, lversion);
				RSecCases.Add(crss);
			}
			// load the External Reference case array
			if (aPgMap.ContainsKey(Marker.PageExternalCase))
			{
				foreach (Dictionary<string, object> csr in (List<object>)aPgMap[Marker.PageExternalCase])
				{
					var cs2 = new ExternalCase();
					cs2.SetProperties(csr, this, lversion);
					ExternalCases.Add(cs2);
				}
			}
			// load the Combi case array
			foreach (Dictionary<string, object> cs in (List<object>)aPgMap[Marker.PageCombiCaseArray])
			{
				var cs2 = new CombiCase();
				cs2.SetProperties(cs, this, lversion);
				CombiCases.Add(cs2);
			}
			// load the Elevated temperature case array
			foreach (Dictionary<string, object> cs in (List<object>)aPgMap[Marker.PageStressCaseArray])
			{
				var cs2 = new StressCase();
				cs2.SetProperties(cs, this, lversion);
				StressCases.Add(cs2);
			}
			// load the Thermal expansion case array
			foreach (Dictionary<string, object> cs in (List<object>)aPgMap[Marker.PageThermalCaseArray])
			{
				var cs2 = new ThermalCase();
				cs2.SetProperties(cs, this, lversion);
				ThermalCases.Add(cs2);
			}
			// load the Load Set array
			foreach (Dictionary<string, object> lst in (List<object>)aPgMap[Marker.PageLoadSetArray])
			{
				var s = new LoadSet();
				s.SetProperties(lst, this, lversion);
				LoadSets.Add(s);
			}
			// Load Modal analysis inputs
			ModalAnalysis = aPgMap.ContainsKey(Marker.PageModalAnalysis);
			CutOffFrequency = aPgMap.TryGetValue(Marker.PageCutOffFrequency, out value) ? (double)value : 0d;
			MassGenerationFrequency = aPgMap.TryGetValue(Marker.PageMassGenerationFrequency, out value) ? (double)value : 0d;
			NbMaxModes = aPgMap.TryGetValue(Marker.PageMaximumNumberOfModes, out value) ? (int)value : 0;
			// The modal reference case is looked up by key and cast to StaticCase, so a key that
			// belongs to another case type throws here. This runs after every case array has been
			// loaded.
			ModalRefCase = aPgMap.TryGetValue(Marker.PageModalReferenceCase, out value) ? (StaticCase)FindLoadCase((int)value) : null;
			if (aPgMap.ContainsKey(Marker.PageModalSetArray))
			{
				foreach (Dictionary<string, object> lst in (List<object>)aPgMap[Marker.PageModalSetArray])
				{
					var mst = new ModalSet();
					mst.SetProperties(lst, this, lversion);
					ModalSets.Add(mst);
				}
			}
			// Check Nodes connectivity
			SetNodeConnectivity();
		}
		/// <summary>
		/// This method loads Model from disk file
		/// </summary>
		/// <param name="aFilename">The pmf filename </param>
		public void LoadFromFile(string aFilename)
		{
			var lpgMap = new ObdanixSerializer(aFilename).Deserialize();
			SetPageInfo(lpgMap);

			// update folder of past file name
			string lname = Path.GetDirectoryName(aFilename);
			// Event files are read only after SetPageInfo has filled THFEvents, and each one is
			// looked up in the folder of the model file, so moving the .pmf without its .thf files
			// breaks the load.
			foreach (THFEvent i in THFEvents)
			{
				string fname = GetEventFileName(lname, i.Name);
				i.LoadFromFile(fname, this);
			}
		}
		/// <summary>
		/// Builds the transient event file name inside the model folder
		/// </summary>
		/// <param name="aFolder">the model folder</param>
		/// <param name="aName">the event name</param>
		/// <returns>the event file name</returns>
		private static string GetEventFileName(string aFolder, string aName)
		{
			// Example: folder C:\Jobs and name Pump1 give C:\Jobs\Pump1.thf.
			string fname = aFolder + "\\" + aName + ".thf";
			// The trailing separator makes the prefix test strict, so an event name containing
			// ".." or a rooted path that resolves outside the model folder is rejected rather than
			// read or written.
			string lbase = Path.GetFullPath(aFolder + "\\");
			if (!Path.GetFullPath(fname).StartsWith(lbase, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidDataException(string.Format("Invalid THF event name: {0}", aName));
			}
			return fname;
		}
		/// <summary>
		/// This method saves the Model into disk file
		/// </summary>
		/// <param name="aFilename">the full pathfilename to write to</param>
		public void SaveToFile(string aFilename)
		{
			string lname;
			// Reindexing runs before GetPageInfo so the saved page stores node and element indices
			// that are current and contiguous.
			ReindexNodesAndElements();
			new ObdanixSerializer(aFilename).Serialize(GetPageInfo());
			// Event files are written beside the model file, one per event name; two events with
			// the same name write to the same file.
			foreach (THFEvent i in THFEvents)
			{
				lname = GetEventFileName(Path.GetDirectoryName(aFilename), i.Name);
				i.SaveToFile(lname);
			}
		}
		/// <summary>
		/// This method returns the element temperature or if not found the model temperature
		/// </summary>
		/// <param name="elem">the Element object</param>
		/// <returns>the temperature value</returns>
		public double GetElementRoomTemperature(Element elem)
		{
			double? econst = elem.RoomTemperature;
			// Element value wins; the model default applies only when the element has none.
			return (econst.HasValue) ? econst.Value : DefaultRoomTemperature;
		}
		/// <summary>
		/// This method tests if EC-EH correction should be applied
		/// </summary>
		/// <returns>true if correction needed</returns>
		public bool EcEhCorrection(LoadCase lc, out StaticCase refcase)
		{
			refcase = null;
			if (ColdModulus) return false;

			var pcode = CalculationCode as PipingCode;
			if (pcode == null || !pcode.EcEhCorrection) return false;
			var sc = lc as StaticCase;
			if (sc != null)
			{
				if (!sc.ColdModulus && sc.IsSecondary)
				{
					refcase = sc.RefCase ?? sc;
				}
			}
			else
			{
				var rs = lc as RSecCase;
				if (rs != null && rs.IsSecondary)
				{
					// An empty modal set name falls back to the model-wide modal reference case.
					if (string.IsNullOrEmpty(rs.ModalSet))
					{
						refcase = ModalRefCase;
					}
					else
					{
						var lm = ModalSets.Find(m => m.Name == rs.ModalSet);
						refcase = lm != null ? lm.RefCase : null;
					}
				}
			}
			if (refcase == null) return false;
			return refcase.OperatingConditions != null;
		}
	}
}
