/*
 * Search header that debounces typing. Update watches InputText each frame; about 0.1 s after the
 * text last changed, it sends one drama search and has the search screen reload its results.
 * OnBack returns to the top screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace QuavoTo
{
    public class SearchPageHeader : GNUIHeader
    {
        [SerializeField]
        private Text InputText;
        private GameObject DramaHistoryContent;
        private string PreviousText;

        /// <summary>
        /// Seconds left before a pending search may fire; it counts down by Time.deltaTime while
        /// not negative.
        /// </summary>
        private float requestMargin;
        private const float MARGIN = 0.1f;
        /// <summary>
        /// Dirty marks that the text changed since the last search attempt; IsRequesting blocks a
        /// new search until the current one answers.
        /// </summary>
        private bool Dirty;
        private bool IsRequesting;

        void Start()
        {
            requestMargin = MARGIN;
            // Seeding PreviousText keeps the starting text from counting as a change.
            PreviousText = InputText.text;
            Dirty = false;
        }

        public void OnBack()
        {
            UIManager.ChangeScreen("Screens/TopScreen", null);
        }

        public void Update()
        {
            // Fires only once the countdown is below zero; at 60 fps, 0.1 s takes about seven
            // frames. If a search is in flight, Dirty stays set and the newest text is sent after
            // it returns.
            if (requestMargin < 0f && Dirty && !IsRequesting) {
                requestMargin = 0f;
                Dirty = false;
                // Empty text clears Dirty without a request.
                if (!string.IsNullOrEmpty(InputText.text)) {
                    IsRequesting = true;
                    ApiManager.Instance.RequestDramaSearch(InputText.text, () => {
                        IsRequesting = false;
                        var screen = (SearchScreen)UIManager.FindScreen("Screens/SearchScreen");
                        screen.ClearAndLoadResult();
                    }, () => {
                        IsRequesting = false;
                    });
                }
            }
            // Runs after the fire check, so a change in this frame restarts the 0.1 s wait.
            if (!string.Equals(PreviousText, InputText.text)) {
                requestMargin = MARGIN;
                PreviousText = InputText.text;
                Dirty = true;
            }
            if (requestMargin >= 0f) {
                requestMargin -= Time.deltaTime;
            }
        }
    }

}
