/*
 * Builds a three-part blade for a level-reward unlock inside a UI holder, adds it to the player's
 * saved blades and shows its top part's name. Init reads the blade configuration for the first
 * unlock id, gets the top, middle and bottom part objects from the blade manager and applies each
 * part's variant. It then stacks the parts under the holder at positions from ModelComponent,
 * scales and turns them for display, records a blade description built from those parts and saves
 * at once.
 */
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
		BladeConfiguration configuration = BladeManager.Instance.GetBladeConfiguration(unlock.UnlockIdList[0]);
		bladeLayer = BladeManager.Instance.GetBladeTopObj(configuration.GetTopPartId()).GetComponent<BladeLayer>();
		bladeLayer.SetVariant(configuration.GetTopPartId().VariantId);
		bladeDisk = BladeManager.Instance.GetBladeMiddleObj(configuration.GetMiddlePartId()).GetComponent<BladeDisk>();
		bladeDisk.SetVariant(configuration.GetMiddlePartId().VariantId);
		bladeDriver = BladeManager.Instance.GetBladeBottomObj(configuration.GetBottomPartId()).GetComponent<BladeDriver>();
		bladeDriver.SetVariant(configuration.GetBottomPartId().VariantId);
		Vector3 layerPosition = Vector3.zero;
		Vector3 diskPosition = Vector3.zero;
		Vector3 driverPosition = Vector3.zero;
		// Fills the three positions with the stacked placement for these parts; each one becomes
		// that part's local position after reparenting.
		ModelComponent.GetPositions(bladeLayer.transform, bladeDisk.transform, bladeDriver.transform, ref layerPosition, ref diskPosition, ref driverPosition);
		// Each part takes the holder's layer so it renders with it, and its scale resets to one so
		// the holder's 800 scale sizes the whole model.
		Utility.SetLayer(bladeLayer.gameObject.transform, BladeHolder.gameObject.layer);
		bladeLayer.transform.SetParent(BladeHolder);
		bladeLayer.transform.localScale = Vector3.one;
		bladeLayer.transform.localPosition = layerPosition;
		Utility.SetLayer(bladeDisk.gameObject.transform, BladeHolder.gameObject.layer);
		bladeDisk.transform.SetParent(BladeHolder.transform);
		bladeDisk.transform.localScale = Vector3.one;
		bladeDisk.transform.localPosition = diskPosition;
		Utility.SetLayer(bladeDriver.gameObject.transform, BladeHolder.gameObject.layer);
		bladeDriver.transform.SetParent(BladeHolder.transform);
		bladeDriver.transform.localScale = Vector3.one;
		bladeDriver.transform.localPosition = driverPosition;
		BladeHolder.transform.localPosition = new Vector3(0f, 0f, -100f);
		BladeHolder.transform.localScale = new Vector3(800f, 800f, 800f);
		// Each part faces 180 degrees minus its own GeoRotation, offsetting for how that part's
		// model is oriented.
		bladeLayer.transform.localEulerAngles = new Vector3(0f, 180f - bladeLayer.GeoRotation, 0f);
		bladeDisk.transform.localEulerAngles = new Vector3(0f, 180f - bladeDisk.GeoRotation, 0f);
		bladeDriver.transform.localEulerAngles = new Vector3(0f, 180f - bladeDriver.GeoRotation, 0f);
		// Part ids are read back from the placed objects, and the blade id is taken from the
		// unlock.
		BladeDescription blade = new BladeDescription(bladeLayer.GetBladePartId(), bladeDisk.GetBladePartId(), bladeDriver.GetBladePartId(), 1, 1, 1);
		blade.Id = unlock.UnlockIdList[0];
		PlayerSaveDataManager.Instance.AddBlade(blade);
		PlayerSaveDataManager.Instance.SavePlayerData();
		HeadlineText.text = bladeLayer.PartName.ToUpper();
		string subheadline = Translator.Instance.Token("beymaster_unlock_skin");
		Debug.Log(subheadline);
		SubheadlineText.text = subheadline;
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
