using System.Collections.Generic;
using System.Linq;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// Explore on the hub: the media explorer with its catalogue from the media portal (the server's
// Assets/ServerData/api/getcontent), the comic reader, the character bios and the videos.
public class MediaExplorerTests : GameTest
{
	const string CANVAS = "TouchCanvas/";
	// The catalogue's titles within their dates ("Old Trailer" has ended).
	static readonly string[] VIDEOS = { "Snack Attack", "The Phantom Lighthouse" };
	static readonly string[] COMICS = { "Mummy Mayhem", "The Haunted Diner" };

	// From the start to the hub, then Explore until the catalogue shows.
	void Explore()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		Tap("MysteryVanWindow/ExploreButton");
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "MediaExplorer" && !IsOpen(WindowID.ID.LoadingWindow) && Shown().Any(VIDEOS.Contains), 10f));
	}

	// The titles on the tiles the player sees.
	static List<string> Shown()
	{
		return Host.Roots.SelectMany(r => r.GetComponentsInChildren<MediaData>(false))
			.Where(m => m.m_MediaType != MediaData.eMediaType.NONE).Select(m => m.GetComponentInChildren<TextMeshProUGUI>(true).text)
			.Where(t => !string.IsNullOrEmpty(t)).ToList();
	}

	static void TapTile(string i_Title)
	{
		MediaData _tile = Host.Roots.SelectMany(r => r.GetComponentsInChildren<MediaData>(false))
			.First(m => m.GetComponentInChildren<TextMeshProUGUI>(true).text == i_Title);
		Tap(Launcher.Path(_tile.transform));
	}

	static string Text(string i_Path)
	{
		return Launcher.Find(i_Path).GetComponent<TextMeshProUGUI>().text;
	}

	[Fact]
	public void TheCatalogueLoadsAndEachTabShowsOnlyItsKindWithinItsDates()
	{
		Explore();
		// All: videos and comics in a shuffled order, more than the tiles hold, each once.
		Assert.All(Shown(), t => Assert.Contains(t, VIDEOS.Concat(COMICS)));
		Assert.Equal(Shown().Distinct(), Shown());

		// Each item once: the portal answers each request with the kinds it asks for.
		Tap(CANVAS + "VideosButton");
		Assert.Equal(VIDEOS, Shown().OrderBy(t => t));
		// The featured tile holds the item with a wide thumbnail, loaded at the image's size.
		Texture _featured = Launcher.Find(CANVAS + "VideosScroller/Featured/FeaturedTile/Thumbnail").GetComponent<RawImage>().texture;
		Assert.Equal("The Phantom Lighthouse", Text(CANVAS + "VideosScroller/Featured/FeaturedTile/Title"));
		Assert.Equal(12, _featured.width);

		Tap(CANVAS + "ComicsButton");
		Assert.Equal(COMICS, Shown().OrderBy(t => t));

		Tap(CANVAS + "BiosButton");
		Assert.Equal(new[] { "Shaggy Rogers", "Velma Dinkley" }, Shown().OrderBy(t => t));

		// The comics again: each once more, not twice.
		Tap(CANVAS + "ComicsButton");
		Assert.Equal(COMICS, Shown().OrderBy(t => t));
	}

	[Fact]
	public void AComicOpensOnPageOneAndTurnsPagesUpToItsEnds()
	{
		Explore();
		Tap(CANVAS + "ComicsButton");
		TapTile("The Haunted Diner");
		Assert.True(Until(() => IsOpen(WindowID.ID.ComicBookReaderWindow), 2f));
		const string READER = "ComicBookReaderWindow/";
		Assert.Equal("1/3", Text(READER + "PageCount"));
		Assert.Equal(4, Launcher.Find(READER + "Page").GetComponent<RawImage>().texture.width);

		Tap(READER + "PreviousButton");
		Assert.Equal("1/3", Text(READER + "PageCount"));
		Tap(READER + "NextButton");
		Tap(READER + "NextButton");
		Assert.Equal("3/3", Text(READER + "PageCount"));
		Tap(READER + "NextButton");
		Assert.Equal("3/3", Text(READER + "PageCount"));
		Assert.True(Launcher.Find(READER + "NextButton").GetComponent<DRAVATRO.UI.EventButton>().disabled);

		// A swipe up turns back one page.
		Host.Drag(Launcher.Find(READER + "SwipeArea"), new Vector2(960, 300), new Vector2(960, 700), 3);
		Assert.Equal("2/3", Text(READER + "PageCount"));

		Tap(READER + "CloseButton");
		Assert.True(Until(() => !IsOpen(WindowID.ID.ComicBookReaderWindow), 2f));
		Assert.Equal("MediaExplorer", SceneManager.GetActiveScene().name);
		Assert.Contains("Mummy Mayhem", Shown());
	}

	[Fact]
	public void ABioShowsItsTextAndPicture()
	{
		Explore();
		Tap(CANVAS + "BiosButton");
		TapTile("Shaggy Rogers");
		Assert.True(Until(() => IsOpen(WindowID.ID.CharacterBioWindow), 2f));
		Assert.Equal("Shaggy Rogers", Text("CharacterBioWindow/Name"));
		Assert.Equal("Selbevel's best friend, always hungry.", Text("CharacterBioWindow/Scroll/Content/Description"));
		Assert.Equal("Shaggy", Launcher.Find("CharacterBioWindow/Picture").GetComponent<Image>().sprite.name);

		Tap("CharacterBioWindow/CloseButton");
		Assert.True(Until(() => !IsOpen(WindowID.ID.CharacterBioWindow), 2f));
	}

	[Fact]
	public void AVideoPlaysInTheCutsceneWindowAndClosingReturnsToTheExplorer()
	{
		Explore();
		Tap(CANVAS + "VideosButton");
		TapTile("Snack Attack");
		Assert.True(Until(() => IsOpen(WindowID.ID.CutsceneWindow), 2f));
		VideoPlayer _player = Launcher.Find("CutsceneWindow/Video").GetComponent<VideoPlayer>();
		Assert.True(Until(() => _player.isPlaying, 1f));
		Assert.EndsWith("/videos/snack-attack.mp4", _player.url);

		Tap("CutsceneWindow/CloseButton");
		Assert.True(Until(() => !IsOpen(WindowID.ID.CutsceneWindow), 2f));
		Assert.False(_player.isPlaying);
		Assert.Equal("MediaExplorer", SceneManager.GetActiveScene().name);
		Assert.Contains("Snack Attack", Shown());
	}

	[Fact]
	public void WithTheServerDownTheErrorPopupShowsAndBackReachesTheHub()
	{
		Start();
		Assert.True(Until(() => IsOpen(WindowID.ID.MysteryVanWindow), 10f));
		StopServer();
		Tap("MysteryVanWindow/ExploreButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.MessagePopup), 10f));
		Assert.Equal("Download error", Text("MessagePopup/Title"));
		Assert.DoesNotContain("Snack Attack", Shown());

		Tap("MessagePopup/OKButton");
		Tap(CANVAS + "BackButton");
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Navigation" && IsOpen(WindowID.ID.MysteryVanWindow), 10f));
	}
}
