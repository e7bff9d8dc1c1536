using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace ZALDELIA.DuskCityCompanion
{
    public class CartelPageInstance : BaseInstance
    {
        public GameObject page1;
        public GameObject page2;

        public void Awake()
        {
            page1 = transform.Find("Page 1 Null").gameObject;
            page2 = transform.Find("Page 2 Null").gameObject;
        }
    }

    public class CartelSelectionInstance : BaseInstance
    {
        public Button selectButton;

        [SerializeField] private string _cartelId;

        public void Awake()
        {
            selectButton = GetComponent<Button>();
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
