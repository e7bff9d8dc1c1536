/*
 * Shows one cartel's two-page panel: PresentWithID picks a prefab from the id string, spawns it
 * under this view and wires the page and select buttons, while Update turns horizontal swipes into
 * page flips. The pages are the prefab's "Page 1 Null" and "Page 2 Null" children, which ShowPage1
 * and ShowPage2 toggle together with the arrow buttons. A prefab must have been spawned before any
 * page switch runs. Reset and UpdateCartel destroy the spawned prefab and clear the page
 * references, and UpdateCartel then rebuilds from the stored cartel id.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZALDELIA.DuskCityCompanion
{
	public class CartelView : BaseView
	{
		/// <summary>
		/// Each of these prefabs answers one id string in PresentWithID.
		/// </summary>
		[SerializeField] private GameObject cartelCirclePrefab = default;
		[SerializeField] private GameObject cartelTheFamilyPrefab = default;
		[SerializeField] private GameObject cartelForgottenPrefab = default;
		[SerializeField] private GameObject cartelGravediggerPrefab = default;
		[SerializeField] private GameObject cartelMummerPrefab = default;
		[SerializeField] private GameObject cartelRedLotusPrefab = default;
		[SerializeField] private GameObject cartelTheVespersPrefab = default;
		[SerializeField] private GameObject cartelWardenPrefab = default;		
		[SerializeField] private GameObject cartelTheChurchPrefab = default;
		[SerializeField] private GameObject cartelTheHangedPrefab = default;
		[SerializeField] private GameObject cartelIndependentPrefab = default;

		public Button prevPageButton, selectButton, nextPageButton;
        public TextMeshProUGUI selectText;

		/// <summary>
		/// The spawned prefab instance and its two page children.
		/// </summary>
		private GameObject _spawnedCartelGO, _page1GO, _page2GO;
		/// <summary>
		/// Swipe tracking in screen pixels: the first touch of the current drag, the latest touch,
		/// and this frame's touch.
		/// </summary>
		private Vector2 _touchPos, _firstPos, _lastPos;
		private float _dragMagnitude;
		private bool _bWasTouching;
		/// <summary>
		/// Time.time of the last page flip, used as a cooldown for swipes.
		/// </summary>
		private float _lastSwitchTime;

		public void Awake()
		{
			// The children are found by fixed names, so renaming one in the hierarchy breaks Awake
			// when GetComponent is called.
			prevPageButton = transform.Find("Prev Page Button").GetComponent<Button>();
			selectButton = transform.Find("Select Button").GetComponent<Button>();
			selectText = transform.Find("Select Button/Text").GetComponent<TextMeshProUGUI>();
			nextPageButton = transform.Find("Next Page Button").GetComponent<Button>();
		}

		public void PresentWithID(string cartelId)
		{
			Present();

			// Remove all spawned children if existst
			if(GetComponentInChildren<CartelPageInstance>() != null) Destroy(GetComponentInChildren<CartelPageInstance>().gameObject);

			// Set defaults
			prevPageButton.gameObject.SetActive(false);
			nextPageButton.gameObject.SetActive(true);

			// Search for prefab
			GameObject cartelPrefab = null;
			// An id that matches none of these leaves cartelPrefab null, so nothing spawns and the
			// page fields keep whatever they held before.
			if(cartelId == "CRT_CIRCLE") cartelPrefab = cartelCirclePrefab; 
			else if(cartelId == "CRT_FORGOTTEN") cartelPrefab = cartelForgottenPrefab;
			else if(cartelId == "CRT_FAMILY") cartelPrefab = cartelTheFamilyPrefab;
			else if(cartelId == "CRT_GRAVEDIGGER") cartelPrefab = cartelGravediggerPrefab;
			else if(cartelId == "CRT_MUMMERS") cartelPrefab = cartelMummerPrefab;
			else if(cartelId == "CRT_REDLOTUS") cartelPrefab = cartelRedLotusPrefab;
			else if(cartelId == "CRT_VESPER") cartelPrefab = cartelTheVespersPrefab;
			else if(cartelId == "CRT_WARDEN") cartelPrefab = cartelWardenPrefab;
			else if(cartelId == "CRT_CHURCH") cartelPrefab = cartelTheChurchPrefab;
			else if(cartelId == "CRT_HANGED") cartelPrefab = cartelTheHangedPrefab;
			else if(cartelId == "CRT_INDEPENDENT") cartelPrefab = cartelIndependentPrefab;

			// Instantiate prefab
			if(cartelPrefab != null) 
			{
				_spawnedCartelGO = Instantiate(cartelPrefab, this.RectTransform());
				_spawnedCartelGO.RectTransform().SetBottomOffset(0);
                _spawnedCartelGO.RectTransform().SetTopOffset(0);
                _spawnedCartelGO.RectTransform().SetLeftOffset(0);
                _spawnedCartelGO.RectTransform().SetRightOffset(0);

				// Page 2 starts hidden so the panel opens on page 1, matching the default button
				// states set above.
				_page1GO = _spawnedCartelGO.transform.Find("Page 1 Null").gameObject;
				_page2GO = _spawnedCartelGO.transform.Find("Page 2 Null").gameObject;
				_page2GO.SetActive(false);
			}

			// Change sibling order (on top of prefab)
			prevPageButton.transform.SetAsLastSibling();
			// Instantiate appended the prefab as the last child, so the buttons are moved after it
			// to draw on top.
			selectButton.transform.SetAsLastSibling();
			nextPageButton.transform.SetAsLastSibling();

			// Button listeners
			prevPageButton.onClick.SetListener(() => { ShowPage1(); });
			nextPageButton.onClick.SetListener(() => { ShowPage2(); });

            // Once a valid cartel is stored, the button only opens the cartel list. Otherwise it
            // stores this id and then calls NavigateBack twice.
            if (AppManager.I.CharacterData.IsCartelValid())
            {
                selectText.text = "Change";

                selectButton.onClick.SetListener(() =>
                {
                    GeneralPresenter.I.PresentCartelListScreen();
                });
            } else
            {
                selectText.text = "Select";

                selectButton.onClick.SetListener(() =>
                {
                    AppManager.I.CharacterData.cartelIdCD.UpdateStringValue(cartelId, true);
                    ViewStackManager.I.NavigateBack();
                    ViewStackManager.I.NavigateBack();
                });
            }
		}

        public override void Reset(bool hide = true)
        {
            // Destroy takes effect at the end of the frame. Unity's null check then treats the
            // destroyed reference as null.
            if (_spawnedCartelGO != null)
            {
                _page1GO = null;
                _page2GO = null;
                Destroy(_spawnedCartelGO);
            }

            base.Reset(hide);
        }

		public void UpdateCartel()
		{
			if (_spawnedCartelGO != null)
			{
				_page1GO = null;
				_page2GO = null;
				Destroy(_spawnedCartelGO);
			}

			// Rebuilds from the stored id. PresentWithID also calls Present and clears any
			// leftover page instance.
			PresentWithID(AppManager.I.CharacterData.cartelIdCD.StringValue);

			GeneralPresenter.I.foregroundView.Present();
		}

		/// <summary>
		/// Switch pages and set last switch time
		/// </summary>
		void SwitchPages()
		{
			// Stamped before the flip so Update ignores touches for the next 0.75 seconds.
			_lastSwitchTime = Time.time;

			if(_page1GO.activeInHierarchy)
            {
				ShowPage2();
			} else
            {
				ShowPage1();
			}
		}

		void ShowPage1()
		{
			_page1GO.SetActive(true);
			nextPageButton.gameObject.SetActive(true);

			_page2GO.SetActive(false);
			prevPageButton.gameObject.SetActive(false);
		}

		void ShowPage2()
		{
			_page1GO.SetActive(false);
			nextPageButton.gameObject.SetActive(false);

			_page2GO.SetActive(true);
			prevPageButton.gameObject.SetActive(true);
		}

		void Update()
		{
			// Swipes are handled only while the cartel view is on top of the view stack.
			if (ViewStackManager.I.ViewStack.Peek().typeId != AppManager.ViewTypeCartel) return;

			// Update Touch Pos
			_touchPos = Vector2.zero;
			// Only the first finger is read. A zero position means no touch.
			if (Input.touchCount > 0)
			{
				_touchPos = Input.GetTouch(0).position;
			}

			// Define drag threshold
			float dragThreshold;
			if(AppManager.I.displayType == DisplayType.Landscape)
            {
				// For example, a 1920 px wide landscape screen needs a 192 px swipe, and a 1080 px
				// wide portrait one needs 54 px.
				dragThreshold = Screen.width * 0.1f;
			} else
            {
				dragThreshold = Screen.width * 0.05f;
			}

			// If we had touch input calculate magnitude
			if (_touchPos != Vector2.zero && Time.time - _lastSwitchTime > 0.75f) //0.75f is delay before new switch allowed. Without will just swipe right too much and go too fast
			{
				// If we were not previously touching, record start pos 
				if (!_bWasTouching)
				{
					// Record
					_firstPos = _touchPos;
					_lastPos = _touchPos;
				}

				// Our movement calculation
				Vector2 firstX = new Vector2(_firstPos.x, 0f);
				Vector2 touchX = new Vector2(_touchPos.x, 0f);
				// Only the horizontal distance from the drag's start is measured.
				_dragMagnitude = (firstX - touchX).magnitude;

				// Record last position
				_lastPos = _touchPos;

				// Record that we are touching
				_bWasTouching = true;
			}
			else
			{
				// Releasing the touch, or touching during the cooldown, ends the drag so the next
				// touch starts a new one.
				_dragMagnitude = 0f;
				_bWasTouching = false;
			}

			// Determine drag direction if passed threshold
			if (_dragMagnitude > dragThreshold && Mathf.Abs(_lastPos.x - _firstPos.x) > Mathf.Abs(_lastPos.y - _firstPos.y))
			{
				// Previous/Next
                if (_lastPos.x < _firstPos.x)
                {
                    // With only two pages, either swipe direction toggles to the other page.
                    SwitchPages();
                }
                else if (_lastPos.x > _firstPos.x)
                {
                    SwitchPages();
                }

                // Reset
                _firstPos = _touchPos;
                _lastPos = _touchPos;
                _dragMagnitude = 0f;
			}
		}
	}
}
