/*
 * Models the four foundation piles of a solitaire game, where each pile holds one suit in rising
 * order starting from an ace. Constructors pass each supplied pile through CheckCardPile, which
 * also counts the pile's starting suit in suitsUsed. AddCardPile and RemoveCardAt keep that count
 * in step when an ace enters or leaves a pile. IsTopCardFromPileValid reads the count, so an ace
 * opens an empty pile only while its suit's count is zero. Both fields are serialized by Json.NET
 * under fixed property names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Renvarix.Solitaire.Model {
  public class Foundation : MultiPileCardContainerModel {
    [JsonProperty(PropertyName = "foundationPiles")]
    private List<Card>[] foundation = new List<Card>[4];
    /// <summary>
    /// Per suit, counts how many piles start with that suit; all four suits begin at zero.
    /// </summary>
    [JsonProperty(PropertyName = "suitsDictionary")]
    private Dictionary<Card.Suits, int> suitsUsed = new Dictionary<Card.Suits, int>() {
        { Card.Suits.Clubs, 0 }, { Card.Suits.Diamonds, 0 }, { Card.Suits.Hearts, 0 }, { Card.Suits.Spades, 0 }
        };

    public Foundation()
      : this(new List<Card>(), new List<Card>(), new List<Card>(), new List<Card>()) { }

    public Foundation(List<Card> firstPile) : this(firstPile, new List<Card>(), new List<Card>(), new List<Card>()) { }

    public Foundation(List<Card> firstPile, List<Card> secondPile) : this(firstPile, secondPile, new List<Card>(), new List<Card>()) { }

    public Foundation(List<Card> firstPile, List<Card> secondPile, List<Card> thirdPile) : this(firstPile, secondPile, thirdPile, new List<Card>()) { }

    /// <summary>
    /// Piles are checked in order, so a repeated suit fails on the later pile: two clubs piles
    /// raise the clubs count to 1 and then 2, and the second fails the test that the count equals
    /// 1.
    /// </summary>
    public Foundation(List<Card> firstPile, List<Card> secondPile, List<Card> thirdPile, List<Card> fourthPile) {
      // The foundation is exclusive for the same suit cards from ace to King.
      foundation[0] = CheckCardPile(firstPile);
      foundation[1] = CheckCardPile(secondPile);
      foundation[2] = CheckCardPile(thirdPile);
      foundation[3] = CheckCardPile(fourthPile);
    }

    /// <summary>
    /// Number of piles, which is 4, not the number of cards.
    /// </summary>
    public int Length {
      get { return foundation.Length; }
    }

    public int Count {
      get {
        int count = 0;
        foreach (List<Card> cardPile in foundation) {
          count += cardPile.Count;
        }
        return count;
      }
    }

    public override bool IsTopCardFromPileValid(List<Card> cardPile, List<Card> targetPile) {
      // Only a single card may move here, and never one that is already in the target pile.
      if (targetPile.Contains(cardPile[0]) || cardPile.Count > 1) {
        return false;
      }

      // A non-empty pile needs the same suit and exactly one higher, e.g. 5 of hearts onto 4 of
      // hearts.
      if (targetPile.Count > 0) {
        Card topCardFromDestinationPile = targetPile[targetPile.Count - 1];
        if (topCardFromDestinationPile.Value == (cardPile[0].Value - 1) &&
            topCardFromDestinationPile.Suit == cardPile[0].Suit) {
          return true;
        }
      }
      else if (cardPile[0].Value == 1 && suitsUsed[cardPile[0].Suit] == 0) {
        // An empty pile takes only an ace whose suit has not yet opened any pile.
        return true;
      }

      return false;
    }

    public override void AddCardPile(List<Card> cardPile, CardModelParam.Containers container, int destinationIndex) {
      // The container picks the pile, and destinationIndex is the insert position inside that
      // pile.
      List<Card> destinationPile = foundation[CardModelParam.GetFoundationPileIndex(container)];
      destinationPile.InsertRange(destinationIndex, cardPile);

      // Marks a new kind of suit for recognition.
      if (cardPile[0].Value == 1) {
        suitsUsed[cardPile[0].Suit]++;
      }
    }

    public override Card GetCard(int pileIndex, int cardIndex) {
      return foundation[pileIndex][cardIndex];
    }

    public List<Card> GetPile(int pileIndex) {
      return foundation[pileIndex];
    }

    public override void RemoveCardAt(int pileIndex, int cardIndex) {
      List<Card> pile = foundation[pileIndex];

      // Removing an ace lowers its suit's count, so that suit can again open an empty pile.
      if (pile[cardIndex].Value == 1) {
        suitsUsed[pile[cardIndex].Suit] --;
      }

      pile.RemoveAt(cardIndex);
    }

    public override string ToString() {
      StringBuilder sb = new StringBuilder();
      sb.Append("[Foundation: ");
      for (int i = 0; i < foundation.Length; i++) {
        sb.Append("\n[Pile" + i + ": ");
        foreach (Card c in foundation[i]) {
          sb.Append("\n" + c.ToString());
        }
        sb.Append("]");
      }
      sb.Append("]\n\n");

      return sb.ToString();
    }

    /// <summary>
    /// Empty piles come back unchanged and are never counted. Other piles count their first card's
    /// suit before the checks run.
    /// </summary>
    protected override List<Card> CheckCardPile(List<Card> cardPile) {
      if (cardPile == null) {
        throw new Renvarix.Solitaire.Exceptions.InvalidCardPileException();
      }

      if (cardPile.Count == 0) {
        return cardPile;
      }

      MarkSuits(cardPile);

      List<Card> checkList = new List<Card>();
      Card previousCard = null;
      foreach (Card c in cardPile) {
        // Contains relies on Card equality to find repeated cards.
        if (checkList.Contains(c)) {
          throw new Renvarix.Solitaire.Exceptions.InvalidCardPileException("Card pile has repeated cards, " + c + ".");
        }

        checkList.Add(c);
        if (previousCard == null) {
          // The count must be exactly 1, meaning only this pile, which MarkSuits has just counted.
          if (c.Value != 1 || c.Flipped == true || suitsUsed[c.Suit] != 1) {
            throw new Renvarix.Solitaire.Exceptions.InvalidCardPileException("Card " + c + " is invalid. Suits used were: " + suitsUsed);
          }
        }
        else if (previousCard.Flipped == true || !c.Suit.Equals(previousCard.Suit) || c.Value != (previousCard.Value + 1)) {
          throw new Renvarix.Solitaire.Exceptions.InvalidCardPileException("Card " + c + " is invalid. Suits used were: " + suitsUsed);
        }

        previousCard = c;
      }

      return cardPile;
    }

    private void MarkSuits(List<Card> cardPile) {
      if (cardPile.Count > 0) {
        suitsUsed[cardPile[0].Suit] ++;
      }
    }
  }
}
