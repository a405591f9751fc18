
/*
 * Adds up the download size of the bundles queued in m_NextBundlesToLoad, then acts on the total.
 * A zero total accepts without showing anything, a negative one cancels through callback_Kill, and
 * a positive one plays the "In" animation and shows the size in megabytes. Fill the list first,
 * then call CalculateDownloadSize. AssetbundleManager answers later through OnBundleSizeReceived,
 * which counts down the pending answers.
 */
namespace DRAVATRO
{

    public class PreLoadingPopup : ConfirmationPopup
    {
        private int m_DownloadSize = 0;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_DownloadText;
        [UnityEngine.SerializeField]
        private UnityEngine.Animator m_PopupAniamtor;
        public System.Collections.Generic.List<string> m_NextBundlesToLoad = new System.Collections.Generic.List<string>();
        private int m_BundleSizesToCalculate;


        public ConfirmationPopup.m_CallbackEnd callback_Kill;



        public void CalculateDownloadSize()
        {
            // The counter is set before the loop because bundles that are already loaded report 0
            // at once and decrement it synchronously.
            m_BundleSizesToCalculate = m_NextBundlesToLoad.Count;
            foreach (var bundle in m_NextBundlesToLoad)
            {
                if (Singleton<AssetbundleManager>.Instance.GetAssetBundle(bundle) == null)
                {
                    Singleton<AssetbundleManager>.Instance.GetAssetBundleSize(bundle, OnBundleSizeReceived);
                }
                else
                {
                    OnBundleSizeReceived(0);
                }
            }
            // An empty list gets no callback at all, so the result is produced here directly.
            if (m_NextBundlesToLoad.Count == 0)
            {
                OnDownloadSizeReceived();
            }
            m_NextBundlesToLoad.Clear();
        }

        public override void OnClick_Accept()
        {
            base.OnClick_Accept();
        }

        public override void OnClick_Cancel()
        {
            base.OnClick_Cancel();
        }
        private void OnBundleSizeReceived(int i_BundleSize)
        {
            m_BundleSizesToCalculate--;
            // Sizes are in bytes from Content-Length: 0 for a cached bundle and -1 for a failed
            // request.
            m_DownloadSize += i_BundleSize;

            if (m_BundleSizesToCalculate <= 0)
            {
                OnDownloadSizeReceived();
            }
        }

        private void OnDownloadSizeReceived()
        {
            // Do not open if no bundle to download
            if (m_DownloadSize == 0)
            {
                m_AnimOut = null;
                OnClick_Accept();
                return;
            }

            if (m_DownloadSize < 0)
            {
                m_AnimOut = null;
                callback_Cancel = callback_Kill;
                OnClick_Cancel();
                return;
            }

            m_PopupAniamtor.SetTrigger("In");
            float t = (float)m_DownloadSize;
            // For example, 3145728 bytes become 3.0 and show as "3".
            t = t / 1024 / 1024; // to MB
            m_DownloadText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Download_Info).Replace("{0}", t.ToString("###.##"));
        }
    }

}
