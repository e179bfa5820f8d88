/*
 * Shows short-lived floating text labels attached to scene objects, and pools their GameObjects
 * across three singly linked lists threaded through Popup.mNext: active, waiting and unused.
 * CreatePopup takes a popup from the pool. It puts the popup on the waiting list while another
 * popup under the same parent is still early in its animation, and on the active list otherwise.
 * Update animates active popups, returns finished ones to the pool, then promotes waiting popups
 * whose parent has become free. Initialize must run before the first CreatePopup, because new
 * popups are instantiated from the prefab it loads.
 */
using UnityEngine;

public class PopupManager
{
	// primary instance accessor
	static private PopupManager s_Instance;
	
	// effect data
	private Effect[] mEffects;
	
	// list data
	private Popup mActivePopups;
	/// <summary>
	/// Waiting popups are appended at the tail, so they keep creation order. They are not animated,
	/// so their elapsed time stays at zero until they are promoted.
	/// </summary>
	private Popup mWaiting;
	private Popup mUnusedPopups;
	
	// prefabs
	private GameObject mPopupPrefab;

	public static PopupManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new PopupManager();
			}

			return s_Instance;
		}
	}
	
	public void
	Initialize()
	{
		// prefabs
		mPopupPrefab = Resources.Load<GameObject>("VFX/PopupPrefab");
	}
	
	public void
	Update(float dTime)
	{
		Popup popup, prev;
		
		// update active popups
		popup = mActivePopups;
		// prev == popup marks that the current node is the head, so removing it must move
		// mActivePopups itself. With A->B->C and B finished, A.mNext becomes C, B goes to the
		// unused pool, and the scan resumes at C.
		prev = mActivePopups;
		while (popup != null)
		{
			if (!UpdatePopup(popup, dTime))
			{
				// done: return to list
				if (popup.mGameObject != null)
				{
					// Detaching lets a finished popup survive a later destruction of its old
					// parent so it can be reused. It stays active but fully transparent, because
					// UpdatePopup set its alpha to 0.
					popup.mGameObject.transform.SetParent(null);
				}
				if (prev == popup)
				{
					prev = mActivePopups = mActivePopups.mNext;
					popup.mNext = mUnusedPopups;
					mUnusedPopups = popup;
					popup = prev;
				}
				else
				{	
					prev.mNext = popup.mNext;
					popup.mNext = mUnusedPopups;
					mUnusedPopups = popup;
					popup = prev.mNext;
				}
			}
			else
			{
				prev = popup;
				popup = popup.mNext;
			}
		}
		
		// look for popups to move from waiting list to active list
		popup = mWaiting;
		prev = mWaiting;
		while (popup != null)
		{
			// A promoted popup goes to the head of the active list with elapsed time 0. A later
			// waiting popup with the same parent is therefore blocked in this same pass, so
			// same-parent popups are released one at a time.
			if (!ShouldPopupWait(popup))
			{
				// return to active list
				if (prev == popup)
				{
					prev = mWaiting = mWaiting.mNext;
					popup.mNext = mActivePopups;
					mActivePopups = popup;
					popup = prev;
				}
				else
				{	
					prev.mNext = popup.mNext;
					popup.mNext = mActivePopups;
					mActivePopups = popup;
					popup = prev.mNext;
				}
			}
			else
			{
				prev = popup;
				popup = popup.mNext;
			}
		}
	}
	
	public void
	CreatePopup(Transform parent, float startSize, float endSize, 
		Color startColor, Color endColor, float duration, string text)
	{
		Popup popup = GetNewPopup();
		popup.mGameObject.transform.SetParent(parent, false);
		popup.mGameObject.transform.localPosition = new Vector3(0, 0.2f, 0);
		popup.mGameObject.SetActive(true);
		Vector3 vel = new Vector3(0, 0.5f, 0);
		popup.mVel = vel;
		popup.mDuration = duration;
		popup.mEndColor = endColor;
		popup.mStartColor = startColor;
		popup.mStartSize = startSize;
		popup.mEndSize = endSize;
		popup.mETime = 0;
		popup.mTextMesh.text = text;
		// A zero-time update applies the starting colour, alpha and scale, and turns the popup to
		// the camera, before it is first drawn.
		UpdatePopup(popup, 0);

		if (ShouldPopupWait(popup))
		{
			// waiting list
			popup.mNext = null;
			if (mWaiting == null)
			{
				mWaiting = popup;
			}
			else
			{
				Popup scan = mWaiting;
				while (scan.mNext != null)
				{
					scan = scan.mNext;
				}
				scan.mNext = popup;
			}			
		}
		else
		{
			// active
			popup.mNext = mActivePopups;
			mActivePopups = popup;
		}
	}
	
	//
	// internal
	//

	private Popup
	GetNewPopup()
	{
		Popup popup = null;

		// get from unused list, passing over popups destroyed with their parent
		while (mUnusedPopups != null && mUnusedPopups.mGameObject == null)
		{
			mUnusedPopups = mUnusedPopups.mNext;
		}
		if (mUnusedPopups != null)
		{
			popup = mUnusedPopups;
			mUnusedPopups = mUnusedPopups.mNext;
		}
		else
		{
			// create new popup
			popup = new Popup();

			// attach game object
			popup.mGameObject = GameObject.Instantiate(mPopupPrefab);
			// Only a freshly created popup needs this lookup, and the prefab's first child must
			// carry the TextMesh. A pooled popup keeps both references from its earlier use.
			popup.mTextMesh = popup.mGameObject.transform.GetChild(0).GetComponent<TextMesh>();
		}
		
		return popup;
	}
	
	private bool
	UpdatePopup(Popup popup, float dTime)
	{
		// A popup whose parent was destroyed went with it, and is done.
		if (popup.mGameObject == null)
		{
			return false;
		}
		Vector3 pos = popup.mGameObject.transform.localPosition;
		
		// move
		pos += popup.mVel * dTime;
		popup.mGameObject.transform.localPosition = pos;
		popup.mETime += dTime;
		
		popup.mGameObject.transform.LookAt(Camera.main.transform.position);
		
		// animate size
		if (popup.mETime < popup.mDuration)
		{
			// scale runs from 0 toward 1 over the duration, and invScale eases it along a quarter
			// sine. At half the duration invScale = sin(pi/4) ≈ 0.71, so alpha is 0.71 and the
			// size is 71% of the way from start to end. A duration of 0 or less skips this branch,
			// so the popup finishes at once.
			float scale = popup.mETime / popup.mDuration;
			float invScale = Mathf.Sin(0.5f * scale * Mathf.PI);
			Color c = Color.Lerp(popup.mStartColor, popup.mEndColor, scale);
			c.a = invScale;
			popup.mTextMesh.color = c;
			float scaleS = popup.mStartSize + (popup.mEndSize - popup.mStartSize) * invScale;
			popup.mGameObject.transform.localScale = new Vector3(scaleS, scaleS, scaleS);
			return true;
		}
		else
		{
			popup.mTextMesh.color = new Color(1, 1, 1, 0);
			return false;
		}
	}
	
	private bool
	ShouldPopupWait(Popup popup)
	{
		// A popup destroyed with its parent waits for nothing; the next update finishes it.
		if (popup.mGameObject == null)
		{
			return false;
		}
		// if there are non-complete popups with the same parent as this, then wait
		Popup scan = mActivePopups;
		while (scan != null)
		{
			if (scan.mGameObject != null && scan.mGameObject.transform.parent == popup.mGameObject.transform.parent)
			{
				// Only popups under 60% of their duration block. With a 1-second duration, a
				// same-parent popup at 0.5 s keeps this one waiting, but one at 0.6 s does not.
				if (scan.mETime < (scan.mDuration * 0.6f))
				{
					return true;
				}
			}
				
			scan = scan.mNext;
		}
		
		return false;
	}
	
	/// <summary>
	/// mETime counts seconds since creation and advances only while the popup is on the active
	/// list. mNext links the popup into whichever of the three lists holds it.
	/// </summary>
	public class Popup
	{
		public UnityEngine.GameObject mGameObject;
		public UnityEngine.TextMesh mTextMesh;
		public Vector3 mVel = Vector3.zero;
		public Color mStartColor;
		public Color mEndColor;
		public float mStartSize;
		public float mEndSize;
		public float mDuration;
		public Popup mNext;
		public float mETime;
	}
}
