/*
 * Three undoable commands that manage the model's Sections list. AddPipingSectionCommand converts
 * a pipe specification from model units to MKS and either reuses a section already in the model
 * under the same name or builds a new one that Redo adds and Undo removes.
 * RemovePipingSectionCommand decides once, at construction, whether another piping still uses the
 * section, and when it does neither Redo nor Undo touches the list. ModifyPipingSectionCommand
 * makes a shallow copy of each piping carrying the new section and material, then exchanges
 * contents between each piping and its copy on Redo and Undo.
 */
using System;
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class AddPipingSectionCommand : BaseCommand
    {
        private PipeSection m_Section;
        private bool m_AlreadyExists;

        /// <summary>
        /// Adds the section of the current values (SpecSection, in model units), or reuses the model's
        /// section of that name.
        /// </summary>
        public AddPipingSectionCommand(Model aConceptionModel, CurrentPipingValues aCurrentPipingValues)
            : base(aConceptionModel)
        {
            // SpecSection is dereferenced at once, so a null SpecSection throws
            // NullReferenceException.
            SpecificationPipe spec = aCurrentPipingValues.SpecSection;
            Units units = aConceptionModel.Units;
            // Lengths such as diameter, thickness, corrosion and the coat thicknesses use the
            // Diameter unit and total mass uses LinearMass; the out-of-roundness shape and ratio
            // and both densities are passed through as given.
            Initialize(spec.ID, spec.Description,
                       units.ConvertToMKS(UNIT.Diameter, spec.Diameter), units.ConvertToMKS(UNIT.Diameter, spec.Thickness),
                       units.ConvertToMKS(UNIT.LinearMass, spec.TotalMass), units.ConvertToMKS(UNIT.Diameter, spec.InsulationThickness),
                       units.ConvertToMKS(UNIT.Diameter, spec.Corrosion), units.ConvertToMKS(UNIT.Diameter, spec.Erosion),
                       spec.OutOfRoundnessShape, spec.OutOfRoundnessRatio,
                       units.ConvertToMKS(UNIT.Diameter, spec.LinerThickness), units.ConvertToMKS(UNIT.Diameter, spec.TopCoatThickness),
                       units.ConvertToMKS(UNIT.Diameter, spec.SpecialThickness), units.ConvertToMKS(UNIT.Diameter, spec.BendThickness),
                       spec.OperatingDensity, spec.TestDensity);
        }

        /// <summary>
        /// The same section for a bend: its bend thickness travels with the section.
        /// </summary>
        public AddPipingSectionCommand(Model aConceptionModel, bool aForBend, CurrentPipingValues aCurrentPipingValues)
            : this(aConceptionModel, aCurrentPipingValues)
        {
        }

        public PipeSection Section { get => m_Section; private set => m_Section = value; 
        }

        private void Initialize(
            string aName,
            string aDescription,
            double aOuterDiameter,
            double aThickness,
            double aLinearMass,
            double aInsulationThickness,
            double aCorrosion,
            double aErosion,
            OvalizationOption aOvalizationOption,
            double aOvalizationRatio,
            double aLinerThickness,
            double aTopCoatThickness,
            double aSpecialThickness,
            double aBendThickness,
            double aOperatingDensity,
            double aTestDensity
            )
        {
            // The name is cut at its first dot, so "P100.2" becomes "P100"; a name starting with a
            // dot becomes empty, and a null name throws.
            int dotIndex = aName.IndexOf('.');
            if (dotIndex != -1)
            {
                aName = aName.Substring(0, dotIndex);
            }

            // Lookup uses the shortened name; when a section already exists, the converted values
            // are discarded and m_AlreadyExists makes Redo and Undo do nothing.
            this.Section = ModelHelper.FindSectionByName(conceptionModel, aName);
            if (this.Section != null)
            {
                m_AlreadyExists = true;
                return;
            }

            m_AlreadyExists = false;
            this.Section = new PipeSection(-1, aName, aOuterDiameter, aThickness)
            {
                Description = aDescription,
                LinearMass = aLinearMass,
                InsulationThickness = aInsulationThickness,
                Corrosion = aCorrosion,
                Erosion = aErosion,
                OvalizationOption = aOvalizationOption,
                OvalizationRatio = aOvalizationRatio,
                LinerThickness = aLinerThickness,
                TopCoatThickness = aTopCoatThickness,
                SpecialThickness = aSpecialThickness,
                BendThickness = aBendThickness,
                OperatingDensity = aOperatingDensity,
                TestDensity = aTestDensity
            };
        }

        public override void Redo()
        {
            if (m_AlreadyExists)
            {
                return;
            }

            // The name is checked again when Redo runs, so a section of that name added after
            // construction is not added a second time.
            if (ModelHelper.FindSectionByName(conceptionModel, this.Section.Name) == null)
            {
                conceptionModel.Sections.Add(this.Section);
            }
        }

        public override void Undo()
        {
            // Only a section this command created is removed, so undoing never removes a section
            // that was in the model before.
            if (!m_AlreadyExists)
            {
                conceptionModel.Sections.Remove(this.Section);
            }
        }
    }

    public class RemovePipingSectionCommand : BaseCommand
    {
        private PipeSection m_Section;
        private bool m_IsUsed;

        /// <summary>
        /// Removes the section of aPiping unless another element of the model still uses it.
        /// </summary>
        public RemovePipingSectionCommand(Model aConceptionModel, PipeSection aSection, Piping aPiping)
            : base(aConceptionModel)
        {
            m_Section = aSection;
            // Evaluated once here: aPiping itself is excluded, and later changes in which elements
            // use the section are not seen by Redo or Undo.
            m_IsUsed = aConceptionModel.Elements.Exists(e => e != aPiping && e is Piping p && p.Section == aSection);
        }

        public override void Redo()
        {
            if (!m_IsUsed)
            {
                conceptionModel.Sections.Remove(m_Section);
            }
        }

        public override void Undo()
        {
            if (!m_IsUsed)
            {
                conceptionModel.Sections.Add(m_Section);
            }
        }
    }

    public class ModifyPipingSectionCommand : BaseCommand
    {
        private List<Piping> m_Pipings;
        private  List<Piping> m_ModifiedPipings;

        /// <summary>
        /// Gives every piping the section and material of aValues; the new section and material are
        /// added (and the old ones removed when no longer used) by child commands.
        /// </summary>
        public ModifyPipingSectionCommand(Model aConceptionModel, List<Piping> aPipings, CurrentPipingValues aValues)
            : base(aConceptionModel)
        {
            // The caller's list is kept by reference, not copied, so the loops in Redo and Undo
            // walk whatever that list holds when they run.
            m_Pipings = aPipings;
            m_ModifiedPipings = new List<Piping>();
            foreach (Piping piping in aPipings)
            {
                // Each copy takes only the new section and material; the helpers receive this
                // command together with the piping's current section and material.
                Piping modified = (Piping)((IDuplicatable)piping).ShallowClone();
                ElementCommandHelper.UpdatePipingSection(this, aConceptionModel, piping.Section, piping, aValues, out PipeSection section);
                ElementCommandHelper.UpdateMaterial(this, aConceptionModel, piping, aValues, out Material material);
                modified.Section = section;
                modified.Material = material;
                m_ModifiedPipings.Add(modified);
            }
        }

        public override void Redo()
        {
            base.Redo();
            for (int index = 0; index < m_Pipings.Count; index++)
            {
                IDuplicatable piping = m_Pipings[index] as IDuplicatable;
                // The bounds and null checks skip any piping without a matching copy, which keeps
                // Redo working if the caller's list has grown since construction.
                if (index < m_ModifiedPipings.Count && m_ModifiedPipings[index] != null)
                {
                    IDuplicatable modifiedPiping = m_ModifiedPipings[index] as IDuplicatable;
                    ModelHelper.SwapContents(piping, modifiedPiping);
                }
            }
        }

        /// <summary>
        /// Mirror of Redo: the per-piping swaps run first and base.Undo last, the reverse of Redo's
        /// order.
        /// </summary>
        public override void Undo()
        {
            for (int index = 0; index < m_Pipings.Count; index++)
            {
                IDuplicatable piping = m_Pipings[index] as IDuplicatable;
                if (index < m_ModifiedPipings.Count && m_ModifiedPipings[index] != null)
                {
                    IDuplicatable modifiedPiping = m_ModifiedPipings[index] as IDuplicatable;
                    ModelHelper.SwapContents(piping, modifiedPiping);
                }
            }
            base.Undo();
        }
    }
}
