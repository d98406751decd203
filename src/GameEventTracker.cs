using UnityEngine;

using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Debug = UnityEngine.Debug;

/// <summary>
/// Queues gameplay events in two lists, merged (consildateOccurrences) and plain, writes them to
/// disk files and sends them in batches when the device is reachable.
/// </summary>
public class GameEventTracker : MonoBehaviour
{
	/// <summary>
	/// The server's reply body, once trimmed, must equal this exactly or the batch is written back
	/// to disk.
	/// </summary>
	private const string SUCCESS = "200";
	/// <summary>
	/// Seconds between reloads of the plain queue file into a send batch.
	/// </summary>
	private const int timeSendDelay = 300;

	public int ggid;
	[SerializeField]
	public string server = string.Empty;

	public Dictionary<string, GameEventTemplate> templates = new Dictionary<string, GameEventTemplate>();

	public List<GameEvent> presetEvents = new List<GameEvent>();

	[SerializeField]
	private List<string> mTemplateNames = new List<string>();

	[SerializeField]
	private List<GameEventTemplate> mTemplates = new List<GameEventTemplate>();

	[SerializeField]
	public int maxBatchSize;
	public bool sendEvents;
	public bool saveEvents;

	public ListManager listManager;

	public static GameEventTracker mInstance = null;

	private string mFilePath;

	private List<GameEvent> mQueuedGameEvents = new List<GameEvent>();
	private List<GameEvent> mBatchedQueuedGameEvents = new List<GameEvent>();
    
	private List<List<GameEvent>> mGameEventBatches = new List<List<GameEvent>>();
	private List<GameEvent> saveQueueEvents = new List<GameEvent>();

	/// <summary>
	/// Both clocks start at construction, so the first save comes 15 seconds in and the first send
	/// 300 seconds in.
	/// </summary>
	private int staggeredTimer = GetTimestamp();
	private int m_LastSendTime = GetTimestamp();

	[DllImport ("androidcore")]
	private static extern IntPtr UnityOS_GetDeviceID ();

    [DllImport("androidcore")]
    private static extern IntPtr UnityOS_GetGGI();


    // Interface for Android's Global Tracker version
    [DllImport ("androidcore")]
	private static extern IntPtr UnityOS_GetTrackerVersion();

	// Allows not to send Events when they aren't deliverable - As you go offline, Android plugins respond slower until connection regains so this blocks calls until
	// connection is back.
	private bool mSending = false;
	private bool mInSceneTransition = false;

	public static void DEBUG(string msg) {
	}

	public static void DBG_WRN(string msg) {
	}

	public static void DBG_ERR(string msg) {
	}

	public static GameEventTracker Instance
	{
		get
		{
			return mInstance;
		}
	}

	public List<GameEvent> queuedEvents {
		get {
			return mQueuedGameEvents;
		}
	}

	public List<GameEvent> batchedQueuedEvents {
		get {
			return mBatchedQueuedGameEvents;
		}
	}

	public static Type[] supportedDetailTypes = new Type[]
	{
		typeof(int),
		typeof(float),
		typeof(string),
	};

	// Use this for initialization
	public virtual void Initialize() { }

	public virtual void Initialize(GameObject config)
	{
		// Error Checking
		if (config == null)
		{
			DBG_ERR("Your event tracker's config is null");
			return;
		}

        IntPtr ptr = UnityOS_GetGGI();
        string realGGI = Marshal.PtrToStringAnsi(ptr);
        // Throws if the native value is not an integer, and the rest of Initialize then never
        // runs.
        ggid = int.Parse(realGGI);
        

        // Initialize Persistent Data
        mFilePath = Application.persistentDataPath + "/Events";

		// Initialize Reference Lists
		listManager = config.GetComponent<ListManager>();
		listManager.Assemble();

		// Initialize Event Templates
		if (templates.Count == 0)
			Assemble();

		// Online Tracking
		if (!sendEvents) {
			DBG_WRN("Events aren't being sent. To enable the sending of events, toggle the \"Send Events\" checkbox in the EventTracker prefab.");
		}
		if (!saveEvents) {
			DBG_WRN("Events aren't being saved. To enable the saving of events, toggle the \"Save Events\" checkbox in the EventTracker prefab.");
		}
	}

