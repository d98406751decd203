using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using System.Threading;


/// <summary>
/// Keeps its state in static fields, so only one unzip should run at a time. A second call would
/// overwrite the stream, paths and callbacks of the first.
/// </summary>
internal class ZipUnpacker
{
	public delegate void UnzipCallback();
	public static bool UnzipFinished { get; set;}
	private static string m_destinationPath;
	private static Action<bool, List<string>> m_unzipCallback;
	private static Action<List<string>> m_unzipNewFilesCallback;
	private static List<string> m_FilePathsFromZip;
	public static Stream m_zipStream = null;
	public static bool IsUnzipping;
			
	static void UnzipThreadProc()
	{
		IsUnzipping = true;
		ZipFile zipFile= null;
						
		NativeUtils.NativeLog("Begin unzipping "+m_destinationPath+"\n");
		var startTime = DateTime.UtcNow;
		
		
		List<string> newFilesLastVersion = new List<string>();
		
		string addedNewExtension = string.Empty;
		// A destination path that contains ".new" anywhere makes every extracted file end in
		// ".new".
		if(m_destinationPath.Contains(".new")){
			addedNewExtension = ".new";
		}
		
		try
		{
			zipFile = new ZipFile(m_zipStream);
			if (zipFile != null) 
			{
				foreach (ZipEntry e in zipFile)
				{
					
					if (!e.IsFile)
						continue;
					
					string filename = e.Name;
					
					
					byte[] buffer = new byte[4096]; 
					
					// to be able to install updated files coming from patches in general
					string destinationDir = Path.GetDirectoryName(m_destinationPath);
					// Files go into the folder that holds destinationPath, not into
					// destinationPath itself.
					string filePath = Path.Combine(destinationDir,filename+addedNewExtension);
					// Rejects entry names such as "../x" or rooted paths that would resolve
					// outside destinationDir.
					if (!IsInsideFolder(destinationDir, filePath))
					{
						NativeUtils.NativeLog("Skipping zip entry outside destination: " + filename + "\n");
						continue;
					}
		
					// This entry stream is never disposed here; closing zipFile in finally ends
					// it.
					Stream stream = zipFile.GetInputStream(e);
					
					string fileDir = Path.GetDirectoryName(filePath);
					if (!string.IsNullOrEmpty(fileDir))
						Directory.CreateDirectory(fileDir);
					
					using (FileStream stream2 = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
					{
				        StreamUtils.Copy(stream, stream2, buffer);
				        stream2.Flush();
						stream2.Close();
						
						
						newFilesLastVersion.Add(filePath);
						
				        if(m_FilePathsFromZip != null)
							m_FilePathsFromZip.Add(filename);
					}
				}
			}
			else
			{
				NativeUtils.NativeLog("Zip is null, time "+((DateTime.UtcNow.Ticks - startTime.Ticks)/ TimeSpan.TicksPerMillisecond) + "\n");
				
				if(m_unzipCallback != null)
					m_unzipCallback(false, null);
				UnzipFinished = true;
				IsUnzipping = false;
				return;
			}
		}
		catch (Exception e)
		{
			NativeUtils.NativeLog("Caught exception " + e.ToString() + "\n"  
				+ "Trace: " + e.StackTrace + "\n"
				+ "Time " + ((DateTime.UtcNow.Ticks - startTime.Ticks)/ TimeSpan.TicksPerMillisecond) + "\n");
			if(m_unzipCallback != null)
				m_unzipCallback(false, null);
			UnzipFinished = true;
			IsUnzipping = false;
			return;
		}
		finally
		{
			if(zipFile != null)
				zipFile.Close();
		}
		
		NativeUtils.NativeLog("Finished unzipping, time "+((DateTime.UtcNow.Ticks - startTime.Ticks)/ TimeSpan.TicksPerMillisecond) + "\n");
		
		UnzipFinished = true;
		
		// On success the callback runs on the unzip thread, before IsUnzipping is cleared. With
		// UnzipAsync this is not Unity's main thread.
		if(m_unzipCallback != null)
			m_unzipCallback(true,newFilesLastVersion);
		
		IsUnzipping = false;
	}
	
	private static bool IsInsideFolder(string baseDir, string filePath)
	{
		string root = string.IsNullOrEmpty(baseDir) ? Directory.GetCurrentDirectory() : Path.GetFullPath(baseDir);
		// The trailing separator keeps a sibling folder such as "data2" from matching the root
		// "data".
		root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string full = Path.GetFullPath(filePath);
		return full.StartsWith(root, StringComparison.Ordinal);
	}
	

	/// <summary>
	/// Unzips the file from the specified source Stream
	/// </summary>
	/// <param name="zipStream"></param>
	/// <param name="destinationPath"></param>
	/// <param name="unzipCallback"></param>
	/// <param name="filepaths"></param>
	/// <param name="unzipNewFilesCallback"></param>
	/// <returns>
	/// The new files return in the callback are fullpaths to the new files since it's only used by patches for now.
	/// </returns>
	public static void UnzipSync(Stream zipStream, string destinationPath, Action<bool, List<string>> unzipCallback = null, Action<List<string>> unzipNewFilesCallback = null, List<string> filepaths = null)
	{
		m_zipStream = zipStream;
		m_destinationPath = destinationPath;
		m_unzipCallback = unzipCallback;
		// This callback is stored but is never called.
		m_unzipNewFilesCallback = unzipNewFilesCallback;
		m_FilePathsFromZip = filepaths;
		UnzipThreadProc();
	}

	/// <summary>
	/// Unzips the file from the specified Stream
	/// </summary>
	/// <param name="zipStream"></param>
	/// <param name="destinationPath"></param>
	/// <param name="unzipCallback"></param>
	/// <param name="filepaths"></param>
	/// <param name="unzipNewFilesCallback"></param>
	/// <returns>
	/// The new files return in the callback are fullpaths to the new files since it's only used by patches for now.
	/// </returns>
	public static void UnzipAsync(Stream zipStream, string destinationPath, Action<bool, List<string>> unzipCallback = null, Action<List<string>> unzipNewFilesCallback = null, List<string> filepaths = null)
	{
		// Only the async path clears UnzipFinished first. UnzipSync leaves an old true value in
		// place until it finishes.
		UnzipFinished = false;
		m_zipStream = zipStream;
		m_destinationPath = destinationPath;
		m_unzipCallback = unzipCallback;
		m_unzipNewFilesCallback = unzipNewFilesCallback;
		m_FilePathsFromZip = filepaths;
		
		var unzipThread = new Thread(UnzipThreadProc);
		unzipThread.Start();
	}
}
