/*
 * Each frame sums the headline and paragraph heights and, when the sum changes, lifts the content
 * by half of it times the vertical scale; 60 plus 140 at scale 1 gives y = 100.
 */
using UnityEngine;

public class OnboardingContent : MonoBehaviour {

	[SerializeField] private RectTransform headlineRect;
	[SerializeField] private RectTransform paragraphRect;

	private float _contentHeight;

	private void Update() {
		float headlineHeight = headlineRect.sizeDelta.y;
		float bodyHeight = paragraphRect.sizeDelta.y;

		float newContentHeight = headlineHeight + bodyHeight;

		if(_contentHeight != newContentHeight) {
			transform.localPosition = new Vector3(0, (newContentHeight / 2) * transform.localScale.y, 0);
			_contentHeight = newContentHeight;
		}
	}
}
