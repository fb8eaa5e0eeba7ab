/*
 * Draws integer ids at random, weighted by each card's probability, with or without replacement. A
 * card drawn with removal moves from the active list to the inactive list; when the active list is
 * empty, the next draw first shuffles all inactive cards back. Each id is the total card count at
 * the moment the card was added.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// A card's weight is relative: at draw time it is divided by the sum over active cards, so it need
/// not be a fraction.
/// </summary>
internal class Card {
	public int mId;
	public float mProbability;

	public Card( int inId, float inProbability ) {
		mId = inId;
		mProbability = inProbability;
	}
}



public class NoMathDeck {

	public NoMathDeck() {
		mActiveCards = new List<Card>();
		mInactiveCards = new List<Card>();
	}

	public NoMathDeck( int inCount, float inProbability = 1f ) {
		mActiveCards = new List<Card>();
		mInactiveCards = new List<Card>();

		for ( int i = 0; i < inCount; i++ ) {
			mActiveCards.Add( new Card( i, inProbability ) );
		}
	}

	/// <summary>
	/// The new id is the current total of active and inactive cards, e.g. 5 after ids 0 to 4.
	/// RemoveCard lowers that total, so an id given after a removal can equal an id still in the
	/// deck.
	/// </summary>
	public void AddCard( float inProbability ) {
		mActiveCards.Add( new Card( mActiveCards.Count + mInactiveCards.Count, inProbability ) );
	}

	public void AddCards( int inCount, float inProbability ) {
		for ( int i = 0; i < inCount; i++ ) {
			mActiveCards.Add( new Card( mActiveCards.Count + mInactiveCards.Count, inProbability ) );
		}
	}

	/// <summary>
	/// Searches the active cards, then the inactive ones, and updates only the first match; an
	/// unknown id changes nothing.
	/// </summary>
	public void SetProbability( int inCardId, float inProbability ) {
		for ( int i = 0; i < mActiveCards.Count; i++ ) {
			if ( mActiveCards[i].mId == inCardId ) {
				mActiveCards[i].mProbability = inProbability;
				return;
			}
		}

		for ( int i = 0; i < mInactiveCards.Count; i++ ) {
			if ( mInactiveCards[i].mId == inCardId ) {
				mInactiveCards[i].mProbability = inProbability;
				return;
			}
		}
	}

	/// <summary>
	/// Builds a cumulative distribution over the active cards and picks the first bucket above a
	/// uniform value in [0, 1]. Example: weights 1, 1, 2 normalize to 0.25, 0.25, 0.5 and
	/// accumulate to 0.25, 0.5, 1.0, so r = 0.6 selects index 2. If no bucket exceeds r, index 0 is
	/// used. With inIsCardRemoved false, the card stays active and can be drawn again.
	/// </summary>
	public int GetCard( bool inIsCardRemoved = true ) {
		if ( mActiveCards.Count == 0 ) {
			Shuffle();
		}

		int cardIndex = 0;
		float r = Random.Range( 0f, 1f );
		float runningTotal = 0f;

		float[] runningPercents = new float[mActiveCards.Count];
		Card card;
    
		for ( int i = 0; i < mActiveCards.Count; i++ ) {
			runningPercents[i] = mActiveCards[i].mProbability;
			runningTotal += runningPercents[i];
		}
    
		// Each weight is divided by the total before the previous cumulative value is added to it.
		for ( int i = 0; i < runningPercents.Length; i++ ) {
			runningPercents[i] /= runningTotal;

			if ( i > 0 ) {
				runningPercents[i] += runningPercents[i - 1];
			}
		}        
    
		for ( int i = 0; i < runningPercents.Length; i++ ) {
			if ( r < runningPercents[i] ) {
				cardIndex = i;
				break;
			}
		}

		card = mActiveCards[cardIndex];
		if ( inIsCardRemoved ) {
			mInactiveCards.Add( card );
			mActiveCards.RemoveAt( cardIndex );
		}

		return card.mId;
	}

	public void RemoveCard( int inId ) {
		for ( int i = 0; i < mActiveCards.Count; i++ ) {
			if ( mActiveCards[i].mId == inId ) {
				mActiveCards.RemoveAt( i );
				return;
			}
		}

		for ( int i = 0; i < mInactiveCards.Count; i++ ) {
			if ( mInactiveCards[i].mId == inId ) {
				mInactiveCards.RemoveAt( i );
				return;
			}
		}
	}

	/// <summary>
	/// Moves every inactive card to the end of the active list; order does not affect draws, which
	/// are weighted random rather than positional.
	/// </summary>
	public void Shuffle() {
		for ( int i = mInactiveCards.Count - 1; i >= 0; i-- ) {
			mActiveCards.Add( mInactiveCards[i] );
			mInactiveCards.RemoveAt( i );
		}
	}

	public int activeCards {
		get { return mActiveCards.Count; }
	}
	public int inactiveCards {
		get { return mInactiveCards.Count; }
	}


	private List<Card> mActiveCards;
	private List<Card> mInactiveCards;
}
