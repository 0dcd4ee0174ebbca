/*
 * Controls which load type is shown and how large its symbols are drawn. SelectLoadComponent
 * stores the chosen index in currentLoadComponent, where -1 means no type is selected. It then
 * checks the matching toggle button, clears the old coloring and selection, opens that type's page
 * in leftUpFrame, refreshes the page and sets what the user can pick. IncreaseLoadSize,
 * DecreaseLoadSize and DefaultLoadSize read currentLoadComponent to choose which scale field to
 * change, then ask _DrawController to redraw.
 */
using Obdanix.MetaPiping.Selection;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Selects the load component to show.
        /// </summary>
        /// <param name="newLoad">The new load.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SelectLoadComponent(int newLoad)
        {
            // Choosing the type that is already active only sets its button back to checked, so a
            // repeated click leaves it checked. It returns without navigating, clearing the
            // selection or redrawing.
            if (newLoad == currentLoadComponent)
            {
                // Index -1 means no type is selected and has no button, so the array must not be
                // indexed with it.
                if (currentLoadComponent != -1)
                {
                    _LoadTypeButtons[currentLoadComponent].IsChecked = true;
                }
                return;
            }

            currentLoadComponent = newLoad;
            // At most one button ends up checked. If newLoad is -1 or not below the array length,
            // every button is unchecked.
            for (int index = 0; index < _LoadTypeButtons.Length; index++)
            {
                _LoadTypeButtons[index].IsChecked = index == currentLoadComponent;
            }

            // Highlights and selections from the previous type are cleared first, because the new
            // type may pick a different kind of object.
            _DrawController.UncolorList();
            UnselectList();

            // Each case opens the type's page, refreshes it and sets the pick mode: Vertex for
            // point-like loads, Support for type 3 and Pipe otherwise. An index outside 0 to 11
            // matches no case but still leads to the redraw below.
            switch (currentLoadComponent)
            {
                case 0:
                    leftUpFrame.NavigationService.Navigate(operPage);
                    UpdateLoadingPageOper();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 1:
                    leftUpFrame.NavigationService.Navigate(m_ForcePage);
                    UpdateLoadingPageForce();
                    SetSelectionType(SelectionType.Vertex);
                    break;
                case 2:
                    leftUpFrame.NavigationService.Navigate(densityPage);
                    UpdateLoadingPageDensity();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 3:
                    leftUpFrame.NavigationService.Navigate(movementPage);
                    UpdateLoadingPageMovement();
                    SetSelectionType(SelectionType.Support);
                    break;
                case 4:
                    leftUpFrame.NavigationService.Navigate(distributedPage);
                    UpdateLoadingPageDistributed();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 5:
                    leftUpFrame.NavigationService.Navigate(m_StratificationPage);
                    UpdateLoadingPageStratification();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 6:
                    leftUpFrame.NavigationService.Navigate(m_ColdspringPage);
                    UpdateLoadingPageColdspring();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 7:
                    leftUpFrame.NavigationService.Navigate(accelerationPage);
                    UpdateLoadingPageAcceleration();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 8:
                    leftUpFrame.NavigationService.Navigate(_TransientLeftPage);
                    UpdateLoadingPageTransient();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                // Type 9 refreshes its data but navigates nowhere, so leftUpFrame keeps showing
                // the previous type's page.
                case 9:
                    UpdateLoadingPageExternalCase();
                    SetSelectionType(SelectionType.Vertex);
                    break;
                case 10:
                    leftUpFrame.NavigationService.Navigate(_DynForcePage);
                    UpdateLoadingPageDynForce();
                    SetSelectionType(SelectionType.Vertex);
                    break;
                case 11:
                    leftUpFrame.NavigationService.Navigate(m_GrossDiscPage);
                    UpdateLoadingPageGrossDisc();
                    SetSelectionType(SelectionType.Vertex);
                    break;
            }

            // The redraw runs once, after the page and pick mode are both set.
            _DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Increases the size of the load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void IncreaseLoadSize()
        {
            // Types 1, 9 and 10 share m_ForceScale, so enlarging one enlarges all three. Each
            // step multiplies by 1.4, for example 10 becomes 14. DecreaseLoadSize divides by the
            // same factor, so one step each way returns to the start, apart from floating-point
            // rounding.
            switch (currentLoadComponent)
            {
                case 1:
                case 9:
                case 10:
                    m_ForceScale *= 1.4;
                    break;
                case 3:
                    _MovementScale *= 1.4;
                    break;
                case 4:
                    m_DistributedScale *= 1.4;
                    break;
                case 7:
                    m_AccelerationScale *= 1.4;
                    break;
                // Types without an adjustable scale here (0, 2, 5, 6, 8, 11) and -1 return without
                // a redraw, because nothing changed.
                default:
                    return;
            }

            _DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Decreases the size of the load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecreaseLoadSize()
        {
            // This is the inverse of IncreaseLoadSize and uses the same type-to-field mapping.
            switch (currentLoadComponent)
            {
                case 1:
                case 9:
                case 10:
                    m_ForceScale /= 1.4;
                    break;
                case 3:
                    _MovementScale /= 1.4;
                    break;
                case 4:
                    m_DistributedScale /= 1.4;
                    break;
                case 7:
                    m_AccelerationScale /= 1.4;
                    break;
                default:
                    // Any type that has no scale field here leaves the scene untouched.
                    return;
            }

            _DrawController.InvalidateScene(false);
        }

        /// <summary>
        /// Resets the size of the load to its default, based on the model extent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DefaultLoadSize()
        {
            // With no type selected, there is no scale to reset.
            if (currentLoadComponent == -1)
            {
                return;
            }

            // The target on-screen length is a tenth of the model extent. For example, an extent
            // of 50 gives 5, and a largest force of 250 then gives a scale of 5 / 250 = 0.02, so
            // the largest load is drawn 5 units long.
            double defaultSize = model.GetMaxExtent() * 0.1;

            // This branches on currentCategory, not on the load type. In categories 9 and 10,
            // m_ForceScale is reset whichever load is selected.
            switch (currentCategory)
            {
                case 0:
                    // The looked-up static case is discarded, and nothing below uses it.
                    _ = model.StaticCases[currentCase];
                    switch (currentLoadComponent)
                    {
                        case 1:
                            // A zero maximum means there is nothing to size. The scale keeps its
                            // old value instead of becoming infinite from dividing by zero.
                            if (maxForce != 0.0)
                            {
                                m_ForceScale = defaultSize / maxForce;
                            }
                            break;
                        case 3:
                            if (_MaxMovement != 0.0)
                            {
                                _MovementScale = defaultSize / _MaxMovement;
                            }
                            break;
                        case 4:
                            if (_MaxDistributedLoad != 0.0)
                            {
                                m_DistributedScale = defaultSize / _MaxDistributedLoad;
                            }
                            break;
                        case 7:
                            if (_MaxAcceleration != 0.0)
                            {
                                m_AccelerationScale = defaultSize / _MaxAcceleration;
                            }
                            break;
                        // Category 0 load types without a scale field return before the redraw.
                        default:
                            return;
                    }
                    break;
                case 9:
                    if (_MaxExternalLoad != 0.0)
                    {
                        m_ForceScale = defaultSize / _MaxExternalLoad;
                    }
                    break;
                case 10:
                    // As in category 0, the looked-up event is discarded.
                    _ = model.THFEvents[currentCase];
                    if (maxDynForce != 0.0)
                    {
                        m_ForceScale = defaultSize / maxDynForce;
                    }
                    break;
                // Categories other than 0, 9 and 10 change nothing and skip the redraw.
                default:
                    return;
            }

            // Reached only when a scale branch ran, even if the zero guard left the value
            // unchanged.
            _DrawController.InvalidateScene(false);
        }
    }
}
