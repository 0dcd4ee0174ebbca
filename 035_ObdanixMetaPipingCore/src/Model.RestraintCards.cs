/*
 * Turns restraints and load-case coordinate systems into output cards and appends them to
 * m_OutCards. WriteRestraint checks the restraint's kind in turn: linear, spring hanger,
 * multi-direction, then non-linear. It picks a card name for that kind and reuses the card found
 * at the restraint's Line when it matches, otherwise it builds a new one. It fills direction,
 * stiffness, force and gap fields scaled by the unit factors, then the shared state, level and
 * label fields. Axial restraints then get one movement card per static case that holds a movement
 * for them. WriteDLCS follows the same build, record Line, append order for a DLCS, and both
 * methods share m_OutCards as the growing output list.
 */
using Obdanix.Common;
using Obdanix.Controls;
using Obdanix.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
        /// <summary>
        /// This method builds or reuses the card for one restraint, appends it to m_OutCards, and
        /// then appends any per-case movement cards.
        /// </summary>
        private void WriteRestraint(Restraint restraint)
        {
            FreCard card;
            LinearRestraint linear;
            char state;
            AxialRestraint axial;
            double defaultStiffness;
            string name;
            SpringHanger hanger;
            MultiRestraint multi;
            NonLinearRestraint nonLinear;

            string pageName;

            // A restraint matching none of the four casts returns before any card is written, so
            // its Line keeps its old value and nothing is appended.
            linear = restraint as LinearRestraint;
            if (linear != null)
            {
                if (linear.Type == LinearRestraintType.Translational)
                {
                    card = null;
                    // Line -1 or an index past Cards means there is no earlier card. This path
                    // checks three card names inline instead of using GetCardAt, and reuses the
                    // card only if its PLACE_131 also equals the node name; otherwise it builds a
                    // fresh RRESSPLACE card.
                    if (!(restraint.Line == -1 || restraint.Line >= Cards.Count))
                    {
                        name = Cards[restraint.Line].Name;
                        if ((name == "RRESSPLACE" || name == "RSTRLNEAR" || name == "RSTRPAGE")
                            && Cards[restraint.Line].GetString("PLACE_131", "") == restraint.Node.Name)
                            card = Cards[restraint.Line];
                    }
                    if (card == null)
                    {
                        card = new FreCard("RRESSPLACE", -1, -1);
                        card.AddField("PLACE_131", restraint.Node.Name, -1, -1);
                    }
                    // defaultStiffness differs per linear type and is compared below to decide
                    // whether PLACE_8 may be left blank.
                    defaultStiffness = RSTN_STIFF;
                }
                else if (linear.Type == LinearRestraintType.Snubber)
                {
                    card = GetCardAt(restraint.Line, "RCLVS", "PLACE_131", restraint.Node.Name, false);
                    defaultStiffness = SNUB_STIFF;
                }
                else
                {
                    card = GetCardAt(restraint.Line, "RSTROUITY", "PLACE_131", restraint.Node.Name, false);
                    defaultStiffness = ROTR_STIFF;
                }

                // Rotational restraints write their direction with the 'R' prefix, and
                // translational and snubber ones with 'D'.
                WriteVector(card, linear.Type == LinearRestraintType.Rotational ? 'R' : 'D', linear.Direction, 1D, true);
                // Exact equality is used, so only a stiffness identical to the type default blanks
                // PLACE_8. Zero writes a fixed marker string. Any other value is divided by the
                // matching factor here and passed with factor 1, so 2000 with
                // m_TranslationStiffnessFactor 1000 hands over 2.
                if (linear.Stiffness == defaultStiffness)
                    card.SetFieldValue("PLACE_8", "", false);
                else if (linear.Stiffness == 0D)
                    card.SetFieldValue("PLACE_8", "PLACE_wWrwp___4", false);
                else
                    card.SetFieldValue("PLACE_8", linear.Type == LinearRestraintType.Rotational ? linear.Stiffness / m_RotationStiffnessFactor : linear.Stiffness / m_TranslationStiffnessFactor, 1D, this.m_MaxLength, false, false);
            }
            else
            {
                hanger = restraint as SpringHanger;
                if (hanger != null)
                {
                    // A zero-stiffness hanger uses RPOSITIONING and never writes PLACE_8, so a
                    // reused card keeps whatever PLACE_8 it already had; a nonzero one uses
                    // RLENGTH.
                    pageName = hanger.Stiffness == 0D ? "RPOSITIONING" : "RLENGTH";
                    card = GetCardAt(restraint.Line, pageName, "PLACE_131", restraint.Node.Name, false);
                    WriteVector(card, 'D', hanger.Direction, 1D, true);
                    if (hanger.Stiffness != 0D)
                        card.SetFieldValue("PLACE_8", hanger.Stiffness, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                    card.SetFieldValue("PLACE_85", hanger.Force, m_ForceFactor, this.m_MaxLength, false, false);
                    card.SetFieldValue("PLACE_95", (int)hanger.PinnedCase, false);
                }
                else
                {
                    multi = restraint as MultiRestraint;
                    if (multi != null)
                    {
                        card = GetCardAt(restraint.Line, "RMASSL", "PLACE_131", restraint.Node.Name, false);
                        // Only a flag is written, "X" when the component is nonzero and blank
                        // otherwise; the stiffness values themselves do not reach the card. The
                        // field numbers do not follow x, y, z order, so Kz goes to PLACE_73 and Kx
                        // to PLACE_75.
                        card.SetFieldValue("PLACE_75", multi.Kx != 0D ? "X" : "", false);
                        card.SetFieldValue("PLACE_79", multi.Ky != 0D ? "X" : "", false);
                        card.SetFieldValue("PLACE_73", multi.Kz != 0D ? "X" : "", false);
                        card.SetFieldValue("PLACE_82", multi.Krx != 0D ? "X" : "", false);
                        card.SetFieldValue("PLACE_77", multi.Kry != 0D ? "X" : "", false);
                        card.SetFieldValue("PLACE_78", multi.Krz != 0D ? "X" : "", false);
                    }
                    else
                    {
                        nonLinear = restraint as NonLinearRestraint;
                        if (nonLinear == null)
                            return;

                        // Zero stiffness selects RLAG, where gaps, first stiffnesses and force
                        // limits per side are written directly. Nonzero stiffness selects
                        // RSTRBLNEAR with the per-side cases below.
                        card = GetCardAt(restraint.Line, nonLinear.Stiffness != 0D ? "RSTRBLNEAR" : "RLAG", "PLACE_131", restraint.Node.Name, false);
                        WriteVector(card, 'D', nonLinear.Direction, 1D, true);

                        if (nonLinear.Stiffness == 0D)
                        {
                            card.SetFieldValue("PLACE_105", nonLinear.Gapm, m_DisplacementFactor, this.m_MaxLength, false, false);
                            card.SetFieldValue("PLACE_124", nonLinear.Gapp, m_DisplacementFactor, this.m_MaxLength, false, false);
                            card.SetFieldValue("PLACE_134", nonLinear.K1m, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                            card.SetFieldValue("PLACE_138", nonLinear.K1p, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                            card.SetFieldValue("PLACE_91", nonLinear.FLm, m_ForceFactor, this.m_MaxLength, false, false);
                            card.SetFieldValue("PLACE_92", nonLinear.FLp, m_ForceFactor, this.m_MaxLength, false, false);
                        }
                        else
                        {
                            // RSTN_STIFF is the default here too, so an equal value leaves PLACE_8
                            // blank.
                            if (nonLinear.Stiffness == RSTN_STIFF)
                                card.SetFieldValue("PLACE_8", "", false);
                            else
                                card.SetFieldValue("PLACE_8", nonLinear.Stiffness, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);

                            // K1m is tested first, so the division in the last branch never has a
                            // zero divisor. With no gap, the gap comes from the force limit: FLm
                            // 500 and K1m 1000 give 0.5, and then PLACE_134 takes K2m while
                            // PLACE_138 takes K1m.
                            if (nonLinear.K1m == 0D)
                            {
                                card.SetFieldValue("PLACE_105", 0D, 1D, 20, false, false);
                                card.SetFieldValue("PLACE_134", 0D, 1D, 20, false, false);
                                card.SetFieldValue("PLACE_138", 0D, 1D, 20, false, false);
                            }
                            else if (nonLinear.Gapm != 0D)
                            {
                                card.SetFieldValue("PLACE_105", nonLinear.Gapm, m_DisplacementFactor, this.m_MaxLength, false, false);
                                card.SetFieldValue("PLACE_134", nonLinear.K1m, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                                card.SetFieldValue("PLACE_138", 0, false);
                            }
                            else
                            {
                                card.SetFieldValue("PLACE_105", nonLinear.FLm / nonLinear.K1m, m_DisplacementFactor, this.m_MaxLength, false, false);
                                card.SetFieldValue("PLACE_134", nonLinear.K2m, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                                card.SetFieldValue("PLACE_138", nonLinear.K1m, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                            }

                            // The plus side mirrors the minus side with PLACE_142 in the role of
                            // PLACE_134 and PLACE_143 in the role of PLACE_138. In the gap branch
                            // K1p therefore goes to PLACE_142, and in the force branch K1p goes to
                            // PLACE_143.
                            if (nonLinear.K1p == 0D)
                            {
                                card.SetFieldValue("PLACE_124", 0D, 1D, 20, false, false);
                                card.SetFieldValue("PLACE_143", 0D, 1D, 20, false, false);
                                card.SetFieldValue("PLACE_142", 0D, 1D, 20, false, false);
                            }
                            else if (nonLinear.Gapp != 0D)
                            {
                                card.SetFieldValue("PLACE_124", nonLinear.Gapp, m_DisplacementFactor, this.m_MaxLength, false, false);
                                card.SetFieldValue("PLACE_143", 0, false);
                                card.SetFieldValue("PLACE_142", nonLinear.K1p, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                            }
                            else
                            {
                                card.SetFieldValue("PLACE_124", nonLinear.FLp / nonLinear.K1p, m_DisplacementFactor, this.m_MaxLength, false, false);
                                card.SetFieldValue("PLACE_143", nonLinear.K1p, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                                card.SetFieldValue("PLACE_142", nonLinear.K2p, m_TranslationStiffnessFactor, this.m_MaxLength, false, false);
                            }
                        }

                        // Mu is written for both non-linear card kinds, unscaled and with length
                        // 20.
                        card.SetFieldValue("PLACE_76", nonLinear.Mu, 1D, 20, false, false);
                    }
                }
            }

            state = GetCoordinateSystemCode(restraint);
            // A card already holding state '1' keeps it when the restraint now reports '2'. Every
            // other state from GetCoordinateSystemCode overwrites the field.
            if (state == '2' && card.GetChar("PLACE_7", ' ') == '1')
                state = '1';
            card.SetFieldValue("PLACE_7", state, false);
            // Level and label are written for every restraint kind that reaches this point; a null
            // label is turned into an empty string before the separator-aware overload is called.
            card.SetFieldValue("PLACE_6", restraint.Level, false);
            card.SetFieldValue("PLACE_10", string.IsNullOrEmpty(restraint.Label) ? "" : restraint.Label, m_Separator);
            // Line is set to the card's index in m_OutCards before the add. The next conversion
            // can find this card through Line only because of that.
            restraint.Line = m_OutCards.Count;
            m_OutCards.Add(card);

            // Movement cards are appended only after the restraint's own card, so in m_OutCards
            // they follow it in StaticCases order.
            axial = restraint as AxialRestraint;
            if (axial == null)
                return;

            foreach (StaticCase staticCase in StaticCases)
            {
                RestraintMovement movement;
                // A case with no movement dictionary, or no entry for this restraint, adds no
                // card.
                if (staticCase.RestraintMovements == null || !staticCase.RestraintMovements.TryGetValue(axial, out movement))
                    continue;

                LinearRestraint linearAxial = axial as LinearRestraint;
                // Only a rotational linear restraint gets an RORENTATION card with its rotation
                // scaled by m_RotationFactor and the rotation option. Every other axial restraint
                // gets an RPOSITIONNG card with its translation under the 'G' prefix scaled by
                // m_DisplacementFactor.
                if (linearAxial != null && linearAxial.Type == LinearRestraintType.Rotational)
                {
                    card = GetCardAt(movement.Line, "RORENTATION", "PLACE_131", restraint.Node.Name, true);
                    card.SetFieldValue("PLACE_20", staticCase.Number, false);
                    // A local movement is marked 'L', and any other movement '0'.
                    card.SetFieldValue("PLACE_7", movement.Local ? 'L' : '0', false);
                    card.SetFieldValue("PLACE_17", "", false);
                    WriteVector(card, 'R', movement.Rotation, m_RotationFactor, true);
                    card.SetFieldValue("PLACE_13", m_RotationOption, false);
                }
                else
                {
                    card = GetCardAt(movement.Line, "RPOSITIONNG", "PLACE_131", restraint.Node.Name, true);
                    card.SetFieldValue("PLACE_20", staticCase.Number, false);
                    card.SetFieldValue("PLACE_7", movement.Local ? 'L' : '0', false);
                    card.SetFieldValue("PLACE_18", "", false);
                    WriteVector(card, 'G', movement.Translation, m_DisplacementFactor, true);
                }

                // Each movement stores its own index, so the card for each case can be found again
                // separately from the restraint card.
                movement.Line = m_OutCards.Count;
                m_OutCards.Add(card);
            }
        }

        /// <summary>
        /// This method builds or reuses the coordinate card for a load case at its node, attaches
        /// titles when m_ExtraTitles has some for it, and appends the card.
        /// </summary>
        private void WriteDLCS(DLCS dlcs)
        {
            FreCard card;
            List<string> titles;

            // Only the X and Z axis vectors are written, both unscaled.
            card = GetCardAt(dlcs.Line, "F_FILLESURESSORT", "PLACE_131", dlcs.NodeAt.Name, false);
            WriteVector(card, 'X', dlcs.X, 1D, true);
            WriteVector(card, 'Z', dlcs.Z, 1D, true);
            // Line is set to the index the card will take, since the add below comes after the
            // titles step.
            dlcs.Line = m_OutCards.Count;

            // Titles is replaced only when m_ExtraTitles holds an entry for this dlcs; otherwise
            // the card's Titles is left as it was.
            if (m_ExtraTitles != null && m_ExtraTitles.TryGetValue(dlcs, out titles))
                card.Titles = titles;

            m_OutCards.Add(card);
        }
    }
}
