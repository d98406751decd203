using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The DownloadManager can download multiple files at the same time. When you add a file you get its index.
/// For name collision of files, developers can make use of the index for saving files on disk with unique names. If you are trying to deal with a
/// large number of files it might be useful to have an internal DB that contains the actuals paths of the files matched to their indices. 
/// The DownloadManager doesn't keep track of your files besides the status ones. 
/// <warning>All downloaded files are saved in the application directory, to organize downloaded files the developer should use sub directories.</warning>
/// </summary>
public class DownloadManager : MonoBehaviour
{
	// A downloaded file can have three states:
	// a pending state - when the file is added in the manager
	// a downloading state - while the manager is downloading the file from the provided URL
	// a complete state - after the file is successfully downloaded
	public enum DownloadState {PENDING, DOWNLOADING, COMPLETE};
	
	// Internal wrapper class for a downloaded file.
	public class CDownload
	{
		public string url = string.Empty;
		public DownloadState state;
		public WWW www;
		public bool bStopDownload;
		public CDownload(string strURL)
		{
			url = strURL;
		}
	}
	
	// list of the managed downloads
	private ArrayList m_aryDownloads = new ArrayList();
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Use this function for planning a file download.
	/// </summary>
	/// <returns>
	/// The function returns the 0 based index of the added file. This index can be then used for accessing the file,
	/// Another usage for the index is for gathering data through the getDownloadState or getDownloadProgress functions.
	/// </returns>
	/// <param name='strURL'>
	/// The URL of the file you want to add in the list. The url will be added in the queue but will not be downloaded until the startDownload
	/// function is called with this file index. 
	/// </param>
	public int addDownload(string strURL)
	{
		CDownload downloadable = new CDownload(strURL);
		return m_aryDownloads.Add(downloadable);
	}
	
	/// <summary>
	/// Use this method for removing files from the queue.
	/// </summary>
	/// <param name='nIndex'>
	/// The index of the file that will be removed from the queue. In case the file that is set to be removed is currently downloading
	/// the function will stop the download and then remove it from the queue. 
	/// </param>
	public void removeDownload (int nIndex)
	{
		CDownload downloadable = (CDownload)m_aryDownloads[nIndex];
		if(downloadable.state == DownloadState.DOWNLOADING)
		{
			stopDownload(nIndex);
			StartCoroutine(crRemoveDownload(downloadable));
		}
		else
		{
			m_aryDownloads[nIndex] = null;
		}
	}
	
	/// <summary>
	/// This function removes all downloaded files from the queue.
	/// </summary>
	public void clearAllCompletedDownloads()
	{
		for(int index = 0; index < m_aryDownloads.Count; index++)
		{
			CDownload downloadable = (CDownload)m_aryDownloads[index];
			if(downloadable != null && downloadable.state == DownloadState.COMPLETE)
			{
				m_aryDownloads[index] = null;
			}
		}
	}
	
	/// <summary>
	/// This function downloads files. When a file is downloaded the manager saves it in the application directory with
	/// a name equal to that used in the provided URL.
	/// </summary>
	/// <param name='nIndex'>
	/// The index of the file that will be downloaded. 
	/// </param>
	public void startDownload(int nIndex)
	{
		CDownload download = (CDownload)m_aryDownloads[nIndex];
		if(download.state == DownloadState.PENDING)
		{
			download.www = new WWW(download.url);
			download.state = DownloadState.DOWNLOADING; 
			StartCoroutine(crWatchDownload(download));
		}
	}
	
	/// <summary>
	/// This function stops a currently downloaded file.
	/// </summary>
	/// <param name='nIndex'>
	/// The index of the file that will be stopped. 
	/// </param>
	public void stopDownload(int nIndex)
	{
		CDownload download = (CDownload)m_aryDownloads[nIndex];
		if(download.state == DownloadState.DOWNLOADING)
		{
			// By setting the bStopDownload flag to true, the coroutine will dispose the WWW object of the
			// downloaded corresponding file. See crWatchDownload function for more details
			download.bStopDownload = true;
		}
	}
	
	/// <summary>
	/// Use this function for fetching the state of a downloaded file .
	/// </summary>
	/// <returns>
	/// A DownloadState enumerator value.
	/// </returns>
	/// <param name='nIndex'>
	/// The index of the file from which you want to get data about its download state. 
	/// </param>
	public DownloadState getDownloadState(int nIndex)
	{
		CDownload download = (CDownload)m_aryDownloads[nIndex];
		return download.state;		
	}
	
	/// <summary>
	/// This function returns the progress of a currently downloading file.
	/// </summary>
	/// <returns>
	/// A float value between 0 and 1 .
	/// </returns>
	/// <param name='nIndex'>
	/// The index of the downloading file. 
	/// </param>
	public float getDownloadProgress(int nIndex)
	{
		CDownload download = (CDownload)m_aryDownloads[nIndex];
		if(download.state == DownloadState.PENDING)
		{
			return 0;
		}
		else
		{
			return download.www.progress;
		}
	}
	
	// watches the download for progress...
	private IEnumerator crWatchDownload(CDownload download)
	{
		// wait for the download to finish...
		while(!download.www.isDone)
		{
			// in case the user abruptly stopped the downloading of a file, release WWW object and return 
			if(download.bStopDownload == true && download.state == DownloadState.DOWNLOADING)
			{
				download.www.Dispose();
				download.www = null;
				download.state = DownloadState.PENDING;
				download.bStopDownload = false;
				yield break;
			}
			yield return null;
		}
		
		// save the downloaded data to the disk.
		string strFileName = download.url.Substring(download.url.LastIndexOf("/")+1);
		BinaryWriter downloadWriter = new BinaryWriter(File.Create(strFileName));
		downloadWriter.Write(download.www.bytes);
		downloadWriter.Close();
		
		download.state = DownloadState.COMPLETE;
	}
	
	// watches for stopping the download process...
	private IEnumerator crRemoveDownload(CDownload download)
	{
		while(download.state == DownloadState.DOWNLOADING)
		{
			yield return null;
		}
		// finally remove download from the queue, leaving its slot so that the other indices stay...
		m_aryDownloads[m_aryDownloads.IndexOf(download)] = null;
	}
}