	public virtual void Start()
	{
		if (mInstance == null) {
			Initialize ();
			// Only the first tracker becomes the instance; it runs the parameterless Initialize,
			// which does nothing in this class.
			mInstance = this;
		}
	}

	public void Assemble()
	{
		// Assemble Templates
		templates.Clear();
		// mTemplateNames and mTemplates are parallel lists; a duplicate name throws here, and a
		// shorter name list throws an index error.
		for (int i = 0; i < mTemplates.Count; i++)
			templates.Add(mTemplateNames[i], mTemplates[i]);
	}

	public void Disassemble()
	{
		// Disassemble Templates
		mTemplateNames.Clear();
		mTemplates.Clear();
		foreach (string key in templates.Keys)
		{
			mTemplateNames.Add(key);
			mTemplates.Add(templates[key]);
		}
	}

	public virtual string[] GetTriggerList() {
		return null;
	}

	public virtual string[] GetTypeList() {
		return null;
	}

	public string[] GetDetailTypeList() {
		string[] output = new string[supportedDetailTypes.Length];
		for (int i = 0; i < supportedDetailTypes.Length; ++i)
			output[i] = supportedDetailTypes[i].ToString();
		return output;
	}

	// API for registering deltas
	// If updates are registered too frequently, they could overlap.
	// It could be necessary to provide the ability to register an update with a specific time.
	public void RegisterEvent(string name, params object[] details) {
		// With sendEvents off, this warning reads as a missing template even when the template
		// exists.
		if (sendEvents && templates.ContainsKey(name)) {
			GameEventTemplate template = templates[name];
			RegisterEvent(template, details);
		}
		else {
			DBG_WRN ("Events: Could not find the Event Template associated with the key: " + name);
		}
	}

	public void RegisterEvent(string name, bool highPriority, params object[] details) {
		RegisterEvent(name, highPriority, true, details);
	}

	public void RegisterEvent(string name, bool highPriority, bool checkConnection, params object[] details) {
		if (sendEvents && templates.ContainsKey(name)) {
			GameEventTemplate template = templates[name];
			RegisterEvent(template, highPriority, checkConnection, details);
		}
		else {
			DBG_WRN("Events: Could not find the Event Template associated with the key: " + name);
		}
	}

	/// <summary>
	/// The debug string is built whether or not the event was queued.
	/// </summary>
	public void RegisterEvent(GameEventTemplate template, params object[] details) {
		if (sendEvents)	{
			GameEvent newEvent = new GameEvent(template, details);
			RegisterEvent(newEvent);
		}

		string temp = template.name;
		for (int i = 0; i < details.Length; ++i) {
			temp = temp + ", " + details[i];
		}
		DEBUG(temp);
	}

	public void RegisterEvent(GameEventTemplate template, bool highPriority, params object[] details) {
		RegisterEvent(template, highPriority, true, details);
	}

	public void RegisterEvent(GameEventTemplate template, bool highPriority, bool checkConnection, params object[] details) {
		if (sendEvents) {
			GameEvent newEvent = new GameEvent(template, details);
			newEvent.highPriority = highPriority;
			RegisterEvent(newEvent, checkConnection);
		}
		
		string temp = template.name;
		for (int i = 0; i < details.Length; ++i) {
			temp = temp + ", " + details[i];
		}
		
		DEBUG(temp);
	}

	public void RegisterEvent(GameEvent gameEvent) {
		RegisterEvent(gameEvent, true);
	}

