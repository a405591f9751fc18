/*
 * Lists scene identifiers with explicit numbers, so each member's value stays fixed regardless of
 * its position. The numbers are not contiguous, and casting an unlisted integer yields an unnamed
 * value.
 */
namespace DRAVATRO
{
    public class SceneID
    {
        public enum ID
        {
            None = 0,
            ApplicationLauncher = 1,
            UIEdition = 26,
            AssetDesignInstance = 28,
            Navigation = 29,
            HiddenObjects = 31,
            LightingTest = 35,
            CutsceneEditor = 36,
            SnackTime = 37,
            FlashlightSearch = 38,
            CupsShuffle = 39,
            RipPuzzle = 40,
            FredsTrap = 41,
            SandwichTower = 42,
            CutscenePlayer = 43,
            DailyRewards = 44,
            MediaExplorer = 46,
            CupsShuffleBatman = 47
        };
    }
}
