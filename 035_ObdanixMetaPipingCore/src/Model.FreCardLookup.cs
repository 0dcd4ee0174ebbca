/*
 * Builds a node's output cards by reusing matching input cards from Cards or creating new ones,
 * then appends them to m_OutCards. FindCardFrom, GetCardAt and FindCardBackward share one rule.
 * They return a matching card, deep-cloned on request, or else a new card with BaseLine -1 that
 * already holds the searched field. SetCardNumberAndCode uses that -1 to choose between writing
 * every field and writing only changed ones. WriteNode stores each appended card's output index
 * back on the Line of the node, mass, load or disc that produced it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Core
{
  public partial class Model
  {
    /// <summary>
    /// Scans forward from start for the first card with the given name and, when field is non-null,
    /// with that field equal to value; a missing field compares as empty. A start of -1 or one past
    /// the end skips the search. With clone set the caller gets a deep copy, so edits leave the
    /// card in Cards untouched.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private FreCard FindCardFrom(int start, string name, string field, string value, bool clone = false)
    {
      if (start != -1 && start < Cards.Count)
      {
        for (int index = start; index < Cards.Count; index++)
        {
          FreCard card = Cards[index];
          if (card.Name == name && (field == null || card.GetString(field, "") == value))
            return clone ? card.DeepClone() : card;
        }
      }
      // BaseLine -1 marks the card as new; SetCardNumberAndCode relies on this to write every field.
      FreCard freCard = new FreCard(name, -1, -1);
      if (field != null)
        freCard.AddField(field, value, -1, -1);
      return freCard;
    }

    /// <summary>
    /// Tests only the single position index, not a range: index 3 with Cards.Count 3 returns false
    /// before any indexing. A null field means a name match is enough.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsCardAt(int index, string name, string field, string value)
    {
      if (index == -1 || index >= Cards.Count)
        return false;
      if (Cards[index].Name != name)
        return false;
      if (field == null)
        return true;
      return Cards[index].GetString(field, "") == value;
    }

    /// <summary>
    /// Positional counterpart of FindCardFrom. It uses the card at index only if IsCardAt accepts
    /// it, and otherwise returns a new card with BaseLine -1 and the field already set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private FreCard GetCardAt(int index, string name, string field, string value, bool clone = false)
    {
      if (IsCardAt(index, name, field, value))
        return clone ? Cards[index].DeepClone() : Cards[index];
      FreCard freCard = new FreCard(name, -1, -1);
      if (field != null)
        freCard.AddField(field, value, -1, -1);
      return freCard;
    }

    /// <summary>
    /// Walks backward from just below start to just above stop, both exclusive, with start clamped
    /// to Cards.Count. For example, start 10 and stop 4 with 8 cards checks indices 7, 6 and 5. A
    /// stop of -1, or a start not above stop, skips the search and returns a new card.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private FreCard FindCardBackward(
      int start,
      int stop,
      string name,
      string field,
      string value,
      bool clone = false)
    {
      if (stop != -1 && start > stop)
      {
        for (int index = Math.Min(start, Cards.Count) - 1; index > stop; index--)
        {
          if (Cards[index].Name == name && (field == null || Cards[index].GetString(field, "") == value))
            return clone ? Cards[index].DeepClone() : Cards[index];
        }
      }
      FreCard freCard = new FreCard(name, -1, -1);
      if (field != null)
        freCard.AddField(field, value, -1, -1);
      return freCard;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetCardNumberAndCode(FreCard card, int number, char code, bool checkNumber = true)
    {
      // A new card gets both fields written. An existing card gets a field written only when its
      // current value differs. When checkNumber is false, the number is left alone even if it
      // differs.
      if (card.BaseLine == -1)
      {
        card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2736), number, true);
        card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3412), code, false);
        return;
      }
      int currentNumber;
      char currentCode;
      GetCardNumberAndCode(card, out currentNumber, out currentCode);
      if (checkNumber && currentNumber != number)
        card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2736), number, true);
      if (currentCode != code)
        card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3412), code, false);
    }

    /// <summary>
    /// Reads the number (key 2736) and code (key 3412) fields of a card, as SetCardNumberAndCode writes them.
    /// </summary>
    private void GetCardNumberAndCode(FreCard card, out int number, out char code)
    {
      // Missing fields read as 0 and a space, so a card without a code differs from any non-space
      // code and SetCardNumberAndCode writes it.
      number = card.GetInteger(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2736), 0);
      code = card.GetChar(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(3412), ' ');
    }

    /// <summary>
    /// Writes, in order: the coordinate card, the restraints or anchor and the joint card (detailed
    /// only), the lumped mass, force and moment loads for each static case, inline DLCS and user
    /// SIF entries, and GrossDisc cards for each thermal case. When detailed is false, restraints
    /// come last instead.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void WriteNode(Node node, bool detailed)
    {
      var matcher = new NodeMatcher();
      matcher.node = node;
      FreCard card;
      Point3D coor = matcher.node.Coor;
      // A coordinate card is written when coordinates were input, or in detailed mode when any
      // component is non-zero: (0,0,5) qualifies, and (0,0,0) does not unless IsCoorInput is set.
      if (matcher.node.IsCoorInput || (detailed && (coor.X != 0.0 || coor.Y != 0.0 || coor.Z != 0.0)))
      {
        // Reuses the input card at the node's Line if it has the same name and node name;
        // otherwise a new card is created.
        card = GetCardAt(matcher.node.Line, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2036), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), matcher.node.Name, false);
        WriteCoordinates(card, 'A', (Vector3D)matcher.node.Coor, true);
        // Line now holds this card's index in m_OutCards, so the restraint lookup below sees the
        // updated index; keep these two steps in this order.
        matcher.node.Line = m_OutCards.Count;
        m_OutCards.Add(card);
      }
      // Where is lazy, so each Count and First below re-runs IsRestraintAtNode over Restraints.
      IEnumerable<Restraint> restraints = Restraints.Where<Restraint>(new Func<Restraint, bool>(matcher.IsRestraintAtNode));
      if (detailed)
      {
        // A lone Anchor gets its own output through WriteAnchor and no restraint card is written
        // for the node.
        Anchor anchor = restraints.Count<Restraint>() == 1 ? restraints.First<Restraint>() as Anchor : null;
        if (anchor != null)
        {
          WriteAnchor(anchor, detailed);
        }
        else
        {
          // Restraints are written only when m_InlineRestraint is set, but the joint card below is
          // written either way.
          if (restraints.Count<Restraint>() != 0 && m_InlineRestraint)
          {
            foreach (Restraint restraint in restraints)
              WriteRestraint(restraint);
          }
          card = GetCardAt(matcher.node.Line, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2040), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), matcher.node.Name, false);
          WriteJoint(card, matcher.node);
          matcher.node.Line = m_OutCards.Count;
          m_OutCards.Add(card);
        }
      }
      // Find returns only the first matching lumped mass, and its card is located through the
      // mass's own Line, not the node's.
      LumpedMass lumpedMass = LumpedMasses.Find(new Predicate<LumpedMass>(matcher.IsLumpedMassAtNode));
      if (lumpedMass != null)
      {
        card = GetCardAt(lumpedMass.Line, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2056), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), matcher.node.Name, false);
        card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2408), lumpedMass.Mass, m_MassFactor, m_MaxLength, false, false);
        lumpedMass.Line = m_OutCards.Count;
        m_OutCards.Add(card);
      }
      foreach (StaticCase staticCase in StaticCases)
      {
        NodeLoad nodeLoad;
        // Cases without a load dictionary, or with no entry for this node, are skipped.
        if (staticCase.NodeLoads == null || !staticCase.NodeLoads.TryGetValue(matcher.node, out nodeLoad))
          continue;
        // Force and moment go on separate cards, and a zero-length vector produces no card. Clone
        // true keeps the reused input card in Cards unchanged.
        if (nodeLoad.Force.Length != 0.0)
        {
          card = GetCardAt(nodeLoad.Line, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1964), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), matcher.node.Name, true);
          card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2300), staticCase.Number, false);
          WriteVector(card, 'F', nodeLoad.Force, m_ForceFactor, true);
          card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2332), nodeLoad.Local ? 'L' : '0', false);
          // The moment lookup below then uses this updated Line.
          nodeLoad.Line = m_OutCards.Count;
          m_OutCards.Add(card);
        }
        if (nodeLoad.Moment.Length != 0.0)
        {
          card = GetCardAt(nodeLoad.Line, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1968), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), matcher.node.Name, true);
          card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2300), staticCase.Number, false);
          WriteVector(card, 'M', nodeLoad.Moment, m_MomentFactor, true);
          card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2332), nodeLoad.Local ? 'L' : '0', false);
          nodeLoad.Line = m_OutCards.Count;
          m_OutCards.Add(card);
        }
      }
      // DLCS and user SIF entries are written here only when the matching inline flag is set.
      if (m_InlineDLCS)
      {
        DLCS dlcs = DLCSs.Find(new Predicate<DLCS>(matcher.IsDLCSAtNode));
        if (dlcs != null)
          WriteDLCS(dlcs);
      }
      if (m_InlineINDI)
      {
        foreach (UserSIF userSif in UserSIFs.Where<UserSIF>(new Func<UserSIF, bool>(matcher.IsSIFAtNode)))
          WriteUserSIF(userSif);
      }
      foreach (ThermalCase thermalCase in ThermalCases)
      {
        GrossDisc grossDisc;
        if (thermalCase.GrossDiscs == null || !thermalCase.GrossDiscs.TryGetValue(matcher.node, out grossDisc))
          continue;
        card = GetCardAt(grossDisc.Line, Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2012), Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2576), matcher.node.Name, true);
        card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(2300), thermalCase.Number, false);
        // Stress is converted from MKS units before writing and is then passed with a factor of
        // 1.0.
        card.SetFieldValue(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(1300), Units.ConvertFromMKS(UNIT.Stress, grossDisc.Stress), 1.0, m_MaxLength, false, false);
        grossDisc.Line = m_OutCards.Count;
        m_OutCards.Add(card);
      }
      // In detailed mode restraints were handled above. Otherwise a lone Anchor or the inline
      // restraints are written after all other node cards, and no joint card is produced.
      if (detailed)
        return;
      Anchor singleAnchor = restraints.Count<Restraint>() == 1 ? restraints.First<Restraint>() as Anchor : null;
      if (singleAnchor != null)
      {
        WriteAnchor(singleAnchor, detailed);
        return;
      }
      if (restraints.Count<Restraint>() == 0 || !m_InlineRestraint)
        return;
      foreach (Restraint restraint in restraints)
        WriteRestraint(restraint);
    }
  }
}
