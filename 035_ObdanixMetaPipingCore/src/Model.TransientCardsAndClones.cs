/*
 * Turns thermal transients into output cards queued in m_OutCards, finds chains of tangent bends,
 * gives a restraint a one-character code from its coordinate system, and copies the model field by
 * field. WriteCaseTransients compares an element's current transient with the one last recorded
 * for the same thermal case in the caller's dictionary. When they differ, it gets a card from
 * GetCardAt using the transient's Line, edits the card's fields, appends it and records the
 * transient. Transient.Line then holds the queue position, which later calls pass back to
 * GetCardAt. FindBendChain walks Elements forward from an index and uses CanJoinBends to test each
 * pair of neighbouring bends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obdanix.Helper;
using static Obdanix.Wrappers.AnnotationInterpreter;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace Obdanix.MetaPiping.Core
{
    #region "Model"
    public partial class Model
    {
        #region "methods"

        #region "WriteCaseTransients"
        /// <summary>
        /// Queues the transient cards of thermalCase for element, updating only what changed since the previous load.
        /// </summary>
        /// <param name="writtenTransients">The transients already written, per thermal case.</param>
        /// <param name="thermalCase">The thermal case to be applied.</param>
        /// <param name="element">The element whose transient is written.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteCaseTransients(Dictionary<ThermalCase, Transient> writtenTransients, ThermalCase thermalCase, Element element)
        {
            // When PrepareIssuer(960) returns false, the method returns before it reads or writes
            // the dictionary or the queue.
            if (!PrepareIssuer(960)) return;
            Transient conductionLoad = thermalCase.GetTransient(element);
            // TryGetValue leaves oldConductionLoad null when the case has no entry yet, so the
            // first call for a case is treated as a change from nothing.
            writtenTransients.TryGetValue(thermalCase, out var oldConductionLoad);
            // A transient that compares equal to the one already recorded for this case queues
            // nothing. Two nulls are also equal, so a case whose transient was already cleared
            // stays cleared without writing another card.
            if (conductionLoad == oldConductionLoad) return;
            FreCard card;

            if (conductionLoad != null)
            {
                // The card identifier depends on the transient type: Steady, Film and every other
                // type each get their own string.
                string cardId = conductionLoad.Type == TransientType.Steady ? HiddenString(1996) : conductionLoad.Type == TransientType.Film ? HiddenString(2000) : HiddenString(2008);

                // The returned card is edited in place and then appended to m_OutCards. The same
                // lookup is repeated for the pipe and air card further down.
                card = GetCardAt(conductionLoad.Line, cardId, HiddenString(2300), thermalCase.Number.ToString(), true);

                // A null TR counts as a matrix with zero rows.
                int nRowsMatrix = conductionLoad.TR != null ? conductionLoad.TR.GetLength(0) : 0;

                // With no matrix rows, the card is cut down to its header fields and queued. The
                // history comparison and the pipe and air card are skipped.
                if (nRowsMatrix == 0)
                {
                    // The loop walks backwards so that RemoveAt never shifts a field that has not
                    // been checked yet. It keeps fields with either of the two kept names and
                    // fields with an empty name.
                    for (int f = card.Fields.Count - 1; f >= 0; f--)
                    {
                        if (card.Fields[f].Name != HiddenString(2300) & card.Fields[f].Name != HiddenString(2444) & card.Fields[f].Name != "")
                        {
                            card.Fields.RemoveAt(f);
                        }
                    }

                    // Line records where this card sits in the queue. Later calls pass it back to
                    // GetCardAt.
                    conductionLoad.Line = m_OutCards.Count;
                    m_OutCards.Add(card);
                    writtenTransients[thermalCase] = conductionLoad;
                    return;
                }
                else if (conductionLoad.Type == TransientType.UserDef)
                {
                    // A user-defined transient with rows writes only TR[0,0] and TR[0,1] as
                    // temperatures. The unit of the expansion coefficient depends on whether
                    // CalculationCode.Code is 'R'.
                    card.SetFieldValue(HiddenString(2728), Units.ConvertFromMKS(UNIT.Temperature, conductionLoad.TR[0, 0]), 1d, m_MaxLength, false, false);
                    card.SetFieldValue(HiddenString(2732), Units.ConvertFromMKS(UNIT.Temperature, conductionLoad.TR[0, 1]), 1d, m_MaxLength, false, false);
                    card.SetFieldValue(HiddenString(2716), Units.ConvertFromMKS(CalculationCode.Code == 'R' ? UNIT.ThermalExpansionCoefficient : UNIT.LinearThermalExpansion, conductionLoad.PipeRoomExpansionCoefficient), 1d, m_MaxLength, false, false);
                    // An empty or null label is written as an empty string.
                    card.SetFieldValue(HiddenString(2552), string.IsNullOrEmpty(conductionLoad.Label) ? "" : conductionLoad.Label, m_Separator);
                    // The user-defined path returns here, so it never writes the pipe and air
                    // card.
                    conductionLoad.Line = m_OutCards.Count;

                    m_OutCards.Add(card);
                    writtenTransients[thermalCase] = conductionLoad;
                    return;
                }

                // Line is saved before it is overwritten when the history card is queued, so the
                // pipe and air lookup below can still find the position of the earlier card.
                int cardLine = conductionLoad.Line;
                bool addCard = false;
                // The history card is rewritten only when there is no earlier transient or its
                // history differs. Otherwise the method goes straight to the pipe and air check.
                if (oldConductionLoad == null || !conductionLoad.IsEquivalentHistory(oldConductionLoad))
                {
                    addCard = true;
                    bool isUniformConductionLoad = false;
                    // The uniform test runs only when the card already holds one of these two
                    // fields. A card that holds one of them but is not uniform is cleared and
                    // restarted with just the case number field. Any other card keeps its fields
                    // and is edited in place.
                    if (card.Fields.Find(m => m.Name == HiddenString(2254) | m.Name == HiddenString(2248)) != null)
                    {
                        if (nRowsMatrix == 2)
                        {
                            // With two rows, the load is uniform when column 1 is zero in both
                            // rows. In addition, TR[1,4] must be zero for Steady or TR[1,3] must
                            // be zero for Film; && binds tighter than ||, so each type checks only
                            // its own column.
                            if (conductionLoad.TR[0, 1] == 0d && conductionLoad.TR[1, 1] == 0d && (conductionLoad.Type == TransientType.Steady && conductionLoad.TR[1, 4] == 0d || conductionLoad.Type == TransientType.Film && conductionLoad.TR[1, 3] == 0d))
                            {
                                isUniformConductionLoad = true;
                            }
                        }
                        else if (nRowsMatrix == 3 & conductionLoad.Type == TransientType.Steady)
                        {
                            // With three rows, and only for Steady, column 1 must be zero in every
                            // row, and TR[1,4], TR[2,4] and TR[1,5] must be zero too.
                            if (conductionLoad.TR[0, 1] == 0d & conductionLoad.TR[1, 1] == 0d & conductionLoad.TR[2, 1] == 0d & conductionLoad.TR[1, 4] == 0d & conductionLoad.TR[2, 4] == 0d & conductionLoad.TR[1, 5] == 0d)

                            {
                                // The middle row may change temperature or pressure but not both.
                                // For example, TR[1,2]=0 with TR[1,3]=5 counts as uniform, while
                                // nonzero values in both are not.
                                isUniformConductionLoad = conductionLoad.TR[1, 2] == 0d | conductionLoad.TR[1, 3] == 0d;
                            }
                        }
                        if (!isUniformConductionLoad)
                        {
                            card.Fields.Clear();
                            card.AddField(HiddenString(2300), thermalCase.Number.ToString(), -1, -1);
                        }
                    }

                    // The uniform form writes a fixed set of named fields through SetFieldValue
                    // and does not scan rows.
                    if (isUniformConductionLoad)
                    {
                        card.SetFieldValue(HiddenString(2676), Units.ConvertFromMKS(UNIT.Temperature, conductionLoad.MaxTemperatureVariation), 1d, m_MaxLength, false, false);
                        if (conductionLoad.Type == TransientType.Steady)
                        {
                            // Row 0 supplies the starting temperature, pressure, flow rate and
                            // insulation count. The count is cut to an int.
                            double t1 = Units.ConvertTemperatureFromMKS(conductionLoad.TR[0, 2]);
                            double p1 = Units.ConvertFromMKS(UNIT.Pressure, conductionLoad.TR[0, 3]);
                            double r1 = Units.ConvertFromMKS(UNIT.FlowRate, conductionLoad.TR[0, 4]);
                            int ninsul = (int)conductionLoad.TR[0, 5];

                            double t2, epsilon, tssupr, p2;
                            int ninsul1;

                            // With two rows, epsilon and tssupr both come from the row 1 time.
                            if (nRowsMatrix == 2)
                            {
                                tssupr = Units.ConvertFromMKS(UNIT.Time, conductionLoad.TR[1, 0]);
                                epsilon = tssupr;
                                t2 = Units.ConvertTemperatureFromMKS(conductionLoad.TR[1, 2]);
                                p2 = Units.ConvertFromMKS(UNIT.Pressure, conductionLoad.TR[1, 3]);
                                ninsul1 = (int)conductionLoad.TR[1, 5];
                            }
                            else
                            {
                                // With three rows, when the middle row's temperature is zero it is
                                // the pressure step: its time is epsilon and row 2 gives tssupr
                                // and t2. Otherwise the roles of rows 1 and 2 are swapped.
                                if (conductionLoad.TR[1, 2] == 0d)
                                {
                                    epsilon = Units.ConvertFromMKS(UNIT.Time, conductionLoad.TR[1, 0]);
                                    p2 = Units.ConvertFromMKS(UNIT.Pressure, conductionLoad.TR[1, 3]);
                                    tssupr = Units.ConvertFromMKS(UNIT.Time, conductionLoad.TR[2, 0]);
                                    t2 = Units.ConvertTemperatureFromMKS(conductionLoad.TR[2, 2]);
                                }
                                else
                                {
                                    tssupr = Units.ConvertFromMKS(UNIT.Time, conductionLoad.TR[1, 0]);
                                    t2 = Units.ConvertTemperatureFromMKS(conductionLoad.TR[1, 2]);
                                    epsilon = Units.ConvertFromMKS(UNIT.Time, conductionLoad.TR[2, 0]);
                                    p2 = Units.ConvertFromMKS(UNIT.Pressure, conductionLoad.TR[2, 3]);
                                }
                                // ninsul1 always comes from the last row when there are three
                                // rows.
                                ninsul1 = (int)conductionLoad.TR[2, 5];
                            }

                            card.SetFieldValue(HiddenString(2704), ninsul, false);
                            card.SetFieldValue(HiddenString(2396), ninsul1, false);
                            card.SetFieldValue(HiddenString(2688), t1, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2692), t2, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2696), tssupr, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2272), p1, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2256), p2, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2700), epsilon, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2376), r1, 1d, m_MaxLength, false, false);
                        }
                        else
                        {
                            // Non-steady uniform loads take the temperatures of rows 0 and 1, the
                            // time of row 1 and the film coefficient of row 0.
                            double t1 = Units.ConvertTemperatureFromMKS(conductionLoad.TR[0, 2]);
                            double t2 = Units.ConvertTemperatureFromMKS(conductionLoad.TR[1, 2]);
                            double epsilon = Units.ConvertFromMKS(UNIT.Time, conductionLoad.TR[1, 0]);
                            double h1 = Units.ConvertFromMKS(UNIT.FilmCoefficient, conductionLoad.TR[0, 3]);
                            card.SetFieldValue(HiddenString(2688), t1, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2692), t2, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2696), epsilon, 1d, m_MaxLength, false, false);
                            card.SetFieldValue(HiddenString(2412), h1, 1d, m_MaxLength, false, false);
                        }
                        card.SetFieldValue(HiddenString(2552), string.IsNullOrEmpty(conductionLoad.Label) ? "" : conductionLoad.Label, m_Separator);
                    }
                    else
                    {
                        // The non-uniform path updates the card's existing field list row by row.
                        // It keeps field order and rewrites only the values that changed.
                        double value;
                        // index is where the maximum-variation field sits, or else where the first
                        // time-marker field sits. New max-variation and label fields are inserted
                        // at index, and the row scan starts there. When index is -1, new fields
                        // are appended instead.
                        int index = card.Fields.FindIndex(m => m.Name == HiddenString(2676));
                        if (index == -1)
                            index = card.Fields.FindIndex(m => m.Name == HiddenString(2680));
                        FreField DTMAXRecord;
                        if ((DTMAXRecord = card.Fields.Find(m => m.Name == HiddenString(2676))) != null)
                        {
                            // A zero maximum variation removes the field. A nonzero one rewrites
                            // its value in place.
                            if (conductionLoad.MaxTemperatureVariation == 0d)
                            {
                                card.Fields.Remove(DTMAXRecord);
                                if (index != -1)
                                    index -= 1;
                            }
                            else
                            {
                                DTMAXRecord.Value = Units.ConvertFromMKSToString(UNIT.Temperature, conductionLoad.MaxTemperatureVariation, m_MaxLength, false);
                            }
                        }
                        else
                        {
                            if (conductionLoad.MaxTemperatureVariation != 0d)
                            {
                                if (index != -1)
                                {
                                    // After the insert, index moves forward by one so it still
                                    // points at the same following field.
                                    card.InsertField(index, HiddenString(2676), Units.ConvertFromMKSToString(UNIT.Temperature, conductionLoad.MaxTemperatureVariation, m_MaxLength, false));
                                    index += 1;
                                }
                                else
                                    card.AddField(HiddenString(2676), Units.ConvertFromMKSToString(UNIT.Temperature, conductionLoad.MaxTemperatureVariation, m_MaxLength, false));
                            }
                        }

                        if ((DTMAXRecord = card.Fields.Find(m => m.Name == HiddenString(2552))) != null)
                        {
                            if (string.IsNullOrEmpty(conductionLoad.Label))
                            {
                                card.Fields.Remove(DTMAXRecord);
                                if (index != -1)
                                    index -= 1;
                            }
                            else
                            {
                                // The existing value's first character is used as the delimiter on
                                // both sides of the new label. For example, an existing "'OLD'"
                                // with label NEW becomes "'NEW'". This needs the existing value to
                                // be non-empty.
                                char quote = DTMAXRecord.Value[0];
                                DTMAXRecord.Value = quote.ToString() + conductionLoad.Label + quote.ToString();
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(conductionLoad.Label))
                            {
                                if (index != -1)
                                {
                                    // A new label is wrapped in m_Separator on both sides.
                                    card.InsertField(index, HiddenString(2552), m_Separator.ToString() + conductionLoad.Label + m_Separator.ToString());
                                    index += 1;
                                }
                                else
                                    card.AddField(HiddenString(2552), m_Separator.ToString() + conductionLoad.Label + m_Separator.ToString());
                            }
                        }

                        int n;
                        string[] fieldname;
                        bool[] isFound;
                        UNIT[] unit;
                        // Field f holds TR column f+1, and column 0 is the row's time. Steady uses
                        // columns 1 to 5 and other types use columns 1 to 3. Column 2 (f == 1) is
                        // a temperature and goes through ConvertTemperatureFromMKS; the others use
                        // unit[f].
                        if (conductionLoad.Type == TransientType.Steady)
                        {
                            n = 5;
                            fieldname = new[] { HiddenString(2684), HiddenString(2496), HiddenString(2228), HiddenString(2376), HiddenString(1300) };
                            isFound = new bool[5];
                            unit = new[] { UNIT.Time, UNIT.Temperature, UNIT.Pressure, UNIT.FlowRate, UNIT.Dimensionless };
                        }
                        else
                        {
                            n = 3;
                            fieldname = new[] { HiddenString(2684), HiddenString(2496), HiddenString(2412) };
                            isFound = new bool[3];
                            unit = new[] { UNIT.Time, UNIT.Temperature, UNIT.FilmCoefficient };
                        }

                        // When index is -1, the scan starts at the end of the list, so no rows are
                        // matched and every row is appended below.
                        int start = index != -1 ? index : card.Fields.Count;
                        // i is the current matrix row. It is -1 until the first time marker is
                        // reached, and j is the field being examined.
                        int i = -1;
                        int j = start;
                        for (; j < card.Fields.Count; j++)
                        {
                            string c1 = card.Fields[j].Name;
                            // When TryParse fails, value is left at 0. A field that is not a
                            // number is then rewritten unless the computed value is within 1E-9 of
                            // zero.
                            double.TryParse(card.Fields[j].Value, out value);
                            // Each time-marker field starts the next matrix row. First, any
                            // nonzero value of the previous row that had no field of its own is
                            // inserted before this marker, and j is moved past it.
                            if (c1 == HiddenString(2680))
                            {
                                if (i != -1)
                                {
                                    for (int f = 0; f < n; f++)
                                    {
                                        if (!isFound[f] && conductionLoad.TR[i, f + 1] != 0d)
                                        {
                                            var c2 = f == 1 ? Units.ConvertTemperatureFromMKS(conductionLoad.TR[i, f + 1]) : Units.ConvertFromMKS(unit[f], conductionLoad.TR[i, f + 1]);
                                            card.InsertField(j, fieldname[f], StrUtils.SmartFormat(c2, m_MaxLength));
                                            j += 1;
                                        }
                                    }
                                }
                                i += 1;
                                // Once every matrix row has been used, the scan stops on this
                                // extra marker, and it and the fields after it are removed below.
                                if (i == nRowsMatrix) break;
                                for (int f = 0; f < n; f++)
                                {
                                    isFound[f] = false;
                                }
                                double c1a = Units.ConvertFromMKS(UNIT.Time, conductionLoad.TR[i, 0]);
                                // A value is rewritten only when it differs from the parsed field
                                // by more than 1E-9, so an unchanged field keeps its existing
                                // text.
                                if (Math.Abs(c1a - value) > 1E-9)
                                    card.Fields[j].Value = StrUtils.SmartFormat(c1a, m_MaxLength);
                            }
                            else
                            {
                                // Field names that are not in fieldname are left untouched.
                                int f = 0;
                                for (; f < n; f++)
                                {
                                    if (fieldname[f] == c1)
                                        break;
                                }

                                if (f < n)
                                {
                                    var c1a = f == 1 ? Units.ConvertTemperatureFromMKS(conductionLoad.TR[i, f + 1]) : Units.ConvertFromMKS(unit[f], conductionLoad.TR[i, f + 1]);
                                    if (Math.Abs(c1a - value) > 1E-9)
                                        card.Fields[j].Value = StrUtils.SmartFormat(c1a, m_MaxLength);
                                    isFound[f] = true;
                                }
                            }
                        }

                        // The matrix ran out before the card did. Fields from j onward are
                        // removed, walking backwards, except those with the kept name and those
                        // with an empty name.
                        if (i == nRowsMatrix)
                        {
                            for (int k = card.Fields.Count - 1; k >= j; k--)
                            {
                                if (card.Fields[k].Name != HiddenString(2444) & card.Fields[k].Name != "")
                                {
                                    card.Fields.RemoveAt(k);
                                }
                            }
                        }
                        else
                        {
                            // The card ran out before the matrix did. The last visited row's
                            // missing nonzero values are appended, and then each remaining row is
                            // added as a time marker followed by its nonzero values.
                            if (i != -1)
                            {
                                for (int f = 0; f < n; f++)
                                {
                                    if (!isFound[f] && conductionLoad.TR[i, f + 1] != 0d)
                                    {
                                        double c2 = f == 1 ? Units.ConvertTemperatureFromMKS(conductionLoad.TR[i, f + 1]) : Units.ConvertFromMKS(unit[f], conductionLoad.TR[i, f + 1]);
                                        card.AddField(fieldname[f], StrUtils.SmartFormat(c2, m_MaxLength));
                                    }
                                }
                            }

                            i += 1;
                            for (; i < nRowsMatrix; i++)
                            {
                                // For example, with three matrix rows and a card holding one row,
                                // i is 0 after the scan, so rows 1 and 2 are appended. Zero
                                // entries produce no field.
                                card.AddField(HiddenString(2680), Units.ConvertFromMKSToString(UNIT.Time, conductionLoad.TR[i, 0], m_MaxLength, false), -2, 5);
                                for (int f = 0; f < n; f++)
                                {
                                    if (conductionLoad.TR[i, f + 1] != 0d)
                                    {
                                        double c2 = f == 1 ? Units.ConvertTemperatureFromMKS(conductionLoad.TR[i, f + 1]) : Units.ConvertFromMKS(unit[f], conductionLoad.TR[i, f + 1]);
                                        card.AddField(fieldname[f], StrUtils.SmartFormat(c2, m_MaxLength));
                                    }
                                }
                            }
                        }
                    }

                    // Line now points at the history card's new position in the queue.
                    conductionLoad.Line = m_OutCards.Count;
                    m_OutCards.Add(card);
                    writtenTransients[thermalCase] = conductionLoad;
                }

                // The pipe and air card is written when there is no earlier transient or its pipe
                // and air properties differ, even when the history card was left alone.
                if (oldConductionLoad == null || !conductionLoad.IsEquivalentPipeAndAir(oldConductionLoad))
                {
                    int cardLine1 = addCard ? cardLine + 1 : cardLine;
                    card = GetCardAt(cardLine1, HiddenString(2004), HiddenString(2300), thermalCase.Number.ToString(), true);
                    card.SetFieldValue(HiddenString(2712), Units.ConvertFromMKS(UNIT.ThermalConductivity, conductionLoad.PipeConductivity), 1d, m_MaxLength, false, false);
                    card.SetFieldValue(HiddenString(2448), Units.ConvertFromMKS(UNIT.ThermalDiffusivity, conductionLoad.PipeDiffusivity), 1d, m_MaxLength, false, false);
                    card.SetFieldValue(HiddenString(2716), Units.ConvertFromMKS(UNIT.ThermalExpansionCoefficient, conductionLoad.PipeRoomExpansionCoefficient), 1d, m_MaxLength, false, false);
                    card.SetFieldValue(HiddenString(2724), Units.ConvertTemperatureFromMKS(conductionLoad.OutsideTemperature), 1d, m_MaxLength, false, false);
                    card.SetFieldValue(HiddenString(2420), Units.ConvertFromMKS(UNIT.FilmCoefficient, conductionLoad.OutsideFilmCoefficient), 1d, m_MaxLength, false, false);
                    // When the history was unchanged, Line and the dictionary are updated to point
                    // at this card. When the history card was written, Line keeps the history
                    // card's position.
                    if (!addCard)
                    {
                        conductionLoad.Line = m_OutCards.Count;
                        writtenTransients[thermalCase] = conductionLoad;
                    }
                    m_OutCards.Add(card);
                }
            }
            else
            {
                string cardId;
                // This branch only runs when the transient became null and an earlier one was
                // recorded, so oldConductionLoad is not null. Its type chooses the card
                // identifier.
                cardId = (oldConductionLoad.Type == TransientType.Steady ? HiddenString(1996) : oldConductionLoad.Type == TransientType.Film ? HiddenString(2000) : HiddenString(2008));
                card = GetCardAt(-1, cardId, HiddenString(2300), thermalCase.Number.ToString(), true);

                m_OutCards.Add(card);
                // Recording null makes a later call that still has no transient return early when
                // the two nulls compare equal.
                writtenTransients[thermalCase] = null;
            }
        }
        #endregion

        #region "FindBendChain"

        /// <summary>
        /// Looks, from the element at index `i`, for a chain of tangent, coplanar bends of equal radius and reports its extent.
        /// </summary>
        /// <param name="i">The index of the element where the chain may start (a pipe followed by a bend, or a bend).</param>
        /// <param name="nPartialPipe">Receives the number of bends in the chain.</param>
        /// <param name="PipeRoomSillEnc">Set when a first bend qualifies.</param>
        /// <param name="PipeRoomRoofEnc">Set when the chain ends on a pipe tangent to its last bend.</param>
        /// <param name="tPipe">Receives the incoming tangent of the chain, scaled to the tangent length when the chain has several bends.</param>
        /// <param name="dL2">Receives the outgoing tangent of the chain, scaled to the tangent length when the chain has several bends.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FindBendChain(int i, ref int nPartialPipe, ref bool PipeRoomSillEnc, ref bool PipeRoomRoofEnc, ref Vector3D tPipe, ref Vector3D dL2)
        {
            // When PrepareIssuer(964) returns false, the method returns before clearing the
            // outputs, so they keep whatever values the caller passed in.
            if (!PrepareIssuer(964)) return;
            nPartialPipe = 0;
            PipeRoomSillEnc = false;
            PipeRoomRoofEnc = false;

            // When the start element is a pipe, the chain must begin at the next element. A pipe
            // at the last index yields no chain.
            Pipe previousPipe = Elements[i] as Pipe;
            if (previousPipe != null)
            {
                i += 1;
                if (i == Elements.Count) return;
            }

            Bend bend = Elements[i] as Bend;
            if (bend == null) return;
            // When IsCardAt returns true for this bend, no chain is reported, and the outputs keep
            // the cleared values set above.
            if (IsCardAt(bend.Line, HiddenString(2188), HiddenString(2576), bend.Node2.Name)) return;

            if (previousPipe != null)
            {
                // The bend must start at the pipe's end node, and its incoming direction must be
                // within 0.1 degree of the pipe's direction; Vector3D.AngleBetween returns
                // degrees.
                if (bend.Node1 != previousPipe.Node2) return;
                if (Vector3D.AngleBetween(previousPipe.DL, bend.DL1) > 0.1) return;
            }

            PipeRoomSillEnc = true;
            nPartialPipe = 1;
            double dTheta = bend.Angle;
            Bend currentBend = bend;

            // The walk continues only while each element starts at the node where the current bend
            // ends.
            for (int k = i + 1; k < Elements.Count; k++)
            {
                Element next = Elements[k];
                if (next.Node1 != currentBend.Node2) break;

                Bend nextBend = next as Bend;
                if (nextBend == null)
                {
                    Pipe nextPipe = next as Pipe;
                    // The chain ends on the first element that is not a bend. Only a pipe aligned
                    // within 0.1 degree with the last bend sets PipeRoomRoofEnc.
                    if (nextPipe != null && Vector3D.AngleBetween(nextPipe.DL, currentBend.DL2) <= 0.1)
                        PipeRoomRoofEnc = true;
                    break;
                }

                if (nextBend.Miter) break;
                // A mitred bend, a bend that CanJoinBends rejects, or a chain that already holds
                // 10 bends stops the walk. The rejected bend is not counted.
                if (!CanJoinBends(currentBend, nextBend) || nPartialPipe == 10) break;
                // 91 degrees
                if (dTheta + nextBend.Angle > 1.5882496193148399) break;

                currentBend = nextBend;
                nPartialPipe++;
                dTheta += nextBend.Angle;
            }

            tPipe = bend.DL1;
            dL2 = currentBend.DL2;
            // With a single bend, tPipe and dL2 are the bend's own direction vectors, unscaled.
            if (nPartialPipe <= 1) return;

            // The tangent length is R·tan(θ/2). For example, a radius of 0.5 and two 45-degree
            // bends give θ=π/2, so tan(π/4)=1 and disp=0.5. Both vectors are then rescaled to
            // length 0.5.
            double disp = bend.Radius * Math.Tan(dTheta / 2d);
            tPipe *= disp / bend.DL1.Length;
            dL2 *= disp / currentBend.DL2.Length;
        }

        /// <summary>
        /// Tells whether two successive bends can be joined.
        /// </summary>
        /// <param name="b1">The first bend.</param>
        /// <param name="b2">The bend following the first one.</param>
        /// <returns>True when `b1` and `b2` have the same radius, are tangent and lie in the same plane.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanJoinBends(Bend b1, Bend b2)
        {
            // The radii must be exactly equal, with no tolerance.
            if (b1.Radius != b2.Radius) return false;
            if (Vector3D.AngleBetween(b1.DL2, b2.DL1) > 0.1) return false;
            // Each bend's plane normal is the cross product of its incoming and outgoing
            // directions. The two normals must be within 0.1 degree of each other for the bends to
            // be coplanar.
            Vector3D normalA = Vector3D.CrossProduct(b1.DL1, b1.DL2);
            Vector3D normalB = Vector3D.CrossProduct(b2.DL1, b2.DL2);
            if (Vector3D.AngleBetween(normalA, normalB) > 0.1) return false;
            return true;
        }
        #endregion

        #region "GetCoordinateSystemCode"
        /// <summary>
        /// <para>Classifies the restraint by its coordinate system and by the position of its attached element among the elements of its node.
        /// </para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private char GetCoordinateSystemCode(Restraint restraint)
        {
            // Private returns '0' and Local returns 'L'. Any other system is coded by the attached
            // element's position among its node's elements.
            CoordinateSystem cs = restraint.LCS;
            if (cs == CoordinateSystem.Private)
                return '0';
            if (cs == CoordinateSystem.Local)
                return 'L';

            // The node's elements are replaced by their indices in Elements and sorted. For
            // example, node elements at indices 12 and 5 become [5, 12], and an attached element
            // at 12 returns '3'.
            List<Element> bendsAndNozzles = restraint.Node.Elements;
            int[] progressIndices = new int[bendsAndNozzles.Count];
            for (int index = 0; index < bendsAndNozzles.Count; ++index)
                progressIndices[index] = Elements.IndexOf(bendsAndNozzles[index]);
            Array.Sort(progressIndices);

            int attachedElementIndex = Elements.IndexOf(restraint.AttachedElement);
            // '2' means the attached element comes first along Elements, '3' means second, and '1'
            // means anywhere else.
            if (attachedElementIndex == progressIndices[0])
                return '2';
            if (attachedElementIndex == progressIndices[1])
                return '3';
            return '1';
        }

        #endregion

        #region "CloneWithoutGeometry"
        /// <summary>
        /// Makes a copy of the model with empty node and element lists.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Model CloneWithoutGeometry()
        {
            // MemberwiseClone copies field values, so reference fields other than Nodes and
            // Elements still point to the same objects as the original. The Node and Element
            // objects themselves are not copied.
            Model clone = (Model)MemberwiseClone();
            clone.Nodes = new List<Node>();
            clone.Elements = new List<Element>();
            return clone;
        }

        #endregion

        #region "ShallowClone"
        /// <summary>
        /// Clones everything including geometry.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Model ShallowClone()
        {
            // Both models share the same Nodes and Elements list instances, so adding or removing
            // an entry through one model also changes the other.
            return (Model)MemberwiseClone();
        }
        #endregion

        #endregion
    }
    #endregion
}
