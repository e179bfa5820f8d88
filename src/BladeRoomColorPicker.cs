/*
 * Expandable color picker that lists a blade part's variants as swatches in a scrollable strip.
 * Init stores the part and rebuilds the swatches; when the panel is open it first animates closed,
 * and the rebuild then happens in OnAnimateCloseComplete because _hasInit is false. BuildSwatches
 * creates a swatch for each variant, and SortSwatches lays them out physical first, then digital,
 * with a divider between the groups, centering them when they fit the 430-wide viewport. Update
 * keeps the scrollbar thumb in step with the strip's position, and clicking a swatch sets the
 * part's variant and tells the blade room model which layer changed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class BladeRoomColorPicker : MonoBehaviour
{
	public Image			colorImage;
	public RectTransform 	viewport;
	public RectTransform 	panelArrow;
	public GameObject 		buttonArrow;
	public GameObject 		closeIcon;
	public GameObject 		editIcon;
	public GameObject 		swatchPrefab;
	public GameObject 		swatchDividerPrefab;
	public RectTransform 	swatchContainer;
	public GameObject 		scrollBar;
	public RectTransform 	scrollbarBack;
	public RectTransform 	scrollbarFront;

	private BladePart currentBladePart;
	private List<BladeRoomColorPickerSwatch> swatches;
	private bool _open;
	/// <summary>
	/// False while a rebuild is pending; OnAnimateCloseComplete rebuilds the swatches only when
	/// this is false.
	/// </summary>
	private bool _hasInit;
	/// <summary>
	/// Set by SortSwatches when the laid-out strip is wider than 430; Open and Close show or fade
	/// the scrollbar only then.
	/// </summary>
	private bool _scrollEnabled;

	/// <summary>
	/// Padding before the first swatch and after the last.
	/// </summary>
	private static float SWATCH_BUFFER = 90.0f;
	private static float SWATCH_SPACING = 2.0f;
	/// <summary>
	/// Gap taken up by the divider between the last physical and the first digital swatch.
	/// </summary>
	private static float SWATCH_DIVIDER_SPACING = 40.0f;

	private EventDispatcher2 _eventDispatcher;
	private GameObject swatchDivider;

	/// <summary>
	/// _open is set first because Close returns at once when it is false; this forces the closed
	/// layout at start.
	/// </summary>
	public void Start() {
		_open = true;
		Close(false);
	}
	
	/// <summary>
	/// With no swatches yet, the panel closes instantly and builds; an open panel animates closed
	/// and rebuilds on completion; a closed panel rebuilds at once.
	/// </summary>
	public void Init(BladePart bladePart) {
		_hasInit = false;
		currentBladePart = bladePart;
		if (swatches != null) {
			if (_open) {
				Close(true);
			} else {
				ClearSwatches();
				BuildSwatches();
			}
		} else {
			Close(false);
			BuildSwatches();
		}
	}
	
	public EventDispatcher2 Dispatch {
		get {
			if (_eventDispatcher == null) _eventDispatcher = new EventDispatcher2();
			return _eventDispatcher;
		}
	}

	private void BuildSwatches() {
		swatches = new List<BladeRoomColorPickerSwatch>();
		int currentVariant = currentBladePart.GetCurrentVariant();
		BladeRoomColorPickerSwatch current = null;
		
		foreach (BladeVariant variant in currentBladePart.GetVariants()) {
			GameObject swatchObject = Instantiate(swatchPrefab);
			BladeRoomColorPickerSwatch swatch = swatchObject.GetComponent<BladeRoomColorPickerSwatch>();
			swatch.SwatchColor = variant.SwatchColor;
			BladePartId id = currentBladePart.GetBladePartId();
			id.VariantId = variant.Id;
			swatch.Digital = PlayerSaveDataManager.Instance.IsBladePartDigital(id);
			swatch.Unlocked = PlayerSaveDataManager.Instance.IsPartUnlocked(id);
			swatch.ID = variant.Id;
			swatch.OnSwatchClick = OnSwatchClick;
			// The current variant's swatch is selected after sorting and moved last among its
			// siblings so it draws on top; every other swatch starts deselected.
			if (variant.Id == currentVariant) {
				current = swatch;
			} else {
				swatch.DeSelect();
			}
			swatches.Add(swatch);
		}
		
		SortSwatches(swatches);
		
		if (current != null) {
			current.transform.SetAsLastSibling();
			colorImage.color = current.SwatchColor;
			current.Select();
		}
		_hasInit = true;
	}
	
	private void SortSwatches(List<BladeRoomColorPickerSwatch> swatches) {
		
		//seperate the lists into physical swatches and digital swatches
		//and create a new list from the seperate lists
		List<BladeRoomColorPickerSwatch> physicalSwatches = new List<BladeRoomColorPickerSwatch>();
		List<BladeRoomColorPickerSwatch> digitalSwatches = new List<BladeRoomColorPickerSwatch>();
		List<BladeRoomColorPickerSwatch> finalSwatches = new List<BladeRoomColorPickerSwatch>();
		
		for (int i = 0; i < swatches.Count; i++) {
			if (swatches[i].Digital) {
				digitalSwatches.Add(swatches[i]);
			} else {
				physicalSwatches.Add(swatches[i]);
			}
		}
		
		foreach (BladeRoomColorPickerSwatch physicalSwatch in physicalSwatches) {
			finalSwatches.Add(physicalSwatch);
		}
		
		foreach (BladeRoomColorPickerSwatch digitalSwatch in digitalSwatches) {
			finalSwatches.Add(digitalSwatch);
		}
		
		//calculate the exact position of the swatches and add them to the swatch container.
		//the positions will get changed if we need to move all of the swatches to the center.
		float currentSwatchPosition = SWATCH_BUFFER;
		// isPhysical holds whether the previous swatch was physical, so a divider is added only at
		// a digital swatch that directly follows a physical one.
		bool isPhysical = true;
		int dividerCount = 0;
		for (int i = 0; i < finalSwatches.Count; i++) {
			BladeRoomColorPickerSwatch swatch = finalSwatches[i];
			swatch.gameObject.transform.SetParent(swatchContainer.transform);
			swatch.gameObject.transform.localScale = swatchContainer.transform.localScale;
			swatch.gameObject.transform.localPosition = new Vector3(0,0,0);
			
			// Example: two physical swatches of width 60, then a digital one, sit at 90 and 152;
			// the running position reaches 214, drops to 212, the divider goes at 212 - 20 = 192,
			// and the digital swatch goes at 212 + 40 = 252.
			if (i > 0 && isPhysical && swatch.Digital) {
				currentSwatchPosition -= SWATCH_SPACING;
				
				GameObject divider = Instantiate(swatchDividerPrefab);
				divider.transform.SetParent(swatchContainer.transform);
				divider.transform.localScale = swatchContainer.transform.localScale;
				divider.transform.localPosition = new Vector3(0,0,0);
				divider.GetComponent<RectTransform>().anchoredPosition = new Vector2(currentSwatchPosition - BladeRoomColorPicker.SWATCH_DIVIDER_SPACING / 2, 0);
				currentSwatchPosition += BladeRoomColorPicker.SWATCH_DIVIDER_SPACING;
				dividerCount++;
			}
			
			swatch.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(currentSwatchPosition, 0);
			isPhysical = !swatch.Digital;
			
			// The last swatch adds no width, so the closing SWATCH_BUFFER is measured from its
			// left position.
			if (i < finalSwatches.Count -1) {
				currentSwatchPosition += swatch.Width + SWATCH_SPACING;
			}
		}
		
		//see if the swatch container needs to scroll.
		float swatchContainerSize = currentSwatchPosition + SWATCH_BUFFER;
		swatchContainer.sizeDelta = new Vector2(swatchContainerSize, 105);
		
		if (swatchContainerSize > 430) {
			_scrollEnabled = true;
		} else {
			_scrollEnabled = false;
			
			float buffer = (430 - swatchContainerSize) / 2 + SWATCH_BUFFER;
			float swatchShift = buffer - finalSwatches[0].gameObject.GetComponent<RectTransform>().anchoredPosition.x;
			
			float finalSwatchPosition = 0;
			foreach(Transform swatchTransform in swatchContainer.transform) {
				RectTransform swatch = swatchTransform.GetComponent<RectTransform>();
				float startX = swatch.anchoredPosition.x;
				swatch.anchoredPosition = new Vector2(startX + swatchShift, 0);
				finalSwatchPosition = Mathf.Max(swatch.anchoredPosition.x, finalSwatchPosition);
			}
			
			swatchContainer.sizeDelta = new Vector2(430, 105);
		}
	}
	
	/// <summary>
	/// Removes the swatch objects and any other children of the container, such as dividers, then
	/// empties the list.
	/// </summary>
	private void ClearSwatches() {
		foreach (BladeRoomColorPickerSwatch swatch in swatches) {
			Destroy(swatch.gameObject);
		}
		foreach (Transform child in swatchContainer.transform) {
			Destroy(child.gameObject);
		}
		
		swatches.Clear();
	}
	
	public void Show() {
		gameObject.SetActive(true);
	}
	
	public void Hide() {
		Close(false);
		gameObject.SetActive(false);
	}
	
	public void OnClick() {
		if (_open) {
			Close();
		} else {
			Open();
		}
	}

	/// <summary>
	/// Maps the strip's x offset, which runs from 0 to viewport width minus strip width, onto the
	/// thumb range of 0 to track width minus thumb width, with the thumb width set to the track
	/// width times viewport over strip. Example: viewport 430, strip 860 and track 200 give a
	/// 100-wide thumb, and a strip at -215 puts the thumb at 50. Overshoot past the start is
	/// clamped and subtracted from the thumb width.
	/// </summary>
	public void Update() {
		panelArrow.anchoredPosition = new Vector2(-viewport.sizeDelta.x, 0);
		
		float swatchContainerPosition = swatchContainer.anchoredPosition.x;
		float colorPickerViewportWidth = viewport.sizeDelta.x;
		float swatchContainerWidth = swatchContainer.sizeDelta.x;
        float scrollPercentage = colorPickerViewportWidth / swatchContainerWidth;
		Vector2 swatchContainerRange = new Vector2(0, colorPickerViewportWidth - swatchContainerWidth);
		
		float scrollbarContainerWidth = scrollbarBack.sizeDelta.x;
		float scrollbarSizeDelta = scrollbarContainerWidth * scrollPercentage;
		Vector2 scrollbarRange = new Vector2(0, scrollbarContainerWidth - scrollbarSizeDelta);
		 
		float x = (swatchContainerPosition - swatchContainerRange.x) * scrollbarRange.magnitude / -swatchContainerRange.magnitude + scrollbarRange.x;
		float diff = 0;
		if (x < scrollbarRange.x) {
			diff = Math.Abs(x);
			x = scrollbarRange.x;
		}
		if (x > scrollbarRange.y) {
			diff = x - scrollbarRange.y;
		}
		
		scrollbarSizeDelta -= diff;
		
		scrollbarFront.sizeDelta = new Vector2(scrollbarSizeDelta, 6);
        scrollbarFront.anchoredPosition = new Vector2(x, 0);
	}
	
	/// <summary>
	/// Selects the matching swatch and deselects all the others; the part's type decides whether
	/// the model's top, middle or bottom variant change is called.
	/// </summary>
	private void OnSwatchClick(int variantID) {
		foreach (BladeRoomColorPickerSwatch swatch in swatches) {
			if (swatch.ID == variantID) {
				swatch.Select();
				currentBladePart.SetVariant(variantID);
				colorImage.color = swatch.SwatchColor;
				swatch.transform.SetAsLastSibling();
				
				if (currentBladePart is BladeLayer) {
					BladeRoomModel.Instance.ChangeTopVariant();
				}
				if (currentBladePart is BladeDisk) {
					BladeRoomModel.Instance.ChangeMiddleVariant();
				}
				if (currentBladePart is BladeDriver) {
					BladeRoomModel.Instance.ChangeBottomVariant();
				}
			} else {
				swatch.DeSelect();
			}
		}
	}
	
	/// <summary>
	/// Resets the strip to its start and animates the viewport width from 0 to 430.
	/// </summary>
	private void Open() {
		swatchContainer.anchoredPosition = new Vector2(0, 0);
		viewport.gameObject.SetActive(true);
		viewport.gameObject.AnimateSizeTo(new Vector2(430, 105), 0.35f, EaseMode.InOut, EaseType.Quartic, new Vector2(0, 105));
		closeIcon.SetActive(true);
		editIcon.SetActive(false);
		buttonArrow.SetActive(false);
		panelArrow.gameObject.SetActive(true);
		if (_scrollEnabled) {
			scrollBar.SetActive(true);
			scrollBar.AnimateAlphaTo(1, 0.25f, EaseMode.In, EaseType.Quartic, 0f);
		}
		_open = true;
		Dispatch.DispatchEvent("open");
	}
	
	/// <summary>
	/// Does nothing when already closed. An animated close finishes in OnAnimateCloseComplete; the
	/// instant path applies the closed layout and raises close at once.
	/// </summary>
	public void Close(bool animate = true) {
		if (!_open) return;
		
		if (animate) {
			Vector2 from = viewport.GetComponent<RectTransform>().sizeDelta;
			viewport.gameObject.AnimateSizeTo(new Vector2(0, 105), 0.35f, EaseMode.In, EaseType.Quartic, from, 0, OnAnimateCloseComplete);
			if (_scrollEnabled) {
				scrollBar.AnimateAlphaTo(0, 0.25f, EaseMode.In, EaseType.Quartic);
			}
		} else {
			viewport.sizeDelta = new Vector2(0, 105);
			viewport.gameObject.SetActive(false);
			closeIcon.SetActive(false);
			editIcon.SetActive(true);
			buttonArrow.SetActive(true);
			panelArrow.gameObject.SetActive(false);
			scrollBar.SetActive(false);
			_open = false;
			Dispatch.DispatchEvent("close");
		}
	}
	
	private void OnAnimateCloseComplete() {
		if (!_hasInit) {
			ClearSwatches();
			BuildSwatches();
		}
		viewport.gameObject.SetActive(false);
		closeIcon.SetActive(false);
		editIcon.SetActive(true);
		buttonArrow.SetActive(true);
		panelArrow.gameObject.SetActive(false);
		scrollBar.SetActive(false);
		_open = false;
		Dispatch.DispatchEvent("close");
	}
}