	/// <summary>
	/// Registers the event for queueing
	/// </summary>
	/// <param name="gameEvent">Event to be queued</param>
	/// <param name="checkConnection">Connection check flag</param>
	public void RegisterEvent(GameEvent gameEvent, bool checkConnection) {
		if (sendEvents) {
			if (gameEvent.template == null) {
				return;
			}
			
			// Consildating occurrences of batchable events.
			if (!gameEvent.template.consildateOccurrences || !RegisterOccurence(mBatchedQueuedGameEvents, gameEvent)) {
				gameEvent.timestamp = GetTimestamp();
				// Token is the UTC tick count, so two events in the same tick share a token.
				gameEvent.token = (ulong) DateTime.UtcNow.Ticks;

				if(gameEvent.template.consildateOccurrences)
					mBatchedQueuedGameEvents.Add(gameEvent);
				else
					mQueuedGameEvents.Add(gameEvent);
			}
		}
	}

	// Saves an event to disk
	private void SaveNewEvent(GameEvent newEvent)
	{
		if (saveEvents) {
			SaveEvent(newEvent);
		}
	}

	// Instantly send the event
	public void ForceSend() {
		// Unbatchable events
		if (mQueuedGameEvents.Count > 0) {
			
			// Writes to disk first; LoadQueuedEvents then reads the file back, so the in-memory
			// list is replaced by everything on disk, older sessions included.
			WriteEvents(mQueuedGameEvents, false);
		}

		// Send any unsent events from last session
		LoadQueuedEvents();
		if (mQueuedGameEvents.Count > 0) {
			// Hands the list to Update to send and starts a fresh one, so the sent list is never
			// changed further.
			mGameEventBatches.Add(mQueuedGameEvents);
			mQueuedGameEvents = new List<GameEvent>();
			
			// Clears the saved mark on the other queue so a later SaveAllEvents writes those
			// events again.
			foreach(GameEvent e in mBatchedQueuedGameEvents)
				e.isSaved = false;
		}
	}

	// Instantly send the event
	public void SendBatchedEvents() {
		// Batchable events
		if (mBatchedQueuedGameEvents.Count > 0) {
			
			WriteEvents(mBatchedQueuedGameEvents, true);
		}
		
		// Send any unsent events from last session
		LoadBatchableEvents();
		if (mBatchedQueuedGameEvents.Count > 0) {
			mGameEventBatches.Add(mBatchedQueuedGameEvents);
			mBatchedQueuedGameEvents = new List<GameEvent>();
			
			foreach(GameEvent e in mQueuedGameEvents)
				e.isSaved = false;
		}
	}

	private void SaveEvents(List<GameEvent> events) {
		for(int i = 0; i < events.Count; ++i) {
			// One saved copy per occurrence: an event with occurences 3 becomes three entries of
			// count 1.
			for (int j = 0; j < events[i].occurences; j++) {
				SaveEvent(events[i]);
			}
			// Marked saved even when saveEvents is off.
			events[i].isSaved = true;
		}
	}

	// Updates the occurence counter of the first event matching the new event and returns true
	// If no match is found, it returns false.
	private bool RegisterOccurence(List<GameEvent> events, GameEvent newEvent) {
		bool success = false;
		foreach (GameEvent e in events) {
			if (e.template.id != newEvent.template.id)
				continue;
			
			int j = 0;
			for(; j < newEvent.details.Length; ++j) {
				// A null on either side counts as a match, so a null detail matches any value.
				if (e.details[j].value != null && newEvent.details[j].value != null && !e.details[j].value.Equals(newEvent.details[j].value))
					break;
			}

			if (j != newEvent.details.Length)
				continue;
			
			// Counts of 0 or 1 both add exactly one.
			if (newEvent.occurences > 1)
				e.occurences += newEvent.occurences;
			else
				e.occurences += 1;
			
			success = true;

			break;
		}

		return success;
	}

	public void SetInSceneTransition(float delayInSeconds, bool isTransition) {
		StartCoroutine(DelaySetInSceneTransition(delayInSeconds, isTransition));
	}

	private IEnumerator DelaySetInSceneTransition(float seconds, bool isTransition) {
		yield return new WaitForSeconds (seconds);
		mInSceneTransition = isTransition;
	}

