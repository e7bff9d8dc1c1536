/*
 * A view whose empty Awake finds no children and wires no handlers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion {
    public class ForgotLoginView : BaseView {

        public void Awake() {
        }

    }

}
