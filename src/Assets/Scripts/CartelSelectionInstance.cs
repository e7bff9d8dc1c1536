/*
 * Binds this button so a tap stores its serialized cartel id on the current character, pops the
 * view stack, then either refreshes the open cartel view or presents the cartel screen for that
 * id.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace ZALDELIA.DuskCityCompanion
{
    public class CartelSelectionInstance : BaseInstance
    {
        public Button selectButton;

        [SerializeField] private string _cartelId;

        public void Awake()
        {
            selectButton = GetComponent<Button>();
            // Nothing happens without a loaded character. IsCartelValid is read before the id is
            // written, so the branch reflects the character's state before this tap.
            selectButton.onClick.SetListener(delegate
            {
                if (AppManager.I.CharacterData != null)
                {
                    if(AppManager.I.CharacterData.IsCartelValid())
                    {
                        AppManager.I.CharacterData.cartelIdCD.UpdateStringValue(_cartelId, true);
                        ViewStackManager.I.NavigateBack();
                        GeneralPresenter.I.cartelView.UpdateCartel();
                    }
                    else
                    {
                        AppManager.I.CharacterData.cartelIdCD.UpdateStringValue(_cartelId, true);
                        ViewStackManager.I.NavigateBack();
                        GeneralPresenter.I.PresentCartelScreenWithID(_cartelId);
                    }
                }
            });
        }
    }
}
