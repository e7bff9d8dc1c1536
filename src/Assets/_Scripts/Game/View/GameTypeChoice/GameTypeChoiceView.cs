/*
 * Lets the user pick a judge or player game. On wake it finds both buttons, and each click records
 * the chosen game type on the app manager and then presents the crew list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion {
    public class GameTypeChoiceView : BaseView {

        public Button judgeButton;
        public Button playerButton;

        public void Awake() {
            judgeButton = transform.Find("Judge Button").GetComponent<Button>();
            playerButton = transform.Find("Player Button").GetComponent<Button>();

            // The game type is set before the crew list is presented, so anything that runs during
            // that presentation already sees the new type.
            judgeButton.onClick.SetListener(() => {
                AppManager.I.gameType = GameType.JUDGE;
                GeneralPresenter.I.PresentCrewList();
            });

            playerButton.onClick.SetListener(() => {
                AppManager.I.gameType = GameType.PLAYER;
                GeneralPresenter.I.PresentCrewList();
            });
        }

    }

}
