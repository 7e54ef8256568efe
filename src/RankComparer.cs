/*
 * Reverses integer order so sorting puts the largest first: Compare(5, 3) returns -1, placing 5
 * ahead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankComparer : IComparer<int>
{
	public RankComparer() {
	}
	
	public int Compare(int x, int y) {
		if(x < y) {
			return 1;
		}
		else if(x == y) {
			return 0;
		}
		else {
			return -1;
		}
	}
}
