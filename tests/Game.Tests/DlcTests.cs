// Downloadable content: the config and asset list from the DLC servers, and the packs downloaded and unpacked into the DLC folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using static TestGame;

public class DlcTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own DLC server, which
	/// Dispose closes.
	/// </summary>
	readonly Servers.DlcServer server = new Servers.DlcServer();

	/// <summary>A pack as the asset host keeps it: a zip of the bundle and its "_content" index (one "name|type" a line).</summary>
	static byte[] Pack(string name, string content)
	{
		var bytes = new MemoryStream();
		// The true argument keeps the MemoryStream open after the archive is disposed. Disposing
		// the archive writes the zip's central directory, so ToArray must come after this block.
		using (var zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
		{
			// The two entries are the bundle, whose text is "bundle " plus the name, and the
			// "_content" index holding the given lines.
			foreach (var entry in new[] { (name, "bundle " + name), (name + "_content", content) })
				using (var w = new StreamWriter(zip.CreateEntry(entry.Item1).Open())) w.Write(entry.Item2);
		}
		return bytes.ToArray();
	}

	/// <summary>Starts the game with the config server's host mapped to the stand-in and an empty DLC folder.</summary>
	void Start()
	{
		TestGame.StartFresh();
		PlayerLoop.MapHost("config.example", new Uri(server.Url).Authority);
		// Deleting and recreating the folder drops any packs_list left by an earlier test, so
		// every pack on the server counts as new.
		if (Directory.Exists(DLCDownloader.DLCPath)) Directory.Delete(DLCDownloader.DLCPath, true);
		Directory.CreateDirectory(DLCDownloader.DLCPath);
	}

	/// <summary>The URLs of the packs to download, as LoadConfig then LoadAssetList give them to the downloader.</summary>
	static List<string> AssetList()
	{
		// urls stays null until LoadAssetList's callback runs, and LoadConfig's failure callback
		// leaves it null. On failure, Wait times out and the assertion shows
		// FederationManagerUnity.EventCurrent.
		List<string> urls = null;
		DLCDownloader.Instance.StartCoroutine(FederationManagerUnity.LoadConfig(
			() => DLCDownloader.Instance.StartCoroutine(FederationManagerUnity.LoadAssetList(list => urls = list)), () => urls = null));
		Xunit.Assert.True(Wait(() => urls != null), FederationManagerUnity.EventCurrent);
		return urls;
	}

	public void Dispose()
	{
		// NoDLCMode is static and one test switches it off, so it is set back here for the next
		// test.
		DLCDownloader.NoDLCMode = true;
		server.Dispose();
	}

	[Fact]
	public void TheDownloaderFetchesANewPackAndUnpacksItIntoTheDlcFolder()
	{
		server.AddPack("shoes", Pack("shoes", "tex_shoes_01|UnityEngine.Texture2D\n"));
		Start();
		// With NoDLCMode left on, the downloader asks no server, as the third test shows.
		DLCDownloader.NoDLCMode = false;
		DLCDownloader.ForceDLCRequest();
		string packsList = Path.Combine(DLCDownloader.DLCPath, "packs_list");
		Xunit.Assert.True(Wait(() => File.Exists(packsList) && File.ReadAllText(packsList).Contains("shoes")));

		Xunit.Assert.Equal("bundle shoes", File.ReadAllText(Path.Combine(DLCDownloader.DLCPath, "shoes")));
		Xunit.Assert.True(File.Exists(Path.Combine(DLCDownloader.DLCPath, "shoes_content")));
		string[] paths = server.Paths;
		// The requests come in order: config, asset locate, the pack list, then the pack itself
		// last.
		Xunit.Assert.StartsWith("/config/", paths[0]);
		Xunit.Assert.Equal("/pandora/locate/asset", paths[1]);
		Xunit.Assert.EndsWith("/packs", paths[2]);
		Xunit.Assert.EndsWith("/shoes", paths.Last());
	}

	[Fact]
	public void TheAssetListNamesOnlyPacksNotYetDownloadedOrChangedOnTheServer()
	{
		server.AddPack("shoes", Pack("shoes", "tex_shoes_01|UnityEngine.Texture2D\n"));
		server.AddPack("bags", Pack("bags", "tex_bag_01|UnityEngine.Texture2D\n"));
		Start();
		Xunit.Assert.Equal(new[] { "bags", "shoes" }, AssetList().Select(u => u.Substring(u.LastIndexOf('/') + 1)).OrderBy(n => n));

		// This marks shoes as already downloaded, so the next asset list leaves it out.
		File.WriteAllText(Path.Combine(DLCDownloader.DLCPath, "packs_list"), "shoes\n");
		Xunit.Assert.Equal(new[] { "bags" }, AssetList().Select(u => u.Substring(u.LastIndexOf('/') + 1)));

		// New content for shoes makes it count as changed, so it is listed again even though
		// packs_list still names it.
		server.AddPack("shoes", Pack("shoes", "tex_shoes_02|UnityEngine.Texture2D\n"));
		Xunit.Assert.Equal(new[] { "bags", "shoes" }, AssetList().Select(u => u.Substring(u.LastIndexOf('/') + 1)).OrderBy(n => n));
	}

	[Fact]
	public void AsShippedWithNoDlcModeTheDownloaderAsksNoServer()
	{
		server.AddPack("shoes", Pack("shoes", "tex_shoes_01|UnityEngine.Texture2D\n"));
		Start();
		DLCDownloader.ForceDLCRequest();
		// Sixty frames give the downloader time to send a request if it would send one.
		PlayerLoop.Run(60);
		Xunit.Assert.Empty(server.Requests);
		Xunit.Assert.False(DLCDownloader.CanDownloadDLC);
	}

	[Fact]
	public void TheDownloadManagerKeepsTheIndicesItGaveWhenOneDownloadIsRemoved()
	{
		TestGame.StartFresh();
		DownloadManager manager = new GameObject("downloads").AddComponent<DownloadManager>();
		int first = manager.addDownload("http://config.example/a.pack");
		int second = manager.addDownload("http://config.example/b.pack");
		// Removing the first download and clearing completed ones must not shift the second one's
		// index, so it still reads as PENDING with progress 0.
		manager.removeDownload(first);
		manager.clearAllCompletedDownloads();
		Xunit.Assert.Equal(DownloadManager.DownloadState.PENDING, manager.getDownloadState(second));
		Xunit.Assert.Equal(0f, manager.getDownloadProgress(second));
	}
}
