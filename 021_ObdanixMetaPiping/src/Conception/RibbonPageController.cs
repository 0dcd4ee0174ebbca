/*
 * Tracks the selected ribbon button and the page paired with it, highlights the button, and
 * forwards page lifecycle calls. SelectButton finalizes the previous page, clears the old
 * highlight, and stores the new button and page. It then colours the button and, for a menu item,
 * its parent menu button. On a real click with an enum tag, each plugin supporting the ribbon
 * button observer interface gets the tag's integer value. UnselectButton sends -1 instead and
 * hides the frame.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Obdanix.SDK;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using HelpTopic = Obdanix.SDK.HelpTopic;
using RibbonButtonObserver = Obdanix.SDK.IObdanixRibbonButtonObserver;
using Enum = System.Enum;

namespace Obdanix.MetaPiping.Conception
{
    public class RibbonPageController
    {
        /// <summary>
        /// Set through SetApplication. SelectButton with a non-null button and UnselectButton with
        /// a selected button both use it, so it must be set first.
        /// </summary>
        private IObdanixApplication m_Application;

        private Control m_SelectedButton;

        /// <summary>
        /// UnselectButton does not clear this, so later finalize and selection-change calls still
        /// reach the last page.
        /// </summary>
        private IObdanixLeftPage m_CurrentPage;

        private Frame m_Frame;

        public RibbonPageController(Frame aFrame)
        {
            m_Frame = aFrame;
        }

        public void SetApplication(IObdanixApplication aApplication)
        {
            m_Application = aApplication;
        }

        /// <summary>
        /// Always returns true. aRealClick separates a click, which notifies observers, from a
        /// programmatic selection, which only recolours and sets the help topic.
        /// </summary>
        public bool SelectButton(Control aButton, IObdanixLeftPage aPage, bool aRealClick = false)
        {
            Enum lCustomTag;
            int lButtonTag = 0;

            // The outgoing page is finalized before the fields are replaced, even when the same
            // button is selected again.
            FinalizeCurrentPage();

            if (m_SelectedButton != null)
            {
                // Revert the color of the previously selected button
                m_SelectedButton.Background = Brushes.Transparent;
                if (m_SelectedButton is RibbonMenuItem)
                {
                    ((RibbonMenuButton)m_SelectedButton.Parent).Background = Brushes.Transparent;
                }
            }

            m_SelectedButton = aButton;
            m_CurrentPage = aPage;

            // A null button clears the selection without notifying observers or hiding the frame.
            // The given page is still stored.
            if (m_SelectedButton == null)
            {
                return true;
            }

            // Notify help system of this button
            m_Application.SetHelpTopic((HelpTopic)m_SelectedButton.Tag);

            // The same highlight goes on a menu item's parent menu button, so the enclosing menu
            // shows as selected.
            m_SelectedButton.Background = new SolidColorBrush(Color.FromArgb(0x96, 0xde, 0xa8, 0x30));
            if (m_SelectedButton is RibbonMenuItem)
            {
                ((RibbonMenuButton)m_SelectedButton.Parent).Background =
                    new SolidColorBrush(Color.FromArgb(0x96, 0xde, 0xa8, 0x30));
            }

            if (aRealClick && m_SelectedButton.Tag != null)
            {
                // Get button tag
                lCustomTag = m_SelectedButton.Tag as Enum;
                // Only an enum tag is forwarded, as its integer value. For example, a member with
                // value 5 sends 5 to each observer.
                if (lCustomTag != null)
                {
                    lButtonTag = Convert.ToInt32(lCustomTag);
                    IEnumerable<RibbonButtonObserver> lButtonObserversList =
                        (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<RibbonButtonObserver>().Cast<RibbonButtonObserver>();
                    foreach (var item in lButtonObserversList)
                    {
                        item.RibbonButtonPressed(lButtonTag);
                    }
                }
            }
            return true;
        }

        public void UnselectButton()
        {
            if (m_SelectedButton != null)
            {
                // Revert the color of the previously selected button
                m_SelectedButton.Background = Brushes.Transparent;
                if (m_SelectedButton is RibbonMenuItem)
                {
                    ((RibbonMenuButton)m_SelectedButton.Parent).Background = Brushes.Transparent;
                }
                // Observers are told only when a button was selected, since this sits inside the
                // null check.
                IEnumerable<RibbonButtonObserver> lButtonObserversList =
                    (m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<RibbonButtonObserver>().Cast<RibbonButtonObserver>();
                foreach (var item in lButtonObserversList)
                {
                    // notify -1 (no button selected)
                    item.RibbonButtonPressed(-1);
                }
            }
            m_SelectedButton = null;
            // Because the page reference is kept, a second UnselectButton finalizes the same page
            // again.
            FinalizeCurrentPage();
            m_Frame.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// SelectButton never initializes the new page, so this must be called to do so.
        /// </summary>
        public void InitializeCurrentPage()
        {
            if (m_CurrentPage != null)
            {
                m_CurrentPage.InitializePage();
            }
        }

        public void FinalizeCurrentPage()
        {
            if (m_CurrentPage != null)
            {
                m_CurrentPage.FinalizePage();
            }
        }

        public void SelectionChanged()
        {
            if (m_CurrentPage != null)
            {
                m_CurrentPage.SelectionChanged();
            }
        }
    }
}