	public void Update()
	{
		// Ensure order, send old events first.
		if (mGameEventBatches.Count > 0) {
			if (SocialPlugin.GetInternetReachability()) {
				// Each batch gets its own coroutine; mSending in SendEvents makes them run one at
				// a time.
				foreach (List<GameEvent> events in mGameEventBatches) {
					StartCoroutine(SendEvents(events));
				}
				
				mGameEventBatches = new List<List<GameEvent>>();

			} else {
				// No internet connection, resave events.
				foreach (List<GameEvent> events in mGameEventBatches) {
					// The first event decides which file the whole batch goes to; an empty batch
					// throws here.
					if (events[0].template.consildateOccurrences) {
						WriteEvents(events, true);
					} else {
						WriteEvents(events, false);
					}
				}

				mGameEventBatches.Clear();
			}
		}

		// Avoids pushing a new save request more than every 15 seconds
		if (GetTimestamp() - staggeredTimer >= 15)
		{
			// Save Batchable events
			if (mBatchedQueuedGameEvents.Count > 0) {
				WriteEvents(mBatchedQueuedGameEvents, true);
				mBatchedQueuedGameEvents.Clear();
			}

			// Save Unbatchable events
			if (mQueuedGameEvents.Count > 0) {
				WriteEvents(mQueuedGameEvents, false);
				mQueuedGameEvents.Clear();
			}

			staggeredTimer = GetTimestamp();
		}

		// Avoids sending more than every n seconds.
		if (GetTimestamp() - m_LastSendTime >= timeSendDelay)
		{
			// Save Unbatchable events - Make sure all interrupted events are saved
			if (mQueuedGameEvents.Count > 0) {
				WriteEvents(mQueuedGameEvents, false);
				mQueuedGameEvents.Clear();
			}

			// Load Queued Events
			LoadQueuedEvents();
			// Add loaded events to event queue
			if (mQueuedGameEvents.Count > 0) {
				mGameEventBatches.Add(mQueuedGameEvents);
				mQueuedGameEvents = new List<GameEvent>();
			}
	
			m_LastSendTime = GetTimestamp();
		}
	}

	// Turns the Game Event's values into an itteratable foreach used in the server call.
	private IEnumerator SendEvents(List<GameEvent> gameEventList) {
		// Waits a frame at a time until the previous send ends; mSending is cleared only at the
		// end of the coroutine, so a coroutine stopped mid-send leaves every later send waiting.
		while (mSending)
			yield return null;
		mSending = true;

		bool isBatchable = gameEventList[0].template.consildateOccurrences;

		// Make the server event call with form data.
		WWWForm data = new WWWForm();
		// Device identifiers go in every request along with the event fields.
		data.AddField("ggid", ggid);
		data.AddField("udid", GetUDID());
		data.AddField("gldid", GetGLDID());
		data.AddField("ts", GetTimestamp().ToString());

		// Tack on Android's version of the Tracker - Makes calls to Java at allow allow cross platform data that.
		IntPtr stringPtr = UnityOS_GetTrackerVersion();
		string version = Marshal.PtrToStringAnsi(stringPtr);

		int nEvent = 0;
		while (nEvent < gameEventList.Count) {
			gameEventList[nEvent].FormatEventData(ref data, nEvent, version, listManager);
			// Adds one event per frame to spread the formatting cost.
			yield return null;
			++nEvent;
		}

		WWW request = new WWW(server, data);
		yield return request;

		if (request.error == null) {
			string response = new string(Encoding.ASCII.GetChars(request.bytes));
			// Any other reply, or a transport error, writes the whole batch back to its file for
			// another try.
			if (string.Equals(response.Trim(), SUCCESS)) {

			} else if (isBatchable) {
				WriteEvents(gameEventList, true);
			} else {
				WriteEvents(gameEventList, false);
			}
		} else {
			DBG_WRN("Failed to Send the current event batch: " + request.error);
			if (isBatchable) {
				WriteEvents(gameEventList, true);
			} else {
				WriteEvents(gameEventList, false);
			}
		}
		
		mSending = false;
	}
	
