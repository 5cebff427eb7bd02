/*
 * Builds a catalogue of STK600 routing and socket card pairs from XML files, and answers which
 * pairs support a device and what a card ID is called. The constructor parses each file whose root
 * is STK600 into CardCombo objects, dropping pairs that CompareTo reports as equal. Device queries
 * match a target name exactly or followed by a space and comment. The name lookups search the raw
 * ROUTING XML kept from the last STK600 file. The card and list lookups use the parsed combos and
 * return placeholders for IDs they do not know.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    internal class CardStack
    {
        /// <summary>
        /// Unique combos gathered across all loaded files, in first-seen order.
        /// </summary>
        readonly List<CardCombo> RoutingCardCombos = new List<CardCombo>();
        /// <summary>
        /// ROUTING element of the last STK600 file loaded. RountingCardName and SocketCardName read
        /// it directly, so they see only that file and need at least one STK600 file to have been
        /// loaded.
        /// </summary>
        XElement m_routing = null;

        public CardStack(List<String> filenamesList)
        {
            foreach (String filename in filenamesList)
            {
                // Each file is loaded in full, but those whose root element is not STK600 add
                // nothing.
                XElement cardStack = XElement.Load(filename);
                if (cardStack.Name == "STK600")
                {
                    m_routing = cardStack.Element("ROUTING");
                    ParseCardCombos(m_routing);
                }
            }

        }

        private void ParseCardCombos(XElement rountingElement)
        {
            IEnumerable<XElement> cardsElements = rountingElement.Elements("CARD");
            foreach (XElement card in cardsElements)
            {
                Card rc = new Card();
                Byte idTemp;
                // IDs are written in hex, so "0x1A" becomes "1A" after stripping the prefix and
                // parses to 26. If parsing fails, Id is not assigned here.
                if (Byte.TryParse(card.Element("RC_ID").Value.Replace("0x", ""), NumberStyles.HexNumber, null, out idTemp))
                {
                    rc.Id = idTemp;
                }
                rc.Name = card.Element("RC_NAME").Value;
                XElement visibleElement = card.Element("RC_VISIBLE");
                // Visible is set only when the element exists and its text is exactly YES; any
                // other case leaves it as the Card default.
                if (null != visibleElement && visibleElement.Value == "YES")
                {
                    rc.Visible = true;
                }
                Card sc = new Card();
                if (Byte.TryParse(card.Element("SC_ID").Value.Replace("0x", ""), NumberStyles.HexNumber, null, out idTemp))
                {
                    sc.Id = idTemp;
                }
                sc.Name = card.Element("SC_NAME").Value;
                visibleElement = card.Element("SC_VISIBLE");
                if (null != visibleElement && visibleElement.Value == "YES")
                {
                    sc.Visible = true;
                }
                double vtgMax;
                // Parsing uses the invariant culture. A failed parse leaves VtgMax at 0.
                double.TryParse(card.Element("VTG_MAX").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out vtgMax);
                CardCombo cardCombo = new CardCombo
                {
                    RC = rc,
                    SC = sc,
                    VtgMax = vtgMax

                };

                // Each target becomes its NAME, followed by a space and its COMMENT when the
                // comment is not empty; for example, NAME "A" with COMMENT "B" gives "A B".
                var targets = from target in card.Elements("TARGET")
                              select target.Element("NAME").Value + (target.Element("COMMENT").Value.Length == 0 ? string.Empty : " " + target.Element("COMMENT").Value);
                cardCombo.Targets.AddRange(targets);

                // When two combos compare equal, only the first one seen is kept.
                if (!HasCard(cardCombo))
                {
                    RoutingCardCombos.Add(cardCombo);
                }

            }
        }

        private bool HasCard(CardCombo card)
        {
            return RoutingCardCombos.Any(combo => combo.CompareTo(card) == 0);
        }

        public bool IsDeviceSupportedByCombo(Byte rc, Byte sc, string device)
        {
            // A combo matches when both IDs match and a target equals the device name or starts
            // with it plus a space. The space requirement stops "X1" from matching a target "X12".
            var result = from n in RoutingCardCombos
                         where n.RC.Id == rc && n.SC.Id == sc
                         where n.Targets.FirstOrDefault(x => x == device || x.StartsWith(device + " ", StringComparison.Ordinal)) != null
                         select n;
            if (result.Count() <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public string RountingCardName(Byte id)
        {
            // The raw element text is compared as a string, so ID 10 is searched as "0x0A" and
            // matches only if the XML writes it in that exact two-digit uppercase form. The first
            // match wins, and the placeholder name is used when there is none.
            String IDSTR = "0x" + id.ToString("X2");
            var result = from CARD in m_routing.Elements("CARD")
                         where (String)CARD.Element("RC_ID") == IDSTR
                         select CARD.Element("RC_NAME").Value;
            if (result.Count() > 0)
            {
                return result.First().ToString();
            }
            else
            {
                return "<unknown card>";
            }
        }

        public string SocketCardName(Byte id)
        {
            // Same lookup as RountingCardName but over the SC_ID and SC_NAME elements.
            String IDSTR = "0x" + id.ToString("X2");
            var result = from CARD in m_routing.Elements("CARD")
                         where (String)CARD.Element("SC_ID") == IDSTR
                         select CARD.Element("SC_NAME").Value;

            if (result.Count() > 0)
            {
                return result.First().ToString();
            }
            else
            {
                return "<unknown card>";
            }

        }

        /// <summary>
        /// Returns the routing card of the first combo with this ID. If there is none, it returns a
        /// new placeholder, so ID 10 gives "Unknown card (ID=0x0A)".
        /// </summary>
        public Card RoutingCard(Byte id)
        {
            var es = from c in RoutingCardCombos
                     where c.RC.Id == id
                     select c.RC;

            if (0 == es.Count())
            {
                return new Card() { Id = id, Name = String.Format("Unknown card (ID=0x{0:X2})", id) };
            }

            return es.FirstOrDefault();
        }

        /// <summary>
        /// Same as RoutingCard but matches the socket card of each combo.
        /// </summary>
        public Card SocketCard(Byte id)
        {
            var es = from c in RoutingCardCombos
                     where c.SC.Id == id
                     select c.SC;

            if (0 == es.Count())
            {
                return new Card() { Id = id, Name = String.Format("Unknown card (ID=0x{0:X2})", id) };
            }

            return es.FirstOrDefault();
        }

        public List<CardCombo> SupportingCards(string device)
        {
            // A target matches its bare device name, with or without a comment suffix.
            return RoutingCardCombos.FindAll(n => n.Targets.Any(x => x == device || x.StartsWith(device + " ", StringComparison.Ordinal)));
        }

        public List<Card> GetRoutingCards()
        {
            // Cards with empty names are dropped and the rest sorted by name, then reduced to one
            // per ID. Distinct keeps the first in sorted order, so of two names sharing one ID the
            // alphabetically first survives. A "<No card>" entry with ID 0xFF is then put at the
            // head of the list.
            List<Card> rtnList = RoutingCardCombos.Where(combo => combo.RC.Name != string.Empty)
                                                    .OrderBy(combo => combo.RC.Name)
                                                    .Select(combo => new Card() { Id = combo.RC.Id, Name = combo.RC.Name })
                                                    .Distinct(new CardComparer()).ToList();
            rtnList.Insert(0, new Card() { Id = 0xFF, Name = "<No card>" });
            return rtnList;
        }

        public List<Card> GetSocketCards()
        {
            List<Card> rtnList = RoutingCardCombos.Where(combo => combo.SC.Name != string.Empty)
                                                    .OrderBy(combo => combo.SC.Name)
                                                    .Select(combo => new Card() { Id = combo.SC.Id, Name = combo.SC.Name })
                                                    .Distinct(new CardComparer()).ToList();
            rtnList.Insert(0, new Card() { Id = 0xFF, Name = "<No card>" });
            return rtnList;
        }
        /// <summary>
        /// The int arguments are compared with the byte IDs, and Find returns null when no combo
        /// has that pair.
        /// </summary>
        public CardCombo GetCardCombo(int rc, int sc)
        {
            return RoutingCardCombos.Find(n => n.RC.Id == rc && n.SC.Id == sc);
        }
    }

    /// <summary>
    /// Cards are equal when their IDs are equal and names are ignored, which lets the card lists
    /// collapse one ID listed under several names.
    /// </summary>
    class CardComparer : IEqualityComparer<Card>
    {
        #region IEqualityComparer<Card> Members

        public bool Equals(Card x, Card y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(Card obj)
        {
            return obj.Id.GetHashCode();
        }

        #endregion
    }
}
