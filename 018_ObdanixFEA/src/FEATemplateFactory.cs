/*
 * Holds one fixed list of FEA templates and hands them out by two routes. GetTemplatesBySelection
 * returns Clone() results of the templates whose IsValid accepts the current selection.
 * GetTemplateByFileExtension returns the stored instance itself.
 */
using Obdanix.MetaPiping.Selection;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.FEA
{
    public class FEATemplateFactory
    {
        /// <summary>
        /// The list order decides the answer when more than one template matches a file extension.
        /// </summary>
        private List<FEABaseTemplate> m_Templates;

        /// <summary>Every template of the part, shells first.</summary>
        public FEATemplateFactory()
        {
            m_Templates = new List<FEABaseTemplate>
            {
                new FEAAnchorPlateTemplate(),
                new FEAMeshPipeTemplate(),
                new FEAMeshBendTemplate(),
                new FEAMeshReducerTemplate(),
                new FEABrickPipeTemplate(),
                new FEABrickBendTemplate(),
                new FEABrickReducerTemplate()
            };
        }
        
        
        
        //<summary> active templates from selection situation </summary>
        public List<FEABaseTemplate> GetTemplatesBySelection(SelectionController aSelectionController)
        {
            List<FEABaseTemplate> templates = new List<FEABaseTemplate>();
            foreach (FEABaseTemplate template in m_Templates)
                if (template.IsValid(aSelectionController))
                    templates.Add(template.Clone());
            // The list is empty, not null, when no template accepts the selection.
            return templates;
        }
        
        
        
        //<summary> active templates from postload project folder </summary> 
        public FEABaseTemplate GetTemplateByFileExtension(string aFileExtension)
        {
            foreach (FEABaseTemplate template in m_Templates)
            {
                // The first match in list order wins. The caller gets the shared stored instance,
                // not a Clone result.
                if (template.fileExtension == aFileExtension)
                    return template; // return the found template;
            }

            // no visible file extension found;
            return null;
        }
    }
}