	// Gets a readable error message from the provided error code.
	private string GetErrorMessage(int response) {
                try {
                        List<ListManager.Entry> errors = listManager.lists["Send Errors"];
	                int errorIndex = ListManager.GetIndexByValue(errors, response);
	                // Throws when the code is absent, since the index is -1, and ends up in the
	                // catch, giving an empty string.
	                return errors[errorIndex].name;
                } catch (Exception e) {
                        DEBUG("Error getting error: " + e);
                        return string.Empty;
                }
	}

	private string GetUDID() {
		IntPtr stringPtr = UnityOS_GetDeviceID();
		string udid = Marshal.PtrToStringAnsi (stringPtr);
		return udid;

	}

	private string GetGLDID() {
		return "GLDID_PLACEHOLDER";
	}

	private string GetMAC() {
		return "00:00:5E:00:53:00";
	}

	// Should be implimented in each individual game.
	public virtual string GetGameVersion() {
		return "0.0.16";
	}

	/// <summary>
	/// Saves all events for when offline
	/// Creates a new dat file
	/// </summary>
	public void SaveAllEvents() {
		// The merged events stored on disk are first read back into the merged queue, so the new
		// file holds them along with a copy of every queued event.
		if (saveEvents) {
			if (mBatchedQueuedGameEvents.Count > 0) {
				WriteEvents(mBatchedQueuedGameEvents, true);
			}
			LoadBatchableEvents();
			if (File.Exists(mFilePath)) {
				File.Delete(mFilePath);
			}

			// Save Batch Send
			for(int i = 0; i < mGameEventBatches.Count; ++i) {
				SaveEvents(mGameEventBatches[i]);
			}

			// Save Queued Events
			SaveEvents(mQueuedGameEvents);
			SaveEvents(mBatchedQueuedGameEvents);

			// Every queued event is on disk now, so the queues start empty and none is written or
			// sent twice.
			WriteEvents(saveQueueEvents, true);
			saveQueueEvents.Clear();
			mGameEventBatches.Clear();
			mQueuedGameEvents.Clear();
			mBatchedQueuedGameEvents.Clear();
		}
	}

	/// <summary>
	/// Saves a new event
	/// </summary>
	/// <param name="gameEvent">Event to be saved</param>
	private void SaveEvent(GameEvent gameEvent) {
		// Events already marked saved are skipped, so a second call adds no duplicates.
		if (!gameEvent.isSaved) {
			GameEvent newSaveEvent = gameEvent.Copy();
			newSaveEvent.occurences = 1;
			saveQueueEvents.Add(newSaveEvent);
		}
	}

	/// <summary>
	/// Writes the saved events to disk
	/// </summary>
	/// <param name="events">List of events</param>
	/// <param name="isBatchable">Flag to check if these events are sent immediately or from the batch queue.</param>
	private void WriteEvents(List<GameEvent> events, bool isBatcheable)
	{
		// Prevents overriding events
		// Also converts the events into bytes to prepare to save them to disk
		GameEvent tempEvent = null;
		
		if (mFilePath == null) {
			DBG_ERR("Config Prefab Error: FilePath null");
			return;
		}
		
		string newFilePath;
		if(isBatcheable)
			newFilePath = mFilePath;
		else
			newFilePath = mFilePath + "Queued";
		
		// Builds the new contents in a temp file and swaps it in, so a failed write leaves the old
		// file as it was.
		string filePathOC = newFilePath + "tmp";
		try {

			Stream stream = null;
			
			// An existing file is copied first and the new events are appended after it.
			if (!File.Exists(newFilePath)) {
				stream = File.Create(filePathOC);
			} else {
				// A temp file left behind by an earlier failure is overwritten.
				File.Copy(newFilePath, filePathOC, true);
				stream = File.Open(filePathOC, FileMode.Append);
			}
			
			foreach(GameEvent gameEvent in events) {
				tempEvent = gameEvent;
				// Each event is disassembled before serializing; its state stays disassembled
				// after the write.
				gameEvent.Disassemble();
				gameEvent.Serialize (stream);
				
				DEBUG("Offline Tracking: Saving Event - " + gameEvent.template.name);
			}
			stream.Flush ();
			stream.Close();

			// Concatenating our original file with the end result is not allowed on device.
			// The following if-statement is legacy support.
			if(!File.Exists(newFilePath)) {
				File.Copy(filePathOC, newFilePath);
			} else {
				File.Replace(filePathOC, newFilePath, null);
			}
			
			File.Delete(filePathOC);

		} catch (Exception e) {
			DBG_ERR("Offline Tracking Save Error: " + e);
			if (tempEvent != null) {
				DBG_ERR("Write Failure - Event: " + tempEvent.template.name);
			}
		}
	}

