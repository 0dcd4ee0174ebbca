/*
 * Writes the model to a text file as a list of cards, reusing cards from the previously loaded
 * layout in Cards where they match and creating new ones elsewhere. Every card goes into
 * m_OutCards in a fixed order: header cards, load cases by kind, combinations, load sets, spectra,
 * fatigue curves, materials with their temperature cards, global material, section and condition
 * cards, then one walk over Elements that emits node, material, section, condition, soil and
 * element cards as they change. Cases, regular materials and elements get their Line set to their
 * new index, and Cards is then replaced by m_OutCards. The m_ fields set at the start, and
 * SetUnitFactors, drive the helper writers. The file is then read back to fill Errors unless
 * pridenixMode is on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;

using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
	public partial class Model
	{
		/// <summary>
		/// Create a fre file from study
		/// </summary>
		/// <param name="frefile"> Path of the fre file</param>
		/// <param name="_maxLength"> Length of numbers</param>
		/// <param name="_rotationOption"> Rotation unit option</param>
		/// <param name="_writeHeaders"> Boolean to have headers in TRIFLEX fre file </param>
		/// <param name="_writeImperial"> Boolean to write fre in Imperial </param>
		/// <param name="_inlineRestraint"> Boolean to write restraints inline </param>
		/// <param name="_inlineDLCS"> Boolean to write DLCSs inline </param>
		/// <param name="_inlineINDI"> Boolean to write UserSIFs inline </param>
		/// <param name="_PRIDENIX"> Boolean to write PRIDENIX options </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteFreFile(string frefile, StudyModel study, int _maxLength = 15, int _rotationOption = 0, bool _writeHeaders = false, bool _writeImperial = false, bool _inlineRestraint = true, bool _inlineDLCS = true, bool _inlineINDI = true, bool _PRIDENIX = false, Dictionary<PSObject, List<string>> _extraTitles = null, RSpectrum modifiedSpec = null)
		{
			// When PrepareIssuer returns false the method exits before the file is opened. An
			// existing file at frefile is left untouched, and neither Cards nor any Line value
			// changes.
			if (!AnnotationInterpreter.PrepareIssuer(888)) { return; }

			// Header titles and the settings used by that mode apply only to a model with no
			// existing card layout, meaning Cards is empty. Imperial output also needs m_IsNonMetric
			// set, whatever the argument says.
			this.m_MaxLength = _maxLength; this.m_RotationOption = _rotationOption; m_WriteHeaders = _writeHeaders && this.Cards.Count == 0; this.m_WriteImperial = _writeImperial && this.m_IsNonMetric; this.m_InlineRestraint = _inlineRestraint; this.m_InlineDLCS = _inlineDLCS; this.m_InlineINDI = _inlineINDI; this.m_ExtraTitles = _extraTitles;
			// Taken from Cards.Count before Cards is replaced near the end, so the final read-back
			// decision still reflects whether an old layout existed when the write began.
			bool pridenixMode = _PRIDENIX && this.Cards.Count == 0;

			// The false argument opens the file for overwrite, so an existing file is truncated at
			// once. The encoding name comes from AnnotationInterpreter. The writer is closed
			// either on the empty-model path below or after all cards are written.
			var writer = new StreamWriter(frefile, false, Encoding.GetEncoding(AnnotationInterpreter.HiddenString(3416)));
			// With no elements the file is still created and truncated, but left empty. The method
			// returns before SetUnitFactors and the read-back check.
			if (this.Elements.Count == 0)
			{
				writer.Close();
				return;
			}

			// SetUnitFactors fills the m_...Factor fields used to scale values in the
			// SetFieldValue calls below, so it must run before any card is filled. The rotation
			// factor on the next line becomes π/180 for option 1, 1/1000 for option 2 and 1 for
			// any other option value.
			this.SetUnitFactors();

			// pre-process rotation angles
			this.m_RotationFactor = this.m_RotationOption == 1 ? Math.PI / 180 : this.m_RotationOption == 2 ? 1 / 1000.0 : 1;

			// line 1
			m_OutCards = new List<FreCard>();
			// These per-case dictionaries are handed to the WriteCase... helpers, first for
			// Elements[0] and then for every element in the walk. The same dictionary is used for
			// a case throughout the run, so whatever a helper stores for that case carries from
			// one element to the next.
			Dictionary<StaticCase, OperatingCondition> operatingConditions = new Dictionary<StaticCase, OperatingCondition>();
			Dictionary<StaticCase, ContentDensity> contentDensities = new Dictionary<StaticCase, ContentDensity>();
			Dictionary<StaticCase, StaticAcceleration> staticAccelerations = new Dictionary<StaticCase, StaticAcceleration>();
			Dictionary<StaticCase, DistributedLoad> distributedLoads = new Dictionary<StaticCase, DistributedLoad>();
			Dictionary<StaticCase, Stratification> stratifications = new Dictionary<StaticCase, Stratification>();
			Dictionary<ThermalCase, Transient> transients = new Dictionary<ThermalCase, Transient>();
			Stratification mergedStratification = new Stratification();
			// Scratch reference to the card being filled. It is reassigned before every use and
			// added to m_OutCards once filled.
			FreCard card = null;

			// Default separator for text fields. Every later call that writes a title, description
			// or label passes m_Separator, so the value chosen here applies to the whole file.
			this.m_Separator = '/';
			// Starts at the model's calculation code. During the element walk it follows each
			// piping element's own code, so a class-change card is emitted only where the class
			// really changes.
			PipingCode currentCode = (PipingCode)CalculationCode;
			if (Cards.Count != 0)
			{
				// With an old layout, the first old card is updated in place, so any fields the
				// model does not set keep their old text. Its separator character, or '/' when
				// absent, is reused for the rest of the file.
				card = Cards[0];
				this.m_Separator = card.GetChar(AnnotationInterpreter.HiddenString(3420), '/');
			}
			else
				card = new FreCard(AnnotationInterpreter.HiddenString(1812), -1, -1);
			card.SetFieldValue(AnnotationInterpreter.HiddenString(1840), JobNumber, true);
			if (currentCode != null)
				card.SetFieldValue(AnnotationInterpreter.HiddenString(1836), currentCode.Code, true);
			// ZVertical selects one of two fixed strings for this field. The next two lines write
			// the input and output unit systems as the integer values of their UnitSystem enums.
			card.SetFieldValue(AnnotationInterpreter.HiddenString(1824), this.ZVertical ? AnnotationInterpreter.HiddenString(1828) : AnnotationInterpreter.HiddenString(3424), false);
			card.SetFieldValue(AnnotationInterpreter.HiddenString(1816), (int)this.Units.UnitSystem, false);
			card.SetFieldValue(AnnotationInterpreter.HiddenString(1820), (int)this.OutUnits.UnitSystem, false);
			card.SetFieldValue(AnnotationInterpreter.HiddenString(1844), Plant, this.m_Separator);
			card.SetFieldValue(AnnotationInterpreter.HiddenString(1848), Engineer, this.m_Separator);
			m_OutCards.Add(card);

			// line 2
			card = Cards.Count != 0 ? Cards[1] : new FreCard(AnnotationInterpreter.HiddenString(1856), -1, -1);
			// The second card is reused from Cards[1] when an old layout exists, and otherwise is
			// built fresh under its own name.
			card.SetFieldValue(AnnotationInterpreter.HiddenString(1204), this.MassModeling, false);
			if (currentCode != null)
			{
				// Starts from the code's Edition. A composite code writes one of two strings: one
				// for edition 1 and the other for any other value. Other codes write the number,
				// which may be replaced below.
				int edition = currentCode.Edition;
				if (currentCode is EDFCompositeCode)
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2236), edition == 1 ? AnnotationInterpreter.HiddenString(2240) : AnnotationInterpreter.HiddenString(2244), false);
				else
				{
					// Only an AppXXVICode with Edition above 2 looks at the materials. The edition
					// is then taken from the HDPE spec, if the model has an HDPE material.
					if (currentCode is AppXXVICode && currentCode.Edition > 2)
					{
						// Find returns the first material that IsHDPEMaterial accepts, or null.
						// With null, the code's own Edition is written unchanged.
						HDPEMaterial hdpeMaterial = (HDPEMaterial)this.Materials.Find(ManagerQueueException.dd ?? (ManagerQueueException.dd = new Predicate<Material>(ManagerQueueException.cs.IsHDPEMaterial)));
						if (hdpeMaterial != null)
						{
							// Spec EDF1 gives 3, EDF2 gives 4 and EDF3 gives 5. For any other
							// spec, only edition 4 is raised to 5. Example: Edition 4 with an
							// unmatched spec writes 5, while Edition 3 with the same spec keeps 3.
							switch (hdpeMaterial.Spec)
							{
								case HDPESpec.EDF1:
									edition = 3;
									break;
								case HDPESpec.EDF2:
									edition = 4;
									break;
								case HDPESpec.EDF3:
									edition = 5;
									break;
								default:
									if (edition == 4)
										edition = 5;
									break;
							}
						}
					}
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2236), edition, true);
				}
			}
			// The string pairs are used in opposite orders. Here a true ColdModulus writes string
			// 68, while HotAllowable and PressureElongation below write string 188 when true.
			card.SetFieldValue(AnnotationInterpreter.HiddenString(2276), this.ColdModulus ? AnnotationInterpreter.HiddenString(68) : AnnotationInterpreter.HiddenString(188), false);
			// These three fixed values are written only on a freshly built second card. With an
			// old layout, the values the old card held for these fields stay as they were.
			if (this.Cards.Count == 0)
			{
				card.SetFieldValue(AnnotationInterpreter.HiddenString(3428), AnnotationInterpreter.HiddenString(3432), false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2344), AnnotationInterpreter.HiddenString(188), false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(3436), AnnotationInterpreter.HiddenString(188), false);
			}
			card.SetFieldValue(AnnotationInterpreter.HiddenString(2220), this.HotAllowable ? AnnotationInterpreter.HiddenString(188) : AnnotationInterpreter.HiddenString(68), false);
			card.SetFieldValue(AnnotationInterpreter.HiddenString(2272), this.PressureElongation ? AnnotationInterpreter.HiddenString(188) : AnnotationInterpreter.HiddenString(68), false);
			if (currentCode != null)
			{
				// The pressure-stiffening field is written only for code '0' or 'F'. Other codes
				// leave the field as the card already had it.
				if (currentCode.Code == '0' || CalculationCode.Code == 'F')
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2224), this.PressureStiffening ? AnnotationInterpreter.HiddenString(68) : AnnotationInterpreter.HiddenString(188), false);
				// Codes '8', 'F' and '5' write 0 for simple pressure stress and 2 otherwise. Codes
				// 'E' and 'P' always write 0, and every other code writes 1 for simple and 0
				// otherwise. Example: code 'F' with SimplePressureStress false writes 2.
				int pressureOption = 0;
				if (currentCode.Code == '8' || currentCode.Code == 'F' || currentCode.Code == '5')
					pressureOption = SimplePressureStress ? 0 : 2;
				else if (currentCode.Code == 'E' || currentCode.Code == 'P')
					pressureOption = 0;
				else
				{
					pressureOption = this.SimplePressureStress != false ? 1 : 0;
				}
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2228), pressureOption, false);
				// These three options are written only for class C1 codes. Cards for other classes
				// keep whatever these fields already held.
				if (currentCode.Class == PipingClass.C1)
				{
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2256), this.TrueTransientRange ? AnnotationInterpreter.HiddenString(3432) : AnnotationInterpreter.HiddenString(68), false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2264), this.AlternativeKe ? AnnotationInterpreter.HiddenString(188) : AnnotationInterpreter.HiddenString(68), false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2268), this.Average3Sm ? AnnotationInterpreter.HiddenString(188) : AnnotationInterpreter.HiddenString(68), false);
				}
			}
			// A BranchModeling enum value of 0 maps to 0, Pipe maps to 1 and Class1 maps to 2. Any
			// other value maps to 5.
			int branchOption = (int)this.BranchModeling == 0 ? 0 : BranchModeling == TeeModeling.Pipe ? 1 : BranchModeling == TeeModeling.Class1 ? 2 : 5;
			card.SetFieldValue(AnnotationInterpreter.HiddenString(2232), branchOption, false);
			// PRIDENIX mode, like headers, is only active when Cards is empty. It also turns off
			// the read-back check at the end.
			if (pridenixMode)
			{
				// Fixed option values for pridenixMode. That mode can only be on when Cards was
				// empty, so these values always go onto a new second card.
				card.SetFieldValue(AnnotationInterpreter.HiddenString(3440), 1, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(3444), 1, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), 3, false);
			}
			// The title goes last, through the separator-aware overload, so it is written as free
			// text using m_Separator.
			card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), this.Title, this.m_Separator);
			m_OutCards.Add(card);

			// line 3
			if (this.ModalAnalysis)
			{
				// The third old card is reused only when it carries the modal card's name.
				// Otherwise a fresh modal card is created, and the old third card is not touched
				// here.
				if (this.Cards.Count >= 2 && this.Cards[2].Name == AnnotationInterpreter.HiddenString(1860))
					card = this.Cards[2];
				else
					card = new FreCard(AnnotationInterpreter.HiddenString(1860), -1, -1);
				// A missing modal reference case is written as 0. The same 0-for-none rule is used
				// for every reference-case field in this method.
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2296), this.ModalRefCase != null ? this.ModalRefCase.Number : 0, false);
				// Real values for case-level options are written with factor 1 and a length limit
				// of 20, not m_MaxLength. That limit applies to material and element values.
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2284), this.CutOffFrequency, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2288), this.MassGenerationFrequency, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2292), this.NbMaxModes, false);
				if (pridenixMode)
				{
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2436), 1, false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2332), 1, false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2764), 8, false);
				}
				m_OutCards.Add(card);
			}

			int loadType;
			foreach (StaticCase staticCase in this.StaticCases)
			{
				// Dummy cases are written only when ColdModulus is set. A skipped case gets no
				// card, and its Line is not updated.
				if (staticCase.Category == LoadCategory.Dummy && !ColdModulus)
					continue;
				// Nonlinear cases use a different card name. The case number is the key value, and
				// the case's old Line is passed in, so GetCardAt can match the card from the
				// previous layout.
				card = GetCardAt(staticCase.Line, staticCase.IsNonLinear ? AnnotationInterpreter.HiddenString(1868) : AnnotationInterpreter.HiddenString(1864), AnnotationInterpreter.HiddenString(2300), staticCase.Number.ToString(), false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2296), staticCase.RefCase == null ? 0 : staticCase.RefCase.Number, false);
				// Field 2312 gets string 3432 only when the model itself is not cold-modulus, the
				// case is, and the case equation is '7'. In every other case the field is cleared.
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2312), !this.ColdModulus && staticCase.ColdModulus && staticCase.Equation == '7' ? AnnotationInterpreter.HiddenString(3432) : "", false);
				// If Weight is not Erection: Operating gives 3, Test gives 4, Empty gives 8,
				// anything else 9. For Erection: dynamic cases give 6 if secondary and 1
				// otherwise, cases with disabled hangers give 7 with cold springs and 5 without,
				// and all others give 0. Example: an Erection case that is dynamic and secondary
				// writes 6.
				loadType = 0;
				if (staticCase.Weight != WeightOption.Erection)
					loadType = staticCase.Weight == WeightOption.Operating ? 3 : staticCase.Weight == WeightOption.Test ? 4 : staticCase.Weight == WeightOption.Empty ? 8 : 9;
				else if (staticCase.IsDynamic)
					loadType = staticCase.IsSecondary ? 6 : 1;
				else if (staticCase.DisableHangers)
					loadType = staticCase.ColdSprings != null ? 7 : 5;
				else
				{
					loadType = 0;
				}
				SetCardNumberAndCode(card, loadType, staticCase.Equation, true);
				// Only type 1 cases with a default static acceleration write the 'G' vector on the
				// case card. The acceleration is also stored in staticAccelerations, which
				// WriteCaseAcceleration later receives for this case.
				if (loadType == 1 && staticCase.DefaultStaticAcceleration != null)
				{
					// static acceleration
					WriteVector(card, 'G', staticCase.DefaultStaticAcceleration.Acceleration, 1);

					staticAccelerations[staticCase] = staticCase.DefaultStaticAcceleration;
				}
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2304), staticCase.NbCycles, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2308), staticCase.Duration, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), staticCase.Title, this.m_Separator);
				// Line is set to the index the card is about to take. After the write, each case's
				// Line points at its own card in the new Cards list, which is what the
				// header-title step and the next write rely on.
				staticCase.Line = m_OutCards.Count;
				m_OutCards.Add(card);
			}

			foreach (ThermalCase thermalCase in this.ThermalCases)
			{
				// Thermal cases carry only their number key and title. Every other field on a
				// reused old card is kept as read.
				card = GetCardAt(thermalCase.Line, AnnotationInterpreter.HiddenString(1872), AnnotationInterpreter.HiddenString(2300), thermalCase.Number.ToString(), false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), thermalCase.Title, this.m_Separator);
				thermalCase.Line = m_OutCards.Count;
				m_OutCards.Add(card);
			}

			foreach (RPrimCase rprimCase in this.RPrimCases)
			{
				card = GetCardAt(rprimCase.Line, AnnotationInterpreter.HiddenString(1880), AnnotationInterpreter.HiddenString(2300), rprimCase.Number.ToString(), false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2356), rprimCase.Event, false);
				// Primary response cases always pass load type 1 to SetCardNumberAndCode, and pass
				// false where static and secondary cases pass true.
				SetCardNumberAndCode(card, 1, rprimCase.Equation, false);
				// Finds an existing field accepted by IsCombinationField, so a single-character
				// combined code already on the card can be kept when it still matches the case.
				FreField combinationField = card.Fields.Find(ManagerQueueException.de ?? (ManagerQueueException.de = new Predicate<FreField>(ManagerQueueException.cs.IsCombinationField)));
				if (combinationField != null)
				{
					char combinationCode = combinationField.Value[0];
					int modalCombination;
					int levelCombination;
					int combinationOrder;
					// The first character of the stored code is split into the three integers. If
					// all three equal the case's ModalCombination, LevelCombination and
					// CombinationOrder, the old field stays. Any mismatch clears field 2344 and
					// falls through to write the three separate fields.
					DecodeCombinationCode(combinationCode, out modalCombination, out levelCombination, out combinationOrder);
					if (modalCombination != (int)rprimCase.ModalCombination || levelCombination != (int)rprimCase.LevelCombination || combinationOrder != (int)rprimCase.CombinationOrder)
					{
						card.SetFieldValue(AnnotationInterpreter.HiddenString(2344), "", false);
						combinationField = null;
					}
				}
				// Reached for new cards, for cards without the combined field, and after a
				// mismatch. The separate fields hold the enum values as integers.
				if (combinationField == null)
				{
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2340), (int)rprimCase.ModalCombination, true);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2348), (int)rprimCase.LevelCombination, true);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2352), (int)rprimCase.CombinationOrder, true);
				}
				// None maps to '1', Absolute to '2', SRSSWithModal to 'A', Gupta to 'B' and
				// LindleyYow to 'C'. Any other value maps to '0'.
				char rigidCode = rprimCase.RigidCorrection == RigidCorrection.None ? '1' : rprimCase.RigidCorrection == RigidCorrection.Absolute ? '2' : rprimCase.RigidCorrection == RigidCorrection.SRSSWithModal ? 'A' : rprimCase.RigidCorrection == RigidCorrection.Gupta ? 'B' : rprimCase.RigidCorrection == RigidCorrection.LindleyYow ? 'C' : '0';
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2332), rigidCode, false);
				// The three direction factors are written as plain reals with factor 1 and a
				// length limit of 20.
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2360), rprimCase.FX, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2364), rprimCase.FY, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2368), rprimCase.FZ, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), rprimCase.Title, this.m_Separator);
				rprimCase.Line = m_OutCards.Count;
				m_OutCards.Add(card);
			}

			foreach (RSecCase rsecCase in this.RSecCases)
			{
				card = GetCardAt(rsecCase.Line, AnnotationInterpreter.HiddenString(1884), AnnotationInterpreter.HiddenString(2300), rsecCase.Number.ToString(), false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2356), rsecCase.Event, false);
				// Secondary response cases pass load type 6 and others pass 1, matching the
				// dynamic branch used for static cases.
				SetCardNumberAndCode(card, rsecCase.IsSecondary ? 6 : 1, rsecCase.Equation, true);
				// The secondary combination method is written as its integer enum value.
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2344), (int)rsecCase.SecondaryCombination, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2360), rsecCase.FX, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2364), rsecCase.FY, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2368), rsecCase.FZ, 1, 20, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), rsecCase.Title, this.m_Separator);
				rsecCase.Line = m_OutCards.Count;
				m_OutCards.Add(card);
			}

			foreach (THFCase thfCase in this.THFCases)
			{
				card = GetCardAt(thfCase.Line, AnnotationInterpreter.HiddenString(1876), AnnotationInterpreter.HiddenString(2300), thfCase.Number.ToString(), false);
				SetCardNumberAndCode(card, 1, thfCase.Equation, false);
				// Damping is written as text through ToString, not as a scaled real.
				// RigidCorrection true selects string 68 and false selects string 188.
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2328), thfCase.Damping.ToString(), false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2332), thfCase.RigidCorrection ? AnnotationInterpreter.HiddenString(68) : AnnotationInterpreter.HiddenString(188), false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), thfCase.Title, this.m_Separator);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(3448), AnnotationInterpreter.HiddenString(68), true);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2336), thfCase.ResultantMoment ? AnnotationInterpreter.HiddenString(188) : AnnotationInterpreter.HiddenString(68), true);
				// Searches from the last field back for the first one with an empty value, a
				// non-empty name and a name other than 2444. That field is renamed to 3452. If
				// none exists, a new empty field with that name is appended. Example: fields
				// A="1", B="", and C="" where C is named 2444 — B is renamed.
				int emptyIndex = -1;
				for (int fieldIndex = card.Fields.Count - 1; fieldIndex >= 0; fieldIndex--)
				{
					if (card.Fields[fieldIndex].Value == "" && card.Fields[fieldIndex].Name != "" && card.Fields[fieldIndex].Name != AnnotationInterpreter.HiddenString(2444))
					{
						emptyIndex = fieldIndex;
						break;
					}
				}
				if (emptyIndex == -1)
					card.AddField(AnnotationInterpreter.HiddenString(3452), "", -1, -1);
				else
					card.Fields[emptyIndex].Name = AnnotationInterpreter.HiddenString(3452);
				thfCase.Line = m_OutCards.Count;
				m_OutCards.Add(card);
			}

			// Stress and combination cases come back ordered by their old Line, so the two kinds
			// stay interleaved as in the previous file. A case that is neither type is skipped.
			foreach (LoadCase combination in this.GetCombinationsOrderedByLine())
			{
				StressCase stressCase = combination as StressCase;
				if (stressCase != null)
				{
					card = GetCardAt(stressCase.Line, AnnotationInterpreter.HiddenString(1892), AnnotationInterpreter.HiddenString(2300), stressCase.Number.ToString(), false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2296), stressCase.RefCase == null ? 0 : stressCase.RefCase.Number, false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(3412), stressCase.Equation, false);
					// StressRange is written as 'S'. Any other method is written as the digit
					// character of its enum value, since 48 is '0'. For example, enum value 2
					// gives '2'.
					char methodCode = stressCase.Method != CombinationMethod.StressRange ? (char)(48 + (int)stressCase.Method) : 'S';
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2372), methodCode, true);
					// Each of the three slots has a case-number field and a multiplier field, with
					// names chosen per slot. An empty slot clears both fields, so no value from an
					// old card survives.
					for (int caseIndex = 0; caseIndex < 3; caseIndex++)
					{
						string fieldName;
						switch (caseIndex)
						{
							case 0:
								fieldName = AnnotationInterpreter.HiddenString(2408);
								break;
							case 1:
								fieldName = AnnotationInterpreter.HiddenString(2404);
								break;
							default:
								fieldName = AnnotationInterpreter.HiddenString(2400);
								break;
						}
						if (stressCase.Cases[caseIndex] == null)
							card.SetFieldValue(fieldName, "", false);
						else
							card.SetFieldValue(fieldName, stressCase.Cases[caseIndex].Number, false);
						switch (caseIndex)
						{
							case 0:
								fieldName = AnnotationInterpreter.HiddenString(2420);
								break;
							case 1:
								fieldName = AnnotationInterpreter.HiddenString(2416);
								break;
							default:
								fieldName = AnnotationInterpreter.HiddenString(2412);
								break;
						}
						if (stressCase.Cases[caseIndex] == null)
							card.SetFieldValue(fieldName, "", false);
						else
							card.SetFieldValueWithDefault(fieldName, stressCase.Multipliers[caseIndex], 1, 1, 20);
					}
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), stressCase.Title, this.m_Separator);
					stressCase.Line = m_OutCards.Count;
					m_OutCards.Add(card);
				}
				else
				{
					CombiCase combiCase = combination as CombiCase;
					if (combiCase != null)
					{
						// A combination is spread over as many cards as needed, 20 slots per card.
						// Example: 25 cases give two cards. The first holds cases 0–19; the second
						// holds cases 20–24 in slots 0–4, and its slots 5–19 are cleared. With no
						// cases the loop never runs, so no card is written and Line keeps its old
						// value.
						int combiIndex = 0;
						bool firstCard = true;
						int cardLine = -1;
						while (combiIndex < combiCase.Cases.Count)
						{
							if (firstCard)
							{
								// cardLine holds the combination's old Line before Line is
								// overwritten below. Continuation cards then step through the old
								// lines that followed the first one.
								cardLine = combiCase.Line;
								card = GetCardAt(cardLine, AnnotationInterpreter.HiddenString(1888), AnnotationInterpreter.HiddenString(2300), combiCase.Number.ToString(), false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2296), combiCase.RefCase == null ? 0 : combiCase.RefCase.Number, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2736), combiCase.TY, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(3412), combiCase.Equation, false);
								char combiMethodCode = combiCase.Method != CombinationMethod.StressRange ? (char)(48 + (int)combiCase.Method) : 'S';
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2372), combiMethodCode, true);
							}
							else
							{
								// Continuation cards try the existing lines that follow the
								// combination's first line in the old file. A new combination
								// keeps -1, and GetCardAt is called with -1 for every card.
								if (cardLine != -1)
									cardLine++;
								card = GetCardAt(cardLine, AnnotationInterpreter.HiddenString(1888), AnnotationInterpreter.HiddenString(2300), combiCase.Number.ToString(), false);
							}
							for (int slot = 0; slot < 20; slot++)
							{
								// Slots 0–9 use one name prefix and slots 10–19 another. Both take
								// the digit (slot+1)%10, so slot 0 gives "1", slot 8 gives "9",
								// slot 9 gives "0", and slot 10 starts the second prefix at "1".
								string caseField = slot < 10 ? AnnotationInterpreter.HiddenString(2380) : AnnotationInterpreter.HiddenString(1396);
								caseField += ((slot + 1) % 10).ToString();
								string multiplierField = slot < 10 ? AnnotationInterpreter.HiddenString(2392) : AnnotationInterpreter.HiddenString(2388);
								multiplierField += ((slot + 1) % 10).ToString();
								if (combiIndex < combiCase.Cases.Count)
								{
									card.SetFieldValue(caseField, combiCase.Cases[combiIndex].Number, false);
									card.SetFieldValueWithDefault(multiplierField, combiCase.Multipliers[combiIndex], 1, 1, 20);
								}
								else
								{
									card.SetFieldValue(caseField, "", false);
									card.SetFieldValue(multiplierField, "", false);
								}
								// combiIndex advances for every slot, cleared ones included, so
								// the while loop stops once a whole card has been filled past the
								// last case.
								combiIndex++;
							}
							// Flag, cycles, duration and title belong only on the first card of a
							// combination. Continuation cards carry only case slots.
							if (firstCard)
							{
								firstCard = false;
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2376), combiCase.Flag, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2304), combiCase.NbCycles, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2308), combiCase.Duration, 1, 20, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), combiCase.Title, this.m_Separator);
							}
							// Updated for every card, so after a multi-card combination Line holds
							// the index of its last card.
							combiCase.Line = m_OutCards.Count;
							m_OutCards.Add(card);
						}
					}
				}
			}

			foreach (LoadSet loadSet in this.LoadSets)
			{
				// Load sets have no key field, so only the old Line can tie a load set to its
				// previous card.
				card = GetCardAt(loadSet.Line, AnnotationInterpreter.HiddenString(1896), null, null, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2304), loadSet.NbCycles, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2296), loadSet.RefCase == null ? 0 : loadSet.RefCase.Number, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2228), loadSet.PressureCase == null ? 0 : loadSet.PressureCase.Number, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2340), loadSet.MomentCase == null ? 0 : loadSet.MomentCase.Number, false);
				// A cool-down load set writes its thermal case number negated. Example: thermal
				// case 4 with CoolDown gives -4. A missing thermal case gives 0, which stays 0.
				int thermalNumber = loadSet.ThermalCase == null ? 0 : loadSet.ThermalCase.Number;
				if (loadSet.CoolDown)
					thermalNumber = -thermalNumber;
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2436), thermalNumber, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2376), loadSet.Flag, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2424), loadSet.Situation, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), loadSet.Title, this.m_Separator);
				loadSet.Line = m_OutCards.Count;
				m_OutCards.Add(card);
			}

			foreach (RSpectrum spectrum in this.RSpectra)
			{
				// Spectra are keyed by their Event number.
				card = GetCardAt(spectrum.Line, AnnotationInterpreter.HiddenString(1900), AnnotationInterpreter.HiddenString(2356), spectrum.Event.ToString(), false);
				FreCard existingCard = card;
				// A card that came from the old file, shown by BaseLine not being -1, is kept as
				// is unless this spectrum is the one passed as modifiedSpec. Spectra that are new
				// or modified are rebuilt below.
				if (existingCard.BaseLine != -1 && spectrum != modifiedSpec)
					card = existingCard;
				else
				{
					// The rebuilt card keeps the old card's BaseLine and INCLLine, and its titles
					// when the old card had a layout.
					card = new FreCard(AnnotationInterpreter.HiddenString(1900), existingCard.BaseLine, existingCard.INCLLine);
					int levelStart = -1;
					if (existingCard.BaseLine != -1)
					{
						card.Titles = existingCard.Titles;
						// Finds the first level field, or failing that the first field FlushConfig
						// accepts. All fields before it are copied unchanged. If nothing is found,
						// levelStart stays -1: no old fields are copied and every level block is
						// built fresh.
						levelStart = existingCard.Fields.FindIndex(0, ManagerQueueException.df ?? (ManagerQueueException.df = new Predicate<FreField>(ManagerQueueException.cs.IsLevelField)));
						if (levelStart == -1)
							levelStart = existingCard.Fields.FindIndex(0, ManagerQueueException.dg ?? (ManagerQueueException.dg = new Predicate<FreField>(ManagerQueueException.cs.FlushConfig)));
						if (levelStart != -1)
						{
							for (int copyIndex = 0; copyIndex < levelStart; copyIndex++)
								card.Fields.Add(existingCard.Fields[copyIndex]);
							// When the boundary field is named 2448, only the unnamed fields and
							// those named 2444 are carried over from the rest of the old card.
							// Every other field after the boundary is rebuilt from the model.
							if (existingCard.Fields[levelStart].Name == AnnotationInterpreter.HiddenString(2448))
							{
								for (int tailIndex = levelStart + 1; tailIndex < existingCard.Fields.Count; tailIndex++)
								{
									FreField tailField = existingCard.Fields[tailIndex];
									if (tailField.Name == "" || tailField.Name == AnnotationInterpreter.HiddenString(2444))
										card.Fields.Add(tailField);
								}
							}
						}
					}
					// Header fields of the spectrum are always rewritten from the model, including
					// damping and duration with factor 1 and a length limit of 20.
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2356), spectrum.Event, false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2396), spectrum.Name, false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2280), spectrum.Title, this.m_Separator);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2256), spectrum.IsPeriodSpectrum ? AnnotationInterpreter.HiddenString(188) : AnnotationInterpreter.HiddenString(68), false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2372), (int)spectrum.InterpolationMethod, false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2456), spectrum.Damping, 1, 20, false);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2460), spectrum.Duration, 1, 20, false);
					foreach (RLevel level in spectrum.RLevels)
					{
						LevelFieldMatcher levelClosure = new LevelFieldMatcher();
						levelClosure.lv = level;
						// Only named levels get a level block. An unnamed level still writes its
						// curves below, straight after the previous fields.
						if (levelClosure.lv.Name != "")
						{
							FreCard levelCard = new FreCard("", -1, -1);
							// Looks for this level's old block from levelStart onward, using
							// NamesLevel on the level stored in the matcher. If there is none, the
							// block starts with a new 2348 field holding the level name.
							int levelIndex = levelStart != -1 ? existingCard.Fields.FindIndex(levelStart, new Predicate<FreField>(levelClosure.NamesLevel)) : -1;
							if (levelIndex == -1)
								levelCard.AddField(AnnotationInterpreter.HiddenString(2348), levelClosure.lv.Name, -2, 5);
							else
							{
								FreField levelField = existingCard.Fields[levelIndex];
								levelCard.Fields.Add(levelField);
								// Copies the displacement, phase, unnamed and 2444 fields that
								// follow the matched level field. The copy stops at the next field
								// named 2348, which starts the next level. Fields with any other
								// name are skipped.
								for (int nextIndex = levelIndex + 1; nextIndex < existingCard.Fields.Count; nextIndex++)
								{
									levelField = existingCard.Fields[nextIndex];
									if (levelField.Name == AnnotationInterpreter.HiddenString(2464) || levelField.Name == AnnotationInterpreter.HiddenString(2468) || levelField.Name == AnnotationInterpreter.HiddenString(2472) || levelField.Name == AnnotationInterpreter.HiddenString(2476) || levelField.Name == "" || levelField.Name == AnnotationInterpreter.HiddenString(2444))
										levelCard.Fields.Add(levelField);
									else if (levelField.Name == AnnotationInterpreter.HiddenString(2348))
										break;
								}
							}
							// Level displacements are scaled by m_DisplacementFactor and then
							// overwrite any copied values. The finished block is appended to the
							// spectrum card.
							levelCard.SetFieldValue(AnnotationInterpreter.HiddenString(2464), levelClosure.lv.DX, this.m_DisplacementFactor, 20, false);
							levelCard.SetFieldValue(AnnotationInterpreter.HiddenString(2468), levelClosure.lv.DY, this.m_DisplacementFactor, 20, false);
							levelCard.SetFieldValue(AnnotationInterpreter.HiddenString(2472), levelClosure.lv.DZ, this.m_DisplacementFactor, 20, false);
							levelCard.SetFieldValue(AnnotationInterpreter.HiddenString(2476), levelClosure.lv.Phase, false);
							foreach (FreField field in levelCard.Fields)
								card.Fields.Add(field);
						}
						// A curve shared by several axes is written once with a combined
						// direction. Example: X and Z share one curve object and Y has its own.
						// Axis 0 writes the X curve with direction strings 912 and 996, axis 1
						// writes Y, and axis 2 is skipped because Z equals X.
						for (int axis = 0; axis < 3; axis++)
						{
							RCurve curve = null;
							string direction;
							if (axis == 0)
							{
								curve = levelClosure.lv.XCurve;
								direction = AnnotationInterpreter.HiddenString(912);
								if (levelClosure.lv.YCurve == curve)
									direction += AnnotationInterpreter.HiddenString(916);
								if (levelClosure.lv.ZCurve == curve)
									direction += AnnotationInterpreter.HiddenString(996);
							}
							else if (axis == 1)
							{
								if (levelClosure.lv.YCurve == levelClosure.lv.XCurve)
									continue;
								curve = levelClosure.lv.YCurve;
								direction = AnnotationInterpreter.HiddenString(916);
								if (levelClosure.lv.ZCurve == curve)
									direction += AnnotationInterpreter.HiddenString(996);
							}
							else
							{
								if (levelClosure.lv.ZCurve == levelClosure.lv.XCurve || levelClosure.lv.ZCurve == levelClosure.lv.YCurve)
									continue;
								curve = levelClosure.lv.ZCurve;
								direction = AnnotationInterpreter.HiddenString(996);
							}
							card.AddField(AnnotationInterpreter.HiddenString(2448), direction, -2, 7);
							for (int point = 0; point < curve.NbPoints; point++)
							{
								// Each point becomes a field whose name is the X value, a fixed
								// separator string and the Y value, with an empty field value.
								// Only the first point passes -2 as the third argument.
								card.AddField(curve.X[point].ToString() + AnnotationInterpreter.HiddenString(3456) + curve.Y[point].ToString(), "", point == 0 ? -2 : -1, 9);
							}
							// Curve limits F1 and F2 are added only when nonzero, so a zero limit
							// leaves no field at all.
							if (curve.F1 != 0)
								card.AddField(AnnotationInterpreter.HiddenString(2480), curve.F1.ToString(), -1, -1);
							if (curve.F2 != 0)
								card.AddField(AnnotationInterpreter.HiddenString(2484), curve.F2.ToString(), -1, -1);
						}
					}
				}
				spectrum.Line = m_OutCards.Count;
				m_OutCards.Add(card);
			}

			// Groups regular materials by fatigue curve. fatigueMaterials holds one representative
			// per distinct curve, as judged by EqualFatigueCurve. fatigueIndex maps each material
			// to its representative's position. A material without a curve gets FC 0 and no entry.
			var fatigueMaterials = new List<RegularMaterial>();
			var fatigueIndex = new Dictionary<RegularMaterial, int>();
			foreach (Material material in this.Materials)
			{
				RegularMaterial regular = material as RegularMaterial;
				if (regular != null)
				{
					if (regular.FatigueCurve == null)
						regular.FC = 0;
					else
					{
						int found = -1;
						for (int candidate = 0; candidate < fatigueMaterials.Count; candidate++)
						{
							if (regular.EqualFatigueCurve(fatigueMaterials[candidate]))
							{
								found = candidate;
								break;
							}
						}
						if (found == -1)
						{
							found = fatigueMaterials.Count;
							fatigueMaterials.Add(regular);
						}
						fatigueIndex[regular] = found;
					}
				}
			}
			if (fatigueMaterials.Count > 0)
			{
				var usedNumbers = new List<int>();
				bool reuseCards = true;
				foreach (RegularMaterial candidateMaterial in fatigueMaterials)
				{
					// Old curve numbers are kept only when every representative has a nonzero FC
					// and no two share one. Example: FC 3 and 5 are kept. If one FC is 0, or two
					// are 3, all representatives are renumbered 1, 2, … in list order.
					if (candidateMaterial.FC == 0 || usedNumbers.Contains(candidateMaterial.FC))
					{
						reuseCards = false;
						break;
					}
					usedNumbers.Add(candidateMaterial.FC);
				}
				int firstFatigueCard = -1;
				int lastFatigueCard = -1;
				if (!reuseCards)
				{
					for (int fcIndex = 0; fcIndex < fatigueMaterials.Count; fcIndex++)
						fatigueMaterials[fcIndex].FC = fcIndex + 1;
				}
				else
				{
					// When old numbers are kept, finds the first contiguous run of old fatigue
					// cards, starting from index 2. The run ends at the first card of another name
					// after it began.
					for (int cardIndex = 2; cardIndex < Cards.Count; cardIndex++)
					{
						if (Cards[cardIndex].Name == AnnotationInterpreter.HiddenString(2024))
						{
							if (firstFatigueCard == -1)
								firstFatigueCard = cardIndex;
							lastFatigueCard = cardIndex;
						}
						else if (firstFatigueCard != -1)
							break;
					}
				}
				// Copies each representative's final number to every material sharing its curve,
				// so materials with equal curves all write the same FC.
				foreach (KeyValuePair<RegularMaterial, int> pair in fatigueIndex)
					pair.Key.FC = fatigueMaterials[pair.Value].FC;
				foreach (RegularMaterial curveMaterial in fatigueMaterials)
				{
					int curveNumber = curveMaterial.FC;
					int reuseLine = -1;
					// Looks within the old run for the first card whose 2412 field equals this
					// curve's number. That card becomes the first reused card for the curve.
					if (reuseCards && firstFatigueCard != -1)
					{
						for (int searchIndex = firstFatigueCard; searchIndex <= lastFatigueCard; searchIndex++)
						{
							if (Cards[searchIndex].GetInteger(AnnotationInterpreter.HiddenString(2412), 0) == curveNumber)
							{
								reuseLine = searchIndex;
								break;
							}
						}
					}
					// Three points go on each card: column runs 1, 2, 3 and a new card starts
					// whenever it returns to 1. Example: 7 points fill columns 1–3, then 1–3, then
					// 1, giving three cards.
					int column = 0;
					for (int pointIndex = 0; pointIndex < curveMaterial.FatigueCurve.Count; pointIndex++)
					{
						column++;
						if (column == 4)
							column = 1;
						if (column == 1)
						{
							// A continuation reuses the next old line only if it lies inside the
							// run and still carries the same curve number. Otherwise this card and
							// every later card of the curve are built fresh.
							if (pointIndex != 0 && reuseLine != -1)
							{
								if (reuseLine < lastFatigueCard)
								{
									reuseLine++;
									if (Cards[reuseLine].GetInteger(AnnotationInterpreter.HiddenString(2412), 0) != curveNumber)
										reuseLine = -1;
								}
								else
									reuseLine = -1;
							}
							if (reuseLine != -1)
							{
								card = Cards[reuseLine];
								// Field 2744 is reset to 0 on every reused fatigue card. A new
								// card instead gets the curve number as its key field.
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2744), 0, false);
							}
							else
							{
								card = new FreCard(AnnotationInterpreter.HiddenString(2024), -1, -1);
								card.AddField(AnnotationInterpreter.HiddenString(2412), curveNumber.ToString(), -1, -1);
							}
							m_OutCards.Add(card);
						}
						// Stress keys are converted from MKS into the output unit system. The
						// paired value is written without conversion, and both fields use
						// m_MaxLength. Field names are formatted with the column number.
						card.SetFieldValue(string.Format(AnnotationInterpreter.HiddenString(3460), column), Units.ConvertFromMKS(UNIT.Stress, curveMaterial.FatigueCurve.Keys[pointIndex]), 1, this.m_MaxLength, false);
						card.SetFieldValue(string.Format(AnnotationInterpreter.HiddenString(2776), column), curveMaterial.FatigueCurve.Values[pointIndex], 1, this.m_MaxLength, false);
					}
					// On a reused card, the columns after the last point are cleared so that old
					// points do not survive. Example: 4 points end at column 1, so columns 2 and 3
					// are emptied. New cards need no clearing.
					if (reuseLine != -1 && column < 3)
					{
						for (int emptyColumn = column + 1; emptyColumn <= 3; emptyColumn++)
						{
							card.SetFieldValue(string.Format(AnnotationInterpreter.HiddenString(3460), emptyColumn), "", false);
							card.SetFieldValue(string.Format(AnnotationInterpreter.HiddenString(2776), emptyColumn), "", false);
						}
					}
				}
			}


			// Default room temperature, chosen by code letter. A material card writes its room
			// temperature only when it differs from this value or the card already has that field.
			double defaultRoomTemperature = CalculationCode.Code == 'E' || CalculationCode.Code == 'F' || CalculationCode.Code == 'P' ? 20 : 21.11;

			// process materials list
			int lastLine = -1;
			// Non-regular materials get Line -1 and no card here. lastLine ends as the old Line of
			// the last regular material that had one, which anchors the scan of the global cards
			// below.
			foreach (Material mat in this.Materials)
			{
				RegularMaterial rmat = mat as RegularMaterial;
				if (rmat == null)
				{
					mat.Line = -1;
					continue;
				}

				int index = mat.Line;
				if (index != -1)
					lastLine = index;

				// Material cards are keyed by material name. index keeps the old Line so the
				// temperature cards that followed it in the old file can be matched one by one.
				card = GetCardAt(mat.Line, AnnotationInterpreter.HiddenString(2016), AnnotationInterpreter.HiddenString(1836), mat.Name, false);

				card.SetFieldValue(AnnotationInterpreter.HiddenString(2744), 0, false);

				card.SetFieldValue(AnnotationInterpreter.HiddenString(2716), mat.ThermalExpansionOption, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2736), (int)mat.Type, 1, 20, false);
				// Poisson is written only when the card already has that field or the value
				// differs from the default: 0.25 for composites and 0.3 otherwise. New cards for
				// default materials therefore omit it.
				double pvalue = mat.Type == MaterialType.Composite ? 0.25 : 0.3;
				if (card.Fields.Find(ManagerQueueException.dh ?? (ManagerQueueException.dh = new Predicate<FreField>(ManagerQueueException.cs.IsPoissonField))) != null || mat.Poisson != pvalue)
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2740), mat.Poisson, 1, this.m_MaxLength, false);
				MaterialMatcher materialClosure = new MaterialMatcher();
				materialClosure.mat = mat;
				// Room temperature comes from the first element that UsesMaterial accepts and that
				// has a RoomTemperature. Otherwise it is the model's DefaultRoomTemperature. It is
				// compared with the code default before conversion and written converted from MKS.
				Element element = Elements.Find(new Predicate<Element>(materialClosure.UsesMaterial));
				double tvalue = element != null && element.RoomTemperature.HasValue ? element.RoomTemperature.Value : this.DefaultRoomTemperature;
				double temp = tvalue;
				if (card.Fields.Find(ManagerQueueException.di ?? (ManagerQueueException.di = new Predicate<FreField>(ManagerQueueException.cs.IsRoomTemperatureField))) != null || temp != defaultRoomTemperature)
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2724), Units.ConvertTemperatureFromMKS(temp), 1, this.m_MaxLength, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2748), Units.ConvertTemperatureFromMKS(mat.MaxTemperature), 1, this.m_MaxLength, false);
				card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(mat.Description) ? "" : mat.Description, this.m_Separator);
				mat.Line = m_OutCards.Count;
				m_OutCards.Add(card);

				// Each property temperature gets its own card, converted from MKS. The old card is
				// reused only if it directly follows the previous one, has name 2020 and holds
				// exactly the same converted temperature.
				for (int temperatureIndex = 0; temperatureIndex < rmat.NbTemperatures; temperatureIndex++)
				{
					double temperature = Units.ConvertTemperatureFromMKS(rmat.GetPropertyTemperature(temperatureIndex));
					if (index != -1)
					{
						index++;
						if (index < Cards.Count && Cards[index].Name == AnnotationInterpreter.HiddenString(2020))
						{
							// Once one temperature does not match, index becomes -1, and every
							// remaining temperature of this material gets a new card. Example: old
							// temperatures 20 and 100 against new temperatures 20 and 150 — the
							// first is reused, the second is new.
							if (Cards[index].GetReal(AnnotationInterpreter.HiddenString(2496), 0, 1, false) == temperature)
								card = Cards[index];
							else
								index = -1;
						}
						else
							index = -1;
					}
					if (index == -1)
						card = new FreCard(AnnotationInterpreter.HiddenString(2020), -1, -1);
					Dictionary<string, double> properties = rmat.GetPropertyDictionary(temperatureIndex);
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2496), temperature, 1, this.m_MaxLength, false);
					foreach (KeyValuePair<string, double> property in properties)
					{
						string propertyName = property.Key;
						double propertyValue = property.Value;
						if (propertyName != null)
						{
							// Only two-character property names are considered. The second
							// character selects a branch, each branch accepts one or two exact
							// names, and any other name goes to the next property through
							// continue.
							switch (propertyName.Length)
							{
								case 2:
									char suffix = propertyName[1];
									switch (suffix)
									{
										case 'X':
											// The thermal expansion value is divided by the linear
											// factor when ThermalExpansionOption is 0, and by the
											// coefficient factor otherwise, matching the option
											// written on the material card.
											if (propertyName != AnnotationInterpreter.HiddenString(2716))
												continue;
											propertyValue /= mat.ThermalExpansionOption == 0 ? this.m_LinearThermalExpansionFactor : this.m_ThermalExpansionCoefficientFactor;
											break;
										case 'H':
											if (propertyName == AnnotationInterpreter.HiddenString(1284) || propertyName == AnnotationInterpreter.HiddenString(2520))
												propertyValue /= this.m_YoungModulusFactor;
											else if (propertyName == AnnotationInterpreter.HiddenString(2220))
												propertyValue /= this.m_StressFactor;
											else
												continue;
											break;
										case '2':
											if (propertyName != AnnotationInterpreter.HiddenString(2756))
												continue;
											propertyValue /= this.m_YoungModulusFactor;
											break;
										// This property is written under name 2760 for codes 'F'
										// and 'X', and under its own name otherwise. Either way it
										// is divided by the stress factor.
										case 'U':
											if (propertyName != AnnotationInterpreter.HiddenString(2344))
												continue;
											if (CalculationCode.Code == 'F' || CalculationCode.Code == 'X')
												propertyName = AnnotationInterpreter.HiddenString(2760);
											propertyValue /= this.m_StressFactor;
											break;
										case 'Y':
											if (propertyName != AnnotationInterpreter.HiddenString(2768))
												continue;
											if (CalculationCode.Code == 'F')
												propertyName = AnnotationInterpreter.HiddenString(2764);
											propertyValue /= this.m_StressFactor;
											break;
										// This property is written only for code 'F', and then
										// under name 2376.
										case 'R':
											if (propertyName != AnnotationInterpreter.HiddenString(2772))
												continue;
											if (CalculationCode.Code != 'F')
												continue;
											propertyName = AnnotationInterpreter.HiddenString(2376);
											propertyValue /= this.m_StressFactor;
											break;
										case 'M':
											if (propertyName != AnnotationInterpreter.HiddenString(3464))
												continue;
											propertyValue /= this.m_StressFactor;
											break;
										case 'O':
											if (propertyName != AnnotationInterpreter.HiddenString(2712))
												continue;
											// Conductivity and diffusivity use unit multipliers
											// from Units, not the m_ factors set by
											// SetUnitFactors.
											propertyValue /= this.Units.GetUnitMultiplier(UNIT.ThermalConductivity);
											break;
										case 'I':
											if (propertyName != AnnotationInterpreter.HiddenString(2448))
												continue;
											propertyValue /= this.Units.GetUnitMultiplier(UNIT.ThermalDiffusivity);
											break;
										default:
											continue;
									}
									break;
								default:
									continue;
							}
							// A zero value clears its field, except for the thermal expansion
							// property, which is always written. Old zero values therefore never
							// linger on reused cards.
							if (propertyValue != 0 || propertyName == AnnotationInterpreter.HiddenString(2716))
								card.SetFieldValue(propertyName, propertyValue, 1, this.m_MaxLength, false, true);
							else
								card.SetFieldValue(propertyName, "", false);
						}
					}
					m_OutCards.Add(card);
				}
			}


			// Each global block — design condition, case operating conditions, first material and
			// named sections — is written once. It goes either where its card sat in the old file
			// or, if it had none, in the fixed order after the scan.
			bool designPending = true;
			bool loadsPending = true;
			bool materialPending = true;
			bool sectionPending = true;
			Material currentMaterial = null;
			PipeSection currentSection = null;
			PipeSection glueSection = null;
			OperatingCondition currentCondition = null;
			// Global cards that follow the materials in the old file are consumed in their
			// original order, so the layout of the old file is kept. The scan stops at the first
			// card of another kind, and lastLine then anchors FindCardBackward for the element cards.
			if (lastLine != -1)
			{
				for (int index = lastLine + 1; index < this.Cards.Count; index++)
				{
					card = Cards[index];
					// The first design-condition card met writes the default design condition at
					// this point. A later card of the same name is dropped, because it is never
					// added to m_OutCards.
					if (card.Name == AnnotationInterpreter.HiddenString(1928))
					{
						if (designPending)
						{
							designPending = false;
							currentCondition = DefaultDesignCondition;
							this.WriteOperatingCondition(currentCondition);
						}
					}
					else if (card.Name == AnnotationInterpreter.HiddenString(1940) || card.Name == AnnotationInterpreter.HiddenString(1936))
					{
						// Either of the two load card names triggers the operating conditions of
						// every static case, taken from Elements[0]. loadsPending then stops the
						// asset loop below from writing them again.
						if (loadsPending)
						{
							loadsPending = false;
							foreach (StaticCase loadCase in this.StaticCases)
								WriteCaseOperatingCondition(operatingConditions, loadCase, Elements[0]);
						}
					}
					else if (card.Name == AnnotationInterpreter.HiddenString(2028))
					{
						// The old material card is updated and added in place, for the material of
						// Elements[0]. A regular material writes its fatigue number, and any other
						// material writes its description when that differs from its name.
						if (materialPending)
						{
							materialPending = false;
							currentMaterial = Elements[0].Material;
							card.SetFieldValue(AnnotationInterpreter.HiddenString(1836), ModelHelper.GetMaterialID(currentMaterial), false);
							RegularMaterial regularMaterial = currentMaterial as RegularMaterial;
							if (regularMaterial != null)
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2412), regularMaterial.FC, false);
							else if (currentMaterial.Description != currentMaterial.Name)
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), currentMaterial.Description, this.m_Separator);
							if (currentMaterial.Line == -1)
								currentMaterial.Line = m_OutCards.Count;
							m_OutCards.Add(card);
						}
					}
					else if (card.Name == AnnotationInterpreter.HiddenString(2032))
					{
						if (sectionPending)
						{
							sectionPending = false;
							// Only sections that PatchConfig accepts, and that have a name, are
							// written here. Unnamed sections are written inline when an element
							// first uses them.
							foreach (PipeSection pipeSection in Sections.Where(ManagerQueueException.dj ?? (ManagerQueueException.dj = new Func<Section, bool>(ManagerQueueException.cs.PatchConfig))))
							{
								if (pipeSection.Name != "")
								{
									currentSection = pipeSection;
									WritePipeSection(pipeSection);
								}
							}
						}
					}
					else if (card.Name != AnnotationInterpreter.HiddenString(2016) && card.Name != AnnotationInterpreter.HiddenString(2020))
					{
						lastLine = index;
						break;
					}
				}
			}

			// Material loop if not exist already
			if (materialPending)
			{
				materialPending = false;
				currentMaterial = Elements[0].Material;
				// Used when the old file had no global material card. It searches back from the
				// first element's old Line, bounded by lastLine, for a card with this material's
				// identifier.
				card = FindCardBackward(Elements[0].Line, lastLine, AnnotationInterpreter.HiddenString(2028), AnnotationInterpreter.HiddenString(1836), ModelHelper.GetMaterialID(currentMaterial), false);
				RegularMaterial regularMaterial = currentMaterial as RegularMaterial;
				if (regularMaterial != null)
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2412), regularMaterial.FC, false);
				else if (currentMaterial.Description != currentMaterial.Name)
					card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), currentMaterial.Description, this.m_Separator);
				if (currentMaterial.Line == -1)
					currentMaterial.Line = m_OutCards.Count;
				m_OutCards.Add(card);
			}
			// Section loop if not exist already
			if (sectionPending)
			{
				sectionPending = false;
				// Sections here are filtered by SelectConfig rather than PatchConfig.
				// currentSection ends as the last named section written, which the element walk
				// compares against.
				foreach (PipeSection pipeSection in Sections.Where(ManagerQueueException.dk ?? (ManagerQueueException.dk = new Func<Section, bool>(ManagerQueueException.cs.SelectConfig))))
				{
					if (pipeSection.Name != "")
					{
						currentSection = pipeSection;
						WritePipeSection(pipeSection);
					}
				}
			}

			// Operating Condition loop if not exist already
			if (designPending)
			{
				designPending = false;
				currentCondition = DefaultDesignCondition;
				this.WriteOperatingCondition(currentCondition);
			}
			// asset loop
			foreach (StaticCase staticCase in StaticCases)
			{
				// Operating conditions are skipped for Elements[0] when the scan already wrote
				// them, which avoids writing them twice. The other case data is always written for
				// Elements[0] before the element walk.
				if (loadsPending)
					WriteCaseOperatingCondition(operatingConditions, staticCase, Elements[0]);
				WriteCaseContentDensity(contentDensities, staticCase, Elements[0]);
				WriteCaseAcceleration(staticAccelerations, staticCase, Elements[0]);
				WriteCaseDistributedLoad(distributedLoads, staticCase, Elements[0]);
				WriteCaseStratification(stratifications, staticCase, Elements[0]);
			}
			foreach (ThermalCase thermalCase in ThermalCases)
				WriteCaseTransients(transients, thermalCase, Elements[0]);


			// generate element lines
			int firstElementCard = m_OutCards.Count;
			// Nodes already written. A node met again is written as a joint reference instead of a
			// full node.
			List<Node> writtenNodes = new List<Node>();
			Node previousNode = null;
			// Bend-chain state shared with FindBendChain through ref parameters. It spans
			// consecutive elements, so it must persist across the loop.
			int remainingBends = 0;
			bool hasBendLoad = false;
			bool carryLoad = false;
			Vector3D bendLoad = new Vector3D();
			Vector3D carriedLoad = new Vector3D();
			bool stressOff = false;
			Soil currentSoil = null;
			for (int elementIndex = 0; elementIndex < Elements.Count; elementIndex++)
			{
				Element element = Elements[elementIndex];
				int elementLine = element.Line;
				Node node1 = element.Node1;
				Node node2 = element.Node2;
				// nodes
				if (node1 != previousNode)
				{
					// node1 is written only when it is not the end node of the previous element. A
					// new node gets a full node card, and a repeated node gets a joint card found
					// back from the element's old Line.
					if (!writtenNodes.Contains(node1))
					{
						writtenNodes.Add(node1);
						WriteNode(node1, true);
					}
					else
					{
						card = FindCardBackward(element.Line, lastLine, AnnotationInterpreter.HiddenString(2040), AnnotationInterpreter.HiddenString(2576), node1.Name, false);
						WriteJoint(card, node1);
						m_OutCards.Add(card);
					}
				}

				// material change
				if (element.Material != null && element.Material != currentMaterial)
				{
					// A material card is emitted only when the element's material differs from the
					// last one written. Elements with a null material keep the current one.
					currentMaterial = element.Material;
					card = FindCardBackward(element.Line, lastLine, AnnotationInterpreter.HiddenString(2028), AnnotationInterpreter.HiddenString(1836), ModelHelper.GetMaterialID(currentMaterial), false);
					RegularMaterial regularMaterial = currentMaterial as RegularMaterial;
					if (regularMaterial != null)
						card.SetFieldValue(AnnotationInterpreter.HiddenString(2412), regularMaterial.FC, false);
					else if (currentMaterial.Description != currentMaterial.Name)
						card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), currentMaterial.Description, this.m_Separator);
					if (currentMaterial.Line == -1)
						currentMaterial.Line = m_OutCards.Count;
					m_OutCards.Add(card);
				}

				// section loop
				if (element is Piping)
				{
					Piping piping = (Piping)element;
					PipeSection elementSection = piping.Section;
					bool sectionChanged = false;
					// pipes
					Pipe pipe = element as Pipe;
					// Glued pipes track their section in glueSection, apart from currentSection,
					// so a glued pipe does not count as a section change for the pipes around it.
					if (pipe != null && pipe.Glue)
					{
						if (elementSection != glueSection)
						{
							sectionChanged = true;
							glueSection = elementSection;
						}
					}
					else if (elementSection != currentSection)
					{
						sectionChanged = true;
						// a change of section size resets the stratification
						if (currentSection != null && elementIndex > 0 && stratifications.Count != 0)
						{
							// A change in diameter or thickness resets each stratification whose
							// Type is Filled or lower to a fresh one of the same type. A change of
							// section name alone does not reset it.
							if (elementSection.Diameter != currentSection.Diameter || elementSection.Thickness != currentSection.Thickness)
							{
								// Keys are copied with ToList because the loop assigns new values
								// into the dictionary, and changing a Dictionary while enumerating
								// its Keys throws.
								foreach (StaticCase stratCase in stratifications.Keys.ToList())
								{
									Stratification stratification = stratifications[stratCase];
									if (stratification != null && stratification.Type <= StratificationType.Filled)
									{
										mergedStratification = new Stratification();
										mergedStratification.Type = stratification.Type;
										stratifications[stratCase] = mergedStratification;
									}
								}
							}
						}
						currentSection = elementSection;
					}
					if (sectionChanged)
					{
						// An unnamed section is written in full at the point of change. A named
						// one gets a reference card, found back from the element's old Line.
						if (elementSection.Name == "")
							WritePipeSection(elementSection);
						else
						{
							card = FindCardBackward(elementLine, lastLine, AnnotationInterpreter.HiddenString(2032), AnnotationInterpreter.HiddenString(1836), elementSection.Name, false);
							// If the card found has a nonzero value in field 2804, a fresh
							// reference card from GetCardAt with -1 is used instead.
							if (card.GetReal(AnnotationInterpreter.HiddenString(2804), 0, 1, false) != 0)
								card = GetCardAt(-1, AnnotationInterpreter.HiddenString(2032), AnnotationInterpreter.HiddenString(1836), elementSection.Name, false);
							m_OutCards.Add(card);
						}
					}
				}

				// asset loop
				foreach (StaticCase elementCase in StaticCases)
				{
					// Every static case and thermal case is offered each element. The helpers
					// receive the shared dictionaries and can write per-element changes.
					WriteCaseOperatingCondition(operatingConditions, elementCase, element);
					WriteCaseContentDensity(contentDensities, elementCase, element);
					WriteCaseAcceleration(staticAccelerations, elementCase, element);
					WriteCaseDistributedLoad(distributedLoads, elementCase, element);
					WriteCaseStratification(stratifications, elementCase, element);
				}

				// transient loop
				foreach (ThermalCase elementThermalCase in ThermalCases)
					WriteCaseTransients(transients, elementThermalCase, element);

				{
					Piping piping = element as Piping;
					if (piping != null)
					{
						// stress off option
						if (piping.StressOff != stressOff)
						{
							// A stress-off card or a stress-on card is emitted only when the flag
							// changes. stressOff starts false, so the first piping element with
							// StressOff set emits one.
							stressOff = piping.StressOff;
							if (stressOff)
								card = GetCardAt(-1, AnnotationInterpreter.HiddenString(1924), null, null, false);
							else
								card = GetCardAt(-1, AnnotationInterpreter.HiddenString(1920), null, null, false);
							m_OutCards.Add(card);
						}
						// piping code
						if (piping.PipingCode != currentCode)
						{
							// A null code on the element means the calculation code. The branch is
							// skipped when the element has no code and currentCode is already the
							// calculation code.
							if (piping.PipingCode != null || currentCode != CalculationCode)
							{
								PipingCode newCode = piping.PipingCode ?? (PipingCode)CalculationCode;
								// A class card is emitted only when the class changes and neither
								// the old nor the new code is 'E' or 'P'. currentCode is updated
								// in either case. Example: class C2 changing to C1 emits the first
								// class card.
								if (newCode.Class != currentCode.Class && currentCode.Code != 'E' && currentCode.Code != 'P' && newCode.Code != 'E' && newCode.Code != 'P')
								{
									switch (newCode.Class)
									{
										case PipingClass.C1:
											card = GetCardAt(-1, AnnotationInterpreter.HiddenString(1904), null, null, false);
											break;
										case PipingClass.C2:
											card = GetCardAt(-1, AnnotationInterpreter.HiddenString(1908), null, null, false);
											break;
										case PipingClass.C3:
											card = GetCardAt(-1, AnnotationInterpreter.HiddenString(1912), null, null, false);
											break;
										default:
											card = GetCardAt(-1, AnnotationInterpreter.HiddenString(1916), null, null, false);
											break;
									}
									m_OutCards.Add(card);
								}
								currentCode = newCode;
							}
						}
						// design condition
						if (piping.DesignCondition != currentCondition)
						{
							// A null design condition means the default condition, so moving from
							// an element with an explicit condition back to one with none writes
							// the default again.
							if (piping.DesignCondition != null || currentCondition != DefaultDesignCondition)
							{
								currentCondition = piping.DesignCondition != null ? piping.DesignCondition : DefaultDesignCondition;
								this.WriteOperatingCondition(currentCondition);
							}
						}
						// soil type
						if (piping.Soil != currentSoil)
						{
							// A soil card is emitted at every soil change. A null soil gives a
							// soil card with no values. A soil object updates its Line, so a later
							// write can reuse the same old card.
							currentSoil = piping.Soil;
							if (currentSoil == null)
								card = GetCardAt(-1, AnnotationInterpreter.HiddenString(1932), null, null, false);
							else
							{
								card = GetCardAt(currentSoil.Line, AnnotationInterpreter.HiddenString(1932), null, null, false);
								// Only the length-type soil values pass m_WriteImperial.
								// Stiffness, friction and displacement values use their own
								// factors without it.
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2500), currentSoil.Lk, this.m_LengthFactor, this.m_MaxLength, this.m_WriteImperial, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2504), currentSoil.Lf, this.m_LengthFactor, this.m_MaxLength, this.m_WriteImperial, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2508), currentSoil.Kh, this.m_StressFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2512), currentSoil.Kd, this.m_StressFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2516), currentSoil.Ku, this.m_StressFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(1184), currentSoil.Ff, this.m_LinearFrictionForceFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2520), currentSoil.Gh, this.m_DisplacementFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2524), currentSoil.Gd, this.m_DisplacementFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2528), currentSoil.Gu, this.m_DisplacementFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2532), currentSoil.Gf, this.m_DisplacementFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2536), currentSoil.Dm, this.m_LengthFactor, this.m_MaxLength, this.m_WriteImperial, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2540), currentSoil.Db, this.m_LengthFactor, this.m_MaxLength, this.m_WriteImperial, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2544), currentSoil.Nk, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2548), currentSoil.Nf, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2544), currentSoil.Nk, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(currentSoil.Label) ? "" : currentSoil.Label, this.m_Separator);
								currentSoil.Line = m_OutCards.Count;
							}
							m_OutCards.Add(card);
						}

						Pipe pipe = piping as Pipe;
						if (pipe != null)
						{
							// cold springs
							string pipeCardName = pipe.Glue ? AnnotationInterpreter.HiddenString(2116) : AnnotationInterpreter.HiddenString(2120);
							foreach (StaticCase springCase in this.StaticCases)
							{
								ColdSpring coldSpring;
								// A cold-spring card for each static case that lists this pipe
								// goes before the pipe card, keyed by case number and placed from
								// the cold spring's own old Line.
								if (springCase.ColdSprings != null && springCase.ColdSprings.TryGetValue(pipe, out coldSpring))
								{
									card = GetCardAt(coldSpring.Line, AnnotationInterpreter.HiddenString(1980), AnnotationInterpreter.HiddenString(2300), springCase.Number.ToString(), true);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(1036), coldSpring.LengthChange, this.m_DiameterFactor, this.m_MaxLength, false);
									coldSpring.Line = m_OutCards.Count;
									m_OutCards.Add(card);
								}
							}

							// branch
							Tee tee1, tee2;
							// Tees are looked up by both end nodes. A missing key leaves the tee
							// null.
							Tees.TryGetValue(node1, out tee1);
							Tees.TryGetValue(node2, out tee2);
							if (tee1 != null || tee2 != null)
							{
								// branch pipe
								Tee branchTee = tee1 != null && tee1.Branch == pipe ? tee1 : tee2 != null && tee2.Branch == pipe ? tee2 : null;
								if (branchTee != null)
								{
									card = GetCardAt(element.Line, AnnotationInterpreter.HiddenString(2124), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
									// PartialPenetration writes 'P' and Lateral writes 'L'. Any
									// other type writes the digit of its enum value.
									char teeCode = branchTee.Type != TeeType.PartialPenetration ? branchTee.Type != TeeType.Lateral ? (char)(48 + (int)branchTee.Type) : 'L' : 'P';
									card.SetFieldValue(AnnotationInterpreter.HiddenString(2496), teeCode, true);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3332), branchTee.TN, this.m_DiameterFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(2764), branchTee.RP, this.m_DiameterFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3044), branchTee.PD, this.m_DiameterFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3208), branchTee.R2, this.m_DiameterFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(2604), branchTee.RX, this.m_DiameterFactor, this.m_MaxLength, false);
								}
								else
								{
									card = GetCardAt(element.Line, pipeCardName, AnnotationInterpreter.HiddenString(2576), node2.Name, false);
									// Divisions are written only above 1, and 0 otherwise.
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3024), pipe.NbDivisions > 1 ? pipe.NbDivisions : 0, false);
								}
							}
							else
							{
								// more than two elements at a node
								var nodeElements1 = node1.Elements.Where(ManagerQueueException.dm ?? (ManagerQueueException.dm = new Func<Element, bool>(ManagerQueueException.cs.RateConfig)));
								var nodeElements2 = node2.Elements.Where(ManagerQueueException.dn ?? (ManagerQueueException.dn = new Func<Element, bool>(ManagerQueueException.cs.CountConfig)));
								// Without a tee, when either end node has more than two elements
								// passing its filter, and this element is the last one the
								// matching predicate selects at that node, the element is written
								// as branch card 2124 with field 2496 set to string 3432.
								if (nodeElements1.Count() > 2 && nodeElements1.Last(ManagerQueueException.dp ?? (ManagerQueueException.dp = new Func<Element, bool>(ManagerQueueException.cs.ResetConfig))) == element || nodeElements2.Count() > 2 && nodeElements2.Last(ManagerQueueException.dq ?? (ManagerQueueException.dq = new Func<Element, bool>(ManagerQueueException.cs.LogoutConfig))) == element)
								{
									card = GetCardAt(element.Line, AnnotationInterpreter.HiddenString(2124), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(2496), AnnotationInterpreter.HiddenString(3432), false);
								}
								else
								{
									card = GetCardAt(element.Line, pipeCardName, AnnotationInterpreter.HiddenString(2576), node2.Name, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3024), pipe.NbDivisions > 1 ? pipe.NbDivisions : 0, false);
								}
							}

							// distributed load
							Vector3D load = pipe.DL;
							// Load carried over from an earlier bend is added to this pipe.
							// FindBendChain can then add a bend load that is applied here once and
							// cleared.
							if (carryLoad)
								load += carriedLoad;
							FindBendChain(elementIndex, ref remainingBends, ref hasBendLoad, ref carryLoad, ref bendLoad, ref carriedLoad);
							if (hasBendLoad)
							{
								load += bendLoad;
								hasBendLoad = false;
							}
							// The load is written after any carried and bend loads have been added
							// to the pipe's own DL.
							WriteCoordinates(card, 'D', load, true);
							WriteJoint(card, node2);
							WriteLongWeld(card, piping);

							// When either end has a tee that is not NonStandard, a zero X vector
							// is written. Otherwise the element's own XDir is written.
							if (tee1 != null && tee1.Type != TeeType.NonStandard || tee2 != null && tee2.Type != TeeType.NonStandard)
								WriteVector(card, 'X', new Vector3D(0, 0, 0), 1);
							else
								WriteVector(card, 'X', element.XDir, 1);
							card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
							// Element Line values are updated to their new index, just as case
							// Line values are.
							element.Line = m_OutCards.Count;
							m_OutCards.Add(card);
						}
						else
						{
							Reducer reducer = piping as Reducer;
							if (reducer != null)
							{
								// An old reducer card is reused if it sits at the element's old
								// Line under either of two names and has this end node. Otherwise
								// a new card named 2132 is built with the node key.
								if (this.IsCardAt(element.Line, AnnotationInterpreter.HiddenString(2132), AnnotationInterpreter.HiddenString(2576), node2.Name))
									card = Cards[element.Line];
								else if (this.IsCardAt(element.Line, AnnotationInterpreter.HiddenString(2136), AnnotationInterpreter.HiddenString(2576), node2.Name))
									card = Cards[element.Line];
								else
								{
									card = new FreCard(AnnotationInterpreter.HiddenString(2132), -1, -1);
									card.AddField(AnnotationInterpreter.HiddenString(2576), node2.Name, -1, -1);
								}
								WriteCoordinates(card, 'D', element.DL, true);
								WriteJoint(card, node2);
								WriteLongWeld(card, piping);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(3028), reducer.Angle, 1, 20, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(3032), reducer.L12, this.m_LengthFactor, 20, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(3036), reducer.R12, this.m_DiameterFactor, 20, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(1184), reducer.FF, 1, 20, false);
								this.WriteVector(card, 'X', element.XDir, 1);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
								element.Line = m_OutCards.Count;
								m_OutCards.Add(card);

								// second section
								currentSection = reducer.Section2;
								// After a reducer the current section becomes its outlet section,
								// and that section's card follows at once, so the next element is
								// compared against Section2.
								if (currentSection.Name == "")
									WritePipeSection(currentSection);
								else
								{
									card = FindCardBackward(elementLine, lastLine, AnnotationInterpreter.HiddenString(2032), AnnotationInterpreter.HiddenString(1836), currentSection.Name, false);
									if (card.GetReal(AnnotationInterpreter.HiddenString(2804), 0, 1, false) != 0)
										card = GetCardAt(-1, AnnotationInterpreter.HiddenString(2032), AnnotationInterpreter.HiddenString(1836), currentSection.Name, false);
									m_OutCards.Add(card);
								}
							}
							else
							{
								Bend bend = piping as Bend;
								if (bend != null)
								{
									// 3d bend option
									if (IsCardAt(bend.Line, AnnotationInterpreter.HiddenString(2188), AnnotationInterpreter.HiddenString(2576), node2.Name))
									{
										// An old 3D bend card at this Line is reused. Its two
										// direction vectors are rewritten, and the bend-chain
										// logic is skipped.
										card = Cards[bend.Line];
										WriteCoordinates(card, '1', bend.DL1, false);
										WriteCoordinates(card, '2', bend.DL2, false);
									}
									else
									{
										// FindBendChain runs at the start of a chain, when
										// remainingBends is 0, and then counts down one per bend.
										// A bend load it found is written on its own card before
										// this bend.
										if (remainingBends == 0)
											FindBendChain(elementIndex, ref remainingBends, ref hasBendLoad, ref carryLoad, ref bendLoad, ref carriedLoad);
										remainingBends--;
										if (hasBendLoad)
										{
											hasBendLoad = false;
											card = GetCardAt(-1, AnnotationInterpreter.HiddenString(2112), null, null, false);
											WriteCoordinates(card, 'D', bendLoad, true);
											m_OutCards.Add(card);
										}
										// A non-miter bend writes its radius. A miter bend writes
										// a radius of 0 when it has one division or when Spacing
										// is set, and otherwise writes the radius. The card name
										// depends on which of these cases applies.
										if (!bend.Miter)
										{
											card = GetCardAt(bend.Line, AnnotationInterpreter.HiddenString(2192), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2628), bend.Radius, this.m_LengthFactor, this.m_MaxLength, this.m_WriteImperial, false);
										}
										else
										{
											double miterRadius = PipingCode.StdBendMiterRadius(bend);
											if (bend.NbDivisions == 1)
											{
												card = GetCardAt(bend.Line, AnnotationInterpreter.HiddenString(2204), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(2628), 0, false);
											}
											else if (bend.Radius <= miterRadius)
											{
												card = GetCardAt(bend.Line, AnnotationInterpreter.HiddenString(2200), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(2628), bend.Radius, this.m_LengthFactor, this.m_MaxLength, this.m_WriteImperial, false);
											}
											else if (bend.Spacing == 0)
											{
												card = GetCardAt(bend.Line, AnnotationInterpreter.HiddenString(2196), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(2628), bend.Radius, this.m_LengthFactor, this.m_MaxLength, this.m_WriteImperial, false);
											}
											else
											{
												card = GetCardAt(bend.Line, AnnotationInterpreter.HiddenString(2208), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(2628), 0, false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(3224), bend.Spacing, this.m_LengthFactor, this.m_MaxLength, this.m_WriteImperial, false);
											}
										}
									}
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3024), bend.NbDivisions > 1 ? bend.NbDivisions : 0, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(2376), bend.NbFlanges, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(1184), bend.UserFlex, 1, 20, false);
									WriteJoint(card, node2);
									WriteLongWeld(card, piping);
									// The angle is written in degrees only when more bends remain
									// in the chain. Example: π/2 radians gives 90.
									if (remainingBends != 0)
										card.SetFieldValue(AnnotationInterpreter.HiddenString(3028), bend.Angle / Math.PI * 180, 1, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
									element.Line = m_OutCards.Count;
									m_OutCards.Add(card);

									// After the last bend of a chain, when no load is being
									// carried on to a pipe, a separate load card writes
									// carriedLoad. 3D bend cards never trigger it.
									if (card.Name != AnnotationInterpreter.HiddenString(2188) && remainingBends == 0 && !carryLoad)
									{
										card = GetCardAt(-1, AnnotationInterpreter.HiddenString(2112), null, null, false);
										WriteCoordinates(card, 'D', carriedLoad, true);
										m_OutCards.Add(card);
									}
								}
								else
								{
									Valve valve = piping as Valve;
									if (valve != null)
									{
										card = GetCardAt(valve.Line, AnnotationInterpreter.HiddenString(2140), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
										WriteCoordinates(card, 'D', valve.DL, true);
										WriteVector(card, 'X', valve.XDir, 1);
										WriteJoint(card, node2);
										card.SetFieldValue(AnnotationInterpreter.HiddenString(2408), valve.Mass, this.m_MassFactor, this.m_MaxLength, false);
										// Defaults passed for ThicknessFactor are 3 for valves, 2
										// for flanges and sockets, and 1 for structurals. The
										// effective diameter and thickness default to the
										// section's values.
										card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(3040), valve.ThicknessFactor, 3, 1, 20);
										card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(2804), valve.EffectiveDiameter, valve.Section.Diameter, this.m_DiameterFactor, this.m_MaxLength);
										card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(2816), valve.EffectiveThickness, valve.Section.Thickness, this.m_DiameterFactor, this.m_MaxLength);
										card.SetFieldValue(AnnotationInterpreter.HiddenString(1844), (int)valve.Type, false);
										// With no PB, all six related fields are cleared. With PB
										// but no PC, the four fields after the PB name are
										// cleared. With both, the PC name goes to field 3044 when
										// IsStemEmpty and to field 1200 otherwise, and BL is
										// written.
										if (valve.PB != null)
										{
											card.SetFieldValue(AnnotationInterpreter.HiddenString(1196), valve.PB.Name, false);
											if (valve.PC != null)
											{
												if (valve.IsStemEmpty)
												{
													card.SetFieldValue(AnnotationInterpreter.HiddenString(3044), valve.PC.Name, false);
													card.SetFieldValue(AnnotationInterpreter.HiddenString(1200), "", false);
												}
												else
												{
													card.SetFieldValue(AnnotationInterpreter.HiddenString(1200), valve.PC.Name, false);
													card.SetFieldValue(AnnotationInterpreter.HiddenString(3044), "", false);
												}
												WriteCoordinates(card, 'B', valve.BL, true);
											}
											else
											{
												card.SetFieldValue(AnnotationInterpreter.HiddenString(1200), "", false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(3044), "", false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(3048), "", false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(3052), "", false);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(3056), "", false);
											}
										}
										else
										{
											card.SetFieldValue(AnnotationInterpreter.HiddenString(1196), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(1200), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3044), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3048), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3052), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3056), "", false);
										}
										card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
										element.Line = m_OutCards.Count;
										m_OutCards.Add(card);
									}
									else
									{
										Flange flange = piping as Flange;
										if (flange != null)
										{
											card = GetCardAt(flange.Line, AnnotationInterpreter.HiddenString(2148), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
											WriteCoordinates(card, 'D', flange.DL, true);
											WriteVector(card, 'X', flange.XDir, 1);
											WriteJoint(card, node2);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2408), flange.Mass, this.m_MassFactor, this.m_MaxLength, false);
											// MassModel AtEnd writes 0, and any other model writes
											// 1.
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3060), flange.MassModel == MassModel.AtEnd ? 0 : 1, false);
											card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(3040), flange.ThicknessFactor, 2, 1, 20);
											card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(2804), flange.EffectiveDiameter, flange.Section.Diameter, this.m_DiameterFactor, this.m_MaxLength);
											card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(2816), flange.EffectiveThickness, flange.Section.Thickness, this.m_DiameterFactor, this.m_MaxLength);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3064), flange.FDiameter, this.m_DiameterFactor, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3068), flange.FThickness, this.m_DiameterFactor, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
											element.Line = m_OutCards.Count;
											m_OutCards.Add(card);
										}
										else
										{
											Socket socket = piping as Socket;
											if (socket != null)
											{
												card = GetCardAt(socket.Line, AnnotationInterpreter.HiddenString(2144), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
												WriteCoordinates(card, 'D', socket.DL, true);
												WriteVector(card, 'X', socket.XDir, 1);
												WriteJoint(card, node2);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(2408), socket.Mass, this.m_MassFactor, this.m_MaxLength, false);
												card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(3040), socket.ThicknessFactor, 2, 1, 20);
												card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(2804), socket.EffectiveDiameter, socket.Section.Diameter, this.m_DiameterFactor, this.m_MaxLength);
												card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(2816), socket.EffectiveThickness, socket.Section.Thickness, this.m_DiameterFactor, this.m_MaxLength);
												card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
												element.Line = m_OutCards.Count;
												m_OutCards.Add(card);
											}
											else
											{
												Structural structural = piping as Structural;
												if (structural != null)
												{
													card = GetCardAt(structural.Line, AnnotationInterpreter.HiddenString(2128), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
													WriteCoordinates(card, 'D', structural.DL, true);
													WriteVector(card, 'X', structural.XDir, 1);
													WriteJoint(card, node2);
													card.SetFieldValue(AnnotationInterpreter.HiddenString(2408), structural.Mass, this.m_MassFactor, this.m_MaxLength, false);
													card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(3040), structural.ThicknessFactor, 1, 1, 20);
													card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(2804), structural.EffectiveDiameter, structural.Section.Diameter, this.m_DiameterFactor, this.m_MaxLength);
													card.SetFieldValueWithDefault(AnnotationInterpreter.HiddenString(2816), structural.EffectiveThickness, structural.Section.Thickness, this.m_DiameterFactor, this.m_MaxLength);
													card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
													element.Line = m_OutCards.Count;
													m_OutCards.Add(card);
												}
												else
												{
													Bellow bellow = piping as Bellow;
													if (bellow != null)
													{
														card = GetCardAt(bellow.Line, AnnotationInterpreter.HiddenString(2152), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
														WriteCoordinates(card, 'D', bellow.DL, true);
														WriteVector(card, 'X', bellow.XDir, 1);
														WriteJoint(card, node2);
														card.SetFieldValue(AnnotationInterpreter.HiddenString(2736), (int)bellow.Type, false);
														// Axial and lateral stiffness use the translation
														// factor. The two rotational values use the rotation
														// factor.
														card.SetFieldValue(AnnotationInterpreter.HiddenString(1288), bellow.SA, this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
														card.SetFieldValue(AnnotationInterpreter.HiddenString(1292), bellow.SL, this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
														card.SetFieldValue(AnnotationInterpreter.HiddenString(1296), bellow.SB, this.m_RotationStiffnessFactor, this.m_MaxLength, false);
														card.SetFieldValue(AnnotationInterpreter.HiddenString(1300), bellow.ST, this.m_RotationStiffnessFactor, this.m_MaxLength, false);
														card.SetFieldValue(AnnotationInterpreter.HiddenString(3072), bellow.A, this.m_AreaFactor, this.m_MaxLength, false);
														card.SetFieldValue(AnnotationInterpreter.HiddenString(2276), bellow.Mass, this.m_MassFactor, this.m_MaxLength, false);
														card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
														element.Line = m_OutCards.Count;
														m_OutCards.Add(card);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					else
					{
						Rigid rigid = element as Rigid;
						if (rigid != null)
						{
							card = GetCardAt(rigid.Line, AnnotationInterpreter.HiddenString(2156), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
							WriteCoordinates(card, 'D', rigid.DL, true);
							WriteVector(card, 'X', rigid.XDir, 1);
							WriteJoint(card, node2);
							card.SetFieldValue(AnnotationInterpreter.HiddenString(2408), rigid.Mass, this.m_MassFactor, this.m_MaxLength, false);
							card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
							element.Line = m_OutCards.Count;
							m_OutCards.Add(card);
						}
						else
						{
							Spring spring = element as Spring;
							if (spring != null)
							{
								card = GetCardAt(spring.Line, AnnotationInterpreter.HiddenString(2160), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
								WriteCoordinates(card, 'D', spring.DL, true);
								WriteVector(card, 'X', spring.XDir, 1);
								WriteJoint(card, node2);
								// A stiffness equal to SPRS_TSTIFF or SPRS_RSTIFF is written as 0.
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2868), spring.Kx != SPRS_TSTIFF ? spring.Kx : 0, this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2872), spring.Ky != SPRS_TSTIFF ? spring.Ky : 0, this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2876), spring.Kz != SPRS_TSTIFF ? spring.Kz : 0, this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(3048), spring.Krx != SPRS_RSTIFF ? spring.Krx : 0, this.m_RotationStiffnessFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(3052), spring.Kry != SPRS_RSTIFF ? spring.Kry : 0, this.m_RotationStiffnessFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(3056), spring.Krz != SPRS_RSTIFF ? spring.Krz : 0, this.m_RotationStiffnessFactor, this.m_MaxLength, false);
								card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
								element.Line = m_OutCards.Count;
								m_OutCards.Add(card);
							}
							else
							{
								Matrix matrix = element as Matrix;
								if (matrix != null)
								{
									card = GetCardAt(matrix.Line, AnnotationInterpreter.HiddenString(2176), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
									WriteCoordinates(card, 'D', matrix.DL, true);
									WriteVector(card, 'X', matrix.XDir, 1);
									WriteVector(card, 'Z', matrix.ZDir, 1);
									WriteJoint(card, node2);
									// With AtEnd, the mass goes into field 2408 and field 2276 is
									// cleared. With any other model it is the other way round.
									card.SetFieldValue(matrix.MassModel == MassModel.AtEnd ? AnnotationInterpreter.HiddenString(2276) : AnnotationInterpreter.HiddenString(2408), "", false);
									card.SetFieldValue(matrix.MassModel == MassModel.AtEnd ? AnnotationInterpreter.HiddenString(2408) : AnnotationInterpreter.HiddenString(2276), matrix.Mass, this.m_MassFactor, this.m_MaxLength, false);
									// Only the lower triangle of the 6×6 stiffness matrix is
									// written. Rows 0–2 use the translation factor, and in rows
									// 3–5 columns 0–2 use the coupling factor and columns 3–5 the
									// rotation factor.
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3080), matrix.Stiffness[0, 0], this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3084), matrix.Stiffness[1, 0], this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3088), matrix.Stiffness[1, 1], this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3092), matrix.Stiffness[2, 0], this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3096), matrix.Stiffness[2, 1], this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3100), matrix.Stiffness[2, 2], this.m_TranslationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3104), matrix.Stiffness[3, 0], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3108), matrix.Stiffness[3, 1], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3112), matrix.Stiffness[3, 2], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3116), matrix.Stiffness[3, 3], this.m_RotationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3120), matrix.Stiffness[4, 0], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3124), matrix.Stiffness[4, 1], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3128), matrix.Stiffness[4, 2], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3132), matrix.Stiffness[4, 3], this.m_RotationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3136), matrix.Stiffness[4, 4], this.m_RotationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3140), matrix.Stiffness[5, 0], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3144), matrix.Stiffness[5, 1], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3148), matrix.Stiffness[5, 2], this.m_TranRotStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3152), matrix.Stiffness[5, 3], this.m_RotationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3156), matrix.Stiffness[5, 4], this.m_RotationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(3160), matrix.Stiffness[5, 5], this.m_RotationStiffnessFactor, this.m_MaxLength, false);
									card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
									element.Line = m_OutCards.Count;
									m_OutCards.Add(card);
								}
								else
								{
									Beam beam = element as Beam;
									if (beam != null)
									{
										card = GetCardAt(beam.Line, AnnotationInterpreter.HiddenString(2184), AnnotationInterpreter.HiddenString(2576), node2.Name, false);
										card.SetFieldValue(AnnotationInterpreter.HiddenString(3444), "", false);
										WriteCoordinates(card, 'D', beam.DL, true);
										WriteVector(card, 'X', beam.XDir, 1);
										card.SetFieldValue(AnnotationInterpreter.HiddenString(2312), beam.E, this.m_YoungModulusFactor, this.m_MaxLength, false);
										WriteJoint(card, node2);
										card.SetFieldValue(AnnotationInterpreter.HiddenString(3024), beam.NbDivisions > 1 ? beam.NbDivisions : 0, false);
										// Each of the three mass models fills one field and clears
										// the other two. A beam with any other MassModel leaves
										// all three fields as the card held them.
										if (beam.MassModel == MassModel.LinearAtEnd)
										{
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2276), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3200), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2408), beam.Mass, this.m_LinearMassFactor, this.m_MaxLength, false);
										}
										else if (beam.MassModel == MassModel.LinearAtBoth)
										{
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2408), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3200), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2276), beam.Mass, this.m_LinearMassFactor, this.m_MaxLength, false);
										}
										else if (beam.MassModel == MassModel.Density)
										{
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2408), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2276), "", false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3200), beam.Mass, this.m_DensityFactor, this.m_MaxLength, false);
										}
										if (beam.Section.InputProperties)
										{
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2372), AnnotationInterpreter.HiddenString(68), false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2336), beam.Section.A, this.m_AreaFactor, this.m_MaxLength, false);
											// The shear areas are written as ratios to A. Example:
											// Ax 3 with A 12 writes 0.25.
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3176), beam.Section.Ax / beam.Section.A, 1, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3180), beam.Section.Ay / beam.Section.A, 1, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3184), beam.Section.Ix, this.m_InertiaFactor, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3188), beam.Section.Iy, this.m_InertiaFactor, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3192), beam.Section.It, this.m_InertiaFactor, this.m_MaxLength, false);
										}
										else
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2372), AnnotationInterpreter.HiddenString(188), false);
										// A NonStandard section clears the type field and writes
										// no dimensions. Standard sections write the type number
										// with height, width and the two thicknesses.
										if (beam.Section.Type == BeamSectionType.NonStandard)
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2736), "", false);
										else
										{
											card.SetFieldValue(AnnotationInterpreter.HiddenString(2736), (int)beam.Section.Type, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3164), beam.Section.H, this.m_DiameterFactor, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3168), beam.Section.B, this.m_DiameterFactor, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3068), beam.Section.Tf, this.m_DiameterFactor, this.m_MaxLength, false);
											card.SetFieldValue(AnnotationInterpreter.HiddenString(3172), beam.Section.Tw, this.m_DiameterFactor, this.m_MaxLength, false);
										}
										// Each end joint is written as a flag: 1 when present and
										// 0 when absent.
										card.SetFieldValue(AnnotationInterpreter.HiddenString(3204), beam.Joint1 != null ? 1 : 0, false);
										card.SetFieldValue(AnnotationInterpreter.HiddenString(3208), beam.Joint2 != null ? 1 : 0, false);
										card.SetFieldValue(AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(element.Label) ? "" : element.Label, this.m_Separator);
										element.Line = m_OutCards.Count;
										m_OutCards.Add(card);
									}
								}
							}
						}
					}
					// node2 is written after the element card whether or not the element matched a
					// known type, so the next element can chain from it through previousNode.
					if (!writtenNodes.Contains(node2))
					{
						writtenNodes.Add(node2);
						this.WriteNode(node2, false);
					}
					previousNode = node2;
					// The element's old line becomes the anchor for FindCardBackward, so later cards are
					// placed relative to where this element sat in the old file.
					lastLine = elementLine;
				}
			}

			// DLCS cards
			int dlcsLine = -1;
			if (!this.m_InlineDLCS && DLCSs.Count != 0)
			{
				// Start index of the separate DLCS block, kept only for its header titles. When
				// m_InlineDLCS is set, no block is written here.
				dlcsLine = m_OutCards.Count();
				foreach (DLCS dlcs in this.DLCSs)
					this.WriteDLCS(dlcs);
			}

			// user SIF cards
			int userSifLine = -1;
			if (!this.m_InlineINDI && UserSIFs.Count != 0)
			{
				userSifLine = m_OutCards.Count();
				foreach (UserSIF userSif in this.UserSIFs)
					this.WriteUserSIF(userSif);
			}

			// restraints
			int restraintLine = -1;
			if (!this.m_InlineRestraint)
			{
				// Anchors are never written in the separate block. restraintLine marks the first
				// restraint written, and stays -1 when every restraint is an anchor.
				foreach (Restraint restraint in Restraints)
				{
					if (restraint is Anchor)
						continue;
					if (restraintLine == -1)
						restraintLine = m_OutCards.Count();
					this.WriteRestraint(restraint);
				}
			}

			// unsupported cards
			for (int unsupportedIndex = 2; unsupportedIndex < Cards.Count; unsupportedIndex++)
			{
				// Old cards flagged Unsupported are put back at their old index, or at the end
				// when the output list is shorter. The first two old cards are never checked,
				// because the scan starts at index 2.
				card = Cards[unsupportedIndex];
				if (card.Unsupported)
				{
					m_OutCards.Insert(Math.Min(unsupportedIndex, m_OutCards.Count), card);
				}
			}

			// end of file
			card = GetCardAt(Cards.Count - 1, AnnotationInterpreter.HiddenString(1852), null, null, false);
			// The closing card reuses the last old card when it fits. With no old layout, -1 is
			// passed.
			m_OutCards.Add(card);

			// Headers apply only to a new layout, so the card positions below follow the fixed
			// order of this method. Cards are found through the Line values set during the write.
			if (m_WriteHeaders)
			{
				m_OutCards[0].Titles = new List<string>() { AnnotationInterpreter.HiddenString(3468), AnnotationInterpreter.HiddenString(3472), AnnotationInterpreter.HiddenString(3468) };
				// Index 2 is the modal card when ModalAnalysis is set, and otherwise the first
				// case card. Its title list is replaced, and the modal titles are appended to it.
				m_OutCards[2].Titles = new List<string>() { "", AnnotationInterpreter.HiddenString(3476), AnnotationInterpreter.HiddenString(3480), AnnotationInterpreter.HiddenString(3476) };
				if (this.ModalAnalysis)
				{
					card = m_OutCards[2];
					card.Titles.Add("");
					card.Titles.Add(AnnotationInterpreter.HiddenString(3484));
					card.Titles.Add(AnnotationInterpreter.HiddenString(3488));
				}
				if (StaticCases.Count != 0)
				{
					// A case's first card may already have titles, so titles are appended and a
					// list is created only when none exists.
					card = m_OutCards[StaticCases[0].Line];
					if (card.Titles == null)
						card.Titles = new List<string>();
					card.Titles.Add("");
					card.Titles.Add(AnnotationInterpreter.HiddenString(3492));
					card.Titles.Add(AnnotationInterpreter.HiddenString(3496));
					// With pridenixMode and more than three static cases, the fourth case card
					// gets one extra title.
					if (pridenixMode && StaticCases.Count > 3)
					{
						card = m_OutCards[StaticCases[3].Line];
						if (card.Titles == null)
							card.Titles = new List<string>();
						card.Titles.Add(AnnotationInterpreter.HiddenString(3500));
					}
				}
				if (RPrimCases.Count != 0)
				{
					card = m_OutCards[RPrimCases[0].Line];
					if (card.Titles == null)
						card.Titles = new List<string>();
					card.Titles.Add("");
					card.Titles.Add(AnnotationInterpreter.HiddenString(3504));
					card.Titles.Add(AnnotationInterpreter.HiddenString(3508));
				}
				if (RSecCases.Count != 0)
				{
					card = m_OutCards[RSecCases[0].Line];
					if (card.Titles == null)
						card.Titles = new List<string>();
					card.Titles.Add("");
					card.Titles.Add(AnnotationInterpreter.HiddenString(3512));
					card.Titles.Add(AnnotationInterpreter.HiddenString(3516));
				}
				if (THFCases.Count != 0)
				{
					card = m_OutCards[THFCases[0].Line];
					if (card.Titles == null)
						card.Titles = new List<string>();
					card.Titles.Add("");
					card.Titles.Add(AnnotationInterpreter.HiddenString(3520));
					card.Titles.Add(AnnotationInterpreter.HiddenString(3524));
				}
				if (CombiCases.Count != 0)
				{
					card = m_OutCards[CombiCases[0].Line];
					if (card.Titles == null)
						card.Titles = new List<string>();
					card.Titles.Add("");
					card.Titles.Add(AnnotationInterpreter.HiddenString(3528));
					card.Titles.Add(AnnotationInterpreter.HiddenString(3532));
				}
				if (StressCases.Count != 0)
				{
					card = m_OutCards[StressCases[0].Line];
					if (card.Titles == null)
						card.Titles = new List<string>();
					card.Titles.Add("");
					card.Titles.Add(AnnotationInterpreter.HiddenString(3536));
					card.Titles.Add(AnnotationInterpreter.HiddenString(3496));
				}
				if (RSpectra.Count != 0)
				{
					card = m_OutCards[RSpectra[0].Line];
					if (card.Titles == null)
						card.Titles = new List<string>();
					card.Titles.Add("");
					card.Titles.Add(AnnotationInterpreter.HiddenString(3540));
					card.Titles.Add(AnnotationInterpreter.HiddenString(3488));
				}
				card = m_OutCards[Materials[0].Line];
				if (card.Titles == null)
					card.Titles = new List<string>();
				card.Titles.AddRange(new List<string>() { "", AnnotationInterpreter.HiddenString(3544), AnnotationInterpreter.HiddenString(3548), AnnotationInterpreter.HiddenString(3544), AnnotationInterpreter.HiddenString(2444), AnnotationInterpreter.HiddenString(3552), AnnotationInterpreter.HiddenString(3556) });
				// Each later material card gets a single blank title line, replacing whatever
				// titles it had.
				for (int titleIndex = 1; titleIndex < Materials.Count; titleIndex++)
					m_OutCards[Materials[titleIndex].Line].Titles = new List<string>() { "" };
				card = m_OutCards[Sections[0].Line];
				card.Titles = new List<string>() { "", AnnotationInterpreter.HiddenString(3560), AnnotationInterpreter.HiddenString(3564) };
				card = m_OutCards[DefaultDesignCondition.Line];
				card.Titles = new List<string>() { "", AnnotationInterpreter.HiddenString(3568), AnnotationInterpreter.HiddenString(3524) };
				card = m_OutCards[firstElementCard];
				card.Titles = new List<string>() { "", AnnotationInterpreter.HiddenString(3572), AnnotationInterpreter.HiddenString(3576) };
				if (dlcsLine != -1)
				{
					card = m_OutCards[dlcsLine];
					card.Titles = new List<string>() { "", AnnotationInterpreter.HiddenString(3580), AnnotationInterpreter.HiddenString(3532) };
				}
				if (userSifLine != -1)
				{
					card = m_OutCards[userSifLine];
					card.Titles = new List<string>() { "", AnnotationInterpreter.HiddenString(3584), AnnotationInterpreter.HiddenString(3532) };
				}
				if (restraintLine != -1)
				{
					card = m_OutCards[restraintLine];
					card.Titles = new List<string>() { "", AnnotationInterpreter.HiddenString(3588), AnnotationInterpreter.HiddenString(3592) };
				}
			}

			// write content on the fre file
			List<string> lines = new List<string>(), allLines = new List<string>();
			int lineNumber = 0;
			foreach (FreCard freCard in m_OutCards)
			{
				// OutputText turns each card into text lines and advances lineNumber. The lines go
				// both to the file and to allLines, which is used for the read-back.
				freCard.OutputText(lines, ref lineNumber);
				foreach (string line in lines)
				{
					writer.WriteLine(line);
					allLines.Add(line);
				}
			}
			// The new card list becomes the layout for the next write. Every Line value set above
			// is an index into it.
			Cards = m_OutCards;
			writer.Close();
			// The file is read back to fill Errors and check compatibility, except in PRIDENIX
			// mode.
			if (!pridenixMode)
			{
				int dmax;
				char decimalSymbol;
				bool issue;
				// Parses the written lines again, adding any problems to Errors. The out values
				// are not used afterwards. The compatibility check follows on the same model.
				FreReader.ReadCards(frefile, allLines, null, this.Errors, out dmax, out decimalSymbol, out issue);
				this.CheckPIPESTRESSCompatibility();
			}
		}
	}
}
