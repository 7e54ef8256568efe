/*
 * Orders friend scores highest first by parsing score strings as ints, so 120 sorts before 90; a
 * non-numeric score makes int.Parse throw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendRankComparer : IComparer<FriendScoreObject>
{
	public FriendRankComparer() {
	}
	
	public int Compare(FriendScoreObject x, FriendScoreObject y) {
		if (int.Parse(x.score) < int.Parse(y.score)) {
			return 1;
		}
		else if (int.Parse(x.score) == int.Parse(y.score)) {
			return 0;
		}
		else {
			return -1;
		}
	}
}
