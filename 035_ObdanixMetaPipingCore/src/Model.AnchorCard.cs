/*
 * Turns an anchor into an output card and appends it to m_OutCards. It reuses the card found at
 * anchor.Line in Cards when that card has an accepted name and names the same node; otherwise it
 * builds a new card. The card then gets the category, level, six stiffness fields and label, plus
 * joint data when asked. Next, each static case with a movement for this anchor adds its own card.
 * anchor.Line and each movement.Line are overwritten with indices into m_OutCards, so on later
 * calls they refer to output positions.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Obdanix.MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.IO.IsolatedStorage;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteAnchor(Anchor anchor, bool withNode = false)
        {
            // Stays null unless a matching card from Cards is found; null makes the method build a
            // fresh card below.
            FreCard card = null;

            char cat;

            // Both bounds are checked before Cards is indexed: -1 marks an anchor with no source
            // card, and the upper bound stops an out-of-range read when Cards is shorter than the
            // stored line.
            if (anchor.Line != -1 && anchor.Line < Cards.Count)
            {
                string cardName = Cards[anchor.Line].Name;
                // The source card is taken only if its name is one of these three values.
                if (cardName == Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2060)
                    || cardName == Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2064)
                    || cardName == Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2068))
                {
                    // GetString falls back to "" when the field is absent, so a card without this
                    // field only matches an anchor whose node name is empty.
                    if (Cards[anchor.Line].GetString(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), "") == anchor.Node.Name)
                        card = Cards[anchor.Line];
                }
            }

            if (card == null)
            {
                // A new card always takes the first of the three accepted names, and it gets the
                // node field up front so it matches by node like a reused card.
                card = new FreCard(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2060), -1, -1);
                card.AddField(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), anchor.Node.Name, -1, -1);
            }

            // The category comes from GetCoordinateSystemCode. The values '2' and '3' are both written as '1',
            // so only the other values pass through unchanged.
            cat = GetCoordinateSystemCode(anchor);

            // For example, a code of '3' is written as '1'.
            if (cat == '2' || cat == '3')
                cat = '1';

            card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2332), cat, false);
            card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2348), anchor.Level, false);

            // Each translational stiffness has three cases: the ANCH_TSTIFF sentinel writes an
            // empty value, a nonzero value goes through the factor overload, and zero writes the
            // constant string HiddenString(3764).
            if (anchor.Kx == ANCH_TSTIFF)
            {
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2948), "", false);
            }
            else if (anchor.Kx != 0)
            {
                // This overload receives the raw Kx along with m_TranslationStiffnessFactor and
                // m_MaxLength instead of a preformatted value.
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2948), anchor.Kx, m_TranslationStiffnessFactor, m_MaxLength, false, false);
            }
            else
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2948), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3764), false);

            if (anchor.Ky == ANCH_TSTIFF)
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2952), "", false);
            else if (anchor.Ky != 0)
            {
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2952), anchor.Ky, m_TranslationStiffnessFactor, m_MaxLength, false, false);
            }
            else
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2952), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3764), false);

            if (anchor.Kz == ANCH_TSTIFF)
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2956), "", false);
            else if (anchor.Kz != 0)
            {
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2956), anchor.Kz, m_TranslationStiffnessFactor, m_MaxLength, false, false);
            }
            else
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2956), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3764), false);

            // The rotational directions compare against ANCH_RSTIFF rather than ANCH_TSTIFF, and
            // pass m_RotationStiffnessFactor where the translations pass m_TranslationStiffnessFactor.
            if (anchor.Krx == ANCH_RSTIFF)
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2292), "", false);
            else if (anchor.Krx != 0)
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2292), anchor.Krx, m_RotationStiffnessFactor, m_MaxLength, false, false);
            else
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2292), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3764), false);

            // Same three-way pattern as Krx; the 0d literal compares the same as 0.
            if (anchor.Kry == ANCH_RSTIFF)
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2584), "", false);
            else if (anchor.Kry != 0d)
            {
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2584), anchor.Kry, m_RotationStiffnessFactor, m_MaxLength, false, false);
            }
            else
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2584), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3764), false);

            if (anchor.Krz == ANCH_RSTIFF)
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2588), "", false);
            else if (anchor.Krz != 0d)
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2588), anchor.Krz, m_RotationStiffnessFactor, m_MaxLength, false, false);
            else
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2588), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3764), false);

            // Joint data is written onto the same card, and only when the caller passes withNode.
            if (withNode)
            {
                WriteJoint(card, anchor.Node);
            }

            // A null label is written as an empty string. This call passes m_Separator where the
            // other calls pass false.
            card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2552), string.IsNullOrEmpty(anchor.Label) ? "" : anchor.Label, m_Separator);

            // Line is set to the count before the add, so it holds the new card's index in
            // m_OutCards.
            anchor.Line = m_OutCards.Count;
            // A reused card is added as the same instance that Cards holds.
            m_OutCards.Add(card);

            // Static cases whose RestraintMovements is null, or has no entry keyed by this anchor,
            // add no card.
            foreach (StaticCase staticCase in StaticCases)
            {
                RestraintMovement movement;
                if (staticCase.RestraintMovements == null || !staticCase.RestraintMovements.TryGetValue(anchor, out movement))
                    continue;

                // movement.Line is read here as the lookup position before it is replaced a few
                // lines below with the new output index.
                card = GetCardAt(movement.Line, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1972), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), anchor.Node.Name, true);
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2300), staticCase.Number, false);
                // Writes 'L' for a local movement and '0' otherwise.
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2332), movement.Local ? 'L' : '0', false);
                // Translation is written under prefix 'D' and scaled by m_DisplacementFactor;
                // rotation goes under 'R' and is scaled by m_RotationFactor.
                WriteVector(card, 'D', movement.Translation, m_DisplacementFactor, true);
                WriteVector(card, 'R', movement.Rotation, m_RotationFactor, true);
                card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2600), m_RotationOption, false);
                // Set before the add so it holds this movement card's index, in the same way as
                // anchor.Line.
                movement.Line = m_OutCards.Count;
                m_OutCards.Add(card);
            }
        }
    }

}
