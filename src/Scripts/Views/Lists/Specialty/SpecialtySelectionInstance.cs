/*
 * Button that assigns the specialty id set in the inspector to the current character. With no
 * CharacterData a click does nothing; otherwise the id is written to specialtyIdCD and the view
 * navigates back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    public class SpecialtySelectionInstance : BaseInstance
    {
        [SerializeField] private string _specialtyId;

        public Button selectButton;

        public void Awake()
        {
            selectButton = this.GetComponent<Button>();

            selectButton.onClick.SetListener(() =>
            {
                if (AppManager.I.CharacterData != null)
                {
                    // The check runs before the new id is written. If it passes, the existing
                    // specialty view is refreshed; otherwise the specialty screen is presented for
                    // this id.
                    if (AppManager.I.CharacterData.IsSpecialtyValid())
                    {
                        AppManager.I.CharacterData.specialtyIdCD.UpdateStringValue(_specialtyId);
                        ViewStackManager.I.NavigateBack();
                        GeneralPresenter.I.specialtyView.UpdateSpecialty();
                    }
                    else
                    {
                        AppManager.I.CharacterData.specialtyIdCD.UpdateStringValue(_specialtyId);
                        ViewStackManager.I.NavigateBack();
                        GeneralPresenter.I.PresentSpecialtyScreenWithID(_specialtyId);
                    }
                }
            });
        }
    }
}
