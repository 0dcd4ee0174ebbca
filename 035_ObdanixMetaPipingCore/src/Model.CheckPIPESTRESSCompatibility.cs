/*
 * Runs a fixed series of compatibility checks over the model and reports each problem through
 * AddMessage with the 'w' flag. Each message carries a source line taken from Cards[...].BaseLine,
 * or -1 when no single card applies. The checks cover the calculation code, node names,
 * restraints, joints, modal settings, static cases, case numbers, per-material temperatures,
 * sections and materials. For code 'E' the method returns after the section, glue and
 * material-type checks, so the Beam and HDPE material checks run only for other codes. Among
 * those, the HDPE spec check runs only for code 'P'.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obdanix.Controls;
using Obdanix.Helper;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core {
public partial class Model {
	/// <summary>
	/// Every check is independent and none stops the scan except the early return for code 'E', so
	/// one model can collect many warnings; their order follows the order of the blocks below.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void CheckPIPESTRESSCompatibility() {

		// Holds the first room temperature seen for each material that is neither HDPE nor RCCMRx;
		// the element temperature pass reads it back to compare later elements.
		Dictionary<Material, Double> materialTemperatures = new Dictionary<Material, Double>();

		// Checks calculation code edition
		if (this.CalculationCode.Code == 'E' && this.CalculationCode.Edition > 1) {
			// -1 is passed as the line because this warning concerns the whole model rather than
			// one card.
			AddMessage(G.CalculationCode + D.calculationCodeEIsOnlyAvailableForEdition1, 'w', -1);
		}

		foreach (Node node in Nodes) {
			// Nodes with no attached elements are skipped; for the rest a name of five or more
			// characters, such as "N1234", warns.
			if (node.Elements.Count != 0 && node.Name.Length > 4) {
				AddMessage(G.ParameterTitle + node.Name + D.nodeExceedsMaximumLength, 'w', -1);
			}
		}

		// Checks restraint movements
		foreach (Restraint restraint in Restraints.Where(ManagerQueueException.cs.IsMultiRestraint)) {
			foreach (StaticCase staticCase in StaticCases) {
				// The break stops at the first static case that moves this restraint, so each
				// restraint warns at most once; cases with null RestraintMovements are skipped.
				if (staticCase.RestraintMovements != null && staticCase.RestraintMovements.ContainsKey(restraint)) {
					AddMessage(G.RestraintMovement + restraint.Node.Name, 'w', -1);
					break;
				}
			}
		}

		// Checks Restraints
		using (IEnumerator<Restraint> restraintsEnumerator = Restraints.Where(x => x is NonLinearRestraint).GetEnumerator()) {
			while (restraintsEnumerator.MoveNext()) {
				// The cast cannot fail because the Where filter keeps only NonLinearRestraint
				// instances.
				NonLinearRestraint nonLinearRestraint = (NonLinearRestraint)restraintsEnumerator.Current;
				if (nonLinearRestraint.Stiffness != 0) {
					// The minus direction is tested first and the continue skips the plus test, so
					// a restraint gets at most one warning; e.g. Gapm=1, K1m=10, K2m=20, FLm=5
					// warns and the plus side is never examined.
					if (nonLinearRestraint.Gapm != 0.0 && nonLinearRestraint.K2m != nonLinearRestraint.K1m && nonLinearRestraint.FLm != 0.0) {
						AddMessage(G.Restraint + nonLinearRestraint.Node.Name + D.hasPositiveDirectionStiffnessAndPositiveDirectionGap, 'w', Cards[nonLinearRestraint.Line].BaseLine);
						continue;
					}
					if (nonLinearRestraint.Gapp != 0.0 && nonLinearRestraint.K2p != nonLinearRestraint.K1p && nonLinearRestraint.FLp != 0.0) {
						AddMessage(G.Restraint + nonLinearRestraint.Node.Name + D.hasPositiveDirectionStiffnessAndPositiveDirectionGap, 'w', Cards[nonLinearRestraint.Line].BaseLine);
					}
				} else {
					// With zero Stiffness the test requires a nonzero K2 instead of a nonzero gap;
					// the same continue keeps it to one warning per restraint.
					if (nonLinearRestraint.K2m != 0.0 && nonLinearRestraint.K2m != nonLinearRestraint.K1m && nonLinearRestraint.FLm != 0.0) {
						AddMessage(G.Restraint + nonLinearRestraint.Node.Name + D.hasDifferentPositiveDirectionAndNegativeDirectionLiftOffForces, 'w', Cards[nonLinearRestraint.Line].BaseLine);
						continue;
					}
					if (nonLinearRestraint.K2p != 0.0 && nonLinearRestraint.K2p != nonLinearRestraint.K1p && nonLinearRestraint.FLp != 0.0) {
						AddMessage(G.Restraint + nonLinearRestraint.Node.Name + D.hasDifferentPositiveDirectionAndNegativeDirectionLiftOffForces, 'w', Cards[nonLinearRestraint.Line].BaseLine);
					}
				}
			}
		}

		// Elements passing ManagerQueueException.cs.UpdateConfig are cast to Beam by the foreach;
		// a non-null joint warns if any translational stiffness differs from ANCH_TSTIFF or any
		// rotational stiffness is nonzero.
		foreach (Beam beam in Elements.Where(ManagerQueueException.cs.UpdateConfig)) {
			if (beam.Joint1 != null) {
				if (beam.Joint1.Kx != ANCH_TSTIFF || beam.Joint1.Ky != ANCH_TSTIFF || beam.Joint1.Kz != ANCH_TSTIFF ||
					beam.Joint1.Krx != 0.0 || beam.Joint1.Kry != 0.0 || beam.Joint1.Krz != 0.0) {
					AddMessage(G.MassUpdate + beam.Node1.Name + D.isNotOnANode, 'w', Cards[beam.Line].BaseLine);
				}
			}
			if (beam.Joint2 != null) {
				if (beam.Joint2.Kx != ANCH_TSTIFF || beam.Joint2.Ky != ANCH_TSTIFF || beam.Joint2.Kz != ANCH_TSTIFF ||
					beam.Joint2.Krx != 0.0 || beam.Joint2.Kry != 0.0 || beam.Joint2.Krz != 0.0) {
					AddMessage(G.MassUpdate + beam.Node2.Name + D.isNotOnAnAnchor, 'w', Cards[beam.Line].BaseLine);
				}
			}
		}

		// Checks Modal Analysis
		if (ModalAnalysis && !ColdModulus && ModalRefCase == null) {
			// Cards[2] supplies the line for this model-level warning.
			AddMessage(G.ModalAnalysis + D.hasNoModalRefCase, 'w', Cards[2].BaseLine);
		}

		// Checks masses for modal frequency calculation
		if (ModalAnalysis && ConsistentMasses) {
			AddMessage(G.Calculation + D.modalFrequencyCalculationIsNotAvailableForConsistentMasses, 'w', -1);
		}

		// Checks Static cases
		foreach (StaticCase staticCase in StaticCases.Where(x => x.Category != LoadCategory.Dummy)) {
			int line = Cards[staticCase.Line].BaseLine;
			if (!ColdModulus && staticCase.ColdModulus && staticCase.Equation != '7') {
				AddMessage(G.StaticLoad + staticCase.Number + D.coldModulusV3OnlyAvailableOnSustainedStaticLoads, 'w', line);
			}
			// Checks v3 conditions on automatic case categorization
			if (staticCase.Weight != WeightOption.Dry) {
				if (staticCase.PressureElongation && staticCase.Weight != WeightOption.Test) {
					AddMessage(G.StaticLoad + staticCase.Number + D.pressureCannotCoexistWithWeightCaseNotTest, 'w', line);

				}
				if (staticCase.IsSecondary) {
					AddMessage(G.StaticLoad + staticCase.Number + D.secondaryCaseCannotCoexistWithOtherStaticCategory, 'w', line);
				}
				if (staticCase.IsDynamic) {
					AddMessage(G.StaticLoad + staticCase.Number + D.dynamicCaseCannotCoexistWithOtherStaticCategory, 'w', line);
				}
				if (staticCase.DisableHangers) {
					AddMessage(G.StaticLoad + staticCase.Number + D.disableHangersInactiveCaseCannotCoexistWithOtherStaticCategory, 'w', line);
				}
			} else {
				// For a Dry weight a dynamic case may not carry pressure or disabled hangers; a
				// non-dynamic case warns only when both disabled hangers and pressure are set.
				if (staticCase.IsDynamic) {
					if (staticCase.PressureElongation) {
						AddMessage(G.StaticLoad + staticCase.Number + D.pressuredDynamicCaseCannotCoexistWithOtherStaticCategory, 'w', line);
					}
					if (staticCase.DisableHangers) {
						AddMessage(G.StaticLoad + staticCase.Number + D.disableHangersInactiveCaseCannotCoexistWithOtherStaticCategory, 'w', line);
					}
				} else if (staticCase.DisableHangers && staticCase.PressureElongation) {
					AddMessage(G.StaticLoad + staticCase.Number + D.pressuredDisableHangersInactiveCaseCannotCoexistWithOtherStaticCategory, 'w', line);
				}
			}
			// Checks missing operating conditions
			if (staticCase.RefCase != null && staticCase.RefCase.OperatingConditions == null) {
				AddMessage(G.StaticLoad + staticCase.Number + D.hasNoRefCaseOperatingConditions, 'w', line);
			}
			if (!ColdModulus) {
				// Without model-level ColdModulus a case needs either a reference case or its own
				// operating conditions.
				if (staticCase.RefCase == null && staticCase.OperatingConditions == null) {
					AddMessage(G.StaticLoad + staticCase.Number + D.hasNoOperatingConditions, 'w', line);
				}
				if (staticCase.RefCase != null && staticCase.RefCase.OperatingConditions == null) {
					AddMessage(G.StaticLoad + staticCase.Number + G.cannotBeUsedForHotModulusCalculation, 'w', line);
				}
			}
			// Checks if model has temperature but operating cases are null
			if (!staticCase.ThermalExpansion) {
				Boolean onlyDefaultOperatingConditions = false;
				if (staticCase.RefCase == null) {
					if (staticCase.OperatingConditions != null) {
						if (staticCase.DefaultOperatingCondition != null && staticCase.DefaultOperatingCondition.Temperature != DefaultRoomTemperature) {
							onlyDefaultOperatingConditions = true;
						} else {
							// The element scan runs only when the default condition is null or at
							// room temperature, and it stops at the first differing element; e.g.
							// room 20 and one element at 150 sets the flag.
							foreach (KeyValuePair<Element, OperatingCondition> elementTemperature in staticCase.OperatingConditions) {
								if (elementTemperature.Value.Temperature != DefaultRoomTemperature) {
									onlyDefaultOperatingConditions = true;
									break;
								}
							}
						}
					}
					if (onlyDefaultOperatingConditions) {
						AddMessage(G.StaticLoad + staticCase.Number + D.hasNoTemperaturesAssigned, 'w', line); 
					}
				} else {
					// A case with a reference case is checked only when model-level ColdModulus is
					// set, applying the same temperature rule to the reference case's conditions.
					if (ColdModulus && staticCase.RefCase.OperatingConditions != null) {
						if (staticCase.RefCase.DefaultOperatingCondition != null && staticCase.RefCase.DefaultOperatingCondition.Temperature != DefaultRoomTemperature) {
							onlyDefaultOperatingConditions = true;
						} else {
							foreach (KeyValuePair<Element, OperatingCondition> elementTemperature in staticCase.RefCase.OperatingConditions) {
								if (elementTemperature.Value.Temperature != DefaultRoomTemperature) {
									onlyDefaultOperatingConditions = true;
									break;
								}
							}
						}
						if (onlyDefaultOperatingConditions) {
							AddMessage(G.StaticLoad + staticCase.Number + D.hasNoRefCaseTemperaturesAssigned, 'w', line);
						}
					}
				}
			}
		}

		foreach (StaticCase staticCase in StaticCases) {
			// Only numbers above 900 warn, so 901 warns and 900 does not; the loops that follow
			// apply the same limit to each other case collection.
			if (staticCase.Number > 900) {
				AddMessage(G.StaticLoad + staticCase.Number + H45.caseYShouldNotBeUsedByTheUser, 'w', Cards[staticCase.Line].BaseLine);
			}
		}

		foreach (THFCase thfCase in THFCases) {
			if (thfCase.Number > 900) {
				AddMessage(G.THFLoad + thfCase.Number + H45.caseYShouldNotBeUsedByTheUser, 'w', Cards[thfCase.Line].BaseLine);
			}
		}

		foreach (RPrimCase rPrimCase in RPrimCases) {
			if (rPrimCase.Number > 900) {
				AddMessage(G.RPrimCase + rPrimCase.Number + H45.caseYShouldNotBeUsedByTheUser, 'w', Cards[rPrimCase.Line].BaseLine);
			}
		}

		foreach (RSecCase rSecCase in RSecCases) {
			if (rSecCase.Number > 900) {
				AddMessage(G.RSecCase + rSecCase.Number + H45.caseYShouldNotBeUsedByTheUser, 'w', Cards[rSecCase.Line].BaseLine);
			}
		}

		foreach (CombiCase combiCase in CombiCases) {
			if (combiCase.Number > 900) {
				AddMessage(G.CombinationCase + combiCase.Number + H45.caseYShouldNotBeUsedByTheUser, 'w', Cards[combiCase.Line].BaseLine);
			}
		}

		foreach (StressCase stressCase in StressCases) {
			if (stressCase.Number > 900) {
				AddMessage(G.StressCase + stressCase.Number + H45.caseYShouldNotBeUsedByTheUser, 'w', Cards[stressCase.Line].BaseLine);
			}
		}

		foreach (ThermalCase thermalCase in ThermalCases) {
			if (thermalCase.Number > 900) {
				AddMessage(G.ThermalCase + thermalCase.Number + H45.caseYShouldNotBeUsedByTheUser, 'w', Cards[thermalCase.Line].BaseLine);
			}
		}

		// currentMaterial and temperature persist across iterations and are reset only when the
		// material reference changes, so consecutive elements of one material share the comparison
		// value.
		Material currentMaterial = null;
		Double temperature = 0;
		foreach (Element element in Elements) {
			if (element.Material == null) {
				continue;
			}
			Double? roomTemperature = element.RoomTemperature;
			// A null RoomTemperature falls back to DefaultRoomTemperature.
			Double elementTemperature = roomTemperature.HasValue ? roomTemperature.Value : DefaultRoomTemperature;
			if (!ReferenceEquals(element.Material, currentMaterial)) {
				currentMaterial = element.Material;
				// HDPE elements are compared with the material's RefTemperature, RCCMRx with the
				// first element of the current run, and other materials with the first temperature
				// recorded for them anywhere in the model.
				if (currentMaterial.Type == MaterialType.HDPE) {
					temperature = currentMaterial.RefTemperature;
				} else if (currentMaterial.Type == MaterialType.RCCMRx) {
					temperature = elementTemperature;
				} else if (materialTemperatures.ContainsKey(currentMaterial)) {
					temperature = materialTemperatures[currentMaterial];
				} else {
					// The first element of a material has nothing to compare against, so its
					// temperature is stored and the check skipped; e.g. material A at 20, then B,
					// then A at 60 warns on the last element.
					materialTemperatures[currentMaterial] = elementTemperature;
					temperature = elementTemperature;
					continue;
				}
			}
			// The comparison is exact, so any difference in the Double values warns.
			if (elementTemperature != temperature) {
				AddMessage(G.MaterialTemperature + element.Node1.Name + ":" + element.Node2.Name, 'w', Cards[element.Line].BaseLine);
			}
		}

		if (this.CalculationCode.Code == 'E') {
			foreach (Section section in Sections) {
				PipeSection pipeSection = section as PipeSection;
				if (pipeSection == null) {
					continue;
				}
				if (pipeSection.BendThickness != pipeSection.Thickness) {
					AddMessage(G.BendThicknessDiffersFromThickness, 'w', Cards[pipeSection.Line].BaseLine);
				}
				// Sections with a nonzero SpecialThickness skip the usage check; otherwise the
				// section warns if any Piping element uses it.
				if (pipeSection.SpecialThickness != 0.0) {
					continue;
				}
				if (Elements.Any(x => x is Piping piping && piping.Section == pipeSection)) {
					AddMessage(G.ValveBendThicknessIsAtLeast10, 'w', Cards[pipeSection.Line].BaseLine);
				}
			}

			// Maps each section to the glue value of its first piping element, 3 for a glued Pipe
			// and 0 otherwise; -1 marks a section already reported so it warns only once.
			Dictionary<PipeSection, Int32> processedSections = new Dictionary<PipeSection, Int32>();
			foreach (Element element in Elements) {
				Piping piping = element as Piping;
				if (piping == null) {
					continue;
				}
				Pipe pipe = element as Pipe;
				Int32 glueParameter = 0;
				if (pipe != null && pipe.Glue) {
					glueParameter = 3;
				}
				Int32 previousGlueParameter;
				if (!processedSections.TryGetValue(piping.Section, out previousGlueParameter)) {
					processedSections[piping.Section] = glueParameter;
				} else if (previousGlueParameter != -1 && previousGlueParameter != glueParameter) {
					AddMessage(G.GlueDifference, 'w', Cards[piping.Section.Line].BaseLine);
					processedSections[piping.Section] = -1;
				}
			}

			// The exact-type test means a subclass of RegularMaterial also warns.
			if (Materials.Any(m => m.GetType() != typeof(RegularMaterial))) {
				AddMessage(G.MaterialIsNotAvailable, 'w', -1);
			}
			// Ends the method for code 'E', so none of the checks below run for it.
			return;
		}

		// One model-level warning is added however many Beam elements exist.
		if (Elements.Any(x => x is Beam)) {
			AddMessage(G.ElementIsNotAvailableForCalculationCode, 'w', -1);
		}

		foreach (Material material in Materials) {
			// Only HDPEMaterial entries are checked; all other materials are skipped.
			HDPEMaterial hdpeMaterial = material as HDPEMaterial;
			if (hdpeMaterial == null) {
				continue;
			}
			Int32 materialLine = Cards[material.Line].BaseLine;
			String materialName = ModelHelper.GetMaterialID(material);
			// EX must match one of the three listed values within a tolerance of 0.000000001,
			// while Poisson and RefTemperature below are compared exactly.
			if (!Compare.Equal(hdpeMaterial.EX, 0.00018, 0.000000001) &&
				!Compare.Equal(hdpeMaterial.EX, 0.000162, 0.000000001) &&
				!Compare.Equal(hdpeMaterial.EX, 0.000144, 0.000000001)) {
				AddMessage(G.MaterialEDFIncorrectEX + materialName, 'w', materialLine);
			}
			if (material.Poisson != 0.45) {
				AddMessage(G.MaterialEDFIncorrectPoison + materialName, 'w', materialLine);
			}
			if (material.RefTemperature != 15 && material.RefTemperature != 20 && material.RefTemperature != 25) {
				AddMessage(G.MaterialEDFIncorrectReferenceTemperature + materialName, 'w', materialLine);
			}
			// The spec check applies only to code 'P': edition 3 rejects EDF2, edition 4 rejects
			// EDF1, and other editions are not checked.
			if (this.CalculationCode.Code != 'P') {
				continue;
			}
			if (this.CalculationCode.Edition == 3) {
				if (hdpeMaterial.Spec == HDPESpec.EDF2) {
					AddMessage(G.MaterialEDFIncorrectSpec + materialName, 'w', materialLine);
				}
			} else if (this.CalculationCode.Edition == 4) {
				if (hdpeMaterial.Spec == HDPESpec.EDF1) {
					AddMessage(G.MaterialEDFIncorrectSpec + materialName, 'w', materialLine);
				}
			}
		}
	}
}
}
