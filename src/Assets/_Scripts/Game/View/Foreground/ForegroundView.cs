/*
 * Finds the Back button on wake and makes each click step back through the view stack manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion {
    public class ForegroundView : BaseView {

        public Button backButton;

        public void Awake() {

            backButton = transform.Find("Back Button").GetComponent<Button>();
            backButton.onClick.SetListener(() => { ViewStackManager.I.NavigateBack(); });

        }

    }

}
