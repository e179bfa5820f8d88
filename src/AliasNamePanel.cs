/*
 * Shows an alias in upper case and fades the panel in, either as a full open or as a shorter
 * refresh when the alias changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AliasNamePanel : MonoBehaviour
{	
	public Text aliasText;
	
	public bool _isOpen;
	
	public void UpdateContent(string aliasName, bool refresh)
	{
		// The comparison ignores case, so a name that differs only in case neither rewrites the
		// text nor triggers a refresh.
		if (aliasText.text.ToLower() == aliasName.ToLower())
		{
			return;
		}
		aliasText.text = aliasName.ToUpper();
		if (refresh)
		{
			Refresh();
		}
	}

	public void Open()
	{
		gameObject.SetActive(true);
		gameObject.AnimateAlphaTo(1f, 0.5f, EaseMode.Out, EaseType.Exponential, 0f, 0.75f);
		_isOpen = true;
	}
	
	private void Refresh()
	{
		gameObject.SetActive(true);
		gameObject.AnimateAlphaTo(1f, 0.35f, EaseMode.Out, EaseType.Exponential, 0f, 0f);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		_isOpen = false;
	}
}
