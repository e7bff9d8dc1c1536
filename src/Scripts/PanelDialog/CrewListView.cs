/*
 * Shows the player's crews as CrewListInstance rows under crewsNull and keeps that list in step
 * while the view is enabled. Present returns any existing rows, then builds one row for each entry
 * in AppManager.I.PlayerData.crews. OnEnable subscribes to additions to that collection and adds a
 * row for each new crew, and OnDisable disposes the subscription. Clicking a row stores its crew
 * in AppManager.I.CrewData and opens the crew screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;

namespace ZALDELIA.DuskCityCompanion
{
    public class CrewListView : BaseView
    {
        public Button createCrewButton;
        public Button joinCrewButton;
        public RectTransform crewsNull;

        private IDisposable _playerCrewsSubscription;

        public void Awake()
        {
            createCrewButton = transform.Find("Frame Image/Create Crew Button").GetComponent<Button>();
            joinCrewButton = transform.Find("Frame Image/Join Crew Button").GetComponent<Button>();
            crewsNull = transform.Find("Frame Image/Scroll Rect/Crews Null").GetComponent<RectTransform>();

            createCrewButton.onClick.SetListener(() => { AppManager.I.CreateCrew(); });
            joinCrewButton.onClick.SetListener(() => { GeneralPresenter.I.PresentJoinCrewScreen(); });
        }

        public override void Present()
        {
            base.Present();
            // Old rows are returned before the rebuild, so calling Present more than once does not
            // list a crew twice.
            foreach (var crewListInstance in crewsNull.GetComponentsInChildren<CrewListInstance>())
            {
                crewListInstance.Return();
            }

            foreach (var crew in AppManager.I.PlayerData.crews)
            {
                // The lambda ignores its argument and uses the crew captured from the loop;
                // foreach gives each pass its own variable, so each row opens its own crew.
                CrewListInstance.GetCrewListInstance(crewsNull, crew, (arg) => 
                {
                    AppManager.I.CrewData = crew;
                    GeneralPresenter.I.PresentCrewScreen();
                }, null, true);
            }
        }

        /// <summary>
        /// Rows are returned before the base reset runs.
        /// </summary>
        public override void Reset(bool hide = true)
        {
            foreach (var item in crewsNull.GetComponentsInChildren<CrewListInstance>())
            {
                item.Return();
            }

            base.Reset(hide);
        }

        void OnEnable()
        {
            if (AppManager.I.PlayerData != null)
            {
                // The subscription is made only if PlayerData already exists when the view is
                // enabled; if it is null, crews added later get no row until the next enable or
                // Present. New rows go into the container of the crewListView held by
                // GeneralPresenter.
                _playerCrewsSubscription = AppManager.I.PlayerData.crews.ObserveAdd().Subscribe(evt => 
                    CrewListInstance.GetCrewListInstance(GeneralPresenter.I.crewListView.crewsNull, evt.Value, (arg) => 
                    {
                        AppManager.I.CrewData = evt.Value;
                        GeneralPresenter.I.PresentCrewScreen();
                    }, null, true));
            }
        }

        void OnDisable()
        {
            // OnEnable makes a new subscription each time, so disposing it here stops older ones
            // from adding duplicate rows.
            if (_playerCrewsSubscription != null) _playerCrewsSubscription.Dispose();
        }
    }
}
