/*
 * Drives the specialty screen's one button from the character's state. With a valid specialty the
 * button reads Change and opens the specialty list. Otherwise it reads Select, and a click stores
 * the given id on the character and goes back two screens.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZALDELIA.DuskCityCompanion
{
	public class SpecialtyView : BaseView
	{
		public Button selectButton;
		public TextMeshProUGUI selectText;

		public void Awake()
		{
			selectButton = transform.Find("Select Button").GetComponent<Button>();
			selectText = transform.Find("Select Button/Text").GetComponent<TextMeshProUGUI>();
		}

		public void PresentWithID(string specialtyId)
		{
			Present();

			if (AppManager.I.CharacterData.IsSpecialtyValid())
			{
				selectText.text = "Change";

				selectButton.onClick.SetListener(() =>
				{
					GeneralPresenter.I.PresentSpecialtyListScreen();
				});
			}
			else
			{
				selectText.text = "Select";

				selectButton.onClick.SetListener(() =>
				{
					AppManager.I.CharacterData.specialtyIdCD.UpdateStringValue(specialtyId, true);
					ViewStackManager.I.NavigateBack();
					ViewStackManager.I.NavigateBack();
				});
			}
		}

		/// <summary>
		/// Rebuilds the button from the stored id, then shows the foreground view again.
		/// </summary>
		public void UpdateSpecialty()
		{
			PresentWithID(AppManager.I.CharacterData.specialtyIdCD.StringValue);

			GeneralPresenter.I.foregroundView.Present();
		}
	}
}
