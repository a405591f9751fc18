/*
 * Lists window identifiers with explicit, non-contiguous numbers, so each name keeps its value no
 * matter where it sits in the list.
 */
namespace DRAVATRO
{
    public class WindowID
    {
        public enum ID
        {
            /// <summary>
            /// None is 0, the default value for any unset field of this type.
            /// </summary>
            None = 0,
            /// <summary>
            /// The numbers skip values; nothing is 10 to 14, for example. Casting such an integer
            /// yields an ID with no name, and ToString returns its digits.
            /// </summary>
            BackgroundWindow = 9,
            MessagePopup = 15,
            Splash_Client = 17,
            LoadingWindow = 29,
            ConfirmationPopup = 30,
            ResultPopup = 32,
            PausePopup = 33,
            HiddenObjectHUDWindow = 35,
            CutsceneWindow = 37,
            SnackTimeHUDWindow = 38,
            PuzzleHUDWindow = 40,
            FlashlightSearchHUDWindow = 41,
            CupsShuffleHUDWindow = 43,
            FredsTrapHUDWindow = 45,
            CountdownWindow = 46,
            SelbevelSnackBoxPopup = 48,
            PreLocationPopup = 50,
            SandwichTowerHUDWindow = 52,
            BuyHintPopup = 54,
            MysteryVanWindow = 55,
            MysterySelectorWindow = 56,
            SandboxSelectorWindow = 57,
            TutorialWindow = 62,
            IntroLoadingWindow = 63,
            CostumeWindow = 64,
            ShowLootPopup = 65,
            M01CampScareLocationSelector = 66,
            SelbevelBoxAvailablePopup = 69,
            LanguageSelectionPopup = 70,
            SettingsPopup = 71,
            TitleWindow = 72,
            BuyCostumePopup = 73,
            M02PhantosaurLegendLocationSelector = 74,
            CreditsPopup = 75,
            M03DapperJackLocationSelector = 76,
            ComicBookReaderWindow = 77,
            M04BatmanLocationSelector = 78,
            CharacterBioWindow = 79,
            BuyOnDVDPopup = 80,
            ExternalLinkPopup = 81,
            AgeInputPopup = 82,
            AgeGatePopup = 83,
            BonanzaIntroPopup = 84,
            NoInternetPopup = 86,
            M05ChefEdwardLocationSelector = 87,
            M05LocationSelectorPREVIEW = 89,
            TalvivoLocationSelector = 90,
            TalvivoPromoPopup = 91,
            TalvivoBonanzaCoinsAward = 92,
            PreLoadingPopup = 93,
            M07AsmodeusLocationSelector = 94,
            M08LocationSelector = 95,
            UnlockMysteriesPopup = 96,
            /// <summary>
            /// A new entry needs a number no other member uses. A duplicate would compile but make
            /// both names equal, so ToString could return either name.
            /// </summary>
            DailyRewardPopup = 97
        };
    }
}
