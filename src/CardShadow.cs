/*
 * Keeps a shadow object under a card. It copies the card's position lowered by subYPos, and while
 * the card is in a moving state it also shifts by addPos. Setting State starts, by reflection, the
 * coroutine named after the state plus "State". The looping coroutines follow the card each frame
 * until the state changes, then hand over through NextState. Awake must run before CardTransform
 * is set, because the setter writes through MyTransform.
 */
using UnityEngine;
using System.Collections;

public class CardShadow : MonoBehaviour
{
	/// <summary>
	/// 카드 뒤에 그림자 이미지가 추가되는 스크립트
	/// </summary>
	
	public Transform MyTransform;
	//display
	public bool isDraw = false;
	private Transform cardTransform;
	public CardModel.CardState cardState;
	private CardModel.CardState state;
	public Vector3 pos = new Vector3(0, 0, 0);
	public Vector3 addPos = new Vector3(-0.2f, 0f, 0.3f);
	public float subYPos = -0.15f;
	
	/// <summary>
	/// Setting this toggles the renderer at once through OnDraw; writing isDraw directly does not.
	/// </summary>
	public bool DrawEnable{
		get {
			return isDraw;
		}
		set {
			isDraw = value;
			OnDraw();
		}
	}
	
	public Transform CardTransform
	{
		get{
			return cardTransform;
		}
		// Snaps the shadow under the new card right away: with the default subYPos, a card at (1,
		// 2, 3) puts the shadow at (1, 1.85, 3). The value must not be null, since its position is
		// read here.
		set{
			cardTransform = value;
			pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
			MyTransform.position = pos;
		}
	}
	void Awake() {
		MyTransform = transform;
	}
	
	void Start () {
	}
	
	void OnDraw()
	{
		renderer.enabled = isDraw;
	}
    public CardModel.CardState State
    {
        get { return state; }
        set
        {
            // Only a real change starts a coroutine, so assigning the current state again does
            // nothing.
            if (state != value)
            {
                state = value;
                NextState();
            }
        }
    }

    IEnumerator InitState()
    {
		pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
		MyTransform.position = pos;
        yield return null;
        yield return null;
    }
	
	IEnumerator StopState()
	{
		pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
		MyTransform.position = pos;
		yield return null;
		yield return null;
	}

    /// <summary>
    /// Waits one frame, then each frame places the shadow at the lowered card position plus addPos,
    /// which with defaults is 0.2 less in x and 0.3 more in z. Once State is no longer Move, the
    /// loop ends and NextState starts the coroutine for the current state. The other moving states
    /// below work the same way.
    /// </summary>
    IEnumerator MoveState()
    {
        yield return null;
        while (state == CardModel.CardState.Move)
        {
            pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
            MyTransform.position = pos + addPos;
			yield return null;
        }
		NextState();
    }

    IEnumerator DragState()
    {
        yield return null;
        while (state == CardModel.CardState.Drag)
        {
			pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
            MyTransform.position = pos + addPos;
            yield return null;
        }
		NextState();
    }

    IEnumerator DragMoveState()
    {
        yield return null;
        while (state == CardModel.CardState.DragMove)
        {
			pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
            MyTransform.position = pos + addPos;
            yield return null;
        }
		NextState();
    }

    IEnumerator StackMoveState()
    {
        yield return null;
        while (state == CardModel.CardState.StackMove)
        {
			pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
            MyTransform.position = pos + addPos;
            yield return null;
        }
		NextState();
    }

    IEnumerator RowDeckMoveState()
    {
        yield return null;
        while (state == CardModel.CardState.RowDeckMove)
        {
			pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
            MyTransform.position = pos + addPos;
            yield return null;
        }
		NextState();
    }
	
	IEnumerator UndoRowDeckMoveState()
	{
		yield return null;
		while (state == CardModel.CardState.UndoRowDeckMove)
		{
			pos.Set(cardTransform.position.x, cardTransform.position.y+subYPos, cardTransform.position.z);
			MyTransform.position = pos + addPos;
			yield return null;
		}
		NextState();
	}

    /// <summary>
    /// Looks up a non-public instance method named after the state, so Drag gives DragState. Each
    /// state value that gets assigned needs such a method returning IEnumerator, or info is null
    /// and Invoke throws.
    /// </summary>
    protected void NextState()
    {
        string methodName = State.ToString() + "State";
        System.Reflection.MethodInfo info = GetType().GetMethod(methodName,
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        StartCoroutine((IEnumerator)info.Invoke(this, null));
    }
}
