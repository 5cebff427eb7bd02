/*
 * Card and CardCombo hold the values that describe a card pairing: an id, a name and a visibility
 * flag per card, plus a voltage limit and a list of target names per combination. Both types
 * implement CompareTo only as an equality test, returning 0 on a full match and -1 otherwise.
 * CardCombo checks its two Card members through Card.CompareTo.
 */
using System;
using System.Collections.Generic;

using Teltarex.VsIde.AvrStudio.Programming.DataModel;
using Teltarex.VsIde.AvrStudio.Services.TargetService;
using Teltarex.VsIde.AvrStudio.Services.TargetService.DebugTool;

namespace Teltarex.VsIde.AvrStudio.Debugging.Programming
{
    class Card : IComparable
    {
        public byte Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public bool Visible
        {
            get;
            set;
        }

        #region Output Methods
        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region Operators

        /// <summary>
        /// Returns 0 only when obj is a Card whose Id, Name and Visible all match; anything else,
        /// including null or another type, gives -1. It never returns a positive value, so it
        /// cannot give a sort order.
        /// </summary>
        public int CompareTo(object obj)
        {
            Card c = obj as Card;
            if (c != null)
            {
                if (Id.Equals(c.Id)
                    && Name.Equals(c.Name)
                    && Visible == c.Visible)
                {
                    return 0;
                }
            }

            return -1;
        }
        #endregion
    }

    class CardCombo : IComparable
    {
        public Card RC
        {
            get;
            set;
        }

        public Card SC
        {
            get;
            set;
        }

        /// <summary>
        /// The list reference is readonly but its contents can still be changed; CompareTo does not
        /// look at it.
        /// </summary>
        public readonly List<string> Targets = new List<string>();

        public double VtgMax
        {
            get;
            set;
        }

        #region Operators
        /// <summary>
        /// Equal only when both Card members compare equal and VtgMax matches exactly; Targets is
        /// not compared.
        /// </summary>
        public int CompareTo(Object obj)
        {
            CardCombo cc = obj as CardCombo;
            if (cc != null)
            {
                if (this.RC.CompareTo(cc.RC) == 0
                    && this.SC.CompareTo(cc.SC) == 0
                    && this.VtgMax.Equals(cc.VtgMax))
                {
                    return 0;
                }
            }

            return -1;
        }
        #endregion
        }
}
