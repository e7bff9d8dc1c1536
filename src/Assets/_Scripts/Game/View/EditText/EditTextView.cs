/*
 * Finds the edit frame's input image and its Cancel and Ok buttons by child path on wake, and
 * keeps them in public fields; this class attaches no click handlers itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion {
    public class EditTextView : BaseView {

        public Image editInputField;
        public Button cancelButton;
        public Button okButton;

        public void Awake() {

            editInputField = transform.Find("Frame Image/Edit InputField").GetComponent<Image>();
            cancelButton = transform.Find("Frame Image/Cancel Button").GetComponent<Button>();
            okButton = transform.Find("Frame Image/Ok Button").GetComponent<Button>();

        }

    }

}
