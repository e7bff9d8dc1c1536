/*
 * Shows and edits the current crew's judge notes, heat value and NPC instances. Awake finds the
 * controls and sends edits and heat-button deltas into the crew data. While the view is enabled it
 * listens for data changes and for added NPC instances. Present fills the fields and builds one
 * list row per existing instance, and Reset removes those rows and clears the fields. Clicking a
 * row selects that instance and opens the NPC instance screen with its portrait off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using UnityEngine.EventSystems;

namespace ZALDELIA.DuskCityCompanion {
    public class JudgeView : BaseView {

        public TMP_InputField notesInputField;

        public Button heatNeg10Button;
        public Button heatNeg5Button;
        public Button heatNeg1Button;
        public TMP_InputField heatInputField;
        public Button heatPos1Button;
        public Button heatPos5Button;
        public Button heatPos10Button;

        public Button createNewNPCButton;
        public RectTransform npcsNull;

        /// <summary>
        /// Holds the subscription made in OnEnable so that OnDisable can dispose it. Once it is
        /// disposed, NPC instances added while the view is hidden no longer create rows.
        /// </summary>
        private IDisposable _crewNPCInstanceSubscription;

        public void Awake() {
            notesInputField = transform.Find("Notes InputField").GetComponent<TMP_InputField>();

            heatNeg10Button = transform.Find("Heat -10 Button").GetComponent<Button>();
            heatNeg5Button = transform.Find("Heat -5 Button").GetComponent<Button>();
            heatNeg1Button = transform.Find("Heat -1 Button").GetComponent<Button>();
            heatInputField = transform.Find("Heat InputField").GetComponent<TMP_InputField>();
            heatPos1Button = transform.Find("Heat +1 Button").GetComponent<Button>();
            heatPos5Button = transform.Find("Heat +5 Button").GetComponent<Button>();
            heatPos10Button = transform.Find("Heat +10 Button").GetComponent<Button>();

            createNewNPCButton = transform.Find("NPCs Frame Image/Create New NPC Button").GetComponent<Button>();
            npcsNull = transform.Find("NPCs Frame Image/Scroll Rect/NPCs Null").GetComponent<RectTransform>();

            // Notes are saved on submit and also on deselect, so clicking away without pressing
            // Enter still stores the text.
            notesInputField.onSubmit.AddListener((string value) => { AppManager.I.CrewData.judgeNotesCD.UpdateStringValue(value, true); });
            notesInputField.onDeselect.AddListener((string value) => { AppManager.I.CrewData.judgeNotesCD.UpdateStringValue(value, true); });

            heatInputField.onSubmit.AddListener((string value) => { AppManager.I.CrewData.heatCD.UpdateStringValue(value, true); });
            heatInputField.onDeselect.AddListener((string value) => { AppManager.I.CrewData.heatCD.UpdateStringValue(value, true); });

            // Each button passes a fixed delta to AdjustCrewHeat, which clamps the result.
            heatNeg10Button.onClick.SetListener(() => { AdjustCrewHeat(-10); });
            heatNeg5Button.onClick.SetListener(() => { AdjustCrewHeat(-5); });
            heatNeg1Button.onClick.SetListener(() => { AdjustCrewHeat(-1); });
            heatPos1Button.onClick.SetListener(() => { AdjustCrewHeat(1); });
            heatPos5Button.onClick.SetListener(() => { AdjustCrewHeat(5); });
            heatPos10Button.onClick.SetListener(() => { AdjustCrewHeat(10); });

            createNewNPCButton.onClick.SetListener(() => {
                GeneralPresenter.I.PresentNPCListScreen();
            });
        }

        /// <summary>
        /// Hooks up only when a crew is loaded. OnDisable undoes each of these registrations.
        /// </summary>
        private void OnEnable() {
            if (AppManager.I.CrewData != null) {
                AppManager.I.CrewData.heatCD.intCallback += UpdateCrewHeat;
                AppManager.I.CrewData.judgeNotesCD.stringCallback += UpdateCrewJudgeNotes;
                // Only additions are observed. Instances that already exist get their rows in
                // Present, so each instance gets exactly one row.
                _crewNPCInstanceSubscription = AppManager.I.CrewData.npcInstances.ObserveAdd().Subscribe(evt => {
                    NPCInstanceListInstance.GetNPCInstanceListInstance(GeneralPresenter.I.judgeView.npcsNull, evt.Value, (arg) => {
                        AppManager.I.NPCInstanceData = evt.Value;
                        GeneralPresenter.I.npcInstanceView.PortraitActive = false;
                        GeneralPresenter.I.PresentNPCInstanceScreen();
                    });
                });
            }

        }

        private void OnDisable() {
            if (AppManager.I.CrewData != null) {
                AppManager.I.CrewData.heatCD.intCallback -= UpdateCrewHeat;
                AppManager.I.CrewData.judgeNotesCD.stringCallback -= UpdateCrewJudgeNotes;
                if (_crewNPCInstanceSubscription != null) {
                    _crewNPCInstanceSubscription.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads CrewData without a null check, so a crew must be loaded before this runs. Heat is
        /// zero-padded to three digits, so 7 shows as "007".
        /// </summary>
        public override void Present() {
            base.Present();

            heatInputField.text = AppManager.I.CrewData.heatCD.IntValue.ToString("000");
            notesInputField.text = AppManager.I.CrewData.judgeNotesCD.StringValue;

            // Since C# 5, each foreach iteration has its own nidm, so each row's click handler
            // selects its own instance.
            foreach (NPCInstanceDataModel nidm in AppManager.I.CrewData.npcInstances) {
                NPCInstanceListInstance.GetNPCInstanceListInstance(GeneralPresenter.I.judgeView.npcsNull, nidm, (arg) => {
                    AppManager.I.NPCInstanceData = nidm;
                    GeneralPresenter.I.npcInstanceView.PortraitActive = false;
                    GeneralPresenter.I.PresentNPCInstanceScreen();
                });
            }
        }

        /// <summary>
        /// Rows are returned first because Present adds rows without checking for existing ones.
        /// Without this step, presenting the view again would show duplicate rows.
        /// </summary>
        public override void Reset(bool hide = true) {

            // remove existing NPC instances from current crew
            foreach(NPCInstanceListInstance nilInstance in npcsNull.GetComponentsInChildren<NPCInstanceListInstance>()) {
                nilInstance.Return();
            }

            heatInputField.text = string.Empty;
            notesInputField.text = string.Empty;
            base.Reset(hide);
        }

        /// <summary>
        /// Worked examples: 995 + 10 clamps to 999, and 3 - 5 clamps to 0. When the heat is already
        /// 0 and the delta is -1, final equals current, so nothing is written and no change
        /// callbacks run.
        /// </summary>
        private void AdjustCrewHeat(int value) {
            int current = AppManager.I.CrewData.heatCD.IntValue;
            int final = Mathf.Clamp(current + value, 0, 999);

            if (final != current) {
                // Writes the new heat as text through the same method the heat input field uses.
                AppManager.I.CrewData.heatCD.UpdateStringValue(final.ToString(), true);
            }
        }

        /// <summary>
        /// The refresh is skipped while the heat field has focus, so a data change cannot overwrite
        /// what the user is typing.
        /// </summary>
        private void UpdateCrewHeat(int value) {
            if (EventSystem.current.currentSelectedGameObject != heatInputField.gameObject) {
                heatInputField.text = value.ToString("000");
            }
        }

        /// <summary>
        /// Follows the same rule as UpdateCrewHeat: text is not replaced while the notes field is
        /// selected.
        /// </summary>
        private void UpdateCrewJudgeNotes(string value) {
            if (EventSystem.current.currentSelectedGameObject != notesInputField.gameObject) {
                notesInputField.text = value;
            }
        }

    }

}
