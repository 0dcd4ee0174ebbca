using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecDatabaseWindow
    {
        // Two flags the tree handlers ask for; no file holds them (hidden-flag stand-ins: false).
        private bool ListMapper()
        {
            return false;
        }

        private bool InvokeMapper()
        {
            return false;
        }

        /// <summary>
        /// State of the beam-section pick (WriteEvent): the chosen section, matched by name
        /// against the study's sections.
        /// </summary>
        private sealed class SectionPickState
        {
            public BeamSection section;

            public bool IsSameSection(BeamSection aSection)
            {
                return aSection.Name == section.Name;
            }
        }

        /// <summary>
        /// State of one text box of the piping tree: the box, the window and the pipe of its row.
        /// CreateMassAdorner builds the total-mass adorner, a button that opens the pipe-mass window.
        /// </summary>
        private sealed class TextBoxState
        {
            public TextBox text;
            public SpecDatabaseWindow window;
            public SpecificationPipe spipe;

            public Adorner CreateMassAdorner()
            {
                Button button = new Button();
                button.Content = "...";
                button.Tag = spipe;
                button.Click += window.PipeMassButton_Click;
                return new ButtonAdorner(text, button);
            }
        }

        /// <summary>
        /// Shows one button at the right end of the adorned element.
        /// </summary>
        private sealed class ButtonAdorner : Adorner
        {
            private readonly Button m_Button;

            public ButtonAdorner(UIElement aElement, Button aButton) : base(aElement)
            {
                m_Button = aButton;
                AddVisualChild(m_Button);
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            protected override Visual GetVisualChild(int index)
            {
                return m_Button;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                double width = Math.Min(20, finalSize.Width);
                m_Button.Arrange(new System.Windows.Rect(finalSize.Width - width, 0, width, finalSize.Height));
                return finalSize;
            }
        }
    }
}
