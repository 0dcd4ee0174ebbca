/*
 * Assigns one material to a set of elements as an undoable step and keeps the model's material
 * list in line with what the elements use. The constructor records each element's previous
 * material by index. Redo writes the new material and Undo writes back the recorded ones, and both
 * then resync the model's Materials through the same helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Obdanix.MetaPiping.Core
{
    public class SetMaterialCommand : BaseCommand
    {
        private Material m_NewMaterial;
        private List<Element> m_ElementList;
        private List<Material> m_OldMaterialList;

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SetMaterialCommand(Model aConceptionModel, List<Element> aElementList, Material aNewMaterial) : base(aConceptionModel)
        {
            m_ElementList = aElementList;
            m_NewMaterial = aNewMaterial;
            m_OldMaterialList = new List<Material>();
            foreach (Element item in m_ElementList)
            {
                m_OldMaterialList.Add(item.Material);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Redo()
        {
            foreach (Element item in m_ElementList)
            {
                item.Material = m_NewMaterial;
            }

            // Example: elements A and B use M1, C uses M2, and all three are set to M3. The first
            // pass below adds M3, and the second removes M1 and M2 when no element reports using
            // them. Undo re-adds M1 and M2 and drops M3 the same way.
            UpdateModelMaterials();
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Undo()
        {
            for (int i = 0; i < m_ElementList.Count; i++)
            {
                m_ElementList[i].Material = m_OldMaterialList[i];
            }
            UpdateModelMaterials();
        }


        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateModelMaterials()
        {
            // Registers every material that an element carries but the model lacks.
            foreach (var ele in conceptionModel.Elements)
            {
                if (!conceptionModel.Materials.Contains(ele.Material))
                {
                    conceptionModel.Materials.Add(ele.Material);
                }
            }

            // Unused materials are gathered first and removed afterwards, so Materials is not
            // changed while it is being enumerated.
            List<Material> filterMaterialList = new List<Material>();
            foreach (var material in conceptionModel.Materials)
            {
                if (conceptionModel.Elements.Find(x => x.UseMaterial(material)) == null)
                {
                    filterMaterialList.Add(material);
                }
            }

            foreach (var material in filterMaterialList)
            {
                conceptionModel.Materials.Remove(material);
            }
        }
    }
}
