/*
 * Lists model errors in a grid and moves the editor's line highlight and caret to whichever error
 * the user selects. The constructor turns each error into a row holding a line and a column
 * counted from 1, plus a text made of the name and the description. The selection handler shifts
 * the line and column back to count from 0 before it drives the editor page that was passed in.
 */
using Alternet.Syntax;
using System.Windows;
using System.Windows.Media;
using Obdanix.MetaPiping.Pages;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Metal.Dialogs
{
    public partial class CardWarnings : Window
    {
            private ObservableCollection<CWarning> m_Warnings;

            private MetalEditorPage m_EditorPage;

            /// <summary>
            /// Lists the model's errors; positions are counted from 0 in the model, from 1 here.
            /// </summary>
            public CardWarnings(MetalEditorPage aEditorPage, List<FreError> aErrors)
            {
                InitializeComponent();
                m_EditorPage = aEditorPage;
                m_Warnings = new ObservableCollection<CWarning>();
                foreach (FreError error in aErrors)
                    m_Warnings.Add(new CWarning { Severity = error.Type.ToString(), Line = error.Position.Y + 1, Column = error.Position.X + 1, Description = error.Name + " " + error.Description });
                dataGrid.ItemsSource = m_Warnings;
            }

            private void dataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            {
                CWarning warning;
                
                warning = (CWarning)dataGrid.SelectedItem;

                // Clearing first means that removing the selection, or choosing an error without a
                // line, leaves no old highlight behind.
                m_EditorPage.ClearHighlight();
                
                if (warning != null && warning.Line != 0) 
                {
                    m_EditorPage.SetHighlight(warning.Line - 1);

                        // The editor position takes X as the column and Y as the line, both
                        // counted from 0.
                        m_EditorPage.Editor.Position = new System.Drawing.Point(

                            warning.Column - 1, warning.Line - 1); 
                }
            }

            protected class CWarning
            {
                public string Severity { get; set; }

                public int Line { get; set; }

                public int Column { get; set; }

                public string Description { get; set; }
            }
    }
}
