using System;
using UnityEngine;
using UnityEngine.UI;

public class BeymasterBladeSkinUnlockPanel : MonoBehaviour
{
	public Text HeadlineText;
	
	public Text SubheadlineText;
	
	public RectTransform BladeHolder;

	private BladeLayer bladeLayer;
	
	private BladeDisk bladeDisk;
	
	private BladeDriver bladeDriver;

	public void Init(BeymasterLevelUnlock unlock)
	{
		// Only the first unlock id is used. The three parts are built from its configuration with
		// their variants applied.
		BladeConfiguration instance = BladeManager.Instance.GetBladeConfiguration(unlock.UnlockIdList[0]);
		bladeLayer = BladeManager.Instance.GetBladeTopObj(instance.GetTopPartId()).GetComponent<BladeLayer>();
		bladeLayer.SetVariant(instance.GetTopPartId().VariantId);
		bladeDisk = BladeManager.Instance.GetBladeMiddleObj(instance.GetMiddlePartId()).GetComponent<BladeDisk>();
		bladeDisk.SetVariant(instance.GetMiddlePartId().VariantId);
		bladeDriver = BladeManager.Instance.GetBladeBottomObj(instance.GetBottomPartId()).GetComponent<BladeDriver>();
		bladeDriver.SetVariant(instance.GetBottomPartId().VariantId);
		Vector3 newLocalPosition = Vector3.zero;
		Vector3 newLocalPosition2 = Vector3.zero;
		Vector3 newLocalPosition3 = Vector3.zero;
		// This fills the three local positions that stack the parts together inside the holder.
		ModelComponent.GetPositions(bladeLayer.transform, bladeDisk.transform, bladeDriver.transform, ref newLocalPosition, ref newLocalPosition2, ref newLocalPosition3);
		// Each part takes the holder's layer before being reparented, so it renders with the
		// holder.
		Utility.SetLayer(bladeLayer.gameObject.transform, BladeHolder.gameObject.layer);
		bladeLayer.transform.SetParent(BladeHolder);
		// Scale is reset to one after reparenting. The holder's own scale then sizes the whole
		// model.
		bladeLayer.transform.localScale = Vector3.one;
		bladeLayer.transform.localPosition = newLocalPosition;
		Utility.SetLayer(bladeDisk.gameObject.transform, BladeHolder.gameObject.layer);
		bladeDisk.transform.SetParent(BladeHolder.transform);
		bladeDisk.transform.localScale = Vector3.one;
		bladeDisk.transform.localPosition = newLocalPosition2;
		Utility.SetLayer(bladeDriver.gameObject.transform, BladeHolder.gameObject.layer);
		bladeDriver.transform.SetParent(BladeHolder.transform);
		bladeDriver.transform.localScale = Vector3.one;
		bladeDriver.transform.localPosition = newLocalPosition3;
		BladeHolder.transform.localPosition = new Vector3(0f, 0f, -100f);
		BladeHolder.transform.localScale = new Vector3(800f, 800f, 800f);
		bladeLayer.transform.localEulerAngles = new Vector3(0f, 180f - bladeLayer.GeoRotation, 0f);
		bladeDisk.transform.localEulerAngles = new Vector3(0f, 180f - bladeDisk.GeoRotation, 0f);
		bladeDriver.transform.localEulerAngles = new Vector3(0f, 180f - bladeDriver.GeoRotation, 0f);
		// The saved blade takes the unlock id in place of whatever id the constructor assigned.
		BladeDescription blade = new BladeDescription(bladeLayer.GetBladePartId(), bladeDisk.GetBladePartId(), bladeDriver.GetBladePartId(), 1, 1, 1);
		blade.Id = unlock.UnlockIdList[0];
		PlayerSaveDataManager.Instance.AddBlade(blade);
		PlayerSaveDataManager.Instance.SavePlayerData();
		HeadlineText.text = bladeLayer.PartName.ToUpper();
		string text = Translator.Instance.Token("beymaster_unlock_skin");
		Debug.Log(text);
		SubheadlineText.text = text;
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
