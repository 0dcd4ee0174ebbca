/*
 * Provides helpers for editing a piping Model: classifying a node by the pipes that meet there,
 * choosing a tee's material and its translated type label, and keeping element membership and load
 * assignments consistent when elements are added, removed or replaced. The add and remove helpers
 * update both the Model's element list and each connected node's element list, so every add needs
 * a matching remove to keep those lists in step. The load helpers work on per-case dictionaries
 * keyed by Element, so copying to a new element and then removing from the old one moves its loads
 * across all static and thermal cases.
 */
using Obdanix.Helper;
using Obdanix.SDK;
using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core {
    /// <summary>
    /// A static helper class that has functions which helps building business logic around Model and its entities.
    /// </summary>
    public static partial class ModelHelper {

        /// <summary>
        /// Reurns if a Node has tee or not along with description the status.
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aNode"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NodeTeeStatus GetNodeTeeStatus(Model aModel, Node aNode) {
            // Starts as Other and becomes Tee when the model has a Tee registered for this node;
            // the pipe-based checks below can still overwrite that value, so a node with a Tee and
            // two or three pipes reports the pipe classification.
            NodeTeeStatus lNodeTeeStatus = NodeTeeStatus.Other;
            if (aModel.Tees.TryGetValue(aNode, out Tee lTee) == true) {
                lNodeTeeStatus = NodeTeeStatus.Tee;
            }

            // The count is checked before filtering, so a node with two entries where one is an
            // anchor ends up with one remaining element and keeps the earlier status.
            if (aNode.Elements.Count >= 2) {
                // Only the remaining elements take part in the classification; Anchor, Restraint
                // and Object entries are dropped.
                List<Element> lElements = aNode.Elements.Where(m => m is Anchor == false && m is Restraint == false && m is Object == false).ToList();
                if (lElements.Count == 2) {
                    Pipe lPipe1 = lElements[0] as Pipe;
                    Pipe lPipe2 = lElements[1] as Pipe;

                    // Two elements where either is not a Pipe leave the status unchanged.
                    if (lPipe1 == null || lPipe2 == null) {
                        return lNodeTeeStatus;
                    }

                    // The angle is in radians, as shown by the degree conversion below.
                    double lAngle = CalculateAngle(lPipe1, lPipe2, false);
                    // Diameters count as equal within 0.0001; for example, 114.3 and 114.3 pass on
                    // to the angle test, while 114.3 and 88.9 are non-regular at once.
                    if (Math.Abs(lPipe1.Diameter - lPipe2.Diameter) > 0.0001) {
                        lNodeTeeStatus = NodeTeeStatus.TwoPipesNonRegular;
                    } else if (Geometry.RadianToDegree(lAngle) > 5) {
                        lNodeTeeStatus = NodeTeeStatus.TwoPipesNonRegular;
                    } else {
                        lNodeTeeStatus = NodeTeeStatus.TwoPipesRegular;
                    }
                } else if (lElements.Count == 3 && lElements.All(m => m is Pipe)) {
                    // Exactly three non-support elements that are all pipes are handed to
                    // GetTeeMembers; its third index decides the result, and the other outputs are
                    // not used here.
                    GetTeeMembers(lElements.Cast<Pipe>().ToList(), out int lIndex1, out int lIndex2, out int lIndex3, out double lAngle);
                    // A third index other than -1 counts as a regular three-pipe junction; -1
                    // counts as non-regular.
                    if (lIndex3 != -1) {
                        lNodeTeeStatus = NodeTeeStatus.ThreePipesRegular;
                    } else {
                        lNodeTeeStatus = NodeTeeStatus.ThreePipesNonRegular;
                    }
                }
            }

            // Nodes with four or more remaining elements, or three that are not all pipes, keep
            // the Tee or Other status from above.
            return lNodeTeeStatus;
        }

        /// <summary>
        /// Returns the MaterialType for a Tee.
        /// </summary>
        /// <param name="aTee"></param>
        /// <param name="aMaterialModel"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MaterialType GetTeeMaterialType(Tee aTee, MaterialModel aMaterialModel) {
            // Precedence is the branch pipe's material, then the material model's type, then
            // carbon steel when neither the tee nor the material model is available.
            MaterialType lMaterialType = MaterialType.CarbonSteel;
            if (aTee != null && aTee.Branch != null) {
                lMaterialType = aTee.Branch.Material.Type;
            } else if (aMaterialModel != null) {
                lMaterialType = aMaterialModel.MaterialType;
            }
            
            return lMaterialType;
        }

        /// <summary>
        /// Returns Translated text for TeeType and MaterialType.
        /// </summary>
        /// <param name="aApplication"></param>
        /// <param name="aMaterialType"></param>
        /// <param name="aTeeType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTeeTypeTranslatedText(IObdanixApplication aApplication, MaterialType aMaterialType, TeeType aTeeType) {
            // Tee types not listed in the switch return this empty string.
            string lTranslatedString = "";

            switch (aTeeType) {
                case TeeType.Weldolet:
                    lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7012));
                    break;
                case TeeType.BranchWeldedOnFitting:
                    lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7024));
                    break;
                case TeeType.Lateral:
                    lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7028));
                    break;
                case TeeType.WeldedInContourInsert:
                    lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7020));
                    break;
                case TeeType.ExtrudedOutlet:
                    lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7016));
                    break;
                case TeeType.WeldingTee:
                    // For WeldingTee, BranchConnection, Fabricated and SweepoletFlush, HDPE
                    // material selects a different translation key; all other types use one key
                    // whatever the material.
                    if (aMaterialType != MaterialType.HDPE) {
                        lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(6980));
                    } else {
                        lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(6984));
                    }
                    break;
                case TeeType.BranchConnection:
                    if (aMaterialType != MaterialType.HDPE) {
                        lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(6972));
                    } else {
                        lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(6976));
                    }
                    break;
                case TeeType.Fabricated:
                    if (aMaterialType != MaterialType.HDPE) {
                        lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(6992));
                    } else {
                        lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(6996));
                    }
                    break;
                case TeeType.SweepoletFlush:
                    if (aMaterialType != MaterialType.HDPE) {
                        lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7000));
                    } else {
                        lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7004));
                    }
                    break;
                case TeeType.SweepoletAsWelded:
                    lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7008));
                    break;
                case TeeType.PartialPenetration:
                    lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(7032));
                    break;
                case TeeType.NonStandard:
                    lTranslatedString = aApplication.GetTranslated(AnnotationInterpreter.HiddenString(6988));
                    break;
            }

            return lTranslatedString;
        }

        /// <summary>
        /// Removes Element from Model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="element"></param>
        /// <param name="index"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveElementFromModel(Model model, Element element, int index = -1) {
            // The element is detached from both end nodes before it leaves the model list, so the
            // node lists and the model list are updated together.
            element.Node1.Elements.Remove(element);
            element.Node2.Elements.Remove(element);

            // Valves can also be listed on the PB and PC nodes, so those entries are removed too
            // when the nodes are set.
            if (element is Valve lValve) {
                if (lValve.PB != null) {
                    lValve.PB.Elements.Remove(lValve);
                }

                if (lValve.PC != null) {
                    lValve.PC.Elements.Remove(lValve);
                }
            }

            // When an index is given, the model entry at that position is removed without checking
            // that it holds this element, so the caller must pass the element's actual index.
            if (index != -1) {
                model.Elements.RemoveAt(index);
            } else {
                // With the default index of -1, the first matching entry in the model list is
                // removed.
                model.Elements.Remove(element);
            }
        }

        /// <summary>
        /// Adds Element to Model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="element"></param>
        /// <param name="index"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddElementToModel(Model model, Element element, int index = -1) {
            // An index other than -1 inserts at that position, which lets a removal made with an
            // index be undone in place; -1 appends at the end.
            if (index != -1) {
                model.Elements.Insert(index, element);
            } else {
                model.Elements.Add(element);
            }

            // Nothing checks for existing membership, so adding an element that is already present
            // creates duplicate entries in the model and node lists.
            element.Node1.Elements.Add(element);
            element.Node2.Elements.Add(element);

            // Mirrors the valve handling in RemoveElementFromModel so that PB and PC membership is
            // restored.
            if (element is Valve lValve) {
                if (lValve.PB != null) {
                    lValve.PB.Elements.Add(lValve);
                }

                if (lValve.PC != null) {
                    lValve.PC.Elements.Add(lValve);
                }
            }
        }

        /// <summary>
        /// Copies load Objects from one element to another.
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aFromElement"></param>
        /// <param name="aToElement"></param>
        /// <param name="aColdSpringAlso"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyElementloads(Model aModel, Element aFromElement, Element aToElement, bool aColdSpringAlso) {
            // Each static case keeps its own dictionaries keyed by element; a dictionary that is
            // null is skipped, and the value found under the source is stored under the target,
            // overwriting anything the target already had.
            foreach (StaticCase lStaticCase in aModel.StaticCases) {
                if (lStaticCase.OperatingConditions != null && lStaticCase.OperatingConditions.TryGetValue(aFromElement, out OperatingCondition lOperatingCondition) == true) {
                    lStaticCase.OperatingConditions[aToElement] = lOperatingCondition;
                }

                if (lStaticCase.ContentDensities != null && lStaticCase.ContentDensities.TryGetValue(aFromElement, out ContentDensity lContentDensity) == true) {
                    lStaticCase.ContentDensities[aToElement] = lContentDensity;
                }

                if (lStaticCase.StaticAccelerations != null && lStaticCase.StaticAccelerations.TryGetValue(aFromElement, out StaticAcceleration lStaticAcceleration) == true) {
                    lStaticCase.StaticAccelerations[aToElement] = lStaticAcceleration;
                }

                if (lStaticCase.DistributedLoads != null && lStaticCase.DistributedLoads.TryGetValue(aFromElement, out DistributedLoad lDistributedLoad) == true) {
                    lStaticCase.DistributedLoads[aToElement] = lDistributedLoad;
                }

                if (lStaticCase.Stratifications != null && lStaticCase.Stratifications.TryGetValue(aFromElement, out Stratification lNewStratification) == true) {
                    lStaticCase.Stratifications[aToElement] = lNewStratification;
                }
                // Cold springs are copied only when asked for, so callers can leave them out.
                if (aColdSpringAlso == true) {
                    if (lStaticCase.ColdSprings != null && lStaticCase.ColdSprings.TryGetValue(aFromElement, out ColdSpring lColdSpring) == true) {
                        lStaticCase.ColdSprings[aToElement] = lColdSpring;
                    }
                }
            }

            // Transients are the only per-element entry copied from thermal cases; unlike the
            // static dictionaries, they are not checked for null.
            foreach (ThermalCase lThermalCase in aModel.ThermalCases) {
                if (lThermalCase.Transients.TryGetValue(aFromElement, out Transient lTransient) == true) {
                    lThermalCase.Transients[aToElement] = lTransient;
                }
            }
        }

        /// <summary>
        /// Removes load Objects of Element in Model.
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aElement"></param>
        /// <param name="aColdSpringAlso"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveElementloads(Model aModel, Element aElement, bool aColdSpringAlso) {
            // Removes the same set of entries that CopyElementloads copies, so calling it after a
            // copy moves an element's loads to another element.
            foreach (StaticCase lStaticCase in aModel.StaticCases) {
                if (lStaticCase.OperatingConditions != null && lStaticCase.OperatingConditions.ContainsKey(aElement) == true) {
                    lStaticCase.OperatingConditions.Remove(aElement);
                }

                if (lStaticCase.ContentDensities != null && lStaticCase.ContentDensities.ContainsKey(aElement) == true) {
                    lStaticCase.ContentDensities.Remove(aElement);
                }

                if (lStaticCase.StaticAccelerations != null && lStaticCase.StaticAccelerations.ContainsKey(aElement) == true) {
                    lStaticCase.StaticAccelerations.Remove(aElement);
                }

                if (lStaticCase.DistributedLoads != null && lStaticCase.DistributedLoads.ContainsKey(aElement) == true) {
                    lStaticCase.DistributedLoads.Remove(aElement);
                }

                if (lStaticCase.Stratifications != null && lStaticCase.Stratifications.ContainsKey(aElement) == true) {
                    lStaticCase.Stratifications.Remove(aElement);
                }
                // Cold springs stay in place unless the flag is set, matching the flag in
                // CopyElementloads.
                if (aColdSpringAlso == true) {
                    if (lStaticCase.ColdSprings != null && lStaticCase.ColdSprings.ContainsKey(aElement) == true) {
                        lStaticCase.ColdSprings.Remove(aElement);
                    }
                }
            }

            // Thermal case transients are removed without a null check, as in the copy method.
            foreach (ThermalCase lThermalCase in aModel.ThermalCases) {
                if (lThermalCase.Transients.ContainsKey(aElement) == true) {
                    lThermalCase.Transients.Remove(aElement);
                }
            }
        }

        /// <summary>
        /// Swaps content of one object of duplicatable type with other object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="aObject1"></param>
        /// <param name="aObject2"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SwapContents<T>(T aObject1, T aObject2) where T : IDuplicatable {
            // Takes a snapshot of the first object before it is overwritten; without it, the
            // second step would lose the first object's contents and both objects would end up
            // holding the second's values.
            var tempObject = aObject1.ShallowClone();
            // Both objects keep their identity and only their contents are exchanged, so
            // references held elsewhere now see the swapped values.
            aObject1.ShallowCopy(aObject2);
            aObject2.ShallowCopy(tempObject);
        }
    }
}
