/*
 * Expands one template block into a sequence of filled copies, one for each record of the model or
 * of the analysis results that a placeholder key selects. FillBlocks is a lazy iterator. Each
 * branch builds a record, which is a model object, a string or one of the Report* classes, then
 * clones the template with DuplicateBlock, lets FillBlock write the record into the clone, and
 * yields the clone. Header and footer sections get a single copy with no record, while content
 * sections dispatch on the stripped placeholder key. Model branches read m_Model. Result branches
 * also use m_Solution, m_AnalysisModel, m_Solver and m_ReportCases, and read ResultParams or
 * FileParams stored in the placeholder. Nothing runs until the caller enumerates, and a clone that
 * DuplicateBlock returns as null is skipped without ending the sequence.
 */
using Obdanix.Reporting.Composer;
using Obdanix.Reporting.Consumers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media.Media3D;
using Telerik.Windows.Documents.Flow.Model;
using Obdanix.MetaPiping.Core;

namespace Obdanix.Reporting
{
    public partial class CommonDocumentFiller : BaseDocumentFiller
    {
        /// <summary>
        /// Returns the filled copies of aBlock for one placeholder. aReportSection picks the mode:
        /// Header and Footer give one copy, Content dispatches on the placeholder key, and any
        /// other section value gives an empty sequence. aPlaceHolder is read only for Content. Rows
        /// come out in the order they are found, except in the ranked result branches, which hold
        /// rows back until every case has been scanned. Because this is an iterator, exceptions
        /// from the model or the solution surface while the caller enumerates, not when the method
        /// is called.
        /// </summary>
        private IEnumerable<BlockBase> FillBlocks(BlockBase aBlock, ReportSection aReportSection, PlaceHolder aPlaceHolder)
        {
            // Every branch reuses copyBlock for its most recent clone. Each row overwrites it, and
            // the null check after DuplicateBlock decides whether that row is yielded or dropped.
            BlockBase copyBlock;
            // Only Content falls through to the key dispatch below. Header and Footer finish
            // inside the switch, and the default case ends the sequence at once.
            switch (aReportSection)
            {
                case ReportSection.Header:
                case ReportSection.Footer:
                    // Header and footer copies are not tied to any model object, so FillBlock
                    // receives null as its record and at most one block is produced.
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        yield break;
                    FillBlock(copyBlock, null);
                    yield return copyBlock;
                    yield break;

                case ReportSection.Content:
                    break;

                default:
                    yield break;
            }

            // The key is normalised by removing every match of the regular expression
            // HiddenString(920) from the placeholder key. The branches below compare only this
            // stripped key, so placeholder keys that differ only in matched text select the same
            // branch. A key that matches no branch produces nothing, because the chain has no
            // final else.
            var key = Regex.Replace(aPlaceHolder.Key, RepositoryMockConsumer.HiddenString(920), string.Empty);
            if (key == null)
                yield break;

            // Two keys select the section list. Sections are sorted by Name and copied into a list
            // before the loop, so the rows come out alphabetically whatever the model's storage
            // order is.
            if (key == RepositoryMockConsumer.HiddenString(924) || key == RepositoryMockConsumer.HiddenString(948))
            {
                var sections = m_Model.Sections.OrderBy(z => z.Name).ToList();
                foreach (var section in sections)
                {
                    // Only PipeSection and BeamSection produce rows, and any other section type is
                    // passed over. The two branches differ only in the typed object handed to
                    // FillBlock.
                    if (section is PipeSection pipeSection)
                    {
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        // FillBlock gets the section itself, so every field it writes comes
                        // straight from the model section.
                        FillBlock(copyBlock, pipeSection);
                        yield return copyBlock;
                    }
                    else
                    {
                        if (!(section is BeamSection beamSection))
                            continue;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, beamSection);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(964))
            {
                // Materials are also sorted by Name first. Within each material the rows keep the
                // order described below, so a material's group stays together in the output.
                var materials = m_Model.Materials.OrderBy(z => z.Name).ToList();
                foreach (var material in materials)
                {
                    // Only materials that ModelHelper.IsMaterialUsed reports as used by the model,
                    // called with false as its third argument, get rows. Unused materials yield
                    // nothing.
                    if (!ModelHelper.IsMaterialUsed(m_Model, material.Name, false))
                        continue;
                    // A RegularMaterial yields several rows: one for its reference temperature,
                    // one for each further temperature in Properties, and a closing row.
                    if (material is RegularMaterial refMat)
                    {
                        // The reference temperature is the key of the first entry that Properties
                        // enumerates, or -1 when it has no entries. For example, properties keyed
                        // 20, 100 and 200 give reference 20 and then rows for 100 and 200. With no
                        // entries the reference row carries -1 and the property loop adds nothing.
                        var refTemperature = refMat.Properties.Count > 0 ? refMat.Properties.First().Key : -1;
                        var reportMaterial = new ReportMaterial();
                        reportMaterial.material = refMat;
                        reportMaterial.temperature = refTemperature;
                        // If this clone fails, the per-temperature rows and the closing row below
                        // are still produced, because the loop does not stop here.
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, reportMaterial);
                            yield return copyBlock;
                        }
                        foreach (var property in refMat.Properties)
                        {
                            // The reference temperature already has its row, so its key is skipped
                            // here and appears only once.
                            if (property.Key == refTemperature)
                                continue;
                            var reportMaterial1 = new ReportMaterial();
                            reportMaterial1.material = refMat;
                            reportMaterial1.temperature = property.Key;
                            copyBlock = DuplicateBlock(aBlock);
                            if (copyBlock == null)
                                continue;
                            FillBlock(copyBlock, reportMaterial1);
                            yield return copyBlock;
                        }
                        // Each RegularMaterial ends with one more row that carries a null material
                        // and temperature -1. HDPE and RCCMRx materials get no such row.
                        var reportMaterial2 = new ReportMaterial();
                        reportMaterial2.material = null;
                        reportMaterial2.temperature = -1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportMaterial2);
                        yield return copyBlock;
                    }
                    else if (material is HDPEMaterial hdpe)
                    {
                        // HDPE and RCCMRx materials each yield exactly one row at their own
                        // RefTemperature. Materials of any other type are skipped even when they
                        // are used.
                        var reportMaterial = new ReportMaterial();
                        reportMaterial.material = hdpe;
                        reportMaterial.temperature = hdpe.RefTemperature;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportMaterial);
                        yield return copyBlock;
                    }
                    else
                    {
                        if (!(material is RCCMRxMaterial rccmrx))
                            continue;
                        var reportMaterial = new ReportMaterial();
                        reportMaterial.material = rccmrx;
                        reportMaterial.temperature = rccmrx.RefTemperature;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportMaterial);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(984) || key == RepositoryMockConsumer.HiddenString(988))
            {
                // Nodes are listed in the model's own order, with one row per node and no
                // filtering. Two keys select this branch.
                var nodes = m_Model.Nodes;
                foreach (var node in nodes)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, node);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(952) || key == RepositoryMockConsumer.HiddenString(992))
            {
                // Elements are likewise listed one row each in model order under two keys. The
                // next branch lists a filtered subset instead.
                var elements = m_Model.Elements;
                foreach (var element in elements)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, element);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1008))
            {
                var elements = new List<Element>();
                foreach (var element in m_Model.Elements)
                {
                    // Only elements whose XDir vector has at least one nonzero component are kept,
                    // so an element with XDir (0, 0, 0) is left out. The exact comparison with 0.0
                    // means a very small but nonzero component still counts.
                    if (element.XDir.X != 0.0 || element.XDir.Y != 0.0 || element.XDir.Z != 0.0)
                        elements.Add(element);
                }
                // The filtered list is complete before the first row is yielded, so changes to
                // m_Model.Elements during enumeration do not affect this branch's rows.
                foreach (var element in elements)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, element);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1012))
            {
                // One row per DLCS, in model order.
                var dLCSs = m_Model.DLCSs;
                foreach (var dLCS in dLCSs)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, dLCS);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(928))
            {
                // One row per lumped mass, in model order.
                var lumpedMasses = m_Model.LumpedMasses;
                foreach (var lumpedMass in lumpedMasses)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, lumpedMass);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(956) || key == RepositoryMockConsumer.HiddenString(1016))
            {
                // One row per restraint, in model order, under either of two keys.
                var restraints = m_Model.Restraints;
                foreach (var restraint in restraints)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, restraint);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1028))
            {
                // Node loads of every static case come first, one row per NodeLoads entry. Cases
                // whose NodeLoads is null are skipped. Loads transferred through links follow
                // further below.
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    if (staticCase.NodeLoads == null)
                        continue;
                    foreach (var nodeLoad in staticCase.NodeLoads)
                    {
                        var reportLoadForceMoment = new ReportLoadForceMoment();
                        // Each row carries the case number and title with the node key and the raw
                        // force and moment components. These values are not unit-converted here,
                        // unlike the linked rows below.
                        reportLoadForceMoment.loadId = staticCase.Number;
                        reportLoadForceMoment.loadTitle = staticCase.Title;
                        reportLoadForceMoment.node = nodeLoad.Key;
                        reportLoadForceMoment.fx = nodeLoad.Value.Force.X;
                        reportLoadForceMoment.fy = nodeLoad.Value.Force.Y;
                        reportLoadForceMoment.fz = nodeLoad.Value.Force.Z;
                        reportLoadForceMoment.mx = nodeLoad.Value.Moment.X;
                        reportLoadForceMoment.my = nodeLoad.Value.Moment.Y;
                        reportLoadForceMoment.mz = nodeLoad.Value.Moment.Z;
                        // The Local flag is copied from the load. Rows built from linked reactions
                        // always set it to false.
                        reportLoadForceMoment.local = nodeLoad.Value.Local;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadForceMoment);
                        yield return copyBlock;
                    }
                }
                // When there are no links or no external cases, the sequence ends here and
                // LoadSolution is never reached.
                if (m_Model.Links == null || m_Model.ExternalCases == null || m_Model.Links.Count <= 0 || m_Model.ExternalCases.Count <= 0)
                    yield break;
                // forceScale and momentScale undo the result-unit scaling before converting to MKS. For
                // example, a multiplier of 1000 turns a raw 2500 into 2.5 before the conversion.
                var forceScale = 1.0 / m_Model.Units.GetUnitMultiplier(UNIT.RForce);
                var momentScale = 1.0 / m_Model.Units.GetUnitMultiplier(UNIT.RMoment);
                var externalCases = m_Model.ExternalCases;
                foreach (var externalCase in externalCases)
                {
                    // Each external case looks up its linked solution by StudyID. A case with no
                    // linked solution is skipped.
                    var linkedSolution = ModelHelper.getLinkedSolutionByStudyID(externalCase.StudyID);
                    if (linkedSolution == null)
                        continue;
                    // The analysis model of the linked solution supplies RestrainedNodes, which
                    // sizes the reaction buffer and locates each link's external node.
                    var analysisModel = linkedSolution.GetAnalysisModel();
                    var reactions = new double[analysisModel.RestrainedNodes.Count * 6];
                    // The reactions are read for the case's CaseID with -1 as the load set. They
                    // fill six values per restrained node in RestrainedNodes order, and the linked
                    // solution is disposed right after.
                    linkedSolution.GetReactions(externalCase.CaseID, -1, ref reactions);
                    ((IDisposable)linkedSolution).Dispose();
                    foreach (var link in m_Model.Links)
                    {
                        // Only NodeLink instances that point to the same study as this external
                        // case contribute. Other link types and other studies are skipped.
                        if (!(link is NodeLink nodeLink) || nodeLink.StudyID != externalCase.StudyID)
                            continue;
                        var restrainedIndex = analysisModel.RestrainedNodes.IndexOf(nodeLink.ExternalNode);
                        // ExternalNode is looked up in the linked model's RestrainedNodes. A node
                        // that is not restrained there gives index -1 and no row.
                        if (restrainedIndex <= -1)
                            continue;
                        // The reaction is negated, because the force the linked model's support
                        // takes is applied to this model in the opposite sense. If restrained
                        // index restrainedIndex is 2, the forces are entries 12..14 and the moments are
                        // entries 15..17.
                        var force = new Vector3D(-reactions[restrainedIndex * 6], -reactions[restrainedIndex * 6 + 1], -reactions[restrainedIndex * 6 + 2]);
                        var moment = new Vector3D(-reactions[restrainedIndex * 6 + 3], -reactions[restrainedIndex * 6 + 4], -reactions[restrainedIndex * 6 + 5]);
                        var reportLoadForceMoment = new ReportLoadForceMoment();
                        reportLoadForceMoment.loadId = externalCase.Number;
                        reportLoadForceMoment.loadTitle = externalCase.Title;
                        // The load is reported at the first node in the link's NodeList, in global
                        // axes because local is false.
                        reportLoadForceMoment.node = nodeLink.NodeList[0];
                        // Each force component is first divided by the result-force multiplier and
                        // then converted to MKS as a force. The moments below use the moment
                        // multiplier and moment unit in the same way.
                        reportLoadForceMoment.fx = m_Model.Units.ConvertToMKS(UNIT.Force, force.X * forceScale);
                        reportLoadForceMoment.fy = m_Model.Units.ConvertToMKS(UNIT.Force, force.Y * forceScale);
                        reportLoadForceMoment.fz = m_Model.Units.ConvertToMKS(UNIT.Force, force.Z * forceScale);
                        reportLoadForceMoment.mx = m_Model.Units.ConvertToMKS(UNIT.Moment, moment.X * momentScale);
                        reportLoadForceMoment.my = m_Model.Units.ConvertToMKS(UNIT.Moment, moment.Y * momentScale);
                        reportLoadForceMoment.mz = m_Model.Units.ConvertToMKS(UNIT.Moment, moment.Z * momentScale);
                        reportLoadForceMoment.local = false;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadForceMoment);
                        yield return copyBlock;
                    }
                }
                // LoadSolution runs only when the caller enumerates past the last linked row. A
                // caller that stops early, such as one taking only the first row, never reaches
                // it.
                LoadSolution();
            }
            else if (key == RepositoryMockConsumer.HiddenString(932) || key == RepositoryMockConsumer.HiddenString(968))
            {
                // Restraint movements of every static case are listed. Cases with a null
                // RestraintMovements are skipped, and each entry's key supplies the node through
                // its Node property.
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    if (staticCase.RestraintMovements == null)
                        continue;
                    foreach (var restraintMovement in staticCase.RestraintMovements)
                    {
                        var reportLoadMovement = new ReportLoadMovement();
                        reportLoadMovement.loadId = staticCase.Number;
                        reportLoadMovement.loadTitle = staticCase.Title;
                        reportLoadMovement.node = restraintMovement.Key.Node;
                        reportLoadMovement.dx = restraintMovement.Value.Translation.X;
                        reportLoadMovement.dy = restraintMovement.Value.Translation.Y;
                        reportLoadMovement.dz = restraintMovement.Value.Translation.Z;
                        reportLoadMovement.rx = restraintMovement.Value.Rotation.X;
                        reportLoadMovement.ry = restraintMovement.Value.Rotation.Y;
                        reportLoadMovement.rz = restraintMovement.Value.Rotation.Z;
                        // Translations and rotations are copied unconverted, together with the
                        // entry's Local flag.
                        reportLoadMovement.local = restraintMovement.Value.Local;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadMovement);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1036) || key == RepositoryMockConsumer.HiddenString(1040))
            {
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    // Each static case may first give a default row taken from
                    // DefaultOperatingCondition, with element null and isDefault true. One row per
                    // element in OperatingConditions follows, so within a case the default row
                    // always comes first.
                    if (staticCase.DefaultOperatingCondition != null)
                    {
                        var reportLoadTemperature1 = new ReportLoadTemperature();
                        reportLoadTemperature1.loadId = staticCase.Number;
                        reportLoadTemperature1.loadTitle = staticCase.Title;
                        reportLoadTemperature1.element = null;
                        reportLoadTemperature1.isDefault = true;
                        reportLoadTemperature1.temperature = staticCase.DefaultOperatingCondition.Temperature;
                        reportLoadTemperature1.pressure = staticCase.DefaultOperatingCondition.Pressure;
                        // reportLoadTemperature2 refers to the same object as
                        // reportLoadTemperature1 and is not a copy.
                        var reportLoadTemperature2 = reportLoadTemperature1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, reportLoadTemperature2);
                            yield return copyBlock;
                        }
                    }
                    // A null OperatingConditions still lets the default row above through. It only
                    // skips the per-element rows of that case.
                    if (staticCase.OperatingConditions == null)
                        continue;
                    foreach (var operatingCondition in staticCase.OperatingConditions)
                    {
                        var reportLoadTemperature1 = new ReportLoadTemperature();
                        reportLoadTemperature1.loadId = staticCase.Number;
                        reportLoadTemperature1.loadTitle = staticCase.Title;
                        // Per-element rows take the element from the dictionary key and clear
                        // isDefault, which tells them apart from the case's default row.
                        reportLoadTemperature1.element = operatingCondition.Key;
                        reportLoadTemperature1.isDefault = false;
                        reportLoadTemperature1.temperature = operatingCondition.Value.Temperature;
                        reportLoadTemperature1.pressure = operatingCondition.Value.Pressure;
                        var reportLoadTemperature2 = reportLoadTemperature1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadTemperature2);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(972))
            {
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    // Content densities follow the same pattern: an optional default row with
                    // element null and isDefault true, then one row per ContentDensities entry.
                    if (staticCase.DefaultContentDensity != null)
                    {
                        var reportLoadDensity1 = new ReportLoadDensity();
                        reportLoadDensity1.loadId = staticCase.Number;
                        reportLoadDensity1.loadTitle = staticCase.Title;
                        reportLoadDensity1.element = null;
                        reportLoadDensity1.isDefault = true;
                        reportLoadDensity1.density = staticCase.DefaultContentDensity.Density;
                        var reportLoadDensity2 = reportLoadDensity1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, reportLoadDensity2);
                            yield return copyBlock;
                        }
                    }
                    // When ContentDensities is null, only the default row, if any, is produced for
                    // this case.
                    if (staticCase.ContentDensities == null)
                        continue;
                    foreach (var contentDensity in staticCase.ContentDensities)
                    {
                        var reportLoadDensity1 = new ReportLoadDensity();
                        reportLoadDensity1.loadId = staticCase.Number;
                        reportLoadDensity1.loadTitle = staticCase.Title;
                        reportLoadDensity1.element = contentDensity.Key;
                        reportLoadDensity1.isDefault = false;
                        reportLoadDensity1.density = contentDensity.Value.Density;
                        var reportLoadDensity2 = reportLoadDensity1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadDensity2);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1044))
            {
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    // One row per stratification entry of each static case. Cases with null
                    // Stratifications are skipped.
                    if (staticCase.Stratifications == null)
                        continue;
                    foreach (var stratification in staticCase.Stratifications)
                    {
                        var reportLoadStratification = new ReportLoadStratification();
                        reportLoadStratification.loadId = staticCase.Number;
                        reportLoadStratification.loadTitle = staticCase.Title;
                        reportLoadStratification.element = stratification.Key;
                        // The stratification value is passed to FillBlock whole. No fields are
                        // read from it here.
                        reportLoadStratification.stratification = stratification.Value;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadStratification);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1048))
            {
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    // One row per cold spring of each static case, carrying the element key and
                    // its LengthChange.
                    if (staticCase.ColdSprings == null)
                        continue;
                    foreach (var coldSpring in staticCase.ColdSprings)
                    {
                        var reportLoadColdSpring = new ReportLoadColdSpring();
                        reportLoadColdSpring.loadId = staticCase.Number;
                        reportLoadColdSpring.loadTitle = staticCase.Title;
                        reportLoadColdSpring.element = coldSpring.Key;
                        reportLoadColdSpring.length = coldSpring.Value.LengthChange;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadColdSpring);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1056))
            {
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    // Only distributed loads of type FDIS are listed here. p is fixed at 1.0 and
                    // the load vector is copied as is. WIND and SNOW entries of the same case are
                    // handled by their own branches.
                    if (staticCase.DefaultDistributedLoad != null && staticCase.DefaultDistributedLoad.Type == DistributedLoadType.FDIS)
                    {
                        var reportDistributedForce1 = new ReportDistributedForce();
                        reportDistributedForce1.loadId = staticCase.Number;
                        reportDistributedForce1.loadTitle = staticCase.Title;
                        reportDistributedForce1.element = null;
                        reportDistributedForce1.isDefault = true;
                        reportDistributedForce1.p = 1.0;
                        reportDistributedForce1.x = staticCase.DefaultDistributedLoad.Load.X;
                        reportDistributedForce1.y = staticCase.DefaultDistributedLoad.Load.Y;
                        reportDistributedForce1.z = staticCase.DefaultDistributedLoad.Load.Z;
                        reportDistributedForce1.type = staticCase.DefaultDistributedLoad.Type;
                        var reportDistributedForce2 = reportDistributedForce1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, reportDistributedForce2);
                            yield return copyBlock;
                        }
                    }
                    if (staticCase.DistributedLoads == null)
                        continue;
                    foreach (var distributedLoad in staticCase.DistributedLoads)
                    {
                        // Entries of any other type in DistributedLoads are skipped, so a case
                        // holding mixed types only contributes its FDIS entries here.
                        if (distributedLoad.Value.Type != DistributedLoadType.FDIS)
                            continue;
                        var reportDistributedForce1 = new ReportDistributedForce();
                        reportDistributedForce1.loadId = staticCase.Number;
                        reportDistributedForce1.loadTitle = staticCase.Title;
                        reportDistributedForce1.element = distributedLoad.Key;
                        reportDistributedForce1.isDefault = false;
                        reportDistributedForce1.p = 1.0;
                        reportDistributedForce1.x = distributedLoad.Value.Load.X;
                        reportDistributedForce1.y = distributedLoad.Value.Load.Y;
                        reportDistributedForce1.z = distributedLoad.Value.Load.Z;
                        reportDistributedForce1.type = distributedLoad.Value.Type;
                        var reportDistributedForce2 = reportDistributedForce1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportDistributedForce2);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1064))
            {
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    if (staticCase.DefaultDistributedLoad != null && staticCase.DefaultDistributedLoad.Type == DistributedLoadType.WIND)
                    {
                        // For wind loads, p is the length of the load vector and x, y and z form
                        // its unit direction. For example, a load of (3, 0, 4) gives p = 5 and a
                        // direction of (0.6, 0, 0.8). A zero vector gives p = 0 and direction (0,
                        // 0, 0), so nothing is divided by zero.
                        var num = staticCase.DefaultDistributedLoad.Load.Length;
                        var reportDistributedForce1 = new ReportDistributedForce();
                        reportDistributedForce1.loadId = staticCase.Number;
                        reportDistributedForce1.loadTitle = staticCase.Title;
                        reportDistributedForce1.element = null;
                        reportDistributedForce1.isDefault = true;
                        reportDistributedForce1.p = num;
                        reportDistributedForce1.x = num == 0.0 ? 0.0 : staticCase.DefaultDistributedLoad.Load.X / num;
                        reportDistributedForce1.y = num == 0.0 ? 0.0 : staticCase.DefaultDistributedLoad.Load.Y / num;
                        reportDistributedForce1.z = num == 0.0 ? 0.0 : staticCase.DefaultDistributedLoad.Load.Z / num;
                        reportDistributedForce1.type = staticCase.DefaultDistributedLoad.Type;
                        var reportDistributedForce2 = reportDistributedForce1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, reportDistributedForce2);
                            yield return copyBlock;
                        }
                    }
                    if (staticCase.DistributedLoads == null)
                        continue;
                    // Per-element wind entries use the same length and direction split as the
                    // default entry, and entries of other types are skipped.
                    foreach (var distributedLoad in staticCase.DistributedLoads)
                    {
                        if (distributedLoad.Value.Type != DistributedLoadType.WIND)
                            continue;
                        var num = distributedLoad.Value.Load.Length;
                        var reportDistributedForce1 = new ReportDistributedForce();
                        reportDistributedForce1.loadId = staticCase.Number;
                        reportDistributedForce1.loadTitle = staticCase.Title;
                        reportDistributedForce1.element = distributedLoad.Key;
                        reportDistributedForce1.isDefault = false;
                        reportDistributedForce1.p = num;
                        reportDistributedForce1.x = num == 0.0 ? 0.0 : distributedLoad.Value.Load.X / num;
                        reportDistributedForce1.y = num == 0.0 ? 0.0 : distributedLoad.Value.Load.Y / num;
                        reportDistributedForce1.z = num == 0.0 ? 0.0 : distributedLoad.Value.Load.Z / num;
                        reportDistributedForce1.type = distributedLoad.Value.Type;
                        var reportDistributedForce2 = reportDistributedForce1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportDistributedForce2);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1068))
            {
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    if (staticCase.DefaultDistributedLoad != null && staticCase.DefaultDistributedLoad.Type == DistributedLoadType.SNOW)
                    {
                        // Snow rows carry only the vector length as p. x, y and z are not assigned
                        // in this branch, so they keep whatever ReportDistributedForce starts
                        // with.
                        var num = staticCase.DefaultDistributedLoad.Load.Length;
                        var reportDistributedForce3 = new ReportDistributedForce();
                        reportDistributedForce3.loadId = staticCase.Number;
                        reportDistributedForce3.loadTitle = staticCase.Title;
                        reportDistributedForce3.element = null;
                        reportDistributedForce3.isDefault = true;
                        reportDistributedForce3.p = num;
                        reportDistributedForce3.type = staticCase.DefaultDistributedLoad.Type;
                        var reportDistributedForce4 = reportDistributedForce3;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, reportDistributedForce4);
                            yield return copyBlock;
                        }
                    }
                    if (staticCase.DistributedLoads == null)
                        continue;
                    // Per-element snow entries are reported the same way, with non-SNOW entries
                    // skipped.
                    foreach (var distributedLoad in staticCase.DistributedLoads)
                    {
                        if (distributedLoad.Value.Type != DistributedLoadType.SNOW)
                            continue;
                        var num = distributedLoad.Value.Load.Length;
                        var reportDistributedForce3 = new ReportDistributedForce();
                        reportDistributedForce3.loadId = staticCase.Number;
                        reportDistributedForce3.loadTitle = staticCase.Title;
                        reportDistributedForce3.element = distributedLoad.Key;
                        reportDistributedForce3.isDefault = false;
                        reportDistributedForce3.p = num;
                        reportDistributedForce3.type = distributedLoad.Value.Type;
                        var reportDistributedForce4 = reportDistributedForce3;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportDistributedForce4);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(936))
            {
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    // Static accelerations give an optional default row with element null and
                    // isDefault true, then one row per StaticAccelerations entry, each with the
                    // three raw acceleration components.
                    if (staticCase.DefaultStaticAcceleration != null)
                    {
                        var reportLoadAcceleration1 = new ReportLoadAcceleration();
                        reportLoadAcceleration1.loadId = staticCase.Number;
                        reportLoadAcceleration1.loadTitle = staticCase.Title;
                        reportLoadAcceleration1.element = null;
                        reportLoadAcceleration1.isDefault = true;
                        reportLoadAcceleration1.gx = staticCase.DefaultStaticAcceleration.Acceleration.X;
                        reportLoadAcceleration1.gy = staticCase.DefaultStaticAcceleration.Acceleration.Y;
                        reportLoadAcceleration1.gz = staticCase.DefaultStaticAcceleration.Acceleration.Z;
                        var reportLoadAcceleration2 = reportLoadAcceleration1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, reportLoadAcceleration2);
                            yield return copyBlock;
                        }
                    }
                    if (staticCase.StaticAccelerations == null)
                        continue;
                    foreach (var staticAcceleration in staticCase.StaticAccelerations)
                    {
                        var reportLoadAcceleration1 = new ReportLoadAcceleration();
                        reportLoadAcceleration1.loadId = staticCase.Number;
                        reportLoadAcceleration1.loadTitle = staticCase.Title;
                        reportLoadAcceleration1.element = staticAcceleration.Key;
                        reportLoadAcceleration1.isDefault = false;
                        reportLoadAcceleration1.gx = staticAcceleration.Value.Acceleration.X;
                        reportLoadAcceleration1.gy = staticAcceleration.Value.Acceleration.Y;
                        reportLoadAcceleration1.gz = staticAcceleration.Value.Acceleration.Z;
                        var reportLoadAcceleration2 = reportLoadAcceleration1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadAcceleration2);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1076))
            {
                var thermalCases = m_Model.ThermalCases;
                foreach (var thermalCase in thermalCases)
                {
                    // Thermal cases give an optional default row named from
                    // DefaultTransient.Label, then one row per entry of Transients, keyed by
                    // element.
                    if (thermalCase.DefaultTransient != null)
                    {
                        var reportLoadTransient1 = new ReportLoadTransient();
                        reportLoadTransient1.loadId = thermalCase.Number;
                        reportLoadTransient1.loadTitle = thermalCase.Title;
                        reportLoadTransient1.element = null;
                        reportLoadTransient1.isDefault = true;
                        reportLoadTransient1.transientName = thermalCase.DefaultTransient.Label;
                        var reportLoadTransient2 = reportLoadTransient1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, reportLoadTransient2);
                            yield return copyBlock;
                        }
                    }
                    foreach (var transient in thermalCase.Transients)
                    {
                        var reportLoadTransient1 = new ReportLoadTransient();
                        reportLoadTransient1.loadId = thermalCase.Number;
                        reportLoadTransient1.loadTitle = thermalCase.Title;
                        reportLoadTransient1.element = transient.Key;
                        reportLoadTransient1.isDefault = false;
                        reportLoadTransient1.transientName = transient.Value.Label;
                        var reportLoadTransient2 = reportLoadTransient1;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadTransient2);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(976))
            {
                // One row per load set, in model order.
                var loadSets = m_Model.LoadSets;
                foreach (var loadSet in loadSets)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, loadSet);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1052))
            {
                // One row per static case, passed to FillBlock whole.
                var staticCases = m_Model.StaticCases;
                foreach (var staticCase in staticCases)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, staticCase);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(996))
            {
                // One row per external case, passed whole, regardless of whether it has a linked
                // solution.
                var externalCases = m_Model.ExternalCases;
                foreach (var externalCase in externalCases)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, externalCase);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1000))
            {
                // One row per node load of each THF event. Rows carry only the event title and no
                // case number. Events with null NodeLoads are skipped.
                var tHFEvents = m_Model.THFEvents;
                foreach (var tHFEvent in tHFEvents)
                {
                    if (tHFEvent.NodeLoads == null)
                        continue;
                    foreach (var nodeLoad in tHFEvent.NodeLoads)
                    {
                        var reportDynamicNodeLoad = new ReportDynamicNodeLoad();
                        reportDynamicNodeLoad.loadTitle = tHFEvent.Title;
                        reportDynamicNodeLoad.node = nodeLoad.Key;
                        reportDynamicNodeLoad.load = nodeLoad.Value;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportDynamicNodeLoad);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(940))
            {
                // One row per THF case.
                var tHFCases = m_Model.THFCases;
                foreach (var tHFCase in tHFCases)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, tHFCase);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1020))
            {
                // One row per response spectrum.
                var rSpectra = m_Model.RSpectra;
                foreach (var rSpectrum in rSpectra)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, rSpectrum);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1080))
            {
                // One row per RPrim case.
                var rPrimCases = m_Model.RPrimCases;
                foreach (var rPrimCase in rPrimCases)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, rPrimCase);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1060))
            {
                // One row per RSec case.
                var rSecCases = m_Model.RSecCases;
                foreach (var rSecCase in rSecCases)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, rSecCase);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1084))
            {
                var combiCases = m_Model.CombiCases;
                foreach (var combiCase in combiCases)
                {
                    // Each combination yields one row per component case. firstLine is true only
                    // for the first of them, so a combination of three cases gives rows flagged
                    // true, false and false.
                    for (var index = 0; index < combiCase.Cases.Count; index++)
                    {
                        var reportLoadCombination = new ReportLoadCombination();
                        reportLoadCombination.firstLine = index == 0;
                        // factorxcase is formatted with the HiddenString(860) pattern from the
                        // multiplier at the same index and that case's Number. Multipliers must
                        // therefore have at least as many entries as Cases.
                        reportLoadCombination.factorxcase = string.Format(RepositoryMockConsumer.HiddenString(860), combiCase.Multipliers[index], combiCase.Cases[index].Number);
                        reportLoadCombination.combiCase = combiCase;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportLoadCombination);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1088))
            {
                // One row per stress case, in model order.
                var stressCases = m_Model.StressCases;
                foreach (var stressCase in stressCases)
                {
                    copyBlock = DuplicateBlock(aBlock);
                    if (copyBlock == null)
                        continue;
                    FillBlock(copyBlock, stressCase);
                    yield return copyBlock;
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1004))
            {
                // Result branches need both a loaded solution and an analysis model. Without
                // either, the sequence is a single null element and then ends.
                if (m_Solution == null || m_AnalysisModel == null)
                {
                    yield return null;
                    yield break;
                }
                // Report parameters come from the placeholder's first serialized item, at index 0.
                // When none are stored, all layers, the load case -99 and an unlimited row count,
                // maxRows 0, apply.
                var placeholder = aPlaceHolder.Deserialize<ResultParams>(0);
                var layerNames = new List<string>();
                // -99 is the load case used when the placeholder has no parameters. Any value that
                // GetLoadCaseIndex maps outside m_ReportCases falls back to reporting every load
                // case.
                var caseIndex = -99;
                var maxRows = 0;
                if (placeholder != null)
                {
                    layerNames = placeholder.Layers;
                    caseIndex = placeholder.LoadCase;
                    maxRows = placeholder.NMax;
                }
                // GetLoadCaseIndex turns the stored load case into a position in m_ReportCases,
                // and only a position inside that list narrows the report to one case.
                var loadCaseIndex = GetLoadCaseIndex(caseIndex);
                var caseIndices = new List<int>();
                // A valid position reports that one case. Anything else reports every case of
                // m_ReportCases, in list order.
                if (loadCaseIndex > -1 && loadCaseIndex < m_ReportCases.Count)
                    caseIndices.Add(loadCaseIndex);
                else
                {
                    for (var index = 0; index < m_ReportCases.Count; ++index)
                        caseIndices.Add(index);
                }
                // When maxRows is positive, rows are not yielded as they are found. They are
                // collected here, keyed by a magnitude and ordered by ResolverValComp, and only
                // after all cases have been scanned are the first maxRows entries in that order
                // yielded.
                var rankedRows = new SortedList<double, ReportDisplacement>(new ResolverValComp());
                var nodeCount = m_AnalysisModel.Nodes.Count;
                var loadset = -1;
                // loadset stays -1 for every case, and the same value is passed to each solution
                // reader in this branch.
                foreach (var reportCaseIndex in caseIndices)
                {
                    var caseid = -1;
                    if (reportCaseIndex != -1)
                        caseid = m_ReportCases[reportCaseIndex].Id;
                    // The buffer holds six values per analysis node: three translations and then
                    // three rotations, in m_AnalysisModel.Nodes order.
                    var nodeValues = new double[nodeCount * 6];
                    // Report cases whose position is below the number of frequencies are read as
                    // mode shapes with GetModeShape. Later positions are static results read with
                    // GetDisplacements. For example, with 3 frequencies, positions 0 to 2 are
                    // modes and position 3 onward are displacements.
                    if (reportCaseIndex < m_Solution.GetFrequencies().Count)
                        m_Solution.GetModeShape(caseid, ref nodeValues);
                    else
                        m_Solution.GetDisplacements(caseid, loadset, ref nodeValues);
                    var valueOffset = 0;
                    for (var nodeIndex = 0; nodeIndex < nodeCount; ++nodeIndex)
                    {
                        var node = m_AnalysisModel.Nodes[nodeIndex];
                        // With no layer list, every node qualifies. Otherwise a node qualifies
                        // when any element attached to it lies on a listed layer, so a node with
                        // no elements never qualifies under a layer list.
                        var onListedLayer = layerNames.Count == 0;
                        if (!onListedLayer)
                        {
                            foreach (var element in node.Elements)
                            {
                                if (layerNames.Contains(element.Layer.Name))
                                {
                                    onListedLayer = true;
                                    break;
                                }
                            }
                        }
                        if (onListedLayer)
                        {
                            var displacement = new ReportDisplacement();
                            displacement.node = node;
                            // The row keeps the ReportCase object itself, so FillBlock can read
                            // its identity and any other fields from it.
                            displacement.load = m_ReportCases[reportCaseIndex];
                            displacement.dx = nodeValues[valueOffset];
                            displacement.dy = nodeValues[valueOffset + 1];
                            displacement.dz = nodeValues[valueOffset + 2];
                            displacement.rx = nodeValues[valueOffset + 3];
                            displacement.ry = nodeValues[valueOffset + 4];
                            displacement.rz = nodeValues[valueOffset + 5];
                            // Rows whose six values are all exactly zero are dropped before they
                            // are either streamed or ranked.
                            if (displacement.dx != 0.0 || displacement.dy != 0.0 || (displacement.dz != 0.0 || displacement.rx != 0.0) || (displacement.ry != 0.0 || displacement.rz != 0.0))
                            {
                                // A maxRows of 0 or less streams each row at once, in case order
                                // and then node order.
                                if (maxRows <= 0)
                                {
                                    copyBlock = DuplicateBlock(aBlock);
                                    if (copyBlock != null)
                                    {
                                        FillBlock(copyBlock, displacement);
                                        yield return copyBlock;
                                    }
                                }
                                else
                                {
                                    // The ranking key is dx² + dy² + dz², the squared translation,
                                    // so rotations do not affect it. A key that is already present
                                    // is raised by 1E-06 until it is free, because SortedList
                                    // rejects duplicate keys. For example, dx = 3, dy = 4 and dz =
                                    // 0 give 25, and a second node with the same key is stored at
                                    // 25.000001.
                                    for (var sortKey = Math.Pow(displacement.dx, 2.0) + Math.Pow(displacement.dy, 2.0) + Math.Pow(displacement.dz, 2.0); ; sortKey += 1E-06)
                                    {
                                        if (!rankedRows.ContainsKey(sortKey))
                                        {
                                            rankedRows.Add(sortKey, displacement);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // valueOffset moves six places for every node, whether filtered out or
                        // not, so it stays aligned with nodeValues.
                        valueOffset += 6;
                    }
                }
                // Rows are taken in SortedList order as ResolverValComp decides: at most maxRows,
                // or fewer if fewer were collected. For example, maxRows 10 with 4 collected rows
                // yields 4.
                if (maxRows > 0 && rankedRows.Count > 0)
                {
                    for (var rowIndex = 0; rowIndex < Math.Min(maxRows, rankedRows.Count); ++rowIndex)
                    {
                        var displacement = rankedRows.Values[rowIndex];
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, displacement);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1024))
            {
                if (m_Solution == null || m_AnalysisModel == null)
                {
                    yield return null;
                    yield break;
                }
                // Parameters, defaults and case selection work exactly as in the displacement
                // branch above.
                var resultParams = aPlaceHolder.Deserialize<ResultParams>(0);
                List<string> layerNames = new List<string>();
                int caseIndex = -99;
                int maxRows = 0;
                if (resultParams != null)
                {
                    layerNames = resultParams.Layers;
                    caseIndex = resultParams.LoadCase;
                    maxRows = resultParams.NMax;
                }
                var loadCaseIndex = GetLoadCaseIndex(caseIndex);
                var caseIndices = new List<int>();
                if (loadCaseIndex > -1 && loadCaseIndex < m_ReportCases.Count)
                    caseIndices.Add(loadCaseIndex);
                else
                {
                    for (int index = 0; index < m_ReportCases.Count; index++)
                        caseIndices.Add(index);
                }
                // Element force rows are ranked the same way, though with a different key.
                var rankedRows = new SortedList<double, ReportForceMoment>(new ResolverValComp());
                int elementCount = m_AnalysisModel.Elements.Count;
                int loadset = -1;
                foreach (int reportCaseIndex in caseIndices)
                {
                    int caseid = -1;
                    if (reportCaseIndex != -1)
                        caseid = m_ReportCases[reportCaseIndex].Id;
                    // Cases whose position is below the frequency count are mode cases and are
                    // skipped entirely here, because element forces are read only for the later,
                    // static cases.
                    if (reportCaseIndex >= m_Solution.GetFrequencies().Count)
                    {
                        // GetForces fills twelve values per element: six for the Node1 end
                        // followed by six for the Node2 end, in m_AnalysisModel.Elements order.
                        var elementValues = new double[elementCount * 12];
                        m_Solution.GetForces(caseid, loadset, ref elementValues);
                        int valueOffset = 0;
                        for (int elementIndex = 0; elementIndex < elementCount; ++elementIndex)
                        {
                            var element = m_AnalysisModel.Elements[elementIndex];
                            // Unlike nodes, an element qualifies by its own layer only. With no
                            // layer list every element qualifies.
                            bool onListedLayer = layerNames.Count == 0;
                            if (!onListedLayer)
                                onListedLayer = layerNames.Contains(element.Layer.Name);
                            if (onListedLayer)
                            {
                                // A qualifying element gives up to two rows, one per end. The
                                // row's node is set to Node1 or Node2 to match the group of six
                                // values being read.
                                for (int endIndex = 0; endIndex < 2; ++endIndex)
                                {
                                    var forceMoment = new ReportForceMoment();
                                    forceMoment.element = element;
                                    Node node;
                                    if (endIndex != 0)
                                        node = element.Node2;
                                    else
                                        node = element.Node1;
                                    forceMoment.node = node;
                                    forceMoment.load = m_ReportCases[reportCaseIndex];
                                    forceMoment.fx = elementValues[valueOffset];
                                    forceMoment.fy = elementValues[valueOffset + 1];
                                    forceMoment.fz = elementValues[valueOffset + 2];
                                    forceMoment.mx = elementValues[valueOffset + 3];
                                    forceMoment.my = elementValues[valueOffset + 4];
                                    forceMoment.mz = elementValues[valueOffset + 5];
                                    // An end whose six values are all exactly zero gives no row,
                                    // while the other end of the same element can still give one.
                                    if (forceMoment.fx != 0.0 || forceMoment.fy != 0.0 || (forceMoment.fz != 0.0 || forceMoment.mx != 0.0) || (forceMoment.my != 0.0 || forceMoment.mz != 0.0))
                                    {
                                        if (maxRows <= 0)
                                        {
                                            copyBlock = DuplicateBlock(aBlock);
                                            if (copyBlock != null)
                                            {
                                                FillBlock(copyBlock, forceMoment);
                                                yield return copyBlock;
                                            }
                                        }
                                        else
                                        {
                                            // Forces are ranked by the length of the force vector,
                                            // sqrt(fx² + fy² + fz²), and moments do not count. For
                                            // example, a force of (3, 4, 0) gives the key 5.
                                            // Duplicate keys are raised by 1E-06 as in the
                                            // displacement branch.
                                            double sortKey = Math.Pow(Math.Pow(forceMoment.fx, 2.0) + Math.Pow(forceMoment.fy, 2.0) + Math.Pow(forceMoment.fz, 2.0), 0.5);
                                            for (; rankedRows.ContainsKey(sortKey); sortKey += 1E-06)
                                            {
                                            }
                                            rankedRows.Add(sortKey, forceMoment);
                                        }
                                    }
                                    // Six values are used for each end, whether or not a row was
                                    // made. An element that is filtered out skips all twelve
                                    // values at once.
                                    valueOffset += 6;
                                }
                            }
                            else
                                valueOffset += 12;
                        }
                    }
                }
                // The first maxRows force rows in comparer order are yielded after every case has
                // been scanned.
                if (maxRows > 0 && rankedRows.Count > 0)
                {
                    for (var rowIndex = 0; rowIndex < Math.Min(maxRows, rankedRows.Count); ++rowIndex)
                    {
                        var forceMoment = rankedRows.Values[rowIndex];
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, forceMoment);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(980))
            {
                if (m_Solution == null || m_AnalysisModel == null)
                {
                    yield return null;
                    yield break;
                }
                var resultParams = aPlaceHolder.Deserialize<ResultParams>(0);
                List<string> layerNames = new List<string>();
                int caseIndex = -99;
                int maxRows = 0;
                if (resultParams != null)
                {
                    layerNames = resultParams.Layers;
                    caseIndex = resultParams.LoadCase;
                    maxRows = resultParams.NMax;
                }
                var loadCaseIndex = GetLoadCaseIndex(caseIndex);
                var caseIndices = new List<int>();
                if (loadCaseIndex > -1 && loadCaseIndex < m_ReportCases.Count)
                    caseIndices.Add(loadCaseIndex);
                else
                {
                    for (int index = 0; index < m_ReportCases.Count; index++)
                        caseIndices.Add(index);
                }
                // Reaction rows come from restrained nodes only, and they are ranked like the
                // other result rows when maxRows is positive.
                var rankedRows = new SortedList<double, ReportReaction>(new ResolverValComp());
                int restrainedNodeCount = m_AnalysisModel.RestrainedNodes.Count;
                int loadset = -1;
                foreach (int reportCaseIndex in caseIndices)
                {
                    int caseid = -1;
                    if (reportCaseIndex != -1)
                        caseid = m_ReportCases[reportCaseIndex].Id;
                    // As with forces, mode cases give no reaction rows.
                    if (reportCaseIndex >= m_Solution.GetFrequencies().Count)
                    {
                        // Reactions are read from m_Solver.Solution, with six values per
                        // restrained node in RestrainedNodes order.
                        var nodeValues = new double[restrainedNodeCount * 6];
                        m_Solver.Solution.GetReactions(caseid, loadset, ref nodeValues);
                        int valueOffset = 0;
                        for (int nodeIndex = 0; nodeIndex < restrainedNodeCount; ++nodeIndex)
                        {
                            var restrainedNode = m_AnalysisModel.RestrainedNodes[nodeIndex];
                            // Layer filtering works as for displacements: a restrained node
                            // qualifies when any attached element lies on a listed layer.
                            bool onListedLayer = layerNames.Count == 0;
                            if (!onListedLayer)
                            {
                                foreach (var element in restrainedNode.Elements)
                                {
                                    if (layerNames.Contains(element.Layer.Name))
                                    {
                                        onListedLayer = true;
                                        break;
                                    }
                                }
                            }
                            if (onListedLayer)
                            {
                                var reaction = new ReportReaction();
                                reaction.node = restrainedNode;
                                reaction.load = m_ReportCases[reportCaseIndex];
                                reaction.fx = nodeValues[valueOffset];
                                reaction.fy = nodeValues[valueOffset + 1];
                                reaction.fz = nodeValues[valueOffset + 2];
                                reaction.mx = nodeValues[valueOffset + 3];
                                reaction.my = nodeValues[valueOffset + 4];
                                reaction.mz = nodeValues[valueOffset + 5];
                                // Reactions whose six values are all exactly zero are dropped.
                                if (reaction.fx != 0.0 || reaction.fy != 0.0 || (reaction.fz != 0.0 || reaction.mx != 0.0) || (reaction.my != 0.0 || reaction.mz != 0.0))
                                {
                                    if (maxRows <= 0)
                                    {
                                        copyBlock = DuplicateBlock(aBlock);
                                        if (copyBlock != null)
                                        {
                                            FillBlock(copyBlock, reaction);
                                            yield return copyBlock;
                                        }
                                    }
                                    else
                                    {
                                        // Reactions are ranked by fx² + fy² + fz², the squared
                                        // force, so the key is never negative.
                                        double sortKey = Math.Pow(reaction.fx, 2.0) + Math.Pow(reaction.fy, 2.0) + Math.Pow(reaction.fz, 2.0);
                                        // A key that is already taken is raised by 1E-06. If the
                                        // key is so large that adding 1E-06 rounds back to the
                                        // same double, the loop adds one to its bit pattern
                                        // instead, which for these non-negative keys gives the
                                        // next larger double, so the search always moves forward.
                                        for (; rankedRows.ContainsKey(sortKey); sortKey = sortKey + 1E-06 > sortKey ? sortKey + 1E-06 : BitConverter.Int64BitsToDouble(BitConverter.DoubleToInt64Bits(sortKey) + 1))
                                        {
                                        }
                                        rankedRows.Add(sortKey, reaction);
                                    }
                                }
                            }
                            // The offset advances six places per restrained node, filtered or not.
                            valueOffset += 6;
                        }
                    }
                }
                // The first maxRows reaction rows in comparer order are yielded after the scan.
                if (maxRows > 0 && rankedRows.Count > 0)
                {
                    for (var rowIndex = 0; rowIndex < Math.Min(maxRows, rankedRows.Count); ++rowIndex)
                    {
                        var reaction = rankedRows.Values[rowIndex];
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reaction);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(960))
            {
                if (m_Solution == null || m_AnalysisModel == null)
                {
                    yield return null;
                    yield break;
                }
                var resultParams = aPlaceHolder.Deserialize<ResultParams>(0);
                List<string> layerNames = new List<string>();
                int caseIndex = -99;
                int maxRows = 0;
                // StressIndex picks which stress component is reported. It defaults to 0, the
                // first component.
                int stressIndex = 0;
                if (resultParams != null)
                {
                    layerNames = resultParams.Layers;
                    caseIndex = resultParams.LoadCase;
                    maxRows = resultParams.NMax;
                    stressIndex = resultParams.StressIndex;
                }
                var loadCaseIndex = GetLoadCaseIndex(caseIndex);
                var caseIndices = new List<int>();
                if (loadCaseIndex > -1 && loadCaseIndex < m_ReportCases.Count)
                    caseIndices.Add(loadCaseIndex);
                else
                {
                    for (int index = 0; index < m_ReportCases.Count; index++)
                        caseIndices.Add(index);
                }
                var rankedRows = new SortedList<double, ReportStress>(new ResolverValComp());
                int elementCount = m_AnalysisModel.Elements.Count;
                int loadset = -1;
                foreach (int reportCaseIndex in caseIndices)
                {
                    int caseid = -1;
                    if (reportCaseIndex != -1)
                        caseid = m_ReportCases[reportCaseIndex].Id;
                    // Mode cases give no stress rows.
                    if (reportCaseIndex >= m_Solution.GetFrequencies().Count)
                    {
                        // The list of stress component IDs for the case sets componentCount. A
                        // case with no components produces no rows.
                        List<string> stringIdList = m_Solver.Solution.GetStressIDList(caseid);
                        int componentCount = stringIdList.Count;
                        if (componentCount != 0)
                        {
                            // Each component has its own unit, and its multiplier comes from the
                            // analysis model's units. Raw stresses are divided by it, so a
                            // multiplier of 0.001 turns 2.5 into 2500.
                            List<UNIT> stressUnitList = m_Solver.Solution.GetStressUnitList(caseid);
                            var unitMultipliers = new double[componentCount];
                            for (int componentIndex = 0; componentIndex < componentCount; ++componentIndex)
                                unitMultipliers[componentIndex] = m_AnalysisModel.Units.GetUnitMultiplier(stressUnitList[componentIndex]);
                            // Per element, the buffer holds two consecutive groups of componentCount
                            // stresses, one for each end.
                            var elementStresses = new double[elementCount * 2 * componentCount];
                            m_Solver.Solution.GetAllStresses(caseid, loadset, ref elementStresses);
                            // If the solution leaves an empty array, one null element is yielded
                            // for this case and the loop moves on to the next case.
                            if (elementStresses.Length == 0)
                            {
                                yield return null;
                                continue;
                            }
                            int valueOffset = 0;
                            for (int elementIndex = 0; elementIndex < elementCount; ++elementIndex)
                            {
                                var element = m_AnalysisModel.Elements[elementIndex];
                                bool onListedLayer = layerNames.Count == 0;
                                if (!onListedLayer)
                                    onListedLayer = layerNames.Contains(element.Layer.Name);
                                if (onListedLayer)
                                {
                                    // The end whose first component is larger is reported. On a
                                    // tie the second end is used. For example, with componentCount = 3 and
                                    // first components 10 and 12, the group starting at valueOffset + 3
                                    // is used.
                                    var endOffset = !(elementStresses[valueOffset] > elementStresses[valueOffset + componentCount]) ? valueOffset + componentCount : valueOffset;
                                    var endStresses = new double[componentCount];
                                    for (int componentIndex = 0; componentIndex < componentCount; ++componentIndex)
                                        endStresses[componentIndex] = elementStresses[endOffset + componentIndex] / unitMultipliers[componentIndex];
                                    double stressValue = 0.0;
                                    // A StressIndex outside 0..componentCount-1 reports 0 instead of
                                    // failing.
                                    if (stressIndex > -1 && stressIndex < componentCount)
                                        stressValue = endStresses[stressIndex];
                                    var reportStress = new ReportStress();
                                    reportStress.element = element;
                                    reportStress.load = m_ReportCases[reportCaseIndex];
                                    reportStress.stress = stressValue;
                                    // Stress rows are not checked for zero, so every element on a
                                    // listed layer gives a row or a ranked entry.
                                    if (maxRows <= 0)
                                    {
                                        copyBlock = DuplicateBlock(aBlock);
                                        if (copyBlock != null)
                                        {
                                            FillBlock(copyBlock, reportStress);
                                            yield return copyBlock;
                                        }
                                    }
                                    else
                                    {
                                        // Stresses are ranked by the reported value itself, sign
                                        // included. Duplicate keys are raised by 1E-06.
                                        double stress = reportStress.stress;
                                        for (; rankedRows.ContainsKey(stress); stress += 1E-06)
                                        {
                                        }
                                        rankedRows.Add(stress, reportStress);
                                    }
                                }
                                // Each element takes 2 * componentCount values, whether it was filtered or
                                // not.
                                valueOffset += 2 * componentCount;
                            }
                        }
                    }
                }
                // The first maxRows stress rows in comparer order are yielded after all cases.
                if (maxRows > 0 && rankedRows.Count > 0)
                {
                    for (var rowIndex = 0; rowIndex < Math.Min(maxRows, rankedRows.Count); ++rowIndex)
                    {
                        var reportStress = rankedRows.Values[rowIndex];
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock == null)
                            continue;
                        FillBlock(copyBlock, reportStress);
                        yield return copyBlock;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(944))
            {
                if (m_Solution == null || m_AnalysisModel == null)
                {
                    yield return null;
                    yield break;
                }
                // The reported ratio is always component 0. This branch reads no placeholder
                // parameters, so every report case, including mode cases, gives rows for every
                // restraint, with no layer filter, no zero check and no ranking.
                int ratioIndex = 0;
                List<int> caseIndices = new List<int>();
                for (int index = 0; index < m_ReportCases.Count; ++index)
                    caseIndices.Add(index);
                int restraintCount = m_AnalysisModel.Restraints.Count;
                int loadset = -1;
                foreach (int reportCaseIndex in caseIndices)
                {
                    int caseid = -1;
                    if (reportCaseIndex != -1)
                        caseid = m_ReportCases[reportCaseIndex].Id;
                    // m_Solver.Solution is cast to IAnchorSolution for each case. If it does not
                    // implement that interface, the cast throws InvalidCastException during
                    // enumeration.
                    var anchorSolution = (IAnchorSolution)m_Solver.Solution;
                    List<string> anchorStressIdList = anchorSolution.GetAnchorStressIDList(caseid);
                    List<UNIT> anchorStressUnitList = anchorSolution.GetAnchorStressUnitList(caseid);
                    int componentCount = anchorStressIdList.Count;
                    var unitMultipliers = new double[componentCount];
                    // Component units are scaled the same way as element stresses: each raw value
                    // is divided by the multiplier of its component's unit.
                    for (int componentIndex = 0; componentIndex < componentCount; ++componentIndex)
                        unitMultipliers[componentIndex] = m_AnalysisModel.Units.GetUnitMultiplier(anchorStressUnitList[componentIndex]);
                    // There are componentCount values per restraint, in Restraints order.
                    var stresses = new double[restraintCount * componentCount];
                    anchorSolution.GetAnchorStresses(caseid, loadset, ref stresses);
                    // An empty array from GetAnchorStresses skips the case without producing any
                    // row.
                    if (stresses.Length == 0)
                        continue;
                    int offset = 0;
                    // One row per restraint in Restraints order, including restraints whose ratio
                    // is zero.
                    for (int restraintIndex = 0; restraintIndex < restraintCount; ++restraintIndex)
                    {
                        var restraintStresses = new double[componentCount];
                        for (int componentIndex = 0; componentIndex < componentCount; ++componentIndex)
                            restraintStresses[componentIndex] = stresses[offset + componentIndex] / unitMultipliers[componentIndex];
                        double ratio = 0.0;
                        if (ratioIndex > -1 && ratioIndex < componentCount)
                            ratio = restraintStresses[ratioIndex];
                        var anchorPlateRatio = new ReportAnchorPlateRatio();
                        // The restraint comes from the analysis model, not from m_Model, so it
                        // lines up with the order of the stresses buffer.
                        anchorPlateRatio.restraint = m_AnalysisModel.Restraints[restraintIndex];
                        anchorPlateRatio.load = m_ReportCases[reportCaseIndex];
                        anchorPlateRatio.ratio = ratio;
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, anchorPlateRatio);
                            yield return copyBlock;
                        }
                        // offset advances componentCount places per restraint even when the clone
                        // failed, so the following restraints still read their own values.
                        offset += componentCount;
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1032))
            {
                if (m_Solution == null || m_AnalysisModel == null)
                {
                    yield return null;
                    yield break;
                }
                // Joint ratios also always use component 0 and report every case and every element
                // end, without filtering or ranking.
                int ratioIndex = 0;
                List<int> caseIndices = new List<int>();
                for (int index = 0; index < m_ReportCases.Count; ++index)
                    caseIndices.Add(index);
                int elementCount = m_AnalysisModel.Elements.Count;
                int loadset = -1;
                foreach (int reportCaseIndex in caseIndices)
                {
                    int caseid = -1;
                    if (reportCaseIndex != -1)
                        caseid = m_ReportCases[reportCaseIndex].Id;
                    // The same cast rule applies here: m_Solver.Solution must implement
                    // IJointSolution, or InvalidCastException ends the enumeration.
                    var jointSolution = (IJointSolution)m_Solver.Solution;
                    List<string> jointStressIdList = jointSolution.GetJointStressIDList(caseid);
                    List<UNIT> jointStressUnitList = jointSolution.GetJointStressUnitList(caseid);
                    int componentCount = jointStressIdList.Count;
                    var unitMultipliers = new double[componentCount];
                    for (int componentIndex = 0; componentIndex < componentCount; ++componentIndex)
                        unitMultipliers[componentIndex] = m_AnalysisModel.Units.GetUnitMultiplier(jointStressUnitList[componentIndex]);
                    // There are two groups of componentCount values per element, Node1 end first, then
                    // Node2 end.
                    var stresses = new double[elementCount * 2 * componentCount];
                    jointSolution.GetJointStresses(caseid, loadset, ref stresses);
                    // An empty joint stress array skips the case without producing any row.
                    if (stresses.Length == 0)
                        continue;
                    int offset = 0;
                    for (int elementIndex = 0; elementIndex < elementCount; ++elementIndex)
                    {
                        // Each element gives two rows, the Node1 end and then the Node2 end, and
                        // each reads its own group of componentCount values.
                        for (int endIndex = 0; endIndex < 2; ++endIndex)
                        {
                            var endStresses = new double[componentCount];
                            for (int componentIndex = 0; componentIndex < componentCount; ++componentIndex)
                                endStresses[componentIndex] = stresses[offset + componentIndex] / unitMultipliers[componentIndex];
                            double ratio = 0.0;
                            if (ratioIndex > -1 && ratioIndex < componentCount)
                                ratio = endStresses[ratioIndex];
                            var jointRatio = new ReportJointRatio();
                            jointRatio.element = m_AnalysisModel.Elements[elementIndex];
                            Node node;
                            if (endIndex != 0)
                                node = m_AnalysisModel.Elements[elementIndex].Node2;
                            else
                                node = m_AnalysisModel.Elements[elementIndex].Node1;
                            jointRatio.node = node;
                            jointRatio.load = m_ReportCases[reportCaseIndex];
                            jointRatio.ratio = ratio;
                            copyBlock = DuplicateBlock(aBlock);
                            if (copyBlock != null)
                            {
                                FillBlock(copyBlock, jointRatio);
                                yield return copyBlock;
                            }
                            // The offset moves past each end's group even when no row was yielded
                            // for it.
                            offset += componentCount;
                        }
                    }
                }
            }
            else if (key == RepositoryMockConsumer.HiddenString(1072))
            {
                // This branch needs a solution and analysis model too, although it reads only a
                // file from m_StudyDirectory.
                if (m_Solution == null || m_AnalysisModel == null)
                {
                    yield return null;
                    yield break;
                }
                var fileParams = aPlaceHolder.Deserialize<FileParams>(0);
                // A missing FileParams or an empty Ext yields nothing.
                if (fileParams != null && fileParams.Ext != "")
                {
                    var ext = fileParams.Ext;
                    if (ext[0] != '.')
                        ext = RepositoryMockConsumer.HiddenString(1092) + ext;
                    // Only the first matching file in m_StudyDirectory is used. Directory.GetFiles
                    // does not promise any order when several files match.
                    var files = Directory.GetFiles(m_StudyDirectory, RepositoryMockConsumer.HiddenString(1096) + ext);
                    // When no file matches, the sequence ends with no rows.
                    if (files.Length == 0)
                        yield break;
                    // The whole file is read into memory before the first row. Each line,
                    // including blank ones, then becomes one row, in file order.
                    var lines = File.ReadAllLines(files[0]);
                    var lineIndex = 0;
                    while (lineIndex < lines.Length)
                    {
                        var line = lines[lineIndex];
                        // Each line is passed to FillBlock as a plain string. A failed clone drops
                        // that line only, and the index still advances.
                        copyBlock = DuplicateBlock(aBlock);
                        if (copyBlock != null)
                        {
                            FillBlock(copyBlock, line);
                            yield return copyBlock;
                        }
                        ++lineIndex;
                    }
                }
            }
        }
    }
}
