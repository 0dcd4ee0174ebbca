/*
 * Turns a report section into a lazy stream of document blocks for an analysis report. For each
 * sub-section it first yields text blocks built by ProvideBlock from the model's input data:
 * materials, nodes, elements, loads, restraints, load cases, load sets, time-history and spectrum
 * cases, always passing the same aBlock along. It then builds Telerik flow tables for the results
 * and hands each one out through StaticContent, one step late, through the shared aPlaceHolder
 * variable. Since the method is an iterator, nothing runs until the caller enumerates it. Blocks
 * arrive in exactly the order the loops are written, and the last table only appears if the
 * sequence is read to its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obdanix.MetaPiping.Core;
using Telerik.Windows.Documents.Flow.FormatProviders.Pdf;
using Telerik.Windows.Documents.Flow.Model;
using Telerik.Windows.Documents.Flow.Model.Styles;
using Telerik.Windows.Documents.Flow.Model.TextRanges;


namespace Obdanix.Reporting
{
    /// <summary>
    /// Base generation for Analysis Report
    /// </summary>
    public partial class CommonDocumentFiller : BaseDocumentFiller
    {
        /// <summary>
        /// Blocks generator of <paramref name="aReportSection"/>
        /// </summary>
        private IEnumerable<BlockBase> Generate(ReportSection aReportSection, BlockBase aBlock,
            PlaceHolder aPlaceHolder)
        {
            // Each sub-section is written in a fixed order: name, materials, nodes, elements,
            // element data, masses, static loads, load cases, load sets, time-history items, then
            // results. Reordering these loops reorders the report.
            foreach (var aSection in aReportSection.Sections)
            {
                // The section name is yielded before any of its content, so it heads the blocks
                // that follow.
                yield return ProvideBlock(aSection.Name, aBlock);

                // The nested loops yield two blocks for every temperature of every material. A
                // section with two materials of three temperatures each gives twelve blocks.
                foreach (var material in aSection.Materials)
                foreach (var temp in material.Temp)
                {
                    // The temperature key is glued after " @" with a °F suffix. A key of 70 gives
                    // "<MaterialName> @70°F".
                    yield return ProvideBlock(material.MaterialName + " @" + temp.Key + "°F", aBlock);

                    // A fixed "NA" block follows each material temperature label, so labels and
                    // "NA" blocks always alternate.
                    yield return ProvideBlock("NA", aBlock);
                }

                // Node blocks use each node's own ToString text, with no prefix added here.
                foreach (var node in aSection.Nodes)
                    yield return ProvideBlock(node.ToString(), aBlock);

                // Each element yields six blocks in a fixed order: its text, the I, J and Vertex
                // objects, and then two "(to Mid)" labels.
                foreach (var element in aSection.Elements)
                {
                    // The element's ToString text comes first, as the heading for the five blocks
                    // after it.
                    yield return ProvideBlock(element.ToString(), aBlock);

                    // I, J and Vertex are handed to ProvideBlock as the objects themselves, not as
                    // text. The line below reads their DisplayValue, so they are not strings.
                    yield return ProvideBlock(element.I, aBlock);
                    yield return ProvideBlock(element.J, aBlock);
                    yield return ProvideBlock(element.Vertex, aBlock);

                    yield return ProvideBlock(element.I.DisplayValue + " (to Mid)", aBlock);
                    yield return ProvideBlock(element.Vertex.DisplayValue + " (to Mid)", aBlock);
                }

                // The DLCS entries and the lumped masses below are each printed from their
                // ToString text alone.
                foreach (var dlcs in aSection.DLCSs)
                    yield return ProvideBlock(dlcs.ToString(), aBlock);

                // Lumped masses follow the DLCS blocks and precede the static load section.
                foreach (var lumpedMass in aSection.LumpedMasses)
                    yield return ProvideBlock(lumpedMass.ToString(), aBlock);

                #region Static Loads

                // Restraints are labelled "R-<Id>: " followed by the restraint's own text.
                // Restraint 4 gives "R-4: <restraint text>".
                foreach (var restraint in aSection.Restraints)
                    yield return ProvideBlock("R-" + restraint.Id + ": " + restraint, aBlock);

                // Each static case yields its heading, then its node loads, external cases and
                // links, in that order.
                foreach (var staticCase in aSection.StaticCase)
                {
                    // The section number in the label is the section's position in Sections plus
                    // one. A case with LoadCase 3 in the second section reads "\tLC-2-3: <Title>".
                    yield return ProvideBlock("\tLC-" + (aReportSection.Sections.IndexOf(aSection) + 1) + "-" +
                                              staticCase.LoadCase + ": " + staticCase.Title, aBlock);

                    // Each node load line lists only the components whose raw value (Fx, Fy and so
                    // on) is non-zero, but prints the matching Value* text. With Fx=10, Fz=3 and
                    // Local true, the line is "\t\t<node> (<NodeName>) fx=<ValueFx>,
                    // fz=<ValueFz>". When Local is false, " (Global)" is appended.
                    foreach (var nodeLoad in staticCase.NodeLoads)
                        yield return ProvideBlock("\t\t" + nodeLoad.Value.Node + " (" + nodeLoad.Value.Node.NodeName +
                                                  ") " +
                                                  (nodeLoad.Value.Fx == 0 ? "" : "fx=" + nodeLoad.Value.ValueFx) +
                                                  (nodeLoad.Value.Fy == 0 ? "" : ", fy=" + nodeLoad.Value.ValueFy) +
                                                  (nodeLoad.Value.Fz == 0 ? "" : ", fz=" + nodeLoad.Value.ValueFz) +
                                                  (nodeLoad.Value.Mx == 0 ? "" : ", mx=" + nodeLoad.Value.ValueMx) +
                                                  (nodeLoad.Value.My == 0 ? "" : ", my=" + nodeLoad.Value.ValueMy) +
                                                  (nodeLoad.Value.Mz == 0 ? "" : ", mz=" + nodeLoad.Value.ValueMz) +
                                                  (nodeLoad.Value.Local ? "" : " (Global)"), aBlock);

                    // The tag is only used in the link labels below: "Ext" when the case has an
                    // external case, otherwise "Cons".
                    var load = staticCase.HasExternalCase ? "Ext" : "Cons";

                    // External cases are listed as "EXT-<Id>: <ExternalLoad>", nested under the
                    // static case heading.
                    foreach (var externalCase in staticCase.ExternalCases)
                        yield return ProvideBlock("\t\tEXT-" + externalCase.Id + ": " + externalCase.ExternalLoad,
                            aBlock);

                    // Link labels reuse the one-based section number and the Ext/Cons tag. In
                    // section 2, with an external case and link LoadCase 5, the label reads
                    // "\t\tLink -2-Ext-5: <AnotherCaseLoad>".
                    foreach (var link in staticCase.Links)
                        yield return ProvideBlock("\t\tLink " + "-" +
                                                  (aReportSection.Sections.IndexOf(aSection) + 1) +
                                                  "-" + load + "-" + link.LoadCase + ": " +
                                                  link.AnotherCaseLoad, aBlock);
                }

                #endregion Static Loads

                #region Load Cases

                // Each restraint movement yields two blocks: a heading naming the restraint, then
                // a line with its non-zero displacement and rotation parts.
                foreach (var movement in aSection.RestraintMovements)
                {
                    // The dictionary key is the restraint. Both its Id and its own text are shown.
                    yield return ProvideBlock("\tMovements at R-" + movement.Key.Id + ": " + movement.Key, aBlock);

                    // Parts equal to 0f are left out. With Dx=0.5, Rz=0.1 and the rest zero, the
                    // line is "\t\tXYZ: dx=0.5, rz=0.1". Values use default float formatting, not
                    // a fixed number of decimals.
                    yield return ProvideBlock("\t\tXYZ:" +
                                              (movement.Value.Dx == 0f ? "" : " dx=" + movement.Value.Dx) +
                                              (movement.Value.Dy == 0f ? "" : ", dy=" + movement.Value.Dy) +
                                              (movement.Value.Dz == 0f ? "" : ", dz=" + movement.Value.Dz) +
                                              (movement.Value.Rx == 0f ? "" : ", rx=" + movement.Value.Rx) +
                                              (movement.Value.Ry == 0f ? "" : ", ry=" + movement.Value.Ry) +
                                              (movement.Value.Rz == 0f ? "" : ", rz=" + movement.Value.Rz), aBlock);
                }

                // Each operating condition yields two blocks, temperature then pressure. Both
                // print the same key text for the element.
                foreach (var operatingCondition in aSection.OperatingConditions)
                {
                    // Element-based labels name the element by its end node ids,
                    // "E-<Node1.Id>~<Node2.Id>". Ends 3 and 7 give "E-3~7".
                    yield return ProvideBlock("\tOperating temperature at E-" + operatingCondition.Key.Node1.Id + "~" +
                                              operatingCondition.Key.Node2.Id +
                                              ": " + operatingCondition.Key, aBlock);

                    // The pressure line uses the same key text as the temperature line above it,
                    // and only the label differs.
                    yield return ProvideBlock("\tPressure at E-" + operatingCondition.Key.Node1.Id + "~" +
                                              operatingCondition.Key.Node2.Id + ": " + operatingCondition.Key, aBlock);
                }

                // Density, stratification, cold spring, distributed load and static acceleration
                // loops below all follow the same one-block-per-entry pattern, keyed by element.
                foreach (var contentDensity in aSection.DensityConditions)
                    yield return ProvideBlock("\tContent Density at E-" + contentDensity.Key.Node1.Id + "~" +
                                              contentDensity.Key.Node2.Id + ": " + contentDensity.Key, aBlock);

                // Stratification and cold spring labels carry an extra " -" after "E-", so their
                // text differs from the other element labels.
                foreach (var stratification in aSection.StratificationConditions)
                    yield return ProvideBlock("\tStratification at E-" + " -" + stratification.Key.Node1.Id + "~" +
                                              stratification.Key.Node2.Id + ": " + stratification.Key, aBlock);

                foreach (var coldSpring in aSection.ColdSprings)
                    yield return ProvideBlock("\tCold Spring at E-" + " -" + coldSpring.Key.Node1.Id + "~" +
                                              coldSpring.Key.Node2.Id + ": " + coldSpring.Key, aBlock);

                // Distributed loads are labelled by their element ends, with the key's text after
                // the colon.
                foreach (var distributedLoad in aSection.DistributedLoads)
                    yield return ProvideBlock("\tDistributed Load at E-" + distributedLoad.Key.Node1.Id + "~" +
                                              distributedLoad.Key.Node2.Id + ": " + distributedLoad.Key, aBlock);

                // Static accelerations use the same element-end label and key text form.
                foreach (var acceleration in aSection.StaticAccelerations)
                    yield return ProvideBlock("\tStatic Acceleration at E-" + acceleration.Key.Node1.Id + "~" +
                                              acceleration.Key.Node2.Id + ": " + acceleration.Key, aBlock);

                // Transients are gathered from every thermal case in turn, one block per transient
                // entry, labelled by its element.
                foreach (var thermalCases in aSection.ThermalCase)
                foreach (var transient in thermalCases.Transient)
                    yield return ProvideBlock("\tTransient at E-" + transient.Key.Node1.Id + "~" +
                                              transient.Key.Node2.Id + ": " + transient.Key, aBlock);

                #endregion Load Cases

                // Load sets are printed at section level, between the load cases and the
                // time-history items, as "LS-<Number>: <text>".
                foreach (var loadSet in aSection.LoadSets)
                    yield return ProvideBlock("LS-" + loadSet.Number + ": " + loadSet, aBlock);

                #region THF

                // Each time-history event yields its heading line, followed by one line per
                // dynamic node load of that event.
                foreach (var aTHFEvent in aSection.THFEvents)
                {
                    // The event label is "E" plus its number. Event 2 gives "\tE2: <event text>".
                    yield return ProvideBlock("\tE" + aTHFEvent.Number + ": " + aTHFEvent, aBlock);

                    // Every dynamic node load line repeats its event number, so the lines can be
                    // read apart from their heading.
                    foreach (var aTHFEventDynamicNodeLoad in aTHFEvent.DynamicNodeLoads)
                        yield return ProvideBlock(
                            "\t\tEvent:" + aTHFEvent.Number + "; " + aTHFEventDynamicNodeLoad.Value,
                            aBlock);
                }

                // The same LCASENumber is used for both the MCASE and LCASE tags. Number 4 gives
                // "\tMCASE4: <Method>, LCASE4: <LoadSet>, <Events>".
                foreach (var thfCase in aSection.THFCases)
                    yield return ProvideBlock(
                        "\tMCASE" + thfCase.LCASENumber + ": " + thfCase.Method + ", " + "LCASE" +
                        thfCase.LCASENumber + ": " + thfCase.LoadSet + ", " + thfCase.Events, aBlock);

                // Response spectra are printed by name followed by their own text.
                foreach (var rSpectrum in aSection.RSpectrums)
                    yield return ProvideBlock(
                        "\tRSpectrum: " + " - " + rSpectrum.Name + ": " + rSpectrum, aBlock);

                // Primary cases reuse NumPrime for both tags and end with the name of their
                // spectrum.
                foreach (var rPrimCase in aSection.RPrimCases)
                    yield return ProvideBlock(
                        "\tMCASE" + rPrimCase.NumPrime + ": " + rPrimCase.Method + ", " + "LCASE" +
                        rPrimCase.NumPrime + ": " + rPrimCase.LoadSet + ", " + rPrimCase.rSpectrum.Name, aBlock);

                // Secondary cases are numbered by NumSec and end by naming a primary case by
                // NumPrime. With NumSec 7 and NumPrime 5, the text is "\tMCASE7: <Method>, LCASE7:
                // <LoadSet>, <AddType> LCASE5".
                foreach (var rSecCase in aSection.RSecCases)
                    yield return ProvideBlock(
                        "\tMCASE" + rSecCase.NumSec + ": " + rSecCase.Method + ", " + "LCASE" +
                        rSecCase.NumSec + ": " + rSecCase.LoadSet + ", " + rSecCase.AddType + " LCASE" +
                        rSecCase.NumPrime, aBlock);

                // Combination cases print their number and factor, followed by a fixed note about
                // G Shock cases.
                foreach (var combiCase in aSection.CombiCases)
                    yield return ProvideBlock("\tLCASE" + combiCase.Number + ", " + combiCase.Factor +
                                              " , Combination cases include the G Shock cases", aBlock);

                #endregion THF

                #region Results

                // Result tables work through a deferred placeholder. Each StaticContent call emits
                // the placeholder set before it, and each new table is only stored in
                // aPlaceHolder. A table built here is written out at the next StaticContent call,
                // or after the last section, so the order of yield-then-assign must be kept.
                foreach (var caseResult in aSection.ResultCases)
                {
                    var parameter = caseResult.Parameter;

                    // Within each stress case the tables come in a fixed order: displacements,
                    // element forces, reactions, stresses, then supports. Each kind is skipped
                    // when its collection is empty.
                    foreach (var stressCase in caseResult.StressCases)
                    {
                        // Displacements
                        foreach (var pair in stressCase.Displacements)
                        {
                            // The first StaticContent call of the whole run receives the
                            // placeholder the caller passed in. aPlaceHolder is a value parameter,
                            // so reassigning it here does not change the caller's variable.
                            yield return StaticContent(aBlock, aPlaceHolder);

                            // Each displacement entry builds its own table through
                            // DisplacementTable. Three entries give three tables, each written out
                            // at the next StaticContent call.
                            aPlaceHolder = new PlaceHolder(DisplacementTable(pair, stressCase));
                        }

                        // Static Load
                        foreach (var pair in stressCase.ElementForceMoments)
                        {
                            // Force and moment tables follow the same flush-then-store pattern,
                            // one table per entry.
                            yield return StaticContent(aBlock, aPlaceHolder);

                            // ForceMomentTable gets both the entry and the stress case, as
                            // DisplacementTable does.
                            aPlaceHolder = new PlaceHolder(ForceMomentTable(pair, stressCase));
                        }

                        // Reactions
                        if (stressCase.Reactions.Count > 0)
                        {
                            // The reactions table has 11 columns: a title row spanning all of
                            // them, one header row, then one row per reaction. Three reactions
                            // give five rows.
                            yield return StaticContent(aBlock, aPlaceHolder);

                            // The title row uses a 2-point border and the whole table a 1-point
                            // border, so the title stands out.
                            var list = new List<TableRow>
                            {
                                new TableRow(
                                    new TableCell(Symbol("RESTRAINT", " LOAD COMPONENT FORCES AND MOMENTS"))
                                    {
                                        ColumnSpan = 11,
                                        Background = headerColor,
                                        Borders = new Borders(2d, new ThemableColor(BorderColor)),
                                        HorizontalAlignment = HorizontalAlignment.Center,
                                        FontWeight = FontWeights.Bold
                                    })
                                {
                                    // The header font size is set on the row, so it applies to
                                    // every cell in it.
                                    FontSize = produceHeaderSize
                                },
                                new TableRow(
                                    new TableCell(Resource("ResLoad"))
                                    {
                                        Background = tableHeaderColor,
                                        HorizontalAlignment = HorizontalAlignment.Center
                                    },
                                    new TableCell(Resource("ResNode"))
                                    {
                                        Background = tableHeaderColor,
                                        HorizontalAlignment = HorizontalAlignment.Center
                                    },
                                    new TableCell(Resource("ResFx"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResFy"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResFz"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResMx"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResMy"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResMz"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResLoadNR"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResFactor"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResTotalNR"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right })
                            };

                            // Each reaction fills the load title, node title and six components
                            // with "N2" formatting, which gives two decimals with group
                            // separators. In an en-US culture, 1234.5 prints as "1,234.50". The
                            // last three cells are left empty.
                            foreach (var pair in stressCase.Reactions)
                                list.Add(new TableRow(
                                    new TableCell(Numeric(pair.Value.load.Title)),
                                    new TableCell(Numeric(pair.Key.Title)),
                                    new TableCell(Numeric(pair.Value.fx.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.fy.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.fz.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.mx.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.my.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.mz.ToString("N2"))),
                                    new TableCell(Numeric("")),
                                    new TableCell(Numeric("")),
                                    new TableCell(Numeric(""))));

                            // The finished table is only stored here. It reaches the output at the
                            // next StaticContent call.
                            aPlaceHolder =
                                new PlaceHolder(
                                    new Table(list.ToArray())
                                    {
                                        Borders = new Borders(1d, new ThemableColor(BorderColor))
                                    });
                        }

                        // Stress
                        if (stressCase.Stresses.Count > 0)
                        {
                            // The stress table groups rows by category. A title row and a header
                            // row are inserted every time the category title differs from the
                            // previous entry's.
                            yield return StaticContent(aBlock, aPlaceHolder);

                            // Rows from all categories go into one list, so they end up in a
                            // single table.
                            var list = new List<TableRow>();

                            // The null start makes the first entry always open a group. Equals of
                            // a title with a null argument is false.
                            CaseCategory category = null;

                            foreach (var pair in stressCase.Stresses)
                            {
                                // Only neighbouring entries are compared. If categories run A, B,
                                // A, three groups with their own headers are written.
                                if (!pair.Key.Category.Title.Equals(category?.Title))
                                {
                                    // The current category is updated before the title row so the
                                    // column span check below sees the new group.
                                    category = pair.Key.Category;
                                    // The span is 11 for B31J and 9 otherwise. This matches the
                                    // header cells built below: nine, plus two extra for B31J.
                                    list.Add(new TableRow(
                                        new TableCell(Symbol(category.Title,
                                            ' ' + category.Description + " COMPONENT STRESSES (psi)"))
                                        {
                                            ColumnSpan = category == CaseCategory.B31J ? 11 : 9,
                                            Background = headerColor,
                                            Borders = new Borders(2, new ThemableColor(BorderColor)),
                                            HorizontalAlignment = HorizontalAlignment.Center,
                                            FontWeight = FontWeights.Bold
                                        })
                                    {
                                        FontSize = produceHeaderSize
                                    });

                                    // These nine cells are the base columns shared by every
                                    // category.
                                    var cells = new List<TableCell>
                                    {
                                        new TableCell(Resource("ResLoad"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Center
                                        },
                                        new TableCell(Resource("ResElement"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Center
                                        },
                                        new TableCell(Resource("ResStress"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Right
                                        },
                                        new TableCell(Resource("ResAllow"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Right
                                        },
                                        new TableCell(Resource("ResEqn"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Right
                                        },
                                        new TableCell(Resource("ResAllow %"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Right
                                        },
                                        new TableCell(Resource("ResLoadNS"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Right
                                        },
                                        new TableCell(Resource("ResFactor"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Right
                                        },
                                        new TableCell(Resource("ResTotalNS"))
                                        {
                                            Background = tableHeaderColor, TextAlignment = TextAlignment.Right
                                        }
                                    };

                                    // B31J groups get two more columns, matching the two extra
                                    // data cells added to each row below.
                                    if (category == CaseCategory.B31J)
                                    {
                                        cells.Add(new TableCell(Resource("Deltasj"))
                                            { Background = tableHeaderColor, TextAlignment = TextAlignment.Right });
                                        cells.Add(new TableCell(Resource("1.25Sc+0.25Sh"))
                                            { Background = tableHeaderColor, TextAlignment = TextAlignment.Right });
                                    }

                                    // The header row is added right after the title row, so every
                                    // group starts with these two rows.
                                    list.Add(new TableRow(cells.ToArray()));
                                }

                                // Picks the smallest detail key whose scaled value is above the
                                // allowable stress. That cell is highlighted below. The scale is
                                // 1, or for B31J the larger of 1 and 1.25Sc + 0.25Sh. With
                                // allowable 20000, scale 1 and keys 10000, 25000 and 30000, key
                                // 25000 is picked. If Details is empty or no key is large
                                // enough, nothing is picked and no cell is highlighted.
                                var pair1 = pair.Value.Details.OrderBy(invert => invert.Key)
                                    .Where(invert => pair.Value.source.AllowableStress <
                                                  invert.Key * (pair.Key.Category == CaseCategory.B31J
                                                      ? Math.Max(1d, pair.Value.source._1_25SC + .25d * pair.Value.source.SH) 
                                                      : 1d)).Take(1).ToList();

                                // One data row is written per detail entry. If Details is empty,
                                // the stress entry adds no data row, only a group header when its
                                // category is new.
                                foreach (var keyValuePair in pair.Value.Details)
                                {
                                    // The detail key is shown with "N2" formatting in the sixth
                                    // column.
                                    var cell = new TableCell(Numeric(keyValuePair.Key.ToString("N2")))
                                        { TextAlignment = TextAlignment.Right };

                                    // At most one key per stress entry matches pair1, because
                                    // pair1 holds one item at most.
                                    if (pair1.Any(invert => invert.Key == keyValuePair.Key)) cell.Background = valueHighlightColor;

                                    // Column order: load, element, stress and allowable (both
                                    // "N0", no decimals), the key's text, the detail key, Ratio
                                    // twice, then the detail value. These line up with the nine
                                    // header cells.
                                    var cells = new List<TableCell>
                                    {
                                        new TableCell(Numeric(pair.Key.load.Title))
                                        {
                                            TextAlignment = TextAlignment.Center
                                        },
                                        new TableCell(Numeric(pair.Key.element.Title))
                                        {
                                            TextAlignment = TextAlignment.Center
                                        },
                                        new TableCell(Numeric(pair.Value.source.Stress.ToString("N0")))
                                            { TextAlignment = TextAlignment.Right },
                                        new TableCell(Numeric(pair.Value.source.AllowableStress.ToString("N0")))
                                            { TextAlignment = TextAlignment.Right },
                                        new TableCell(Numeric(pair.Key.ToString()))
                                            { TextAlignment = TextAlignment.Right },
                                        cell,
                                        new TableCell(Numeric(pair.Value.source.Ratio.ToString()))
                                            { TextAlignment = TextAlignment.Right },
                                        new TableCell(Numeric(pair.Value.source.Ratio.ToString()))
                                            { TextAlignment = TextAlignment.Right },
                                        new TableCell(Numeric(keyValuePair.Value.ToString()))
                                            { TextAlignment = TextAlignment.Right }
                                    };

                                    // The extra B31J cells are added only for B31J groups, keeping
                                    // each row as wide as its header.
                                    if (category == CaseCategory.B31J)
                                    {
                                        cells.Add(new TableCell(Numeric(pair.Value.source.deltaSj.ToString("N2")))
                                            { TextAlignment = TextAlignment.Right });
                                        // The last B31J cell joins _1_25SC, in its default text
                                        // form, with SH formatted "N2", separated by ", ".
                                        cells.Add(new TableCell(Numeric(pair.Value.source._1_25SC + ", " +
                                                                        pair.Value.source.SH.ToString("N2")))
                                            { TextAlignment = TextAlignment.Right });
                                    }

                                    // Each detail row is added under the header of the group it
                                    // belongs to.
                                    list.Add(new TableRow(cells.ToArray()));
                                }
                            }

                            // The stress table is stored here and appears at the next flush.
                            aPlaceHolder = new PlaceHolder(new Table(list.ToArray())
                            {
                                Borders = new Borders(1d, new ThemableColor(BorderColor))
                            });
                        }

                        // The supports table reuses the reaction layout: 11 columns with restraint
                        // titles. Its title uses the C11 category description whatever the case's
                        // own category is.
                        if (stressCase.Supports.Count > 0)
                        {
                            yield return StaticContent(aBlock, aPlaceHolder);

                            // One title row and one header row come first, as in the reactions
                            // table.
                            var list = new List<TableRow>
                            {
                                new TableRow(
                                    new TableCell(
                                        Symbol("STRUCTURAL LOADS",
                                            ' ' + CaseCategory.C11.Description + " LOAD COMPONENT FORCES AND MOMENTS"))
                                    {
                                        ColumnSpan = 11,
                                        Background = headerColor,
                                        Borders = new Borders(2d, new ThemableColor(BorderColor)),
                                        HorizontalAlignment = HorizontalAlignment.Center,
                                        FontWeight = FontWeights.Bold
                                    })
                                {
                                    FontSize = produceHeaderSize
                                },
                                new TableRow(
                                    new TableCell(Resource("ResLoad"))
                                    {
                                        Background = tableHeaderColor,
                                        HorizontalAlignment = HorizontalAlignment.Center
                                    },
                                    new TableCell(Resource("ResRestrt"))
                                    {
                                        Background = tableHeaderColor,
                                        HorizontalAlignment = HorizontalAlignment.Center
                                    },
                                    new TableCell(Resource("ResFx"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResFy"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResFz"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResMx"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResMy"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResMz"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResLoadNR"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResFactor"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResTotalNR"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right })
                            };

                            // Each support entry becomes one row: load title, restraint title, six
                            // "N2" components, then three empty cells.
                            foreach (var pair in stressCase.Supports)
                            {
                                list.Add(new TableRow(
                                    new TableCell(Numeric(pair.Value.load.Title)),
                                    new TableCell(Numeric(pair.Key.Title)),
                                    new TableCell(Numeric(pair.Value.fx.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.fy.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.fz.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.mx.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.my.ToString("N2"))),
                                    new TableCell(Numeric(pair.Value.mz.ToString("N2"))),
                                    new TableCell(Numeric("")),
                                    new TableCell(Numeric("")),
                                    new TableCell(Numeric(""))
                                ));
                            }

                            // The supports table is the last table of a stress case, so the next
                            // flush comes from the next stress case or from the ratio tables
                            // below.
                            aPlaceHolder = new PlaceHolder(new Table(list.ToArray())
                            {
                                Borders = new Borders(1d, new ThemableColor(BorderColor))
                            });
                        }
                    }

                    // A result case with no stress cases skips its anchor and joint ratio tables,
                    // even when those lists have entries.
                    if (caseResult.StressCases.Count == 0) continue;

                    #region Anchor And Plate

                    // Anchor and plate ratios are grouped by the entry key's category. A title row
                    // and a six-column header row are inserted whenever the category title
                    // changes.
                    if (caseResult.AnchorPlateRatios.Count != 0)
                    {
                        yield return StaticContent(aBlock, aPlaceHolder);

                        var list = new List<TableRow>();

                        // As in the stress table, the null start makes the first entry always open
                        // a group.
                        CaseCategory category = null;

                        foreach (var pair in caseResult.AnchorPlateRatios)
                        {
                            // The group is taken from the key here, while joint ratios below take
                            // it from the value's source.
                            if (!pair.Key.Category.Title.Equals(category?.Title))
                            {
                                category = pair.Key.Category;
                                // The title spans all six columns and carries the category
                                // description in parentheses.
                                list.Add(new TableRow(
                                    new TableCell(Symbol("ANCHOR AND PLATE RATIOS", '(' + category.Description + ')'))
                                    {
                                        ColumnSpan = 6,
                                        Background = headerColor,
                                        Borders = new Borders(2, new ThemableColor(BorderColor)),
                                        HorizontalAlignment = HorizontalAlignment.Center,
                                        FontWeight = FontWeights.Bold
                                    })
                                { FontSize = produceHeaderSize });

                                // The header row names six columns: load, restraint, force,
                                // allowable, ratio and state.
                                list.Add(new TableRow(
                                    new TableCell(Resource("ResLoad"))
                                    {
                                        Background = tableHeaderColor,
                                        HorizontalAlignment = HorizontalAlignment.Center
                                    },
                                    new TableCell(Resource("ResRestrt"))
                                    {
                                        Background = tableHeaderColor,
                                        HorizontalAlignment = HorizontalAlignment.Center
                                    },
                                    new TableCell(Resource("ResForce"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResAllow"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("Ratio"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("State"))
                                        { Background = tableHeaderColor, HorizontalAlignment = HorizontalAlignment.Center }
                                ));
                            }

                            // Force, allowance and ratio use "N2". The last cell shows Ok() when
                            // Pass is true and Fail() otherwise.
                            list.Add(new TableRow(
                                new TableCell(Numeric(pair.Value.load.Title)),
                                new TableCell(Numeric(pair.Key.Title)),
                                new TableCell(Numeric(pair.Value.ratio.Force.ToString("N2")))
                                    { TextAlignment = TextAlignment.Right },
                                new TableCell(Numeric(pair.Value.ratio.Allowance.ToString("N2")))
                                    { TextAlignment = TextAlignment.Right },
                                new TableCell(Numeric(pair.Value.ratio.Of.ToString("N2")))
                                    { TextAlignment = TextAlignment.Right },
                                new TableCell(pair.Value.ratio.Pass ? Ok() : Fail())
                                    { HorizontalAlignment = HorizontalAlignment.Center }
                            ));
                        }

                        // The ratio table is stored and flushed at the next StaticContent call,
                        // like the others.
                        aPlaceHolder = new PlaceHolder(
                            new Table(list.ToArray()) { Borders = new Borders(1d, new ThemableColor(BorderColor)) });
                    }

                    #endregion Anchor And Plate

                    #region Joint Ratio

                    // Joint ratios use the same grouped six-column layout as anchor and plate
                    // ratios, but show the element in the second column.
                    if (caseResult.JointRatios.Count != 0)
                    {
                        yield return StaticContent(aBlock, aPlaceHolder);

                        var list = new List<TableRow>();

                        CaseCategory category = null;

                        foreach (var pair in caseResult.JointRatios)
                        {
                            // Grouping here reads the category from the value's source object, not
                            // from the key.
                            if (!pair.Value.source.caseCategory.Title.Equals(category?.Title))
                            {
                                category = pair.Value.source.caseCategory;

                                // Each group opens with a six-column title row followed by its
                                // header row.
                                list.Add(new TableRow(
                                    new TableCell(Symbol("JOINT RATIOS", '(' + category.Description + ')'))
                                    {
                                        ColumnSpan = 6,
                                        Background = headerColor,
                                        Borders = new Borders(2, new ThemableColor(BorderColor)),
                                        HorizontalAlignment = HorizontalAlignment.Center,
                                        FontWeight = FontWeights.Bold
                                    })
                                { FontSize = produceHeaderSize });

                                list.Add(new TableRow(
                                    new TableCell(Resource("ResLoad"))
                                    {
                                        Background = tableHeaderColor,
                                        HorizontalAlignment = HorizontalAlignment.Center
                                    },
                                    new TableCell(Resource("ResElmnt"))
                                    {
                                        Background = tableHeaderColor,
                                        HorizontalAlignment = HorizontalAlignment.Center
                                    },
                                    new TableCell(Resource("ResStress"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("ResAllow"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("Ratio"))
                                        { Background = tableHeaderColor, TextAlignment = TextAlignment.Right },
                                    new TableCell(Resource("State"))
                                        { Background = tableHeaderColor, HorizontalAlignment = HorizontalAlignment.Center }
                                ));
                            }

                            // Load and element titles both come from the value. The values and the
                            // Ok/Fail state follow the anchor table's rules.
                            list.Add(new TableRow(
                                new TableCell(Numeric(pair.Value.load.Title)),
                                new TableCell(Numeric(pair.Value.element.Title)),
                                new TableCell(Numeric(pair.Value.ratio.Force.ToString("N2")))
                                    { TextAlignment = TextAlignment.Right },
                                new TableCell(Numeric(pair.Value.ratio.Allowance.ToString("N2")))
                                    { TextAlignment = TextAlignment.Right },
                                new TableCell(Numeric(pair.Value.ratio.Of.ToString("N2")))
                                    { TextAlignment = TextAlignment.Right },
                                new TableCell(pair.Value.ratio.Pass ? Ok() : Fail())
                                    { HorizontalAlignment = HorizontalAlignment.Center }
                            ));
                        }

                        // If this is the last table, it is written by the final StaticContent call
                        // after the loop over all sections.
                        aPlaceHolder = new PlaceHolder(
                            new Table(list.ToArray()) { Borders = new Borders(1d, new ThemableColor(BorderColor)) });
                    }

                    #endregion Joint Ratio
                }

                #endregion Results
            }

            // The last table built is still held in aPlaceHolder; it is written out here.
            yield return StaticContent(aBlock, aPlaceHolder);
        }
    }
}
