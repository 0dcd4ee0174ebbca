/*
 * Picks the icons and colours that mark items in the specification tree of this window. InitButton
 * uses an indent level and a type string to choose a relative image path, builds a new Image from
 * it and places it in the given button. For level 2 with "Approved" it also paints the button
 * background from the model on the item's Tag. VerifyEvent, for "Verification", reads the
 * BeamSection stored in the item's Tag and sets a section picture by its section type. Both
 * methods depend on the caller having put the matching model object in the item's Tag, and the
 * shown methods share no state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Telerik.Windows.Controls;

using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.Treeview;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow : Window
    {
        #region Misc properties

        /// <summary>
        /// Update events for all tree viewitems. Depending on the type and indent level, an icon is set on the button.
        /// </summary>
        /// <param name="treeViewItem">Which tree view item to update events for</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitButton(ExtendedTreeviewItem treeViewItem, Button button, string type, int indentLevel)
        {
            // Both locals are reused by every branch, but each matching branch assigns fresh
            // instances, so no BitmapImage or Image object ends up shared between two buttons.
            BitmapImage imageSource;
            Image beamImage;

            // The indent level selects which type strings are tested. Any pair not handled here,
            // such as level 8 with "Beam" or level 3 with anything, leaves the button's content
            // and background exactly as they were.
            switch (indentLevel)
            {
                case 8:
                    // Comparisons use exact, case-sensitive string equality, so "scheduled" or
                    // "Scheduled " would fall through without an icon.
                    if (type == "Scheduled")
                    {
                        imageSource = new BitmapImage();
                        // A BitmapImage takes its settings between BeginInit and EndInit, so
                        // UriSource has to be assigned inside this bracket to take effect.
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/Scheduled.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        // The fixed 16 by 16 size keeps the icon the same on the button whatever
                        // the pixel size of the source file.
                        beamImage.Width = 16;
                        beamImage.Source = imageSource;
                        beamImage.Height = 16;
                        button.Content = beamImage;
                    }
                    else if (type == "Production")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/HighestRevision.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Height = 16;
                        beamImage.Source = imageSource;
                        button.Content = beamImage;
                    }
                    else if (type == "Deprecated")
                    {
                        // This branch loads the same Scheduled.png as the "Scheduled" branch, so a
                        // "Deprecated" item and a "Scheduled" item show the same icon.
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/Scheduled.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Source = imageSource;
                        beamImage.Height = 16;
                        button.Content = beamImage;
                    }
                    break;
                // At level 9 the icon depends on the member kind: "Beam", "Column" or "Lateral"
                // each get their own members picture.
                case 9:
                    if (type == "Beam")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/BeamMembers.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Source = imageSource;
                        beamImage.Height = 16;
                        button.Content = beamImage;
                    }
                    else if (type == "Column")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/ColumnMembers.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Source = imageSource;
                        beamImage.Height = 16;
                        button.Content = beamImage;
                    }
                    else if (type == "Lateral")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/LateralMembers.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Source = imageSource;
                        beamImage.Height = 16;
                        button.Content = beamImage;
                    }
                    break;
                case 12:
                    // Only "Lateral_Reducer" is recognised at level 12; every other type at this
                    // level gets no icon.
                    if (type == "Lateral_Reducer")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/Reducer.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Height = 16;
                        beamImage.Source = imageSource;
                        button.Content = beamImage;
                    }
                    break;
                case 20:
                    // The match here is on lowercase "width", unlike the capitalised type names at
                    // the other levels.
                    if (type == "width")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/NPS.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Height = 16;
                        beamImage.Source = imageSource;
                        button.Content = beamImage;
                    }
                    break;
                case 2:
                    if (type == "Approved")
                    {
                        // The Tag must hold a BeamSpecificationModel; a Tag of another type makes
                        // the cast throw, and a null Tag makes the colour access fail, so the
                        // approved branch cannot run on items without that model.
                        var pipesModel = (BeamSpecificationModel)((FrameworkElement)treeViewItem).Tag;
                        // Only the red, green and blue channels are copied and Color.FromRgb sets
                        // alpha to 255, so the background is always opaque; a model colour with
                        // alpha 128 still gives a solid brush.
                        button.Background = new SolidColorBrush(Color.FromRgb(pipesModel.Color.R, pipesModel.Color.G, pipesModel.Color.B));

                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/UpsetOutlineWeldedApproved.png", UriKind.Relative);
                        imageSource.EndInit();
                        // Unlike the other branches, no Width or Height is set here, so the
                        // approved image is sized by its bitmap and the button's layout rather
                        // than forced to 16 by 16.
                        beamImage = new Image();
                        beamImage.Source = imageSource;
                        button.Content = beamImage;
                    }
                    break;
                case 5:
                    // Level 5 has a single recognised type, "W", which gets the nominal W-beam
                    // icon.
                    if (type == "W")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/BeamWNominal.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Height = 16;
                        beamImage.Source = imageSource;
                        button.Content = beamImage;
                    }
                    break;
                case 21:
                    // Level 21 distinguishes "Piping", "Flange" and "Valve", each mapped to a
                    // different wide-flange members picture.
                    if (type == "Piping")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/BeamMembersWideFlange.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Height = 16;
                        beamImage.Source = imageSource;
                        button.Content = beamImage;
                    }
                    else if (type == "Flange")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/ColumnMembersWideFlange.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Height = 16;
                        beamImage.Source = imageSource;
                        button.Content = beamImage;
                    }
                    else if (type == "Valve")
                    {
                        imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("MetaPipingArts/Specification/LateralMembersWideFlange.png", UriKind.Relative);
                        imageSource.EndInit();
                        beamImage = new Image();
                        beamImage.Width = 16;
                        beamImage.Source = imageSource;
                        beamImage.Height = 16;
                        button.Content = beamImage;
                    }
                    break;
            }
        }

        #endregion


        #region Misc properties

        /// <summary>
        /// Verify events for all tree viewitems. Depending on the beam section type, the section image is chosen.
        /// </summary>
        /// <param name="treeViewItem">Which tree view item to verify events for</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VerifyEvent(ExtendedTreeviewItem treeViewItem, Image beamSectionImage, string type, int indentLevel)
        {
            BeamSectionType beamSectionType;

            // Any type other than "Verification" leaves beamSectionImage untouched, including its
            // Stretch setting.
            if (type == "Verification")
            {
                // The Tag must hold a BeamSection here; any other object makes the cast throw
                // before any image is set.
                beamSectionType = ((BeamSection)((FrameworkElement)treeViewItem).Tag).Type;
                // IBeam, L, C, H and None all map to BeamW.png, while RBeam, Bar, Tube and Plate
                // have their own pictures. A section type not listed keeps the previous Source but
                // still gets the Stretch change below.
                switch (beamSectionType)
                {
                    case BeamSectionType.IBeam:
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/BeamW.png");
                        break;
                    case BeamSectionType.RBeam:
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/RBeam.png");
                        break;
                    case BeamSectionType.Bar:
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/Bar.png");
                        break;
                    case BeamSectionType.Tube:
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/Tube.png");
                        break;
                    case BeamSectionType.Plate:
                        // The file name for the plate picture ends in an underscore, "Plate_.png",
                        // and must match the resource exactly for the image to load.
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/Plate_.png");
                        break;
                    case BeamSectionType.L:
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/BeamW.png");
                        break;
                    case BeamSectionType.C:
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/BeamW.png");
                        break;
                    case BeamSectionType.H:
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/BeamW.png");
                        break;
                    case BeamSectionType.None:
                        beamSectionImage.Source = WPFUtils.CreateBitmapImage("MetaPipingArts/Specification/BeamW.png");
                        break;
                }
                // Stretch.None draws the bitmap at its natural size with no scaling, so the
                // picture does not grow or shrink with the Image element. It is applied after the
                // switch for every section type.
                beamSectionImage.Stretch = Stretch.None;
            }
        }

        #endregion
    }
}
