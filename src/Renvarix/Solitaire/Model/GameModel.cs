/*
 * Holds the whole state of a solitaire deal: the table, foundation, waste and deck piles, plus
 * score, time, movement count and undo history. It also finds, applies and ranks card moves on
 * that state. Every move is a CardModelParam. TryAndMove and the Find* methods build moves without
 * touching the piles, MoveCard applies a move (or its undo counterpart), and Evaluate scores it,
 * sometimes by playing the move and undoing it again. Newtonsoft.Json saves and restores the
 * fields tagged JsonProperty; the animation callback is not among them, so it must be set again
 * through MovementAnimation after loading. Movements only count once Deal has set dealOver, and
 * CheckNumberOfCards runs after construction and after every move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Renvarix.Solitaire.Exceptions;

namespace Renvarix.Solitaire.Model {
	public class GameModel {

		// Fields
		[JsonProperty(PropertyName = "undoStack")]
		private List<GameModel.UndoObject> undoStack = new List<GameModel.UndoObject>();
		/// <summary>
		/// Stored and exposed through its property only; nothing in this class reads it.
		/// </summary>
		[JsonProperty(PropertyName = "playerCanceledAutoComplete")]
		private bool playerCanceledAutoComplete;
		[JsonProperty(PropertyName = "score")]
		private int score;
		/// <summary>
		/// Elapsed play time, kept as given; this class never advances it.
		/// </summary>
		[JsonProperty(PropertyName = "time")]
		private TimeSpan time;
		/// <summary>
		/// Raised in MoveCard only after Deal has finished and only for moves applied with animate
		/// set.
		/// </summary>
		[JsonProperty(PropertyName = "numberOfMovements")]
		private int numberOfMovements;
		/// <summary>
		/// Seed handed to Deck for the shuffle, kept so the same deal can be rebuilt; it is zero in
		/// models built from existing piles.
		/// </summary>
		[JsonProperty(PropertyName = "shuffleSeed")]
		private int shuffleSeed;
		[JsonProperty(PropertyName = "foundation")]
		private Foundation foundation;
		[JsonProperty(PropertyName = "table")]
		private Table table;
		[JsonProperty(PropertyName = "wastePile")]
		private WastePile wastePile;
		[JsonProperty(PropertyName = "deck")]
		private Deck deck;
		/// <summary>
		/// Has no JsonProperty, so it is not saved; a loaded model has no callback until
		/// MovementAnimation is assigned.
		/// </summary>
		private GameModel.AnimateModelEvent _movementAnimation;
		/// <summary>
		/// Set once, at the end of Deal; until then MoveCard counts no movements.
		/// </summary>
		[JsonProperty(PropertyName = "dealOver")]
		private bool dealOver;
		/// <summary>
		/// Raised by RestartDeck on each forward reset; CanRestartDeck compares it against three in
		/// Vegas draw-three.
		/// </summary>
		[JsonProperty(PropertyName = "deckResetCount")]
		private int deckResetCount;
		/// <summary>
		/// MagicWand sets this before doing anything else, so it stays set even when that call
		/// throws.
		/// </summary>
		[JsonProperty(PropertyName = "magicWandUsed")]
		private bool magicWandUsed;
		[JsonProperty(PropertyName = "undoUsed")]
		private bool undoUsed;

		// Constructors
		public GameModel(Foundation foundation, 
						Table table, 
						WastePile wastePile, 
						Deck deck, 
						int score = 0, 
						TimeSpan time = default(TimeSpan), 
						int numberOfMovements = 0, 
						bool dealOver = false, 
						int timesTurned = 0, 
						int deckResetCount = 0, 
						bool magicWandUsed = false, 
						bool undoUsed = false, 
						bool playerCanceledAutoComplete = false)
		{
			// Wraps piles that already exist, such as restored ones; the card total is checked at
			// the end, so more than 52 cards across the four piles throws
			// InvalidNumberOfCardsException.
			this.foundation = foundation;
			this.table = table;
			this.wastePile = wastePile;
			this.deck = deck;
			// No shuffle happens on this path, so the seed is recorded as zero; assign ShuffleSeed
			// afterwards if the deal's seed is known.
			this.shuffleSeed = 0;
			this.score = score;
			this.time = time;
			this.numberOfMovements = numberOfMovements;
			this.dealOver = dealOver;
			this.deckResetCount = deckResetCount;
			this.magicWandUsed = magicWandUsed;
			this.undoUsed = undoUsed;
			this.playerCanceledAutoComplete = playerCanceledAutoComplete;
			this.CheckNumberOfCards();
		}

		/// <summary>
		/// Starts a fresh game with empty foundation, table and waste piles and a full deck
		/// shuffled by the seed; no card reaches the table until Deal runs.
		/// </summary>
		public GameModel(int shuffleSeed) {
			this.foundation = new Foundation();
			this.table = new Table();
			this.wastePile = new WastePile();
			// Zero means "choose a seed". Next excludes its upper bound, so the drawn seed lies in
			// 10000..99998: always five digits and never zero.
			if (shuffleSeed == 0) {
				this.shuffleSeed = new System.Random().Next(10000, 99999);
			} else {
				this.shuffleSeed = shuffleSeed;
			}
			this.deck = new Deck(true, this.shuffleSeed);
			this.score = 0;
			this.time = default(TimeSpan);
			this.numberOfMovements = 0;
			this.dealOver = false;
			this.deckResetCount = 0;
			this.magicWandUsed = false;
			this.undoUsed = false;
			this.playerCanceledAutoComplete = false;
			this.CheckNumberOfCards();
		}

		/// <summary>
		/// Used by Newtonsoft.Json, which then fills the JsonProperty fields from the saved data;
		/// no card-count check runs on this path.
		/// </summary>
		[JsonConstructor]
		private GameModel() {
		}

		// Properties
		[JsonIgnore]
		public bool PlayerCanceledAutoComplete {
			get {
				return this.playerCanceledAutoComplete;
			}
			set {
				this.playerCanceledAutoComplete = value;
			}
		}
		[JsonIgnore]
		public int Score {
			get {
				return this.score;
			}
			// A negative score is clamped to zero except in Vegas mode, which keeps the deficit.
			// Setting -5, for example, stores 0 in standard scoring and -5 in Vegas.
			set {
				if (value < 0 && !Game.GetInstance().IsVegas())
				{
					this.score = 0;
				}
				else
				{
					this.score = value;
				}

			}
		}
		[JsonIgnore]
		public TimeSpan Time {
			get {
				return this.time;
			}
			set {
				this.time = value;
			}
		}
		[JsonIgnore]
		public int NumberOfMovements {
			// Read-only from outside; only MoveCard raises it.
			get {
				return this.numberOfMovements;
			}
		}
		[JsonIgnore]
		public int ShuffleSeed {
			get {
				return this.shuffleSeed;
			}
			set {
				this.shuffleSeed = value;
			}
		}
		[JsonIgnore]
		public Foundation Foundation {
			get {
				return this.foundation;
			}
		}
		[JsonIgnore]
		public Table Table {
			get {
				return this.table;
			}
		}
		[JsonIgnore]
		public WastePile WastePile {
			get {
				return this.wastePile;
			}
		}
		[JsonIgnore]
		public Deck Deck {
			get {
				return this.deck;
			}
		}
		[JsonIgnore]
		public List<GameModel.UndoObject> UndoStack {
			// Returns the list itself, so callers see each entry as AddUndoActionToStack appends
			// it, newest last.
			get {
				return this.undoStack;
			}
		}
		/// <summary>
		/// Write-only. The callback receives the CardModelParam actually applied, which for undo
		/// moves is the one MoveCard builds from the original.
		/// </summary>
		public GameModel.AnimateModelEvent MovementAnimation {
			set {
				this._movementAnimation = value;
			}
		}
		[JsonIgnore]
		public int DeckResetCount {
			get {
				return this.deckResetCount;
			}
		}
		[JsonIgnore]
		public bool MagicWandUsed {
			get {
				return this.magicWandUsed;
			}
			set {
				this.magicWandUsed = value;
			}
		}
		[JsonIgnore]
		public bool UndoUsed {
			get {
				return this.undoUsed;
			}
			set {
				this.undoUsed = value;
			}
		}

		// Methods
		public static bool ScrambledEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2)
		{
			// Counts each item of list1 once, then decrements for each item of list2. The result
			// is true only when list2 holds exactly list1's items in any order. A repeated item in
			// list1 returns false at once. For example, [a, b] against [b, a] gives true, while
			// [a] against [a, a] leaves a count of -1 and gives false.
			Dictionary<T, int> occurrences = new Dictionary<T, int>() ;
			foreach(T value in list1) {
				if (occurrences.ContainsKey(value)) {
					return false;
				}
				occurrences.Add(value, 1);
			}
			foreach(T value in list2)
			{
				if (occurrences.ContainsKey(value)) {
					occurrences[value]--;
				} else {
					return false;
				}
			}
			foreach (int count in occurrences.Values) {
				if (count != 0) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Detaches the callback, so later moves, animated ones included, notify nobody.
		/// </summary>
		public void ClearAnimationEvents()
		{
			this._movementAnimation = null;
		}
		/// <summary>
		/// Checks whether the player's drop of a card from source onto destination is legal and
		/// returns the move to play, or null; the model is not changed. Sources are tested in the
		/// order deck, foundation, table, waste. A deck card may only go to the waste, a foundation
		/// card only to a table pile, and table and waste cards to a table or foundation pile.
		/// </summary>
		public CardModelParam TryAndMove(Card card, CardModelParam.Containers source, CardModelParam.Containers destination)
		{
			// A null card is rejected up front, because every movability test below dereferences
			// it.
			if (card == null) {
				throw new NullReferenceException();
			} else {
				CardModelParam current = null;
				List<CardModelParam> moves = new List<CardModelParam>();
				if (this.IsCardMovableFromDeck(card, source)) {
					if (destination.Equals(CardModelParam.Containers.WastePile)) {
						// Always a single card here, even in draw-three, because turnThree is
						// passed as false; the list holds at most one move.
						moves = this.FindValidMoveFromDeckToWastePile(card, false);
						if (moves.Count > 0) {
							current = moves[0];
						}
					} else {
						return null;
					}
				} else {
					if (this.IsCardMovableFromFoundation(card, source)) {
						if (CardModelParam.IsTable(destination)) {
							current = this.FindValidMoveFromFoundationToTablePile(card, source, destination);
						} else {
							return null;
						}
					} else {
						if (this.IsCardMovableFromTable(card, source, false)) {
							if (CardModelParam.IsTable(destination)) {
								current = this.FindValidMoveFromTableToTablePile(card, source, destination, false);
							} else {
								if (CardModelParam.IsFoundation(destination)) {
									current = this.FindValidMoveFromTableToFoundationPile(card, source, destination, false);
								} else {
									return null;
								}
							}
						} else {
							if (this.IsCardMovableFromWastePile(card, source)) {
								if (CardModelParam.IsTable(destination)) {
									current = this.FindValidMoveFromWastePileToTablePile(card, destination);
								} else {
									if (CardModelParam.IsFoundation(destination)) {
										current = this.FindValidMoveFromWastePileToFoundationPile(card, destination);
									} else {
										return null;
									}
								}
							}
						}
					}
				}
				// Stays null when the card is not movable from the named source at all.
				return current;
			}
		}
		/// <summary>
		/// Returns the candidate with the highest Evaluate score, or null when there is none. Ties
		/// keep the earlier candidate because the comparison is strict.
		/// </summary>
		public CardModelParam FindPossibleMove(Card card, CardModelParam.Containers container, bool magicWand = false, bool minValueIsZero = false) {
			List<CardModelParam> possibleMoves = this.FindAllPossibleMoves(card, container, magicWand, minValueIsZero);
			int maxValue = int.MinValue;
			// With minValueIsZero only moves scoring above zero can win, so a table shuffle that
			// scored -5000 yields null instead of being suggested.
			if (minValueIsZero) {
				maxValue = 0;
			}
			CardModelParam cardModelParam = null;
			int value = 0;
			for (int i = 0; i < possibleMoves.Count; i++) {
				value = this.Evaluate(possibleMoves[i]);
				if (value > maxValue) {
					cardModelParam = possibleMoves[i];
					maxValue = value;
				}
			}
			return cardModelParam;
		}
		/// <summary>
		/// Lists candidate moves for one card from its container without changing the model. Deck
		/// draws follow the draw-three setting. A foundation card lists every table pile that
		/// accepts it.
		/// </summary>
		private List<CardModelParam> FindAllPossibleMoves(Card card, CardModelParam.Containers container, bool magicWand = false, bool minValueIsZero = false) {
			if (card == null) {
				throw new NullReferenceException();
			} else {
				List<CardModelParam> moves = new List<CardModelParam>();
				List<CardModelParam> candidates = new List<CardModelParam>();
				CardModelParam bestMove = null;
				int value = 0;
				int bestValue = int.MinValue;
				if (this.IsCardMovableFromDeck(card, container)) {
					moves.AddRange(this.FindValidMoveFromDeckToWastePile(card, Game.GetInstance().IsDrawThree()));
				} else {
					if (this.IsCardMovableFromFoundation(card, container)) {
						moves.AddRange(this.FindValidMoveFromFoundationToTable(card, container));
					} else {
						if (this.IsCardMovableFromTable(card, container, magicWand)) {
							// Foundation targets for a table card are reduced to the single
							// best-scoring one before they join the list.
							candidates = this.FindValidMoveFromTableToFoundation(card, container, magicWand);
							bestValue = int.MinValue;
							bestMove = null;
							foreach (CardModelParam candidate in candidates) {
								value = this.Evaluate(candidate);
								if (value > bestValue) {
									bestValue = value;
									bestMove = candidate;
								}
							}
							if (bestMove != null) {
								moves.Add(bestMove);
							}
							// A non-King keeps every legal table target. A King (value 13) could
							// match one target per empty pile, so only the best of those is kept.
							if (card.Value != 13) {
								moves.AddRange(this.FindValidMoveFromTableToTable(card, container, magicWand));
							} else {
								candidates = this.FindValidMoveFromTableToTable(card, container, magicWand);
								bestValue = int.MinValue;
								bestMove = null;
								foreach (CardModelParam candidate in candidates) {
									value = this.Evaluate(candidate);
									if (value > bestValue) {
										bestValue = value;
										bestMove = candidate;
									}
								}
								if (bestMove != null) {
									moves.Add(bestMove);
								}
							}
						} else {
							// The waste branch mirrors the table branch: the best foundation
							// target, then every table target, or only the best one for a King.
							if (this.IsCardMovableFromWastePile(card, container)) {
								candidates = this.FindValidMoveFromWastePileToFoundation(card);
								bestValue = int.MinValue;
								bestMove = null;
								foreach (CardModelParam candidate in candidates) {
									value = this.Evaluate(candidate);
									if (value > bestValue) {
										bestValue = value;
										bestMove = candidate;
									}
								}
								if (bestMove != null) {
									moves.Add(bestMove);
								}
								if (card.Value != 13) {
									moves.AddRange(this.FindValidMoveFromWastePileToTable(card));
								} else {
									candidates = this.FindValidMoveFromWastePileToTable(card);
									bestValue = int.MinValue;
									bestMove = null;
									foreach (CardModelParam candidate in candidates) {
										value = this.Evaluate(candidate);
										if (value > bestValue) {
											bestValue = value;
											bestMove = candidate;
										}
									}
									if (bestMove != null) {
										moves.Add(bestMove);
									}
								}
							}
						}
					}
				}
				List<CardModelParam> relevantMoves = new List<CardModelParam>();
				int moveValue = 0;
				// When asked, moves scoring zero or less are dropped here; FindAllRelevantMoves
				// relies on this to keep only useful moves.
				if (minValueIsZero) {
					for (int i = 0; i < moves.Count; i++) {
						moveValue = this.Evaluate(moves[i]);
						if (moveValue > 0) {
							relevantMoves.Add(moves[i]);
						}
					}
				} else {
					return moves;
				}
				return relevantMoves;
			}
		}
		/// <summary>
		/// Scores a proposed move by heuristics. First a scan of every table card gathers facts
		/// about the position. Then points are added according to the move's source kind, and
		/// finally according to its destination. Higher means more useful; table moves that gain
		/// nothing get -5000. Probes apply the move and undo it again, so the piles are as before
		/// when this returns.
		/// </summary>
		private int Evaluate(CardModelParam cardModelParam)
		{
			int value = 0;
			bool kingAvailable = false;
			int kingsOnBase = 0;
			Card.Suits kingSuit = Card.Suits.Hearts;
			// A King on top of the waste counts as available to fill an emptied pile.
			if (this.wastePile.Count > 0 && this.wastePile.GetPile()[this.wastePile.Count - 1].Value == 13) {
				kingAvailable = true;
				kingSuit = this.wastePile.GetPile()[this.wastePile.Count - 1].Suit;
			}
			// CardPile[0] is the bottom card of the moved group, the card that must fit the
			// destination.
			int cardValue = cardModelParam.CardPile[0].Value;
			Card.Suits cardSuit = cardModelParam.CardPile[0].Suit;
			bool isRed = false;
			if (cardSuit.Equals(Card.Suits.Hearts) || cardSuit.Equals(Card.Suits.Diamonds)) {
				isRed = true;
			}
			int flippedThreshold = 0;
			int flippedCount = 0;
			bool revealsFlippedCard = false;
			bool emptiesPile = false;
			bool movesWholePile = false;
			Card.Suits pileSuit = Card.Suits.Hearts;
			for (int i = 0; i < this.table.Length; i++) {
				flippedCount = 0;
				foreach (Card pileCard in this.table.GetPile(i)) {
					// For a card going from the waste or a foundation onto the table: a face-up
					// card one lower, of the other colour, lying directly on a flipped card could
					// follow it there and expose that flipped card.
					if (cardModelParam.Source.Equals(CardModelParam.Containers.WastePile) || CardModelParam.IsFoundation(cardModelParam.Source)) {
						if (CardModelParam.IsTable(cardModelParam.Destination)) {
							if (isRed) {
								if (!pileCard.Flipped && pileCard.Value == cardValue - 1) {
									if (pileCard.Suit.Equals(Card.Suits.Spades) || pileCard.Suit.Equals(Card.Suits.Clubs)) {
										if (this.table.GetPile(i).IndexOf(pileCard) > 0 && this.table.GetPile(i)[this.table.GetPile(i).IndexOf(pileCard) - 1].Flipped) {
											revealsFlippedCard = true;
										}
									}
								}
							} else {
								if (!pileCard.Flipped && pileCard.Value == cardValue - 1) {
									if (pileCard.Suit.Equals(Card.Suits.Hearts) || pileCard.Suit.Equals(Card.Suits.Diamonds)) {
										if (this.table.GetPile(i).IndexOf(pileCard) > 0 && this.table.GetPile(i)[this.table.GetPile(i).IndexOf(pileCard) - 1].Flipped) {
											revealsFlippedCard = true;
										}
									}
								}
							}
						}
					}
					// For sources other than the table: a matching face-up card at a pile's base
					// could follow the moved group's last card and leave its pile empty.
					if (!CardModelParam.IsTable(cardModelParam.Source)) {
						if (isRed) {
							if (!pileCard.Flipped && pileCard.Value == cardModelParam.CardPile[cardModelParam.CardPile.Count - 1].Value - 1) {
								if (pileCard.Suit.Equals(Card.Suits.Spades) || pileCard.Suit.Equals(Card.Suits.Clubs)) {
									if (this.table.GetPile(i).IndexOf(pileCard) == 0) {
										emptiesPile = true;
									}
								}
							}
						} else {
							if (!pileCard.Flipped && pileCard.Value == cardModelParam.CardPile[cardModelParam.CardPile.Count - 1].Value - 1) {
								if (pileCard.Suit.Equals(Card.Suits.Hearts) || pileCard.Suit.Equals(Card.Suits.Diamonds)) {
									if (this.table.GetPile(i).IndexOf(pileCard) == 0) {
										emptiesPile = true;
									}
								}
							}
						}
					}
					// Face-up Kings off the base can fill an empty pile; Kings already at index 0
					// are counted separately against the limit of four.
					if (!kingAvailable && !pileCard.Flipped && pileCard.Value == 13 && this.table.GetPile(i).IndexOf(pileCard) != 0) {
						kingAvailable = true;
						kingSuit = pileCard.Suit;
					}
					if (!pileCard.Flipped && pileCard.Value == 13 && this.table.GetPile(i).IndexOf(pileCard) == 0) {
						kingsOnBase++;
					}

					// With flippedThreshold at zero this test always passes, so pileSuit ends as
					// the top-card suit of the last scanned pile that holds any face-up card.
					if (pileCard.Flipped) {
						flippedCount++;
					} else {
						if (flippedCount >= flippedThreshold) {
							pileSuit = this.table.GetPile(i)[this.table.GetPile(i).Count - 1].Suit;
						}
					}
				}
			}
			if (CardModelParam.IsTable(cardModelParam.Source)) {
				// Asking for IndexOf+1 cards returns pile[0..index]; removing the last entry
				// leaves only the cards beneath the moved card.
				List<Card> cardsUnder = this.GetCardsUnder(cardModelParam.CardPile[0], cardModelParam.Source, this.table.GetPile(CardModelParam.GetTablePileIndex(cardModelParam.Source)).IndexOf(cardModelParam.CardPile[0]) + 1);
				cardsUnder.RemoveAt(cardsUnder.Count - 1);
				// A move that uncovers a flipped card earns 700 plus 100 for each flipped card
				// beneath it. Moving 5♠ off [F, F, 5♠] onto a red 6 scores 700 + 2×100 = 900, and
				// no penalty follows because CardUnderFlipped is set.
				if (cardModelParam.CardUnderFlipped) {
					value += 700;
					if (CardModelParam.IsTable(cardModelParam.Source)) {
						foreach (Card underCard in cardsUnder) {
							if (underCard.Flipped) {
								value += 100;
							}
						}
					}
					revealsFlippedCard = true;
				} else if (cardsUnder.Count > 0) {
					Card card = cardsUnder[cardsUnder.Count - 1];
					if (this.IsCardMovableFromTable(card, cardModelParam.Source, false)) {
						List<CardModelParam> followingMoves = null;
						// This probe plays the move so the card that would be exposed can be
						// tested, then the undo MoveCard below puts it back. Because animate is
						// false, the probe neither counts as a movement nor fires the animation
						// callback.
						this.MoveCard(cardModelParam, false, false);
						followingMoves = this.FindValidMoveFromTableToFoundation(card, cardModelParam.Source, false);
						foreach (CardModelParam followingMove in followingMoves) {
							if (followingMove.CardUnderFlipped) {
								value += 700;
								if (CardModelParam.IsTable(cardModelParam.Source)) {
									foreach (Card underCard in cardsUnder) {
										if (underCard.Flipped) {
											value += 100;
										}
									}
								}
								revealsFlippedCard = true;
								break;
							}
						}
						this.MoveCard(cardModelParam, true, false);
					}
					// If nothing is revealed yet and the move goes to a foundation, each card of
					// the other piles is tested. It matters if that card could then follow onto
					// the foundation (value one higher) and uncover a flipped card. Every test
					// plays the move and undoes it.
					if (!revealsFlippedCard) {
						if (CardModelParam.IsFoundation(cardModelParam.Destination)) {
							for (int j = 0; j < this.table.Length; j++) {
								if (j != CardModelParam.GetTablePileIndex(cardModelParam.Source)) {
									for (int k = 0; k < this.table.GetPile(j).Count; k++) {
										List<CardModelParam> otherPileMoves = null;
										this.MoveCard(cardModelParam, false, false);
										otherPileMoves = this.FindValidMoveFromTableToFoundation(this.table.GetPile(j)[k], CardModelParam.GetTablePileEnum(j), false);
										foreach (CardModelParam otherPileMove in otherPileMoves) {
											if (otherPileMove.CardUnderFlipped && otherPileMove.CardPile[0].Value == cardModelParam.CardPile[0].Value + 1) {
												value += 700;
												if (CardModelParam.IsTable(cardModelParam.Source)) {
													foreach (Card otherPileCard in this.table.GetPile(j)) {
														if (otherPileCard.Flipped) {
															value += 100;
														}
													}
												}
												revealsFlippedCard = true;
												break;
											}
										}
										this.MoveCard(cardModelParam, true, false);
									}
								}
							}
						}
					}
				}
				// Emptying a pile while fewer than four Kings already sit at pile bases gives
				// +100. A King that can fill the pile adds +300, and +200 more when its suit
				// matches pileSuit.
				if (emptiesPile && kingsOnBase < 4) {
					value += 100;
					if (kingAvailable) {
						value += 300;
						if (kingSuit.Equals(pileSuit)) {
							value += 200;
						}
					}
				}
				// Moving a whole pile from its base onto another table pile empties it and earns
				// the same bonuses; Kings are excluded here. A King moved off cards beneath it
				// gets +500 instead.
				if (cardModelParam.CardPile[0].Equals(this.table.GetPile(CardModelParam.GetTablePileIndex(cardModelParam.Source))[0]) && cardModelParam.CardPile[0].Value != 13 && CardModelParam.IsTable(cardModelParam.Destination)) {
					value += 100;
					movesWholePile = true;
					emptiesPile = true;
					if (kingAvailable) {
						value += 300;
						if (kingSuit.Equals(pileSuit)) {
							value += 200;
						}
					}
				} else {
					if (!cardModelParam.CardPile[0].Equals(this.table.GetPile(CardModelParam.GetTablePileIndex(cardModelParam.Source))[0]) && cardModelParam.CardPile[0].Value == 13 && CardModelParam.IsTable(cardModelParam.Destination)) {
						value += 500;
					}
				}
			} else {
				// Waste moves get a base +50 plus the bonuses found in the scan. A waste King sent
				// to a table pile adds 500, so with nothing else it scores 550.
				if (cardModelParam.Source.Equals(CardModelParam.Containers.WastePile)) {
					value += 50;
					if (revealsFlippedCard) {
						value += 1000;
					}
					if (emptiesPile) {
						value += 100;
						if (kingAvailable) {
							value += 300;
							if (kingSuit.Equals(pileSuit)) {
								value += 200;
							}
						}
					}
					if (cardModelParam.CardPile[0].Value == 13 && CardModelParam.IsTable(cardModelParam.Destination)) {
						value += 500;
					}
				} else {
					// Foundation-to-table moves have no base score and only the revealing and
					// emptying bonuses; unless they reveal a flipped card, the -5000 below
					// applies.
					if (CardModelParam.IsFoundation(cardModelParam.Source)) {
						if (revealsFlippedCard) {
							value += 1000;
						}
						if (emptiesPile) {
							value += 100;
							if (kingAvailable) {
								value += 300;
								if (kingSuit.Equals(pileSuit)) {
									value += 200;
								}
							}
						}
					}
				}
			}
			// Any foundation move gets +150, and Aces and twos add 2000. An Ace from the waste
			// therefore scores 50 + 150 + 2000 = 2200.
			if (CardModelParam.IsFoundation(cardModelParam.Destination)) {
				value += 150;
				if (cardModelParam.CardPile[0].Value == 1 || cardModelParam.CardPile[0].Value == 2) {
					value += 2000;
				}
			} else {
				// The -5000 applies to a table destination when the move uncovers nothing and
				// reveals nothing. It also needs the move not to empty a pile by moving it whole
				// while a base is free, and not to come from the waste. An Ace sent to a table
				// pile always takes it.
				if (CardModelParam.IsTable(cardModelParam.Destination) && (!cardModelParam.CardUnderFlipped && ((!emptiesPile || kingsOnBase >= 4 || !movesWholePile) && (!revealsFlippedCard && !cardModelParam.Source.Equals(CardModelParam.Containers.WastePile))) || cardModelParam.CardPile[0].Value == 1)) {
					value -= 5000;
				}
			}
			return value;
		}
		/// <summary>
		/// Applies a move in four steps: take the cards out of the source, reverse their order if
		/// the move says so, flip them if it says so, and place them at the destination. With undo,
		/// the move is first replaced by the one built by CardModelParam's undo constructor, and
		/// the same steps run on that.
		/// </summary>
		public void MoveCard(CardModelParam cardModelParam, bool undo = false, bool animate = true) {
			if (undo) {
				SolitaireLog.Log(cardModelParam);
				cardModelParam = new CardModelParam(cardModelParam, true);
				SolitaireLog.Log(cardModelParam);
			}
			// A foundation source lifts a single card; table, waste and deck sources may lift a
			// range.
			if (CardModelParam.IsFoundation(cardModelParam.Source)) {
				this.foundation.RemoveCardAt(CardModelParam.GetFoundationPileIndex(cardModelParam.Source), cardModelParam.SourceCardIndex);
			} else {
				if (CardModelParam.IsTable(cardModelParam.Source)) {
					this.RemoveCardsFromTable(cardModelParam, undo);
				} else {
					if (cardModelParam.Source.Equals(CardModelParam.Containers.WastePile)) {
						this.RemoveCardsFromWastePile(cardModelParam);
					} else {
						if (cardModelParam.Source.Equals(CardModelParam.Containers.Deck)) {
							this.RemoveCardsFromDeck(cardModelParam);
						}
					}
				}
			}
			this.ReverseCardOrder(cardModelParam);
			this.FlipCards(cardModelParam);
			if (CardModelParam.IsFoundation(cardModelParam.Destination)) {
				this.foundation.AddCardPile(cardModelParam.CardPile, cardModelParam.Destination, cardModelParam.DestinationCardIndex);
			} else {
				if (CardModelParam.IsTable(cardModelParam.Destination)) {
					this.AttachCardsToTable(cardModelParam, undo);
				} else {
					if (cardModelParam.Destination.Equals(CardModelParam.Containers.WastePile)) {
						this.wastePile.AddCardPile(cardModelParam.CardPile, cardModelParam.DestinationCardIndex);
					} else {
						if (cardModelParam.Destination.Equals(CardModelParam.Containers.Deck)) {
							this.deck.AddCardPile(cardModelParam.CardPile, cardModelParam.DestinationCardIndex);
						}
					}
				}
			}
			// Deal runs while dealOver is false, so laying out the table never adds to the
			// movement count.
			if (this.dealOver && animate) {
				this.numberOfMovements++;
			}
			if (this._movementAnimation != null && animate) {
				this._movementAnimation(cardModelParam);
			}
			// Throws InvalidNumberOfCardsException if the move left more than 52 cards across all
			// piles.
			this.CheckNumberOfCards();
		}
		/// <summary>
		/// Lays out the table from the top of the deck. Pile i first receives the i cards lying
		/// just below the deck's top card, then the top card itself at index i. Pile 3, for
		/// example, gets three cards and then a fourth on top, so the piles hold 1, 2, 3 and so on.
		/// </summary>
		public void Deal() {
			List<Card> topCards = new List<Card>();
			for (int i = 0; i < this.table.Length; i++) {
				topCards.Clear();
				if (i > 0) {
					// GetRange(Count-1-i, i) leaves out the top card, which goes to this pile in
					// the separate move below.
					CardModelParam hiddenCardsMove = new CardModelParam(this.deck.GetPile().GetRange(this.deck.Count - 1 - i, i), CardModelParam.Containers.Deck, this.deck.Count - 1 - i, CardModelParam.GetTablePileEnum(i), 0, false, false, true);
					// animate is true, so the callback hears each deal step, but no movement is
					// counted yet.
					this.MoveCard(hiddenCardsMove, false, true);
				}
				topCards.Add(this.deck.GetTopCard());
				CardModelParam topCardMove = new CardModelParam(topCards, CardModelParam.Containers.Deck, this.deck.Count - 1, CardModelParam.GetTablePileEnum(i), i, true, false, false);
				this.MoveCard(topCardMove, false, true);
			}
			this.dealOver = true;
		}
		/// <summary>
		/// Builds, but does not play, the move that turns the whole waste back into the deck; with
		/// undo it builds the reverse, the whole deck back to the waste. Returns null when
		/// restarting is not allowed or the waste is empty. Only the forward case raises
		/// deckResetCount, and undo does not lower it.
		/// </summary>
		public CardModelParam RestartDeck(bool undo = false) {
			if (!this.CanRestartDeck()) {
				return null;
			}
			CardModelParam result = null;
			if (undo) {
				result = new CardModelParam(this.deck.GetPile().GetRange(0, this.deck.GetPile().Count), CardModelParam.Containers.Deck, 0, CardModelParam.Containers.WastePile, 0, true, false, true);
			} else {
				if (this.wastePile.GetPile().Count != 0) {
					result = new CardModelParam(this.wastePile.GetPile().GetRange(0, this.wastePile.GetPile().Count), CardModelParam.Containers.WastePile, 0, CardModelParam.Containers.Deck, 0, true, false, true);
					this.deckResetCount++;
				} else {
					result = null;
				}
			}
			return result;
		}
		/// <summary>
		/// Treats every flipped table card as movable on its own and returns the best-scoring
		/// single-card move among them, or null if none fits. Throws CardNotFoundException when the
		/// table holds no flipped card.
		/// </summary>
		public CardModelParam MagicWand()
		{
			this.magicWandUsed = true;
			List<KeyValuePair<Card, CardModelParam.Containers>> flippedCards = this.table.GetFlippedCards();
			if (flippedCards.Count == 0) {
				throw new CardNotFoundException("There were no flipped cards in Table.");
			} else {
				CardModelParam result = null;
				CardModelParam cardModelParam = null;
				int bestValue = int.MinValue;
				foreach (KeyValuePair<Card, CardModelParam.Containers> current in flippedCards) {
					// The magicWand flag lets a flipped card move alone, without the cards lying
					// over it.
					cardModelParam = this.FindPossibleMove(current.Key, current.Value, true, false);
					if (cardModelParam != null && this.Evaluate(cardModelParam) > bestValue) {
						bestValue = this.Evaluate(cardModelParam);
						result = cardModelParam;
					}
				}
				return result;
			}
		}
		/// <summary>
		/// True when at most one card is left outside the table and foundation, in either the waste
		/// or the deck, and no table card is still flipped; AutoComplete relies on this state.
		/// </summary>
		public bool CanAutoComplete()
		{
			return ((this.wastePile.Count == 0 && this.deck.Count == 1) || (this.wastePile.Count == 1 && this.deck.Count == 0) || (this.wastePile.Count == 0 && this.deck.Count == 0)) && !this.table.HasFlippedCards();
		}
		/// <summary>
		/// The game is won only when all 52 cards sit in the foundation and every other pile is
		/// empty.
		/// </summary>
		public bool IsEndGame()
		{
			return this.table.Count == 0 && this.wastePile.Count == 0 && this.deck.Count == 0 && this.foundation.Count == 52;
		}
		/// <summary>
		/// Plays the finishing moves and returns them in the order played. Face-up table cards are
		/// sorted by value so lower cards reach the foundation first. When the lowest card cannot
		/// go yet, the remaining deck card is drawn if there is one and then played from the waste.
		/// The loop leaves by break once everything is placed or no move is found.
		/// </summary>
		public List<CardModelParam> AutoComplete()
		{
			List<KeyValuePair<Card, CardModelParam.Containers>> faceUpCards = this.table.GetFaceUpCards();
			// Ascending by value: face-up cards 3, 1, 2 are tried as 1, 2, 3.
			faceUpCards.Sort((KeyValuePair<Card, CardModelParam.Containers> x, KeyValuePair<Card, CardModelParam.Containers> y) => (x.Key.Value - y.Key.Value));
			List<CardModelParam> moves = new List<CardModelParam>();
			CardModelParam cardModelParam = null;
			bool faceUpCardsDone = false;
			while (faceUpCards.Count >= 0) {
				if (faceUpCards.Count > 0) {
					List<CardModelParam> foundationMoves = this.FindValidMoveFromTableToFoundation(faceUpCards[0].Key, faceUpCards[0].Value, false);
					if (foundationMoves.Count > 0) {
						cardModelParam = foundationMoves[0];
					} else {
						cardModelParam = null;
					}
				} else {
					cardModelParam = null;
				}
				// Falls back to the leftover deck or waste card; each move is added to the list
				// before it is played.
				if (cardModelParam == null && (!faceUpCardsDone || this.wastePile.Count > 0 || this.deck.Count > 0)) {
					if (this.deck.Count > 0) {
						cardModelParam = this.FindPossibleMove(this.deck.GetTopCard(), CardModelParam.Containers.Deck, false, false);
						moves.Add(cardModelParam);
						this.MoveCard(cardModelParam, false, true);
						UnityEngine.Debug.Log(cardModelParam);
					}
					cardModelParam = this.FindPossibleMove(this.wastePile.GetTopCard(), CardModelParam.Containers.WastePile, false, false);
					moves.Add(cardModelParam);
					this.MoveCard(cardModelParam, false, true);
				} else if (cardModelParam != null) {
					moves.Add(cardModelParam);
					this.MoveCard(cardModelParam, false, true);
					faceUpCards.RemoveAt(0);
					if (faceUpCards.Count == 0) {
						faceUpCardsDone = true;
					}
				} else {
					break;
				}
				if (this.wastePile.Count == 0 && this.deck.Count == 0 && faceUpCards.Count == 0) {
					break;
				}
			}
			// If table cards remain after the loop, one more foundation move is played for the
			// first face-up card.
			if (this.table.Count > 0) {
				faceUpCards = this.table.GetFaceUpCards();
				List<CardModelParam> foundationMoves = this.FindValidMoveFromTableToFoundation(faceUpCards[0].Key, faceUpCards[0].Value, false);
				if (foundationMoves.Count > 0) {
					cardModelParam = foundationMoves[0];
				}
				moves.Add(cardModelParam);
				this.MoveCard(cardModelParam, false, true);
			}
			return moves;
		}
		/// <summary>
		/// Collects every positive-scoring move for each card on the table, foundation and waste.
		/// When there are none, a deck draw is used instead. The list is returned sorted best
		/// first.
		/// </summary>
		public List<CardModelParam> FindAllRelevantMoves()
		{
			List<CardModelParam> moves = new List<CardModelParam>();
			CardModelParam deckMove = null;
			for (int i = 0; i < this.table.Length; i++) {
				for (int j = 0; j < this.table.GetPile(i).Count; j++) {
					moves.AddRange(this.FindAllPossibleMoves(this.table.GetPile(i)[j], CardModelParam.GetTablePileEnum(i), false, true));
				}
			}
			for (int k = 0; k < this.foundation.Length; k++) {
				for (int l = 0; l < this.foundation.GetPile(k).Count; l++) {
					moves.AddRange(this.FindAllPossibleMoves(this.foundation.GetPile(k)[l], CardModelParam.GetFoundationPileEnum(k), false, true));
				}
			}
			foreach (Card wasteCard in this.wastePile.GetPile()) {
				moves.AddRange(this.FindAllPossibleMoves(wasteCard, CardModelParam.Containers.WastePile, false, true));
			}
			if (moves.Count == 0) {
				// A CardNotFoundException from this step is logged, and the list is returned
				// without a deck move.
				try {
					deckMove = this.FindPossibleMove(this.deck.GetTopCard(), CardModelParam.Containers.Deck, false, false);
					moves.Add(deckMove);
				} catch (CardNotFoundException ex) {
					SolitaireLog.Log(ex.Message);
				}
			}
			// The comparer y - x sorts in descending order. Evaluate runs again for each
			// comparison, probes included.
			moves.Sort((CardModelParam x, CardModelParam y) => (this.Evaluate(y) - this.Evaluate(x)));
			return moves;
		}
		/// <summary>
		/// Maps a container value to its pile's card list; a value outside the four pile kinds
		/// throws SystemException.
		/// </summary>
		public List<Card> GetContainer(CardModelParam.Containers container) {
			if (CardModelParam.IsTable(container)) {
				return this.table.GetPile(CardModelParam.GetTablePileIndex(container));
			}
			if (CardModelParam.IsFoundation(container)) {
				return this.foundation.GetPile(CardModelParam.GetFoundationPileIndex(container));
			}
			if (container.Equals(CardModelParam.Containers.Deck)) {
				return this.deck.GetPile();
			}
			if (container.Equals(CardModelParam.Containers.WastePile)) {
				return this.wastePile.GetPile();
			}
			throw new SystemException();
		}
		/// <summary>
		/// Search order is table, foundation, waste, deck, and the first pile holding the card
		/// wins. A card found in none of them throws CardNotFoundException.
		/// </summary>
		public CardModelParam.Containers GetContainer(Card card) {
			for (int i = 0; i < this.table.Length; i++) {
				if (this.table.GetPile(i).Contains(card)) {
					return CardModelParam.GetTablePileEnum(i);
				}
			}
			for (int j = 0; j < this.foundation.Length; j++) {
				if (this.foundation.GetPile(j).Contains(card)) {
					return CardModelParam.GetFoundationPileEnum(j);
				}
			}
			if (this.wastePile.GetPile().Contains(card)) {
				return CardModelParam.Containers.WastePile;
			}
			if (this.deck.GetPile().Contains(card)) {
				return CardModelParam.Containers.Deck;
			}
			throw new CardNotFoundException("Card " + card + "was not found in any of the model containers.");
		}
		/// <summary>
		/// Returns the card and every card above it up to the pile's end: for [a, b, c, d] and b it
		/// gives [b, c, d]. Throws CardNotFoundException when the card is not in that pile.
		/// </summary>
		public List<Card> GetCardsOver(Card card, CardModelParam.Containers cardContainer)
		{
			List<Card> pile = null;
			if (CardModelParam.IsFoundation(cardContainer)) {
				pile = this.foundation.GetPile(CardModelParam.GetFoundationPileIndex(cardContainer));
			} else {
				if (CardModelParam.IsTable(cardContainer)) {
					pile = this.table.GetPile(CardModelParam.GetTablePileIndex(cardContainer));
				} else {
					if (cardContainer.Equals(CardModelParam.Containers.WastePile)) {
						pile = this.wastePile.GetPile();
					} else {
						if (cardContainer.Equals(CardModelParam.Containers.Deck)) {
							pile = this.deck.GetPile();
						}
					}
				}
			}
			if (!pile.Contains(card)) {
				throw new CardNotFoundException("Card " + card + " in container " + cardContainer + " was not found in the correspondent model container.");
			}
			int index = pile.IndexOf(card);
			return pile.GetRange(index, pile.Count - index);
		}
		/// <summary>
		/// Standard scoring allows unlimited restarts. Vegas allows them only in draw-three and
		/// only while fewer than three resets were made, so Vegas draw-one never restarts.
		/// </summary>
		public bool CanRestartDeck()
		{
			return (Game.GetInstance().IsVegas() && this.deckResetCount < 3 && Game.GetInstance().IsDrawThree()) || !Game.GetInstance().IsVegas();
		}
		/// <summary>
		/// Records the move with a score for the undo history; the newest entry goes last.
		/// </summary>
		public void AddUndoActionToStack(CardModelParam cardModelParam, int score)
		{
			SolitaireLog.Log(cardModelParam);
			this.undoStack.Add(new GameModel.UndoObject(cardModelParam, score));
		}
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder().Append("[GameModel]\n\n");
			stringBuilder.Append(this.table.ToString());
			stringBuilder.Append(this.foundation.ToString());
			stringBuilder.Append(this.wastePile.ToString());
			stringBuilder.Append(this.deck.ToString());
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Returns a copy of a table pile without its leading flipped cards: [F, F, u, v] gives [u,
		/// v]. Non-table containers give null. When the first card is face up nothing is removed,
		/// and when no card is face up the whole copy is returned.
		/// </summary>
		public List<Card> GetFaceUpCardsInPile(CardModelParam.Containers container)
		{
			if (!CardModelParam.IsTable(container)) {
				return null;
			}
			List<Card> pile = new List<Card>(this.GetContainer(container));
			int lastFlippedIndex = -1;
			for (int i = 0; i < pile.Count; i++) {
				if (!pile[i].Flipped) {
					lastFlippedIndex = i - 1;
					break;
				}
			}
			if (lastFlippedIndex >= 0) {
				pile.RemoveRange(0, lastFlippedIndex + 1);
			}
			return pile;
		}
		/// <summary>
		/// Returns up to count cards ending at the card itself. For [a, b, c, d, e], e and 3 it
		/// gives [c, d, e]. When fewer than count cards lie at or below the card, for example b
		/// with 3, the whole pile is returned instead.
		/// </summary>
		public List<Card> GetCardsUnder(Card card, CardModelParam.Containers cardContainer, int count)
		{
			List<Card> pile = null;
			if (CardModelParam.IsFoundation(cardContainer)) {
				pile = this.foundation.GetPile(CardModelParam.GetFoundationPileIndex(cardContainer));
			} else {
				if (CardModelParam.IsTable(cardContainer)) {
					pile = this.table.GetPile(CardModelParam.GetTablePileIndex(cardContainer));
				} else {
					if (cardContainer.Equals(CardModelParam.Containers.WastePile)) {
						pile = this.wastePile.GetPile();
					} else {
						if (cardContainer.Equals(CardModelParam.Containers.Deck)) {
							pile = this.deck.GetPile();
						}
					}
				}
			}
			if (!pile.Contains(card)) {
				throw new CardNotFoundException("Card " + card + " in container " + cardContainer + " was not found in the correspondent model container.");
			}
			int index = pile.IndexOf(card);
			if (index < count - 1) {
				return pile;
			}
			return pile.GetRange(index - (count - 1), count);
		}
		private void FlipCards(CardModelParam cardModelParam) {
			if (cardModelParam.CardFlipped) {
				foreach (Card current in cardModelParam.CardPile) {
					current.Flip();
				}
			}
		}
		private void ReverseCardOrder(CardModelParam cardModelParam) {
			if (cardModelParam.CardOrderReversed) {
				cardModelParam.CardPile.Reverse();
			}
		}
		/// <summary>
		/// Only an excess is an error; fewer than 52 cards passes this check.
		/// </summary>
		private void CheckNumberOfCards()
		{
			int numberOfCards = this.foundation.Count + this.table.Count + this.wastePile.Count + this.deck.Count;
			if (numberOfCards > 52) {
				throw new GameModel.InvalidNumberOfCardsException(numberOfCards);
			}
		}
		/// <summary>
		/// Any face-up card in the pile qualifies, not only the top one, since table moves carry
		/// the cards over it; the magic wand lets a flipped card qualify too.
		/// </summary>
		private bool IsCardMovableFromTable(Card card, CardModelParam.Containers container, bool magicWand)
		{
			if (CardModelParam.IsTable(container)) {
				List<Card> pile = this.table.GetPile(CardModelParam.GetTablePileIndex(container));
				if (pile.Contains(card)) {
					if (!card.Flipped || magicWand) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// A flipped card yields no foundation moves unless the magic wand is active.
		/// </summary>
		private List<CardModelParam> FindValidMoveFromTableToFoundation(Card card, CardModelParam.Containers source, bool magicWand)
		{
			List<CardModelParam> moves = new List<CardModelParam>();
			if (magicWand || !card.Flipped) {
				for (int i = 0; i < this.foundation.Length; i++) {
					CardModelParam cardModelParam = this.FindValidMoveFromTableToFoundationPile(card, source, CardModelParam.GetFoundationPileEnum(i), magicWand);
					if (cardModelParam != null) {
						moves.Add(cardModelParam);
					}
				}
			}
			return moves;
		}
		/// <summary>
		/// Without the wand, the moved group is the card plus everything over it; with the wand it
		/// is the card alone. Moving x off [F, F, x] gives the source index 3 - 1 = 2, and pile[1]
		/// is flipped, so CardUnderFlipped is set.
		/// </summary>
		private CardModelParam FindValidMoveFromTableToFoundationPile(Card card, CardModelParam.Containers source, CardModelParam.Containers destination, bool magicWand)
		{
			List<Card> sourcePile = this.table.GetPile(CardModelParam.GetTablePileIndex(source));
			List<Card> destinationPile = this.foundation.GetPile(CardModelParam.GetFoundationPileIndex(destination));
			List<Card> cardPile = new List<Card>();
			if (!magicWand) {
				cardPile.AddRange(this.GetCardsOver(card, source));
			} else {
				cardPile.Add(card);
			}
			if (this.foundation.IsTopCardFromPileValid(cardPile, destinationPile)) {
				bool isMagicWand = false;
				int sourceCardIndex = sourcePile.Count - cardPile.Count;
				// A wand card may sit in the middle of the pile, so its real index is used and the
				// card-under flag stays false.
				if (magicWand) {
					sourceCardIndex = sourcePile.IndexOf(card);
					isMagicWand = true;
				}
				bool cardUnderFlipped = false;
				if (!magicWand && sourceCardIndex > 0 && sourcePile[sourceCardIndex - 1].Flipped) {
					cardUnderFlipped = true;
				}
				return new CardModelParam(cardPile, source, sourceCardIndex, destination, destinationPile.Count, isMagicWand, cardUnderFlipped, false);
			}
			return null;
		}
		private List<CardModelParam> FindValidMoveFromTableToTable(Card card, CardModelParam.Containers source, bool magicWand)
		{
			List<CardModelParam> moves = new List<CardModelParam>();
			for (int i = 0; i < this.table.Length; i++) {
				CardModelParam cardModelParam = this.FindValidMoveFromTableToTablePile(card, source, CardModelParam.GetTablePileEnum(i), magicWand);
				if (cardModelParam != null) {
					moves.Add(cardModelParam);
				}
			}
			return moves;
		}
		private CardModelParam FindValidMoveFromTableToTablePile(Card card, CardModelParam.Containers source, CardModelParam.Containers destination, bool magicWand)
		{
			List<Card> sourcePile = this.table.GetPile(CardModelParam.GetTablePileIndex(source));
			List<Card> destinationPile = this.table.GetPile(CardModelParam.GetTablePileIndex(destination));
			List<Card> cardPile = new List<Card>();
			if (!magicWand) {
				cardPile.AddRange(this.GetCardsOver(card, source));
			} else {
				cardPile.Add(card);
			}
			if (this.table.IsTopCardFromPileValid(cardPile, destinationPile)) {
				int destinationCardIndex = destinationPile.Count;
				bool isMagicWand = false;
				int sourceCardIndex = sourcePile.Count - cardPile.Count;
				if (magicWand) {
					sourceCardIndex = sourcePile.IndexOf(card);
					isMagicWand = true;
					// A wand move back onto the card's own pile shortens that pile by one before
					// the cards are attached, so the target index drops by one: a 5-card pile
					// gives index 4.
					if (destinationPile.Contains(card)) {
						destinationCardIndex--;
					}
				}
				bool cardUnderFlipped = false;
				if (!magicWand && sourceCardIndex > 0 && sourcePile[sourceCardIndex - 1].Flipped) {
					cardUnderFlipped = true;
				}
				return new CardModelParam(cardPile, source, sourceCardIndex, destination, destinationCardIndex, isMagicWand, cardUnderFlipped, false);
			}
			return null;
		}
		/// <summary>
		/// On undo the card below the returning group is flipped back first, restoring what
		/// RemoveCardsFromTable changed on the forward move.
		/// </summary>
		private void AttachCardsToTable(CardModelParam cardModelParam, bool undo) {
			int tablePileIndex = CardModelParam.GetTablePileIndex(cardModelParam.Destination);
			int destinationCardIndex = cardModelParam.DestinationCardIndex;
			if (cardModelParam.CardUnderFlipped && undo) {
				this.table.FlipCardAt(tablePileIndex, destinationCardIndex - 1);
			}
			this.table.AddCardPile(cardModelParam.CardPile, cardModelParam.Destination, cardModelParam.DestinationCardIndex);
		}
		/// <summary>
		/// A positive CardPileCount removes a range; otherwise a single card is removed. On forward
		/// moves, the card left on top after removal is flipped when the move says one lay beneath.
		/// </summary>
		private void RemoveCardsFromTable(CardModelParam cardModelParam, bool undo) {
			int tablePileIndex = CardModelParam.GetTablePileIndex(cardModelParam.Source);
			int sourceCardIndex = cardModelParam.SourceCardIndex;
			if (cardModelParam.CardPileCount > 0) {
				this.table.RemoveRange(tablePileIndex, sourceCardIndex, cardModelParam.CardPileCount);
			} else {
				this.table.RemoveCardAt(tablePileIndex, sourceCardIndex);
			}
			if (cardModelParam.CardUnderFlipped && !undo) {
				this.table.FlipCardAt(tablePileIndex, sourceCardIndex - 1);
			}
		}
		/// <summary>
		/// Only the top foundation card can leave, and only when it is not flipped.
		/// </summary>
		private bool IsCardMovableFromFoundation(Card card, CardModelParam.Containers container)
		{
			if (CardModelParam.IsFoundation(container)) {
				List<Card> pile = this.foundation.GetPile(CardModelParam.GetFoundationPileIndex(container));
				if (card.Equals(pile[pile.Count - 1]) && !card.Flipped) {
					return true;
				}
			}
			return false;
		}
		private List<CardModelParam> FindValidMoveFromFoundationToTable(Card card, CardModelParam.Containers source)
		{
			List<CardModelParam> moves = new List<CardModelParam>();
			for (int i = 0; i < this.table.Length; i++) {
				CardModelParam cardModelParam = this.FindValidMoveFromFoundationToTablePile(card, source, CardModelParam.GetTablePileEnum(i));
				if (cardModelParam != null) {
					moves.Add(cardModelParam);
				}
			}
			return moves;
		}
		/// <summary>
		/// Foundation cards always move alone; the source index is the card's position within its
		/// foundation pile.
		/// </summary>
		private CardModelParam FindValidMoveFromFoundationToTablePile(Card card, CardModelParam.Containers source, CardModelParam.Containers destination)
		{
			List<Card> pile = this.table.GetPile(CardModelParam.GetTablePileIndex(destination));
			List<Card> cardPile = new List<Card>();
			cardPile.Add(card);
			if (this.table.IsTopCardFromPileValid(cardPile, pile)) {
				return new CardModelParam(cardPile, source, this.foundation.GetPile(CardModelParam.GetFoundationPileIndex(source)).IndexOf(card), destination, pile.Count, false, false, false);
			}
			return null;
		}
		/// <summary>
		/// Only the waste's top card can move, and only when it is not flipped.
		/// </summary>
		private bool IsCardMovableFromWastePile(Card card, CardModelParam.Containers container)
		{
			if (container.Equals(CardModelParam.Containers.WastePile) && card.Equals(this.wastePile.GetCard(this.wastePile.Count - 1)) && !card.Flipped) {
				return true;
			}
			return false;
		}
		private List<CardModelParam> FindValidMoveFromWastePileToFoundation(Card card)
		{
			List<CardModelParam> moves = new List<CardModelParam>();
			for (int i = 0; i < this.foundation.Length; i++) {
				CardModelParam cardModelParam = this.FindValidMoveFromWastePileToFoundationPile(card, CardModelParam.GetFoundationPileEnum(i));
				if (cardModelParam != null) {
					moves.Add(cardModelParam);
				}
			}
			return moves;
		}
		private CardModelParam FindValidMoveFromWastePileToFoundationPile(Card card, CardModelParam.Containers destination) {
			List<Card> pile = this.foundation.GetPile(CardModelParam.GetFoundationPileIndex(destination));
			List<Card> cardPile = new List<Card>();
			cardPile.Add(card);

			if (this.foundation.IsTopCardFromPileValid(cardPile, pile)) {
				return new CardModelParam(cardPile, CardModelParam.Containers.WastePile, this.wastePile.GetPile().IndexOf(card), destination, pile.Count, false, false, false);
			}
			return null;
		}
		private List<CardModelParam> FindValidMoveFromWastePileToTable(Card card)
		{
			List<CardModelParam> moves = new List<CardModelParam>();
			for (int i = 0; i < this.table.Length; i++) {
				CardModelParam cardModelParam = this.FindValidMoveFromWastePileToTablePile(card, CardModelParam.GetTablePileEnum(i));
				if (cardModelParam != null) {
					moves.Add(cardModelParam);
				}
			}
			return moves;
		}
		private CardModelParam FindValidMoveFromWastePileToTablePile(Card card, CardModelParam.Containers destination)
		{
			List<Card> pile = this.table.GetPile(CardModelParam.GetTablePileIndex(destination));
			List<Card> cardPile = new List<Card>();
			cardPile.Add(card);

			if (this.table.IsTopCardFromPileValid(cardPile, pile)) {
				return new CardModelParam(cardPile, CardModelParam.Containers.WastePile, this.wastePile.GetPile().IndexOf(card), destination, pile.Count, false, false, false);
			}
			return null;
		}
		private void RemoveCardsFromWastePile(CardModelParam cardModelParam) {
			int sourceCardIndex = cardModelParam.SourceCardIndex;
			if (cardModelParam.CardPileCount > 0) {
				this.wastePile.RemoveRange(sourceCardIndex, cardModelParam.CardPileCount);
			} else {
				this.wastePile.RemoveCardAt(sourceCardIndex);
			}
		}
		/// <summary>
		/// A deck card can only be drawn when it is the top card and flipped, unlike the other
		/// sources, which require it not to be flipped.
		/// </summary>
		private bool IsCardMovableFromDeck(Card card, CardModelParam.Containers container)
		{
			if (container.Equals(CardModelParam.Containers.Deck) && card.Equals(this.deck.GetCard(this.deck.Count - 1)) && card.Flipped) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Draw-three takes up to the three top cards. With ten cards the top is index 9, the group
		/// spans indices 7..9, and the source index becomes 9 - 2 = 7. With two cards,
		/// GetCardsUnder returns the whole pile and the index becomes 1 - 1 = 0. At most one move
		/// is returned, and only if the waste accepts the group.
		/// </summary>
		private List<CardModelParam> FindValidMoveFromDeckToWastePile(Card card, bool turnThree)
		{
			List<CardModelParam> moves = new List<CardModelParam>();
			List<Card> cardPile = new List<Card>();
			int sourceCardIndex = this.deck.GetPile().IndexOf(card);
			if (turnThree) {
				cardPile.AddRange(this.GetCardsUnder(card, CardModelParam.Containers.Deck, 3));
				sourceCardIndex -= cardPile.Count - 1;
			} else {
				cardPile.Add(card);
			}
			if (this.wastePile.IsCardValid(cardPile)) {
				moves.Add(new CardModelParam(cardPile, CardModelParam.Containers.Deck, sourceCardIndex, CardModelParam.Containers.WastePile, this.wastePile.Count, true, false, true));
			}
			return moves;
		}
		/// <summary>
		/// Same range-or-single rule as the other removal helpers, applied to the deck.
		/// </summary>
		private void RemoveCardsFromDeck(CardModelParam cardModelParam) {
			int sourceCardIndex = cardModelParam.SourceCardIndex;
			if (cardModelParam.CardPileCount > 0) {
				this.deck.RemoveRange(sourceCardIndex, cardModelParam.CardPileCount);
			} else {
				this.deck.RemoveCardAt(sourceCardIndex);
			}
		}

		// Nested types
		public class UndoObject
		{
			/// <summary>
			/// Saved through JsonProperty on readonly fields; the constructor's parameter names
			/// match these field names.
			/// </summary>
			[JsonProperty]
			private readonly CardModelParam cardModelParam;
			[JsonProperty]
			private readonly int score;

			[JsonIgnore]
			public CardModelParam CardModelParam
			{
				get
				{
					return this.cardModelParam;
				}
			}
			[JsonIgnore]
			public int Score
			{
				get
				{
					return this.score;
				}
			}

			public UndoObject(CardModelParam cardModelParam, int score)
			{
				this.cardModelParam = cardModelParam;
				this.score = score;
			}
		}
		/// <summary>
		/// Raised by CheckNumberOfCards with the total it found.
		/// </summary>
		public class InvalidNumberOfCardsException : Exception
		{
			public InvalidNumberOfCardsException(int numberOfCards) : base("Expected 52 cards in total, found " + numberOfCards + ".") {
			}
		}
		/// <summary>
		/// Signature of the per-move callback, which receives the move as applied.
		/// </summary>
		public delegate void AnimateModelEvent(CardModelParam cardModelParam);
		private struct Move
		{
			public CardModelParam cardModelParam;
			public int value;
			public Move(CardModelParam cardModelParam, int value) {
				this.cardModelParam = cardModelParam;
				this.value = value;
			}
		}
	}
}
