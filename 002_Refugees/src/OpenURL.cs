/*
 * Opens one of two fixed web pages and completes at once, without waiting for the browser.
 */
using FastSerialization;
using Refugees.Common.Types;
using Refugees.EditorAttributes;
using UnityEngine;

public class OpenURL : HighwayAction
{
	public OpenURL()
	{
	}

	[EditInEditor]
	public SStringProperty url
	{
		get;
		set;
	}

	public override void Invoke()
	{
		base.Invoke();
		// Either condition alone selects the Russian page: a localization id of "ru" or a Russian
		// system language.
		if (LocalizationManager.GetCurrent().id == "ru" || Application.systemLanguage == SystemLanguage.Russian)
		{
			Application.OpenURL("https://survey.example/to/form-ru");
		}
		else
		{
			Application.OpenURL("https://survey.example/to/form-en");
		}
		base.Done();
	}

	public override void OnSerialize(SMAP map)
	{
		base.OnSerialize(map);
		map["url"] = this.url;
	}

	public override void OnDeserialize(SMAP map)
	{
		base.OnDeserialize(map);
		this.url = (map["url"] as SStringProperty);
	}
}
