using UnityEngine;
using Spine.Unity;

/// <summary>
/// Scene beside the pre-battle blade picker that shows the selected blade's spirit (the prefab
/// Spirits/&lt;name&gt;) tinted with the blade's colour.
/// </summary>
public class BladeSelectAvatarScene : MonoBehaviour
{
	[SerializeField] private Transform avatarContainer;

	private string currentSpirit;
	private GameObject currentAvatar;

	/// <summary>
	/// A spirit with no prefab leaves the scene empty.
	/// </summary>
	public void SetAvatar(string spirit, Color color) {
		if (spirit != currentSpirit) {
			currentSpirit = spirit;
			if (currentAvatar != null) {
				Destroy(currentAvatar);
				currentAvatar = null;
			}

			GameObject prefab = Resources.Load<GameObject>("Spirits/" + spirit);
			if (prefab != null) {
				currentAvatar = Instantiate(prefab);
				currentAvatar.transform.SetParent(avatarContainer, false);
				Utility.SetLayer(currentAvatar.transform, gameObject.layer);
			}
		}

		if (currentAvatar != null) {
			foreach (SkeletonAnimation skeletonAnimation in currentAvatar.GetComponentsInChildren<SkeletonAnimation>()) {
				skeletonAnimation.skeleton.SetColor(color);
			}
		}
	}
}
