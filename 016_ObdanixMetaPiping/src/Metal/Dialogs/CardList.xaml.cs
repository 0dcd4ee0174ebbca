/*
 * Shows the library's cards in a list and writes the chosen card's name back into the card object
 * the caller passed in. The constructor copies each library entry into a flat row type and binds
 * those rows to the list view. The OK handler reads the selected row, stores its name, and closes
 * the dialog with a true result.
 */
using Alternet.Syntax;
using System;
using System.Collections.Generic;
using System.Windows;
using Obdanix.MetaPiping.Pages;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Core;
using Obdanix.Helper;

namespace Obdanix.MetaPiping.Metal.Dialogs
{
    public partial class CardList : Window
    {
        private readonly List<Card> m_Cards = new List<Card>();

        public List<Card> Cards { get { return m_Cards; } }

        private FreCard m_Card;

        /// <summary>
        /// Lists the cards of the library; the chosen name is written into aCard.
        /// </summary>
        public CardList(FreCard aCard)
        {
            InitializeComponent();
            m_Card = aCard;
            // With no card dictionary in the library, the list stays empty and the dialog still
            // opens.
            if (PSLibrary.PSCards != null)
                foreach (KeyValuePair<string, PSCard> item in PSLibrary.PSCards)
                    m_Cards.Add(new Card { Name = item.Key, Type = item.Value.Type, Description = item.Value.Description });
            lvCards.ItemsSource = m_Cards;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Card card;
            
            card = lvCards.SelectedItem as Card;
            
            // With no row selected, the name is set to an empty string rather than left as it was.
            m_Card.Name = card != null ? card.Name : "";

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Row type for the list view, filled once in the constructor from the dictionary key, the
        /// card type and the description.
        /// </summary>
        public class Card
        {
            public string Name { get; set; }

            public CardType Type { get; set; }

            public string Description { get; set; }
        }
    }
}
