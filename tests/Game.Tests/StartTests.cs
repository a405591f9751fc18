using DRAVATRO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheStartLoadsNavigationAndKeepsTheManagers()
	{
		Start(false);
		Assert.Equal("ApplicationLauncher", SceneManager.GetActiveScene().name);
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Navigation", 2f));
		// The launcher's own objects are gone; the managers marked DontDestroyOnLoad stay.
		Assert.Null(Host.Find("InitNavigation"));
		Assert.NotNull(Host.Find("Managers"));
		Assert.True(SaveGameManager.Exists());
		Assert.Same(SaveGameManager.Instance.gameObject, Host.Find("SaveGameManager"));
	}
}