	/// <summary>
	/// Loads batchable events.
	/// Goes through the saved file and repopulates here.
	/// </summary>
	public void LoadBatchableEvents() {
		if (File.Exists(mFilePath)) {
			Stream stream = File.Open (mFilePath, FileMode.Open);
			List<GameEvent> events = new List<GameEvent>();
			// Reads records until the end of the stream; merged events from the file are folded
			// together again.
			while (stream.Position < stream.Length) {
				GameEvent gameEvent = new GameEvent();
				gameEvent.Deserialize(stream);
				if (gameEvent.Assemble () && !RegisterOccurence(events, gameEvent)) {
					events.Add(gameEvent);
				}
			}
			
			// Replaces the in-memory merged queue, so events added since the last write but not
			// yet on disk are dropped.
			mBatchedQueuedGameEvents = events;
			stream.Close();
			File.Delete (mFilePath);
		}
	}
	
	/// <summary>
	/// Loads queued events.
	/// Goes through the saved file and repopulates here.
	/// </summary>
	public void LoadQueuedEvents() {
		string newFilePath = mFilePath + "Queued";
		if (File.Exists(newFilePath)) {
			Stream stream = File.Open (newFilePath, FileMode.Open);
			List<GameEvent> events = new List<GameEvent>();
			while (stream.Position < stream.Length) {
				GameEvent gameEvent = new GameEvent();
				gameEvent.Deserialize(stream);
				if (gameEvent.Assemble ())
					events.Add(gameEvent);
			}
			// Replaces the in-memory plain queue; callers first write pending plain events to disk
			// so they are not lost.
			mQueuedGameEvents = events;
			stream.Close();
			File.Delete (newFilePath);
		}
	}

	public void LoadPendingEvents() {
		LoadBatchableEvents();
		LoadQueuedEvents();
	}

	// Time in seconds
	public static int GetTimestamp()
	{
		// Unix seconds, which overflows int in 2038.
		return (int) (DateTime.UtcNow - new DateTime(1970,1,1)).TotalSeconds;
	}
	
	/// <summary>
	/// Task to be commisioned when the game is paused
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		// For those events that are not batchable and non-elastic, make sure they are saved :(
		if (paused) {
			// When paused, both queues are written out because the process may be killed with no
			// later callback.
			if (mQueuedGameEvents.Count > 0) {
				WriteEvents(mQueuedGameEvents, false);
				mQueuedGameEvents.Clear();
			}
			
			// Save Batchable events
			if (mBatchedQueuedGameEvents.Count > 0) {
				WriteEvents(mBatchedQueuedGameEvents, true);
				mBatchedQueuedGameEvents.Clear();
			}
		}
	}

	void OnDestroy()
	{
		// Writes without clearing; the object is being destroyed anyway.
		if(mQueuedGameEvents.Count > 0)
			WriteEvents(mQueuedGameEvents, false);
		
		if(mBatchedQueuedGameEvents.Count > 0)
			WriteEvents(mBatchedQueuedGameEvents, true);
		
		StopAllCoroutines();
	}
}
