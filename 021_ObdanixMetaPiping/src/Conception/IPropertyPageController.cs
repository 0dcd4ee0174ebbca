/*
 * A property page controller contract. It exposes the selection and draw controllers, fills
 * properties for a chosen PropertyType, shows or hides the property tab and handles selection
 * changes.
 */
using Obdanix.MetaPiping.Draw;
using DrawController = Obdanix.MetaPiping.Draw.DrawController;
using Obdanix.MetaPiping.Selection;

namespace Obdanix.MetaPiping.Conception
{
    public interface IPropertyPageController
    {
        void SelectionChanged();

        SelectionController GetSelectionController();

        Obdanix.MetaPiping.Draw.DrawController GetDrawController();

        void FillProperties(PropertyType PropertyType);

        void ShowPropertyTab( bool aValue );
    }
}
