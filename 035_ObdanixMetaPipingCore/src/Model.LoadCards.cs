/*
 * Writes load cards for one static case at one element, appending them to m_OutCards. Each writer
 * emits a card only when the case's item for this element differs by reference from the last item
 * written for that case. The lastWritten dictionary that the caller passes in carries that last
 * item from one call to the next, so a run of elements sharing one item yields a single card. When
 * an item is present, its card is taken from the item's Line and filled in. When the item
 * disappears, a card is fetched at line -1 for the kind of item that was last written. Before each
 * card is appended, the item's Line is set to the card's index in m_OutCards.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
        /// <summary>
        /// Writes an operating-condition card for staticCase only when the condition at element
        /// differs by reference from the one last written for staticCase. lastWritten holds that
        /// last-written value.
        /// </summary>
        private void WriteCaseOperatingCondition(Dictionary<StaticCase, OperatingCondition> lastWritten, StaticCase staticCase, Element element)
        {
            // With no operating conditions on the case, nothing is written and lastWritten is left
            // as it is.
            if (staticCase.OperatingConditions == null) return;

            var operatingCondition = staticCase.GetOperatingCondition(element);

            // On the first call for a case there is no entry, so previousOperatingCondition stays
            // null and any non-null condition counts as changed.
            lastWritten.TryGetValue(staticCase, out OperatingCondition previousOperatingCondition);

            // Reference inequality: two null values compare equal and are skipped. So if the
            // branch is entered with a null current condition, the previous one is non-null, and
            // the branch below can read its Temperature.
            if (operatingCondition != previousOperatingCondition)
            {
                FreCard freCard;

                if (operatingCondition != null)
                {
                    // This is an exact equality test on the stored temperature against
                    // DefaultRoomTemperature.
                    if (operatingCondition.Temperature == DefaultRoomTemperature)
                    {
                        // At room temperature with ColdModulus set, the card at the condition's
                        // earlier Line is deep-cloned when IsCardAt accepts it. The clone keeps
                        // the stored card in Cards unchanged.
                        if (ColdModulus && IsCardAt(operatingCondition.Line, "11.10", "E", staticCase.Number.ToString()))
                        {
                            freCard = Cards[operatingCondition.Line].DeepClone();
                        }
                        else
                        {
                            // This path is taken at room temperature when ColdModulus is off or
                            // IsCardAt rejects the earlier line. The converted temperature then
                            // goes into field 3.
                            freCard = GetCardAt(operatingCondition.Line, "7.1", "E", staticCase.Number.ToString(), true);

                            var t = Units.ConvertTemperatureFromMKS(operatingCondition.Temperature);
                            freCard.SetFieldValue("3", t, 1d, m_MaxLength, false, true);
                        }
                    }
                    else
                    {
                        freCard = GetCardAt(operatingCondition.Line, "7.1", "E", staticCase.Number.ToString(), true);

                        var t = Units.ConvertTemperatureFromMKS(operatingCondition.Temperature);
                        freCard.SetFieldValue("3", t, 1d, m_MaxLength, false, true);

                        // The test uses the converted temperature. A condition that converts to
                        // exactly 0 also sets field 4 to 1.
                        if (t == 0)
                        {
                            freCard.SetFieldValue("4", 1, false);
                        }
                    }

                    // Pressure is scaled by m_PressureFactor for every non-null condition,
                    // including the cloned room-temperature card.
                    freCard.SetFieldValue("5", operatingCondition.Pressure, m_PressureFactor, m_MaxLength, false, false);
                }
                else if (previousOperatingCondition.Temperature == DefaultRoomTemperature)
                {
                    // The previous condition decides which card is fetched at line -1. If it was
                    // at room temperature and ColdModulus is set, an 11.10 card is used; otherwise
                    // a 7.1 card.
                    if (ColdModulus) freCard = GetCardAt(-1, "11.10", "E", staticCase.Number.ToString(), true);
                    else freCard = GetCardAt(-1, "7.1", "E", staticCase.Number.ToString(), true);
                }
                else
                {
                    freCard = GetCardAt(-1, "7.1", "E", staticCase.Number.ToString(), true);
                }

                // Line is set to Count before Add, so it equals the card's index. For example,
                // with 12 cards already out, Line becomes 12 and the card lands at index 12. A
                // later element that comes back to this condition reads its card from there.
                if (operatingCondition != null) operatingCondition.Line = m_OutCards.Count;
                m_OutCards.Add(freCard);

                // A null is stored as well, so the following elements without a condition compare
                // equal and write no further cards.
                lastWritten[staticCase] = operatingCondition;
            }
        }

        private void WriteCaseContentDensity(Dictionary<StaticCase, ContentDensity> lastWritten, StaticCase staticCase, Element element)
        {
            // The same change-detection scheme as the operating-condition writer, applied to
            // content density.
            if (staticCase.ContentDensities == null) return;

            var contentDensity = staticCase.GetContentDensity(element);

            lastWritten.TryGetValue(staticCase, out ContentDensity previousContentDensity);

            if (contentDensity != previousContentDensity)
            {
                FreCard freCard;
                if (contentDensity != null)
                {
                    freCard = GetCardAt(contentDensity.Line, "8.1", "E", staticCase.Number.ToString(), true);
                    // Density is written with a fixed width of 20 and a factor of 1, not
                    // m_MaxLength.
                    freCard.SetFieldValue("8", contentDensity.Density, 1d, 20, false, false);
                }
                else
                {
                    freCard = GetCardAt(-1, "8.1", "E", staticCase.Number.ToString(), true);
                    // The card fetched at line -1 gets field 8 set to an empty string when the
                    // density ends.
                    freCard.SetFieldValue("8", "", false);
                }

                if (contentDensity != null) contentDensity.Line = m_OutCards.Count;
                m_OutCards.Add(freCard);

                lastWritten[staticCase] = contentDensity;
            }
        }

        private void WriteCaseAcceleration(Dictionary<StaticCase, StaticAcceleration> lastWritten, StaticCase staticCase, Element element)
        {
            if (staticCase.StaticAccelerations == null) return;

            var accelaration = staticCase.GetStaticAcceleration(element);

            lastWritten.TryGetValue(staticCase, out StaticAcceleration previousAcceleration);

            if (accelaration != previousAcceleration)
            {
                FreCard freCard;

                if (accelaration != null)
                {
                    freCard = GetCardAt(accelaration.Line, "8.1", "E", staticCase.Number.ToString(), true);

                    // The acceleration vector is written under the letter 'G' with a factor of 1.
                    WriteVector(freCard, 'G', accelaration.Acceleration, 1d, true);
                }
                else
                {
                    // When the acceleration ends, the card fetched at line -1 is added without any
                    // field changes.
                    freCard = GetCardAt(-1, "8.1", "E", staticCase.Number.ToString(), true);
                }

                if (accelaration != null) accelaration.Line = m_OutCards.Count;
                m_OutCards.Add(freCard);

                lastWritten[staticCase] = accelaration;
            }
        }

        private void WriteCaseDistributedLoad(Dictionary<StaticCase, DistributedLoad> lastWritten, StaticCase staticCase, Element element)
        {
            if (staticCase.DistributedLoads == null) return;

            var distributedLoad = staticCase.GetDistributedLoad(element);

            lastWritten.TryGetValue(staticCase, out DistributedLoad previousDistributedLoad);

            if (distributedLoad != previousDistributedLoad)
            {
                // freCard stays null for a type other than the three handled, and that null is
                // still added to m_OutCards.
                FreCard freCard = null;

                if (distributedLoad != null)
                {
                    if (distributedLoad.Type == DistributedLoadType.FDIS)
                    {
                        freCard = GetCardAt(distributedLoad.Line, "8.2", "E", staticCase.Number.ToString(), true);

                        WriteVector(freCard, 'F', distributedLoad.Load, m_LinearForceFactor, true);
                    }
                    else if (distributedLoad.Type == DistributedLoadType.SNOW)
                    {
                        freCard = GetCardAt(distributedLoad.Line, "8.8", "E", staticCase.Number.ToString(), true);

                        freCard.SetFieldValue("5", distributedLoad.Load.Length, m_LinearForceFactor, m_MaxLength, false, false);
                    }
                    else if (distributedLoad.Type == DistributedLoadType.WIND)
                    {
                        freCard = GetCardAt(distributedLoad.Line, "8.4", "E", staticCase.Number.ToString(), true);

                        // For wind, the length of Load is written to field 5 and also passed to
                        // WriteVector.
                        double s = distributedLoad.Load.Length;
                        freCard.SetFieldValue("5", s, m_LinearForceFactor, m_MaxLength, false, false);

                        WriteVector(freCard, 'D', distributedLoad.Load, s, true);
                    }
                }
                else
                {
                    // Reaching this branch means previousDistributedLoad is non-null, because the
                    // two values differ and the current one is null.
                    if (previousDistributedLoad.Type == DistributedLoadType.FDIS)
                    {
                        freCard = GetCardAt(-1, "8.2", "E", staticCase.Number.ToString(), true);
                    }
                    else if (previousDistributedLoad.Type == DistributedLoadType.SNOW)
                    {
                        freCard = GetCardAt(-1, "8.8", "E", staticCase.Number.ToString(), true);
                    }
                    else if (previousDistributedLoad.Type == DistributedLoadType.WIND)
                    {
                        freCard = GetCardAt(-1, "8.4", "E", staticCase.Number.ToString(), true);
                    }
                }

                if (distributedLoad != null) distributedLoad.Line = m_OutCards.Count;
                m_OutCards.Add(freCard);

                lastWritten[staticCase] = distributedLoad;
            }
        }

        private void WriteCaseStratification(Dictionary<StaticCase, Stratification> lastWritten, StaticCase staticCase, Element element)
        {
            if (staticCase.Stratifications == null) return;

            // The stratification is looked up directly in the dictionary keyed by element. An
            // element with no entry gives null.
            staticCase.Stratifications.TryGetValue(element, out Stratification stratification);

            lastWritten.TryGetValue(staticCase, out Stratification previousStratification);

            if (stratification != previousStratification)
            {
                FreCard freCard;

                if (stratification != null)
                {
                    // This relies on enum order: every type up to and including Gaussian uses a
                    // 9.1 card, and the type number is written into field 6.
                    if (stratification.Type <= StratificationType.Gaussian)
                    {
                        freCard = GetCardAt(stratification.Line, "9.1", "E", staticCase.Number.ToString(), true);

                        freCard.SetFieldValue("6", (int)stratification.Type, false);
                        freCard.SetFieldValue("10", stratification.Alpha, m_ThermalExpansionCoefficientFactor, m_MaxLength, false, false);

                        // Types below Gaussian write the two converted temperatures T1 and T2,
                        // with a width of 20.
                        if (stratification.Type < StratificationType.Gaussian)
                        {
                            freCard.SetFieldValue("11", Units.ConvertTemperatureFromMKS(stratification.T1), 1d, 20, false, false);
                            freCard.SetFieldValue("12", Units.ConvertTemperatureFromMKS(stratification.T2), 1d, 20, false, false);

                            // These cascading tests add fields by type. Uniform writes only fields
                            // 11 and 12. Constant adds V1 in field 13. Any type above Constant and
                            // below Gaussian also adds V2 in field 14.
                            if (stratification.Type > StratificationType.Uniform) freCard.SetFieldValue("13", stratification.V1, m_DiameterFactor, m_MaxLength, false, false);
                            if (stratification.Type > StratificationType.Constant) freCard.SetFieldValue("14", stratification.V2, m_DiameterFactor, m_MaxLength, false, false);
                        }
                        else
                        {
                            // Gaussian writes the gradient Gu into field 9 instead of
                            // temperatures.
                            freCard.SetFieldValue("9", stratification.Gu, m_TemperatureGradientFactor, m_MaxLength, false, false);
                        }
                    }
                    else
                    {
                        // A type above Gaussian uses a 9.2 card if it is Skewed; any other such
                        // type uses a 9.3 card.
                        if (stratification.Type == StratificationType.Skewed)
                        {
                            freCard = GetCardAt(stratification.Line, "9.2", "E", staticCase.Number.ToString(), true);
                        }
                        else
                        {
                            freCard = GetCardAt(stratification.Line, "9.3", "E", staticCase.Number.ToString(), true);
                        }

                        freCard.SetFieldValue("10", stratification.Alpha, m_ThermalExpansionCoefficientFactor, m_MaxLength, false, false);
                        freCard.SetFieldValue("9", stratification.Gu, m_TemperatureGradientFactor, m_MaxLength, false, false);

                        if (stratification.Type == StratificationType.Skewed)
                        {
                            // Only Skewed has the second gradient Gv, written to field 15.
                            freCard.SetFieldValue("15", stratification.Gv, m_TemperatureGradientFactor, m_MaxLength, false, false);
                        }

                        // Both the 9.2 and 9.3 cards carry the V vector under the letter 'V', with
                        // a factor of 1.
                        WriteVector(freCard, 'V', stratification.V, 1d, true);
                    }
                }
                else
                {
                    // The card fetched at line -1 follows the same type split as above, applied to
                    // the stratification that was written last.
                    if (previousStratification.Type <= StratificationType.Gaussian)
                    {
                        freCard = GetCardAt(-1, "9.1", "E", staticCase.Number.ToString(), true);
                    }
                    else if (previousStratification.Type == StratificationType.Skewed)
                    {
                        freCard = GetCardAt(-1, "9.2", "E", staticCase.Number.ToString(), true);
                    }
                    else
                    {
                        freCard = GetCardAt(-1, "9.3", "E", staticCase.Number.ToString(), true);
                    }
                }

                // As in the other writers, Line records the index at which this card is about to
                // be stored.
                if (stratification != null) stratification.Line = m_OutCards.Count;
                m_OutCards.Add(freCard);

                lastWritten[staticCase] = stratification;
            }
        }
    }
}
