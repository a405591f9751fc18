/*
 * Runs the cutscene minigame that ends each mystery location and, on the final location, follows
 * it with a polaroid reward popup. Start reads the cutscene and polaroid names from the current
 * minigame data, then waits for loading before OnReady plays the cutscene. When the cutscene
 * completes, either OnWin runs directly or ShowPolaroid opens the loot popup, whose accept leads
 * to OnWin or to a buy-on-DVD popup that calls OnWin as it closes. OnWin reports success and picks
 * the next window and bundles for the loading window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;

namespace CutsceneSystem
{
    /// <summary>
    /// Class to play the cutscene that shows the polaroid at the end of each mystery
    /// </summary>
    public class CutscenePlayer : Minigame
    {
        private string m_CutsceneName; //Cutscene to show
        private string m_PolaroidName; //Polaroid to show

        /// <summary>
        /// Supplies the polaroid texture loaded by path in ShowPolaroid.
        /// </summary>
        [SerializeField]
        private ObjectLoader m_Loader = null;

        /// <summary>
        /// Must carry a RawImage component, which ShowPolaroid fetches to assign the texture.
        /// </summary>
        [SerializeField]
        private GameObject m_PolaroidPrefab = null;
        private GameObject m_PolaroidObject = null; //Instantiated polaroid

        protected override void Start()
        {
            base.Start();

            FetchAttributes();

            // OnReady is deferred until loading ends, so the names set by FetchAttributes are
            // already in place when the cutscene starts.
            LoadingWindow.WaitForLoad(OnReady);
        }

        protected override void FetchAttributes()
        {
            base.FetchAttributes();

            // The names are only set when the current minigame data is a CutsceneMinigameData;
            // otherwise both fields stay null.
            if (MysteryManager.Instance.CurrentMystery != null && MysteryManager.Instance.CurrentMystery.CurrentMinigameData != null
                && (MysteryManager.Instance.CurrentMystery.CurrentMinigameData) is CutsceneMinigameData)
            {
                CutsceneMinigameData minigameData = (CutsceneMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData;
                m_CutsceneName = minigameData.m_CutsceneName;
                m_PolaroidName = minigameData.m_PolaroidName;
            }
        }

        private void OnReady()
        {
            StartGame();

            //When it's the last cutscene of the mystery, show the polaroid
            if (MysteryManager.Instance.CurrentMystery.CurrentLocationIndex == MysteryManager.Instance.CurrentMystery.Locations.Count - 1)
            {
                // Example: a mystery with three locations reaches this branch only at
                // CurrentLocationIndex 2.
                ShowCutscene(m_CutsceneName, ShowPolaroid);
            }
            else
            {
                ShowCutscene(m_CutsceneName, OnWin);
            }
        }

        private void ShowPolaroid()
        {
            // Removes itself from the manager's completion event so later cutscene completions do
            // not reopen the polaroid popup.
            CutsceneManager.Instance.OnCutsceneComplete -= ShowPolaroid;

            m_PolaroidObject = Instantiate(m_PolaroidPrefab);
            RawImage image = m_PolaroidObject.GetComponent<RawImage>();
            // The polaroid name is appended directly to a fixed asset folder, so it must include
            // whatever file name the loader expects.
            image.texture = m_Loader.LoadTextureAtPath("Assets/Prefabs/Mysteries/Polaroids/" + m_PolaroidName);

            WindowManager.Instance.AddWindow(WindowID.ID.ShowLootPopup, null);
            ShowLootPopup window = (ShowLootPopup)(WindowManager.Instance.GetWindow(WindowID.ID.ShowLootPopup));
            window.GetComponentInChildren<Localize>().m_ID = "id_LevelCompleted";

            // Parenting to the popup's loot anchor makes the polaroid show inside the popup.
            m_PolaroidObject.transform.SetParent(window.LootAnchor);

            AudioManager.Instance.Play(AudioID_Global.mg_hiddenobject_evidence_found);

            // Marks that OnWin must take the mystery-closing branch instead of returning to a
            // selector.
            m_ClosingMystery = true;

            // Accepting the popup leads to OnWin, either directly or after the DVD popup.
            if (MysteryManager.Instance.EnableBuyDvdPopupOnLastMystery && MysteryManager.Instance.IsInLastMystery)
            {
                window.callback_Accept += ShowBuyOnDvdPopup;
            }
            else
            {
                window.callback_Accept += OnWin;
            }

            VOManager.Instance.Play(AudioID_Global.vo_various_endofmystery, VOManager.PlayMode.Queued);

            //Stop music when stinger plays
            AudioManager.Instance.Stop(LoadingWindow.m_CurrentMusic);
            AudioManager.Instance.Play(AudioID_Global.stinger_endmystery);
        }

        private void ShowBuyOnDvdPopup()
        {
            if (m_PolaroidObject != null)
            {
                Destroy(m_PolaroidObject);
                m_PolaroidObject = null;
            }

            // The window is only available once added, so OnWin is subscribed from the added
            // callback.
            WindowManager.Instance.AddWindow(WindowID.ID.BuyOnDVDPopup, OnBuyOnDvdPopupAdded);
        }

        private void OnBuyOnDvdPopupAdded()
        {
            m_BuyOnDvdPopup = WindowManager.Instance.GetWindow(WindowID.ID.BuyOnDVDPopup);
            // OnWin then runs when this popup begins its outro.
            m_BuyOnDvdPopup.OnOutroEnter += OnWin;
        }

        private bool m_ClosingMystery; //Exit current mystery and return to main menu
        private BaseWindow m_BuyOnDvdPopup; //Popup that prompts the player to buy the game on DVD

        /// <summary>
        /// Load mystery selector
        /// </summary>
        public override void OnWin()
        {
            //Check since ShowCutscene can execute OnWin if it can't show the cutscene
            if(m_BuyOnDvdPopup != null)
            {
                // Unsubscribing prevents a repeated outro from calling OnWin a second time.
                m_BuyOnDvdPopup.OnOutroEnter -= OnWin;
                m_BuyOnDvdPopup = null;
            }

            base.OnWin();

            // OnWin may have been registered as the cutscene completion handler, so it is removed
            // to avoid running again for a later cutscene.
            CutsceneManager.Instance.OnCutsceneComplete -= OnWin;

            MysteryManager.Instance.OnMinigameSuccess();

            WindowID.ID selector = WindowID.ID.None;

            if (m_PolaroidObject != null)
            {
                Destroy(m_PolaroidObject);
                m_PolaroidObject = null;
            }

            // Set only by ShowPolaroid, so only the last location takes this branch.
            if (m_ClosingMystery)
            {
                LoadingWindow.m_NextWindow = WindowID.ID.MysterySelectorWindow;

                //Unload the bundle of this mystery in the next loading window
                string currentMysteryName = MysteryManager.Instance.CurrentMystery.Data.m_Bundle;
                LoadingWindow.m_NextBundlesToUnload.Add(currentMysteryName);

                //Also unload include in demo version if exists
                if (AssetbundleManager.Instance.CheckIfAssetBundleExists(currentMysteryName + "_includeindemo"))
                {
                    // The "_includeindemo" bundle is queued only when it exists, so mysteries
                    // without it add just the main bundle.
                    LoadingWindow.m_NextBundlesToUnload.Add(currentMysteryName + "_includeindemo");
                }
            }
            else
            {
                if (MysteryManager.Instance.CurrentMystery != null)
                {
                    // The selector ID string must name a WindowID.ID member, or Enum.Parse throws;
                    // with no current mystery, None is kept.
                    selector = (WindowID.ID)Enum.Parse(typeof(WindowID.ID), MysteryManager.Instance.CurrentMystery.Data.m_SelectorID);
                }    

                LoadingWindow.m_NextWindow = selector;
            }
            // Reset so a later OnWin does not close the mystery again.
            m_ClosingMystery = false;

            LoadingWindow.m_NextScene = SceneID.ID.Navigation;
            WindowManager.Instance.AddWindow(WindowID.ID.LoadingWindow, null);

            // Stops the stinger started in ShowPolaroid; on non-final locations it was never
            // played.
            AudioManager.Instance.Stop(AudioID_Global.stinger_endmystery);
        }
    }
}
