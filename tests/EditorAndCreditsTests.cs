using System;
using System.IO;
using UnityEngine;
using Xunit;

public class EditorAndCreditsTests
{
	static void Gui(string sLabel)
	{
		UnityHost.ClickGui(sLabel);
		UnityHost.Run(0.1f);
	}

	// A region moved one step right and a railway given a new start station (that it does not also
	// pass through) are saved as a board that the map reads back; a click on the menu box while
	// editing neighbours leaves the region beneath it (Michigan) alone.
	[Fact]
	public void EditorSavesABoardThatTheMapReadsBackWithTheEdits()
	{
		TestGame.Start();
		UnityHost.LoadScene("MapEditor");
		UnityHost.Run(0.1f);
		string sSaved = Path.Combine(AppContext.BaseDirectory, "Resources", "Maps", "EditorTest.xml");
		TestGame.Find<MapEditor>(e => true).sMapSaveName = sSaved;
		UnityHost.Click(612f, 384f);
		UnityHost.Run(0.1f);
		Gui("Position");
		UnityHost.PressKey(KeyCode.RightArrow);
		UnityHost.Run(0.1f);
		Gui("Fini");
		Gui("Voisins");
		UnityHost.Click(190f, 600f);
		UnityHost.Run(0.1f);
		Gui("Fini");
		UnityHost.Click(1000f, 50f);
		UnityHost.Run(0.1f);
		Gui("Trains");
		Gui("Rail 1");
		Gui("Gare Depart");
		UnityHost.Click(812f, 384f);
		UnityHost.Run(0.1f);
		Gui("Traverse");
		UnityHost.Click(812f, 384f);
		UnityHost.Run(0.1f);
		UnityHost.PressKey(KeyCode.W);
		UnityHost.Run(0.1f);

		MapBoard board = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("MapBoard"))).GetComponent<MapBoard>();
		board.Init("Maps/EditorTest");
		File.Delete(sSaved);
		Assert.Equal(101f, board.GetCountry(6).m_Infos.m_vPosition.x);
		Assert.Equal(-1, board.GetCountry(6).m_Infos.IsNeighbourg(0));
		Assert.Equal(new[] { 7, 2, 1 }, Array.ConvertAll(board.GetRailWays()[0].CountryArray, step => step.nId));
		Assert.Equal(12, board.m_CountryList.Count);
	}

	// The roll starts below the screen, rises 60 px a second with its coloured lines, and calls its
	// delegate once the last line has gone.
	[Fact]
	public void CreditsRollToTheirEndAndCallTheDelegate()
	{
		TestGame.Start();
		UnityHost.LoadScene("Credits");
		UnityHost.Run(0.1f);
		CreditsScript credits = TestGame.Find<CreditsScript>(c => true);
		bool bEnded = false;
		credits.SetEndDelegate(() => bEnded = true);
		credits.StartScrolling();
		UnityHost.Run(5f);
		Assert.InRange(credits.creditsText.transform.position.y, -102f, -98f);
		Assert.Contains(new Color(1, 0.4f, 0.1f) + "Campaign map and battles" + Color.white, credits.creditsText.Text);
		Assert.False(bEnded);
		UnityHost.Run(20f);
		Assert.True(bEnded);
	}

	// With the setting on, the splash covers the title for 5 s, then asks for the video and hides.
	[Fact]
	public void SplashCoversTheTitleThenHandsOnToTheVideo()
	{
		TestGame.Start();
		GameSingleton.Instance.m_GameSetting.bIsSplash = true;
		var logs = TestGame.Logs();
		UnityHost.LoadScene("Title");
		UnityHost.Run(4.5f);
		GameObject splash = TestGame.Find<SplashScript>(s => true).gameObject;
		Assert.True(splash.active);
		Assert.DoesNotContain("[Video] no video available", logs);
		UnityHost.Run(1f);
		Assert.Contains("[Video] no video available", logs);
		Assert.False(splash.active);
	}

	// The web player's camera screen renders into a 760x570 texture on the render plane and hides
	// the wall.
	[Fact]
	public void WebCameraScreenRendersIntoThePlaneAndHidesTheWall()
	{
		TestGame.Start();
		UnityHost.LoadScene("FacebookCamera");
		UnityHost.Run(0.1f);
		Texture texture = GameObject.Find("RenderPlane").renderer.material.mainTexture;
		Assert.IsType<RenderTexture>(texture);
		Assert.Equal(760, texture.width);
		Assert.Equal(570, texture.height);
		Assert.Null(GameObject.Find("Wall"));
	}
}
