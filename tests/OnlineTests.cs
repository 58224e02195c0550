using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class OnlineTests
{
	// One host process with a data folder of its own, driven through its standard input.
	sealed class Peer : IDisposable
	{
		const string MARK = "? unknown command: mark";
		readonly Process m_Process;
		readonly BlockingCollection<string> m_Lines = new BlockingCollection<string>();
		public readonly List<string> Log = new List<string>();

		public Peer(int nPort)
		{
			string sDir = Path.Combine(Path.GetTempPath(), "game-online-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(sDir);
			ProcessStartInfo Info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" Title")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			Info.Environment["XDG_CONFIG_HOME"] = sDir;
			Info.Environment["GAME_NET_PORT"] = nPort.ToString();
			m_Process = Process.Start(Info);
			m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) m_Lines.Add(e.Data); };
			m_Process.BeginOutputReadLine();
		}

		public void Send(params string[] Commands)
		{
			foreach (string sCommand in Commands)
				m_Process.StandardInput.WriteLine(sCommand);
			m_Process.StandardInput.WriteLine("mark");
		}

		// What the commands sent printed, once they have run.
		public List<string> Wait()
		{
			List<string> Printed = new List<string>();
			string sLine;
			while (m_Lines.TryTake(out sLine, TimeSpan.FromSeconds(30)) && sLine != MARK)
				Printed.Add(sLine);
			Assert.True(sLine == MARK, "the host stopped answering: " + string.Join("\n", Printed));
			Log.AddRange(Printed);
			return Printed;
		}

		public List<string> Do(params string[] Commands)
		{
			Send(Commands);
			return Wait();
		}

		// Runs frames, the other peer's too, until `show` or the log prints a line holding sText.
		public void RunUntil(string sText, Peer Other = null)
		{
			Stopwatch Clock = Stopwatch.StartNew();
			while (Clock.Elapsed < TimeSpan.FromSeconds(30))
			{
				Other?.Send("run 0.2");
				List<string> Printed = Do("run 0.2", "show");
				Other?.Wait();
				if (Printed.Exists(l => l.Contains(sText)))
					return;
			}
			Assert.Fail("never printed '" + sText + "':\n" + string.Join("\n", Log));
		}

		public void Quit()
		{
			m_Process.StandardInput.WriteLine("quit");
			m_Process.WaitForExit(10000);
		}

		public void Dispose()
		{
			if (!m_Process.HasExited)
				m_Process.Kill();
			m_Process.Dispose();
		}
	}

	static int FreePort()
	{
		TcpListener Listener = new TcpListener(IPAddress.Any, 0);
		Listener.Start();
		int nPort = ((IPEndPoint)Listener.LocalEndpoint).Port;
		Listener.Stop();
		return nPort;
	}

	// The host: an online slot, New, online mode, the free scenario and its wait.
	static void HostNewGame(Peer Host, Peer Other)
	{
		Host.Do("run 0.5", "press m_OnlineBtn", "press m_newBtn", "press m_MultiLocalBtn", "run 1", "press ScenarioBtn#2", "run 11", "press TempoPopupContinue");
		Host.RunUntil("Loading level Map with prefix 1", Other);
	}

	// The joiner: the online slots, Join, the game found.
	static void FindGame(Peer Joiner, Peer Host)
	{
		Joiner.Do("run 0.5", "press m_OnlineBtn", "press m_OnlineJoinBtn");
		Joiner.RunUntil("m_JoinBtn", Host);
	}

	static List<string> Lines(List<string> Printed, params string[] Parts)
	{
		return Printed.FindAll(l => Array.Exists(Parts, p => l.Contains(p)));
	}

	// Both run until the joiner shows the host's armies (6 at least, where the host has them),
	// month and year.
	static void SameBoard(Peer Host, Peer Joiner)
	{
		Stopwatch Clock = Stopwatch.StartNew();
		while (true)
		{
			Host.Send("run 0.2", "show");
			List<string> JoinerBoard = Lines(Joiner.Do("run 0.2", "show"), "  ArmyPrefab(Clone)", "m_StMonth", "m_StYear");
			List<string> HostBoard = Lines(Host.Wait(), "  ArmyPrefab(Clone)", "m_StMonth", "m_StYear");
			if (JoinerBoard.Count >= 8 && JoinerBoard.SequenceEqual(HostBoard))
				return;
			Assert.True(Clock.Elapsed < TimeSpan.FromSeconds(30), "the boards differ:\n" + string.Join("\n", HostBoard) + "\n--\n" + string.Join("\n", JoinerBoard));
		}
	}

	// The actor runs its commands and the other peer as long, again and again, until the watched
	// peer has printed sText.
	static void Until(Peer Actor, Peer Other, Peer Watched, string sText, params string[] Commands)
	{
		Stopwatch Clock = Stopwatch.StartNew();
		while (!Watched.Log.Exists(l => l.Contains(sText)))
		{
			Assert.True(Clock.Elapsed < TimeSpan.FromSeconds(30), "never printed '" + sText + "':\n" + string.Join("\n", Watched.Log));
			Other.Send("run 0.2");
			Actor.Do(Commands);
			Other.Wait();
		}
	}

	// The host waits on its map; the joiner finds the game, connects, loads the map from the
	// buffered load and sees the host's board: its armies where the host has them, the date and
	// the North's turn. Both close the help; the host ends its turn; in the South's turn the
	// joiner's taps move its army, on both boards. The host quits from its menu: its online slot
	// is emptied, and the joiner, told the connection is lost, goes back to the title.
	[Fact]
	public void TheJoinerMirrorsTheHostsMapAndPlaysItsSide()
	{
		int nPort = FreePort();
		using Peer Host = new Peer(nPort);
		using Peer Joiner = new Peer(nPort);
		HostNewGame(Host, Joiner);
		FindGame(Joiner, Host);
		Joiner.Do("press m_JoinBtn");
		Joiner.RunUntil("A Northern train leaves the station.", Host);
		Assert.Contains("Map : 12 regions, 6 armies, AS_North to play", Host.Log);
		SameBoard(Host, Joiner);

		Host.Do("press HelpPopupOk");
		Joiner.Do("press HelpPopupOk");
		Until(Host, Joiner, Host, "Map : turn of AS_South", "press m_SkipButton", "run 0.2");
		Until(Joiner, Host, Host, "Map : AS_South army 4 goes from 5 to 9", "click 412 384", "run 0.1", "click 412 184", "run 0.1");
		Host.Send("run 2");
		Joiner.Do("run 2");
		Host.Wait();
		SameBoard(Host, Joiner);

		Host.Do("press m_MenuButton", "run 0.2", "press MenuButtonPrefab(Clone)#4");
		Host.RunUntil("scene Title", Joiner);
		Assert.Contains(Host.Do("press m_OnlineBtn", "show"), l => l.Contains("m_statusLabel text=\"Empty\""));
		Joiner.RunUntil("The connection to the other player is lost.");
		Joiner.Do("press InfoPopupOk");
		Joiner.RunUntil("scene Title");
	}

	// A game gone before the joiner connects: the connection fails, and its OK looks for games again;
	// the next host's game is found and joined. When the joiner leaves, the host goes back to Title.
	[Fact]
	public void AFailedJoinSearchesAgainAndTheJoinerLeavingSendsTheHostToTitle()
	{
		int nPort = FreePort();
		using Peer Joiner = new Peer(nPort);
		using (Peer Gone = new Peer(nPort))
		{
			HostNewGame(Gone, Joiner);
			FindGame(Joiner, Gone);
			Gone.Quit();
		}
		Joiner.Do("press m_JoinBtn");
		Joiner.RunUntil("The connection failed.");
		Joiner.Do("press InfoPopupOk");
		Assert.DoesNotContain(Joiner.Do("run 0.2", "show"), l => l.Contains("m_JoinBtn"));

		using Peer Host = new Peer(nPort);
		HostNewGame(Host, Joiner);
		Joiner.RunUntil("m_JoinBtn", Host);
		Joiner.Do("press m_JoinBtn");
		Joiner.RunUntil("scene Map", Host);
		Joiner.Quit();
		Host.RunUntil("The connection to the other player is lost.");
		Host.Do("press InfoPopupOk");
		Host.RunUntil("scene Title");
	}
}
