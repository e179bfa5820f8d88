using System.IO;
using UnityEngine;

/// <summary>
/// Tool behind BladeRenderSheet's close-ups (prefab Utils/BladeUIRenderer): a camera that renders
/// one configuration's assembled blade, tilted toward the viewer, into its target texture and
/// writes it as a square PNG.
/// </summary>
public class BladeUIRenderer : MonoBehaviour
{
	[SerializeField] private Camera renderCamera;
	[SerializeField] private Transform holder;

	private BladeLayer top;
	private BladeDisk middle;
	private BladeDriver bottom;

	/// <summary>
	/// Builds the blade in the configuration's variants, renders it and writes resolution ×
	/// resolution pixels to path.
	/// </summary>
	public void RenderBladeConfig(BladeConfiguration configuration, string path, int resolution) {
		Clear();

		BladePartId id = configuration.Layer.GetBladePartId();
		id.VariantId = configuration.TopVariant;
		top = BladeManager.Instance.GetBladeTopObj(id).GetComponent<BladeLayer>();
		id = configuration.Disk.GetBladePartId();
		id.VariantId = configuration.MiddleVariant;
		middle = BladeManager.Instance.GetBladeMiddleObj(id).GetComponent<BladeDisk>();
		id = configuration.Driver.GetBladePartId();
		id.VariantId = configuration.BottomVariant;
		bottom = BladeManager.Instance.GetBladeBottomObj(id).GetComponent<BladeDriver>();

		Vector3 topPos = Vector3.zero;
		Vector3 middlePos = Vector3.zero;
		Vector3 bottomPos = Vector3.zero;
		ModelComponent.GetPositions(top.transform, middle.transform, bottom.transform, ref topPos, ref middlePos, ref bottomPos);
		PlacePart(top, topPos);
		PlacePart(middle, middlePos);
		PlacePart(bottom, bottomPos);
		holder.localEulerAngles = new Vector3(-20f, 0f, 0f);

		renderCamera.Render();

		RenderTexture.active = renderCamera.targetTexture;
		Texture2D texture = new Texture2D(resolution, resolution, TextureFormat.ARGB32, false);
		texture.ReadPixels(new Rect(0, 0, resolution, resolution), 0, 0);
		texture.Apply();
		File.WriteAllBytes(path, texture.EncodeToPNG());
		Destroy(texture);
	}

	/// <summary>
	/// Removes the rendered blade.
	/// </summary>
	public void Clear() {
		if (top != null) {
			DestroyImmediate(top.gameObject);
		}
		if (middle != null) {
			DestroyImmediate(middle.gameObject);
		}
		if (bottom != null) {
			DestroyImmediate(bottom.gameObject);
		}
		top = null;
		middle = null;
		bottom = null;
	}

	private void PlacePart(BladePart part, Vector3 position) {
		Utility.SetLayer(part.transform, gameObject.layer);
		part.transform.SetParent(holder, false);
		part.transform.localPosition = position;
	}
}
