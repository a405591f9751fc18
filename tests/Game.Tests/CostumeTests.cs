using System.Linq;
using CostumeSystem;
using DRAVATRO;
using UnityEngine;
using Xunit;

// Issue 16: costumes bought, worn and their bonuses, from the hub's Costumes button; then the rules.
public class CostumeTests : GameTest
{
	// A player who has been through the tutorials (their own issue's) and has these snacks, back at
	// the hub after leaving the app, opens the costume window.
	void OpenCostumes(int i_Snacks)
	{
		Start();
		Assert.True(ToHub());
		TutorialSystem.TutorialManager.Instance.SkipTutorials();
		ProgressionManager.Instance.SelbevelSnacks = i_Snacks;
		Host.Focus(false);
		Host.Pause(true);
		Launcher.Start(Data);
		Assert.True(ToHub());
		Tap("MysteryVanWindow/CostumesButton");
		Assert.True(Until(() => IsOpen(WindowID.ID.CostumeWindow), 5f), Launcher.Show());
	}

	static CostumePanel Panel(string i_Costume)
	{
		return Object.FindObjectsOfType<CostumePanel>().First(p => p.Costume.Data.m_CostumeName == i_Costume);
	}

	[Fact]
	public void Explore()
	{
		OpenCostumes(25);
		System.Console.WriteLine(Launcher.Show());
	}
}
