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
            // Reselecting the current load only re-checks its toggle, since a click may have
            // unchecked it. There is no navigation, selection reset or redraw.
            if (newLoad == valParameter)
            {
                // -1 means no load is selected, so there is no toggle to index.
                if (valParameter != -1)
                {
                    _InvocationParameter[valParameter].IsChecked = true;
                }
                return;
            }

            valParameter = newLoad;
            // Leaves exactly one toggle checked. If newLoad is outside the array, every toggle
            // ends up unchecked.
            for (int index = 0; index < _InvocationParameter.Length; index++)
            {
                _InvocationParameter[index].IsChecked = index == valParameter;
            }

            // Clears the previous type's coloring and selection before the new selection type
            // applies, so earlier picks do not carry over.
            _PrototypeParameter.UncolorList();
            UnselectList();

            // A value outside 0 to 11 changes neither the page nor the selection type, but the
            // scene is still redrawn below.
            switch (valParameter)
            {
                case 0:
                    methodParameter.NavigationService.Navigate(testsParameter);
                    UpdateLoadingPageOper();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 1:
                    methodParameter.NavigationService.Navigate(m_AuthenticationParameter);
                    UpdateLoadingPageForce();
                    SetSelectionType(SelectionType.Vertex);
                    break;
                case 2:
                    methodParameter.NavigationService.Navigate(processParameter);
                    UpdateLoadingPageDensity();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 3:
                    methodParameter.NavigationService.Navigate(issuerParameter);
                    UpdateLoadingPageMovement();
                    SetSelectionType(SelectionType.Support);
                    break;
                case 4:
                    methodParameter.NavigationService.Navigate(facadeParameter);
                    UpdateLoadingPageDistributed();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 5:
                    methodParameter.NavigationService.Navigate(m_ComposerParameter);
                    UpdateLoadingPageStratification();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 6:
                    methodParameter.NavigationService.Navigate(m_AdapterParameter);
                    UpdateLoadingPageColdspring();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 7:
                    methodParameter.NavigationService.Navigate(attributeParameter);
                    UpdateLoadingPageAcceleration();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                case 8:
                    methodParameter.NavigationService.Navigate(_ConnectionParameter);
                    UpdateLoadingPageTransient();
                    SetSelectionType(SelectionType.Pipe);
                    break;
                // This case does not navigate, so whichever page was already shown stays visible.
                case 9:
                    UpdateLoadingPageExternalCase();
                    SetSelectionType(SelectionType.Vertex);
                    break;
                case 10:
                    methodParameter.NavigationService.Navigate(_ParamParameter);
                    UpdateLoadingPageDynForce();
                    SetSelectionType(SelectionType.Vertex);
                    break;
                case 11:
                    methodParameter.NavigationService.Navigate(m_TemplateParameter);
                    UpdateLoadingPageGrossDisc();
                    SetSelectionType(SelectionType.Vertex);
                    break;
            }

            // One redraw after the page, selection type and coloring have all changed.
            _PrototypeParameter.InvalidateScene(false);
        }

        /// <summary>
        /// Increases the size of the load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void IncreaseLoadSize()
        {
            // Types 1, 9 and 10 share mappingParameter, so enlarging one enlarges all three. Each
            // step multiplies by 1.4, for example 10 becomes 14. DecreaseLoadSize divides by the
            // same factor, so one step each way returns to the start, apart from floating-point
            // rounding.
            switch (valParameter)
            {
                case 1:
                case 9:
                case 10:
                    mappingParameter *= 1.4;
                    break;
                case 3:
                    _SetterParameter *= 1.4;
                    break;
                case 4:
                    m_PropertyParameter *= 1.4;
                    break;
                case 7:
                    m_RoleParameter *= 1.4;
                    break;
                // Types with no adjustable symbol size return without a redraw.
                default:
                    return;
            }

            _PrototypeParameter.InvalidateScene(false);
        }

        /// <summary>
        /// Decreases the size of the load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecreaseLoadSize()
        {
            switch (valParameter)
            {
                case 1:
                case 9:
                case 10:
                    mappingParameter /= 1.4;
                    break;
                case 3:
                    _SetterParameter /= 1.4;
                    break;
                case 4:
                    m_PropertyParameter /= 1.4;
                    break;
                case 7:
                    m_RoleParameter /= 1.4;
                    break;
                // Types with no adjustable symbol size return without a redraw.
                default:
                    return;
            }

            _PrototypeParameter.InvalidateScene(false);
        }

        /// <summary>
        /// Resets the size of the load to its default, based on the model extent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DefaultLoadSize()
        {
            if (valParameter == -1)
            {
                return;
            }

            // The default symbol length is a tenth of the model extent. For example, an extent of
            // 50 gives 5, and a divisor of 4 then gives a scale of 1.25.
            double defaultSize = model.GetMaxExtent() * 0.1;

            // This branches on currentCategory, not on the load type. In categories 9 and 10,
            // mappingParameter is reset whichever load is selected.
            switch (currentCategory)
            {
                case 0:
                    // The value is discarded, so only the indexed access itself runs.
                    _ = model.StaticCases[currentCase];
                    switch (valParameter)
                    {
                        case 1:
                            // A zero divisor leaves the scale unchanged, but the scene is still
                            // redrawn.
                            if (eventParameter != 0.0)
                            {
                                mappingParameter = defaultSize / eventParameter;
                            }
                            break;
                        case 3:
                            if (_ThreadParameter != 0.0)
                            {
                                _SetterParameter = defaultSize / _ThreadParameter;
                            }
                            break;
                        case 4:
                            if (_ObserverParameter != 0.0)
                            {
                                m_PropertyParameter = defaultSize / _ObserverParameter;
                            }
                            break;
                        case 7:
                            if (_ObjectParameter != 0.0)
                            {
                                m_RoleParameter = defaultSize / _ObjectParameter;
                            }
                            break;
                        // Other load types in the static category return without a redraw.
                        default:
                            return;
                    }
                    break;
                case 9:
                    if (_ImporterParameter != 0.0)
                    {
                        mappingParameter = defaultSize / _ImporterParameter;
                    }
                    break;
                case 10:
                    // The value is discarded, so only the indexed access itself runs.
                    _ = model.THFEvents[currentCase];
                    if (managerParameter != 0.0)
                    {
                        mappingParameter = defaultSize / managerParameter;
                    }
                    break;
                // Unhandled categories return without a redraw.
                default:
                    return;
            }

            _PrototypeParameter.InvalidateScene(false);
        }
    }
}
