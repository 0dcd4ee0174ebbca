/*
 * Renders a model's contents by handing its elements, restraints and links in turn to per-item
 * draw methods, each receiving the same two vectors and name.
 */
using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Draw.Descriptors;
    using devDept.Eyeshot;
    using devDept.Eyeshot.Entities;
    using devDept.Geometry;
    using System.Windows;

namespace Obdanix.MetaPiping.Draw
{
    public partial class DrawController
    {
        private void DrawModel(Model model, Vector3D firstVector, Vector3D secondVector, string name)
        {
            foreach (var element in model.Elements)
            {
                DrawElement(model, element, firstVector, secondVector, name);
            }

            // Restraints are skipped entirely unless showSupports is set; elements and links are
            // drawn either way.
            if (showSupports)
            {
                foreach (var restraint in model.Restraints)
                {
                    DrawRestraint(model, restraint, firstVector, secondVector, name);
                }
            }

            foreach (var link in model.Links)
            {
                // Only NodeLink links are drawn, as clamps; links of any other type are ignored.
                if (link is NodeLink node)
                {
                    DrawClampLink(node, firstVector, secondVector, name);
                }
            }
        }
    }
}
