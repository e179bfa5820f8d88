/*
 * Scrolls a horizontal row of cells held in ContainerRect through pointer drags, short swipes and
 * momentum throws, then eases the container onto the nearest cell. Presses reach ScrollGrid
 * directly or are forwarded from a ScrollGridCell. Update moves the container each frame, and
 * every frame ends by focusing the nearest cell and raising OnFocusCellChange when that cell
 * changes. Cells must come through AddCell, which sets their positions and indices and routes
 * their button clicks to OnCellClicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ScrollGrid : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public event System.Action OnFocusCellChange;

	public RectTransform ContainerRect;

	public float Spacing = 10.0f;

	public float Momentum = 0.9f;

	/// <summary>
	/// x is the largest and y the smallest absolute drag distance, in the grid's local units, that
	/// still counts as a swipe. SwipeTimeThreshold caps the drag time in seconds.
	/// </summary>
	public Vector2 SwipeDistanceThreshold = new Vector2(400.0f, 2.0f);
	public float SwipeTimeThreshold = 0.2f;

	private List<ScrollGridCell> mCells;

	private bool mDragging;

	/// <summary>
	/// Equals the x position of the last added cell, so the container's x scrolls from 0 down to
	/// -mContainerWidth. Beyond either end, drag moves and throws are damped.
	/// </summary>
	private float mContainerWidth;

	private float mPointerMoveX;
	private float mCurrPointerX;
	private float mThrowSpeedX;
	private bool mThrown;

	private RectTransform mRectTrans;
	private BasicTween settleTween;
    private ScrollGridCell mFocusCell;

	private float mDragDistance;
	private float mDragTime;

	private bool mSwipped;
	private ScrollGridCell mBeginDragCell;

	public void AddCell(ScrollGridCell cell)
	{
		if(mCells == null)
		{
			mCells = new List<ScrollGridCell>();
		}

		cell.CellRect.SetParent(ContainerRect);
		cell.transform.localPosition = Vector3.zero;
		cell.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Every offset uses the new cell's own width, so cells line up evenly only if all share
        // one width. Example: width 200 and spacing 10 place the third cell (count 2) at 2*200 +
        // 2*10 = 420.
        float posX = mCells.Count * cell.Width + mCells.Count * Spacing;
        cell.CellRect.anchoredPosition = new Vector2(posX, 0.0f);

		cell.Grid = this;
		// Computed with the count before this cell is added, so it equals posX. In the example
		// above the scroll range becomes 0 to -420.
		mContainerWidth = (float)(mCells.Count) * cell.Width + mCells.Count * Spacing;
		cell.Index = mCells.Count;
		cell.AddClickListener();
		mCells.Add(cell);
	}

    public void SetFocusCell()
    {
        ScrollGridCell cell = GetNearestCell();
		if(mFocusCell == cell)
		{
			return;
		}

        mFocusCell = cell;

		if(mCells == null)
		{
			return;
		}

		for(int i = 0; i < mCells.Count; ++i)
		{
			if(mCells[i] == mFocusCell)
			{
				mCells[i].Focused = true;
			}
			else
			{
				mCells[i].Focused = false;
			}
		}

		if(OnFocusCellChange != null)
		{
			OnFocusCellChange();
		}
    }

	public ScrollGridCell FocusCell
	{
		get
		{
			return mFocusCell;
		}
	}

	public void OnDestroy()
	{
		if(mCells == null)
		{
			return;
		}

		for(int i = 0; i < mCells.Count; ++i)
		{
			mCells[i].RemoveClickListener();
		}

		mCells = null;
	}

	#region input
	/// <summary>
	/// A press stops any settle tween or throw in progress and re-reads the pointer so the first
	/// drag delta starts here. It also remembers the focused cell as the base for swipe targets.
	/// </summary>
	public void OnPointerDown(PointerEventData data)
	{
		mDragging = true;
		settleTween = null;
		mThrown = false;
		UpdatePointer();
		mThrowSpeedX = 0.0f;
		mPointerMoveX = 0.0f;
		mDragTime = 0.0f;
		mDragDistance = 0.0f;
		mSwipped = false;
		mBeginDragCell = mFocusCell;
	}

    public void OnPointerUp(PointerEventData data)
    {
        mDragging = false;

		// A short, fast flick counts as a swipe. Example with defaults: a drag of -50 units in 0.1
		// seconds passes (2 < 50 < 400 and 0.1 < 0.2), and because it is negative it moves to the
		// next cell. A 500-unit drag, or one lasting 0.3 seconds, becomes a throw instead.
		if(Mathf.Abs(mDragDistance) < SwipeDistanceThreshold.x && Mathf.Abs(mDragDistance) > SwipeDistanceThreshold.y && mDragTime < SwipeTimeThreshold)
		{
			if(mDragDistance < 0.0f)
			{
				mSwipped = SwipeLeft();
			}
			else
			{
				mSwipped = SwipeRight();
			}

			// When a neighbor exists, the settle tween handles the move. At either end the release
			// falls through to an ordinary throw.
			if(mSwipped)
			{
				mThrown = false;
				mThrowSpeedX = 0.0f;
				return;
			}
		}

        // The last frame's pointer delta becomes the throw's starting speed, in units per frame.
        mThrowSpeedX = mPointerMoveX;
        mThrown = true;
    }

	/// <summary>
	/// Targets the cell one index after the one focused at pointer down and tweens the container x
	/// to the negative of that cell's x, so the two cancel. Returns false at the last cell.
	/// </summary>
	private bool SwipeLeft()
	{
		bool swiped = false;

		int beginIndex = mBeginDragCell.Index;
		int endIndex = beginIndex + 1;

		if(endIndex < mCells.Count)
		{
			swiped = true;
			ScrollGridCell cell = mCells[endIndex];
			settleTween = new BasicTween(ContainerRect.anchoredPosition.x, -cell.CellRect.anchoredPosition.x, 0.35f, Ease.QuartEaseOut);
		}
		else
		{
			swiped = false;
		}

		return swiped;
	}

	private bool SwipeRight()
	{
		bool swiped = false;

		int beginIndex = mBeginDragCell.Index;
		int endIndex = beginIndex - 1;

		if(endIndex > -1)
		{
			swiped = true;
			ScrollGridCell cell = mCells[endIndex];
			settleTween = new BasicTween(ContainerRect.anchoredPosition.x, -cell.CellRect.anchoredPosition.x, 0.35f, Ease.QuartEaseOut);
		}
		else
		{
			swiped = false;
		}

		return swiped;
	}

	#endregion

	public void Update()
	{
		if(mCells == null || mCells.Count == 0)
		{
			return;
		}

        if(mDragging)
        {
            UpdatePointer();

            float moveX = mPointerMoveX;

			// Past either end, moves that push further out are quartered, giving a rubber-band
			// feel. A later throw and settle bring the container back onto a cell.
			if(ContainerRect.anchoredPosition.x > 0.0f && moveX > 0.0f)
			{
				moveX *= 0.25f;
			}

			if(ContainerRect.anchoredPosition.x < -mContainerWidth && moveX < 0.0f)
			{
				moveX *= 0.25f;
			}

            ContainerRect.anchoredPosition = new Vector2(ContainerRect.anchoredPosition.x + moveX, ContainerRect.anchoredPosition.y);

            // Moves above 2 units per frame make each cell drop its button press. The resulting
            // pointer exit also keeps that button from reporting a click.
            if(Mathf.Abs(mPointerMoveX) > 2.0f)
            {
                for(int i = 0; i < mCells.Count; ++i)
                {
                    mCells[i].OnGridScroll();
                }
            }
			mDragDistance += moveX;
			mDragTime += Time.deltaTime;
        }

        if(mThrown)
        {
            // Speed decays by Momentum each frame, and is halved again past the ends. Example: a
            // throw of 20 at 0.9 falls below 0.1 after about 51 frames; the nearest cell is then
            // focused and eased into place.
            mThrowSpeedX = mThrowSpeedX * Momentum;
            if(ContainerRect.anchoredPosition.x > 0.0f || ContainerRect.anchoredPosition.x < -mContainerWidth)
            {
                mThrowSpeedX = mThrowSpeedX * 0.5f;
            }
            ContainerRect.anchoredPosition = new Vector2(ContainerRect.anchoredPosition.x + mThrowSpeedX, ContainerRect.anchoredPosition.y);

            if(Mathf.Abs(mThrowSpeedX) < 0.1f)
            {
                mThrowSpeedX = 0.0f;
                mThrown = false;
                SetFocusCell();
                settleTween = new BasicTween(ContainerRect.anchoredPosition.x, -mFocusCell.CellRect.anchoredPosition.x, 0.35f, Ease.QuartEaseInOut);
            }
        }

		// The current tween value is written before the tween advances. On completion the
		// container is snapped exactly to the target.
		if(settleTween != null)
		{
			ContainerRect.anchoredPosition = new Vector2(settleTween.value, ContainerRect.anchoredPosition.y);
			settleTween.Update();
			if(settleTween.IsComplete)
			{
				ContainerRect.anchoredPosition = new Vector2(settleTween.to, ContainerRect.anchoredPosition.y);
				settleTween = null;
			}
		}

        SetFocusCell();
	}	

    private void UpdatePointer()
    {
        Vector2 screenPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(RectTrans, screenPos, UIManager.Instance.UICamera, out localPoint);

		mPointerMoveX = localPoint.x - mCurrPointerX;
		mCurrPointerX = localPoint.x;
    }

    private RectTransform RectTrans
    {
        get
        {
            if(mRectTrans == null)
            {
                mRectTrans = GetComponent<RectTransform>();
            }

            return mRectTrans;
        }
    }

    /// <summary>
    /// Picks the cell with the smallest |cell x + container x|. Example: a container at -410 with
    /// cells at 0, 210 and 420 gives 410, 200 and 10, so the third cell wins. On a tie the earlier
    /// cell is kept.
    /// </summary>
    private ScrollGridCell GetNearestCell()
    {
		if(mCells == null)
		{
			return null;
		}

        float xPos = ContainerRect.anchoredPosition.x;

        ScrollGridCell cell = mCells[0];
        float dist = Mathf.Abs(cell.CellRect.anchoredPosition.x + xPos);

		foreach(ScrollGridCell c in mCells)
		{
			float cDist = Mathf.Abs(c.CellRect.anchoredPosition.x + xPos);
			if(cDist < dist)
			{
				dist = cDist;
				cell = c;
			}
		}

        return cell;
    }

	/// <summary>
	/// Clicking the focused cell does nothing. Any other cell steps the grid one cell from the
	/// pointer-down focus toward the clicked side, which is not necessarily onto the clicked cell.
	/// </summary>
	public void OnCellClicked(ScrollGridCell cell)
	{
		if(cell.Focused)
		{
			//if we dragged and let go on the same cell
			//keep doing our thing
			return;
		}

		//otherwise, go to it
		if(cell.Index < mBeginDragCell.Index)
		{
			mSwipped = SwipeRight();
		}
		else
		{
			mSwipped = SwipeLeft();
		}

		if(mSwipped)
		{
			mThrown = false;
			mThrowSpeedX = 0.0f;
			return;
		}
	}
}

/// <summary>
/// Forwards its pointer down and up to the owning grid, so pressing a cell starts a grid drag. It
/// also relays button clicks to the grid and reports its rect size for layout.
/// </summary>
public class ScrollGridCell : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public SnappyButton2 Button;

    private RectTransform mCellRect;
    public RectTransform CellRect
    {
        get
        {
            if(mCellRect == null)
            {
                mCellRect = GetComponent<RectTransform>();
            }
            return mCellRect;
        }
    }

	private ScrollGrid mContainerGrid;
	public ScrollGrid Grid
	{
		get
		{
			return mContainerGrid;
		}
		
		set
		{
			mContainerGrid = value;
		}
	}

	private bool mFocused;
	private int mIndex = -1;

	public int Index
	{
		get
		{
			return mIndex;
		}

		set
		{
			mIndex = value;
		}
	}

	public bool Focused
	{
		get
		{
			return mFocused;
		}

		set
		{
			mFocused = value;
		}
	}

	public void AddClickListener()
	{
		Button.AddEventListener(SnappyButtonEvent.CLICK, OnButtonClick);
	}

	public void RemoveClickListener()
	{
		Button.RemoveEventListener(SnappyButtonEvent.CLICK, OnButtonClick);
	}

	private void RemoveAnimations()
	{		
		AnimateScale animScale = this.gameObject.GetComponent<AnimateScale>();		
		if(animScale != null)
		{
			GameObject.DestroyImmediate(animScale);
		}
	}

	public float Width
	{
		get
		{
			// sizeDelta equals the rect's width only when its horizontal anchors coincide.
			return CellRect.sizeDelta.x;
		}
	}

	public float Height
	{
		get
		{
			return CellRect.sizeDelta.y;
		}
	}	

	public void OnPointerDown(PointerEventData data)
	{
		Grid.OnPointerDown(data);
	}

	public void OnPointerUp(PointerEventData data)
	{
		Grid.OnPointerUp(data);
	}

	private void OnButtonClick(string id)
	{
		Grid.OnCellClicked(this);
	}

	public void OnGridScroll()
	{
		if(Button)
		{
			Button.OnPointerExit(null);
		}
	}
}
