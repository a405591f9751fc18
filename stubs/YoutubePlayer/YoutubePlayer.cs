// Stand-in for the YoutubePlayer Unity asset (YoutubeLight): a video id becomes a URL on the local media server, played by the VideoPlayer on the same object.
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;

public class YoutubePlayer : MonoBehaviour
{
    // The host the plug-in streams from; GAME_HOSTS maps it to the local server like any other.
    public const string VideoHost = "www.youtube.com";

    [SerializeField] private VideoPlayer videoPlayer;

    // An id, or a watch / short link whose id is taken: played from http://<host>/videos/<id>.mp4.
    public void LoadYoutubeVideo(string url)
    {
        string id = VideoId(url);
        VideoPlayer player = videoPlayer != null ? videoPlayer : GetComponent<VideoPlayer>();
        if (player == null) return;
        player.source = VideoSource.Url;
        if (string.IsNullOrEmpty(id))
        {
            player.url = "";
        }
        else
        {
            string named = "http://" + VideoHost + "/videos/" + Uri.EscapeDataString(id) + ".mp4";
            Uri local = WebTransport.Resolve(named);
            player.url = local != null ? local.AbsoluteUri : named;
        }
        player.Prepare();
    }

    private static string VideoId(string url)
    {
        if (string.IsNullOrEmpty(url)) return "";
        string s = url.Trim();
        int v = s.IndexOf("v=", StringComparison.Ordinal);
        if (v >= 0)
        {
            s = s.Substring(v + 2);
            int amp = s.IndexOf('&');
            return amp >= 0 ? s.Substring(0, amp) : s;
        }
        int slash = s.LastIndexOf('/');
        return slash >= 0 ? s.Substring(slash + 1) : s;
    }
}
