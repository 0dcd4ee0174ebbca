/*
 * Keeps the fitting lists of the page's specification model consistent with its pipe list, reading
 * dimensions, materials and flange data from the piping catalogue model. The work runs in one pass
 * with four stages in fixed order: bends, reducers, tees, then flanges. Each stage first drops
 * entries whose size is no longer in the selected-size list, and only then adds or refreshes
 * entries. Tees are built purely from that size list, while the other fittings are created only
 * where the catalogue has a matching entry.
 */
using Obdanix.Lists;
using Obdanix.MetaPiping.Core;
using Obdanix.Treeview;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Lógica de interacción para SpecificationPage.xaml
    /// </summary>
    public partial class SpecificationPage : Page
    {
        /// <summary>
        /// Brings bends, reducers, tees and flanges back in line with the current pipe sizes. Stale
        /// entries are removed first, then kept entries are refreshed and missing ones added from
        /// the catalogue held by _pipingLibraryModel.
        /// </summary>
        private void SyncFittingsWithPipes()
        {
            // When this dispatcher call returns false, the method stops here and no fitting list
            // is touched.
            if (!(Obdanix.Lists.MethodDispatcher.DeleteEvent(228))) return;

            List<string> ascendantSizes = _specificationLibraryModel.GetAscendantPipeSizes(_pipingLibraryModel, 99999999.0);
            // Holds the sizes in the reverse of the order returned above, e.g. a returned list A,
            // B, C becomes C, B, A. This order decides which items each new tee gets further down.
            List<string> selectedSizes = new List<string>();
            for (int x = ascendantSizes.Count - 1; x >= 0; x--)
            {
                selectedSizes.Add(ascendantSizes[x]);
            }

            // Every removal loop in this method walks backwards by index, so deleting an entry
            // does not shift the entries not yet visited.
            for (int y = _specificationLibraryModel.Bends.Count - 1; y >= 0; y--)
            {
                SpecificationBend specBend = _specificationLibraryModel.Bends[y];
                if (!(selectedSizes.Contains(specBend.DN))) _specificationLibraryModel.DeleteBend(specBend);
            }

            foreach (SpecificationPipe specPipe in _specificationLibraryModel.Pipes)
            {
                SpecificationBend specBend = _specificationLibraryModel.GetBendByName(specPipe.DN);

                // A missing bend is created only when both the pipe model for this DN and schedule
                // and a catalogue bend for the DN exist. Otherwise the pipe is skipped and gets no
                // bend.
                if (specBend == null)
                {
                    PipeModel model = _pipingLibraryModel.GetPipeModelByNameAndSchedule(specPipe.DN, specPipe.PN);
                    PipeBend bend = _pipingLibraryModel.GetPipeBendByName(specPipe.DN);

                    if (model != null && bend != null)
                    {
                        specBend = new SpecificationBend();
                        specBend.Clone(bend, model, specPipe.Material);
                        _specificationLibraryModel.Bends.Add(specBend);
                    }
                }
                else
                {
                    // An existing bend keeps its other settings. Only diameter, thickness and
                    // material are refreshed, and only when the pipe model is found.
                    PipeModel model = _pipingLibraryModel.GetPipeModelByNameAndSchedule(specPipe.DN, specPipe.PN);
                    if (model != null)
                    {
                        specBend.Diameter = model.OutsideDiameter;
                        specBend.Thickness = model.Thickness;
                        specBend.Material = specPipe.Material;
                    }
                }
            }

            // Reducers need at least two pipes. With fewer, the else branch clears every reducer.
            if(_specificationLibraryModel.Pipes.Count >= 2)
            {
                for (int i = _specificationLibraryModel.Reducers.Count - 1; i >= 0; i--)
                {
                    SpecificationReducer reducer = _specificationLibraryModel.Reducers[i];
                    if (!selectedSizes.Contains(reducer.DN))
                    {
                        _specificationLibraryModel.DeleteReducer(reducer);
                    }
                    else
                    {
                        // The reducer's own size is still selected, so only the items whose size
                        // is gone are removed.
                        for (int j = reducer.Items.Count - 1; j >= 0; j--)
                        {
                            SpecificationReducerItem item = reducer.Items[j];
                            if (!selectedSizes.Contains(item.DN))
                            {
                                reducer.Items.Remove(item);
                            }
                        }
                    }

                    // A reducer left with no items after pruning is removed as well.
                    if (reducer.Items.Count == 0)
                    {
                        _specificationLibraryModel.DeleteReducer(reducer);
                    }
                }

                foreach (SpecificationPipe main in _specificationLibraryModel.Pipes)
                {
                    PipeModel mainModel = _pipingLibraryModel.GetPipeModelByNameAndSchedule(main.DN, main.PN);
                    PipeReducer mainReducer = _pipingLibraryModel.GetReducerByName(main.DN);
                    // Pipes whose size has no catalogue reducer get no reducer entry.
                    if (mainReducer != null)
                    {
                        SpecificationReducer specReducer = _specificationLibraryModel.GetReducerByName(main.DN);
                        // The new reducer is created lazily on the first catalogue item whose size
                        // is selected, so no empty reducer is added when none qualify.
                        if (specReducer == null)
                        {
                            foreach (PipeReducerItem redItem in mainReducer.Items)
                            {
                                if (!(selectedSizes.Contains(redItem.DN))) continue;

                                SpecificationPipe subMain = _specificationLibraryModel.GetPipeByName(redItem.DN);
                                // The branch-side model is looked up by name alone, while the main
                                // side uses name and schedule.
                                PipeModel subModel = _pipingLibraryModel.GetFirstPipeModelByName(redItem.DN);

                                if (specReducer == null)
                                {
                                    specReducer = new SpecificationReducer();
                                    specReducer.DN = main.DN;
                                    // At creation, the reducer's material comes from the first
                                    // qualifying item's pipe when that pipe is in the
                                    // specification, else from the main pipe.
                                    specReducer.Material = subMain != null ? subMain.Material : main.Material;
                                    _specificationLibraryModel.Reducers.Add(specReducer);
                                }

                                SpecificationReducerItem specReducerItem = new SpecificationReducerItem();
                                specReducerItem.Clone(redItem, mainModel, subModel, subMain != null ? subMain.Material : main.Material);
                                specReducer.Items.Add(specReducerItem);
                            }
                        }
                        else
                        {
                            // For an existing reducer, the material is reset to the main pipe's
                            // material, unlike at creation.
                            specReducer.Material = main.Material;
                            foreach (PipeReducerItem redItem in mainReducer.Items)
                            {
                                if (!(selectedSizes.Contains(redItem.DN))) continue;

                                SpecificationPipe subMain = _specificationLibraryModel.GetPipeByName(redItem.DN);
                                PipeModel subModel = _pipingLibraryModel.GetFirstPipeModelByName(redItem.DN);

                                // Existing items keep their dimensions and only get their material
                                // refreshed. Selected catalogue items not yet present are cloned
                                // in.
                                SpecificationReducerItem specReducerItem = specReducer.GetItemByName(redItem.DN);
                                if (specReducerItem == null)
                                {
                                    specReducerItem = new SpecificationReducerItem();
                                    specReducerItem.Clone(redItem, mainModel, subModel, subMain != null ? subMain.Material : main.Material);
                                    specReducer.Items.Add(specReducerItem);
                                }
                                else
                                {
                                    specReducerItem.Material = subMain != null ? subMain.Material : main.Material;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                _specificationLibraryModel.Reducers.Clear();
            }

            for (int i = _specificationLibraryModel.Tees.Count - 1; i >= 0; i--)
            {
                SpecificationTee tee = _specificationLibraryModel.Tees[i];
                if (!selectedSizes.Contains(tee.DN))
                {
                    _specificationLibraryModel.DeleteTee(tee);
                }
                else
                {
                    // The tee's own size is still selected, so only its stale branch items are
                    // dropped.
                    for (int j = tee.Items.Count - 1; j >= 0; j--)
                    {
                        SpecificationTeeItem item = tee.Items[j];
                        if (!selectedSizes.Contains(item.DN))
                        {
                            tee.Items.Remove(item);
                        }
                    }
                }

                // A tee with no remaining items is removed.
                if (tee.Items.Count == 0)
                {
                    _specificationLibraryModel.DeleteTee(tee);
                }
            }

            // Each tee gets items for its own size and every size after it in selectedSizes. With
            // C, B, A: tee C gets C, B, A; tee B gets B, A; tee A gets A.
            for (int i = 0; i < selectedSizes.Count; i++)
            {
                SpecificationTee tee = _specificationLibraryModel.GetTeeByName(selectedSizes[i]);
                if (tee == null)
                {
                    tee = new SpecificationTee();
                    tee.DN = selectedSizes[i];
                    for (int y = i; y < selectedSizes.Count; y++)
                    {
                        SpecificationTeeItem item = new SpecificationTeeItem();
                        item.DN = selectedSizes[y];
                        tee.Items.Add(item);
                    }
                    _specificationLibraryModel.Tees.Add(tee);
                }
                else
                {
                    // An existing tee only has missing sizes appended. Items it already holds,
                    // including any outside this range, are left as they are.
                    for (int y = i; y < selectedSizes.Count; y++)
                    {
                        if (tee.ContainSize(selectedSizes[y])) continue;

                        SpecificationTeeItem item = new SpecificationTeeItem();
                        item.DN = selectedSizes[y];
                        tee.Items.Add(item);
                    }
                }
            }

            for(int x = _specificationLibraryModel.Flanges.Count - 1; x >= 0; x--)
            {
                SpecificationFlange specFlange = _specificationLibraryModel.Flanges[x];
                if (!selectedSizes.Contains(specFlange.DN))
                {
                    _specificationLibraryModel.DeleteFlange(specFlange);
                }
            }

            // Each pipe either has its existing flange refreshed or gets a new one. The continue
            // at the end of the refresh branch keeps the creation code from running for it.
            foreach (SpecificationPipe specPipe in _specificationLibraryModel.Pipes)
            {
                SpecificationFlange specFlange = _specificationLibraryModel.GetFlangeByName(specPipe.DN);
                if (specFlange != null)
                {
                    PipeFlange existingFlange = _pipingLibraryModel.GetFlangeByName(specFlange.DN);
                    // A refresh is skipped when the catalogue has no flange for the size, no
                    // pressure items, no rating for the flange's DN and PN, or a rating with no
                    // types.
                    if (existingFlange == null) continue;

                    if (existingFlange.Items.Count == 0) continue;

                    FlangePressionItem rating = _pipingLibraryModel.GetFlangeRatingBySizeAndNominalPression(specFlange.DN, specFlange.PN);
                    if (rating == null || rating.Types.Count == 0) continue;

                    FlangeTypeItem typeItem = rating.GetItemByType(specFlange.Type);
                    // When the flange's stored type is not offered by this rating, it falls back
                    // to the rating's first type, and that type is written back.
                    if (typeItem == null)
                    {
                        typeItem = rating.Types[0];
                        specFlange.Type = typeItem.Type;
                    }
                    specFlange.Length = typeItem.Length;
                    specFlange.Mass = typeItem.Mass;
                    continue;
                }

                PipeFlange pipeFlange = _pipingLibraryModel.GetFlangeByName(specPipe.DN);
                if (pipeFlange == null) continue;

                if (pipeFlange.Items.Count == 0) continue;

                // A new flange takes the first pressure entry and its first type from the
                // catalogue. Pipes whose catalogue flange has neither get no flange.
                FlangePressionItem pipePression = pipeFlange.Items[0];
                if (pipePression.Types.Count == 0) continue;

                FlangeTypeItem pipeType = pipePression.Types[0];
                SpecificationFlange specificationFlange = new SpecificationFlange();
                specificationFlange.DN = specPipe.DN;
                specificationFlange.PN = pipePression.PN;
                specificationFlange.Type = pipeType.Type;
                specificationFlange.Length = pipeType.Length;
                specificationFlange.Mass = pipeType.Mass;

                _specificationLibraryModel.Flanges.Add(specificationFlange);
            }
        }
    }
}
