using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Set of often-used common functions.
/// </summary>

public static class Tools
{
	[DllImport ("androidcore")]
	private static extern System.IntPtr UnityOS_GetDeviceName ();
	
	[DllImport ("androidcore")]
	private static extern System.IntPtr UnityOS_GetDeviceManufacturer ();

	public static  bool isLowMotorola = false;
	
	static string deviceName = string.Empty;	
	static string manufacturer = string.Empty;
	
	static bool highPerformance = true;
	static bool PerformanceChecked = false;

	public static float hoursAdded = 0f;
	
	/// <summary>
	/// Get a rigidbody associated with the specified game object.
	/// </summary>

	static public Rigidbody GetRigidbody (Transform trans)
	{
		Rigidbody rb = null;
		for (; rb == null && trans != null; trans = trans.parent) rb = trans.rigidbody;
		return rb;
	}
	
	/// <summary>
	/// Calculate bounds of the game object and all of its children in world space.
	/// </summary>

	static public Bounds CalculateWorldBounds (Transform transform)
	{
		Collider col = transform.collider;
		Bounds b = (col != null) ? col.bounds : new Bounds(transform.position, Vector3.zero);

		Collider[] colliders = transform.GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) b.Encapsulate(c.bounds);
		return b;
	}

	/// <summary>
	/// Calculate bounds of the game object and all of its children relative to the object's own coordinate system.
	/// </summary>

	static public Bounds CalculateLocalBounds (Transform transform)
	{
		Bounds b = CalculateWorldBounds(transform);
		return new Bounds(b.center - transform.position, b.size);
	}

	/// <summary>
	/// Calculate the distance of a plane.
	/// </summary>

	static public float DistanceToPlane (Vector3 planeOrigin, Vector3 planeNormal, Vector3 rayOrigin, Vector3 rayNormal)
	{
		float dO = Vector3.Dot(planeOrigin, planeNormal);
		float dS = Vector3.Dot(planeNormal, rayOrigin);
		float dD = Vector3.Dot(planeNormal, rayNormal);

		return -((dS - dO) / dD);
	}

	/// <summary>
	/// Convert the specified heightmap into a normalmap.
	/// </summary>

	static public void HeightMapToNormals (float[,] heightMap, Vector3[,] normals, bool seamless)
	{
		int heightMapW = heightMap.GetLength(1);
		int heightMapH = heightMap.GetLength(0);

		float ox = 1f / (float)heightMapW;
		float oy = 1f / (float)heightMapH;
		float scale = ox * oy * 6.8284f * 10f;
		ox /= scale;
		oy /= scale;

		int xp, xn, zp, zn;
		float heightPxPz, heightPx, heightPz;
		float heightNx, heightNz;
		float[] sample = new float[8];

		for (int z = 0; z < heightMapH; ++z)
		{
			if (seamless)
			{
				zn = Interpolation.WrapIndex(z - 1, heightMapH);
				zp = Interpolation.WrapIndex(z + 1, heightMapH);
			}
			else
			{
				zn = Interpolation.ClampIndex(z - 1, heightMapH);
				zp = Interpolation.ClampIndex(z + 1, heightMapH);
			}

			for (int x = 0; x < heightMapW; ++x)
			{
				if (seamless)
				{
					xn = Interpolation.WrapIndex(x - 1, heightMapW);
					xp = Interpolation.WrapIndex(x + 1, heightMapW);
				}
				else
				{
					xn = Interpolation.ClampIndex(x - 1, heightMapW);
					xp = Interpolation.ClampIndex(x + 1, heightMapW);
				}

				heightPxPz = heightMap[z, x];
				
				sample[0] = heightPxPz - heightMap[zn, xn];
				sample[1] = (heightPxPz - heightMap[zn, x]) * 1.4142f;
				sample[2] = heightPxPz - heightMap[zn, xp];
				sample[3] = (heightPxPz - heightMap[z, xn]) * 1.4142f;
				sample[4] = (heightPxPz - heightMap[z, xp]) * 1.4142f;
				sample[5] = heightPxPz - heightMap[zp, xn];
				sample[6] = (heightPxPz - heightMap[zp, x]) * 1.4142f;
				sample[7] = heightPxPz - heightMap[zp, xp];

				heightNx = sample[0] + sample[3] + sample[5];
				heightPx = sample[2] + sample[4] + sample[7];
				heightNz = sample[0] + sample[1] + sample[2];
				heightPz = sample[5] + sample[6] + sample[7];

				Vector3 v = new Vector3(oy * (heightPx - heightNx), 1f, ox * (heightPz - heightNz));
				float mag = 1f / Mathf.Sqrt(1f + v.x * v.x + v.z * v.z);
				
				v.x *= mag;
				v.y = mag;
				v.z *= mag;
				normals[z, x] = v;
			}
		}
	}
	
	/// <summary>
	/// Encode a signed floating point value into an integer.
	/// </summary>

	static public int EncodeFloatToInt (float val)
	{
		int integer = Mathf.RoundToInt(val);

		if (integer < 0)
		{
			integer = -integer;
			integer <<= 1;
			integer |= 1;
		}
		else integer <<= 1;

		return integer;
	}

	/// <summary>
	/// Encode a signed 2D position into an integer.
	/// </summary>

	static public int GetPositionID (Vector3 pos)
	{
		return (EncodeFloatToInt(pos.x) << 16) | EncodeFloatToInt(pos.z);
	}

	/// <summary>
	/// Change the parent of the game object.
	/// </summary>

	static public void ChangeParent (GameObject child, GameObject parent, bool preserveLocalTransform = true)
	{
		if (preserveLocalTransform)
		{
			Vector3 pos = child.transform.localPosition;
			Quaternion rot = child.transform.localRotation;
			Vector3 scale = child.transform.localScale;

			child.transform.parent = parent.transform;
			child.transform.localPosition = pos;
			child.transform.localRotation = rot;
			child.transform.localScale = scale;
		}
		else child.transform.parent = parent.transform;
	}

	/// <summary>
	/// Find the first object of type T that's the child of the specified parent.
	/// </summary>

	static public T FindFirstChild<T> (GameObject parent) where T : Component
	{
		T[] hits = parent.GetComponentsInChildren<T>(true);
		return (hits != null && hits.Length > 0) ? hits[0] : null;
	}

	/// <summary>
	/// Find the first child with the specified prefix.
	/// </summary>

	static public T FindChildWithPrefix<T> (GameObject parent, string prefix) where T : Component
	{
#if UNITY_FLASH || UNITY_METRO
		T[] comps = new List<T>( parent.GetComponentsInChildren<T>(true) ).ToArray();
#else
		T[] comps = parent.GetComponentsInChildren<T>(true);
#endif
		foreach (T child in comps) if (child.gameObject.name.StartsWith(prefix)) return child;
		return null;
	}

	/// <summary>
	/// Recursively find a child with the specified name.
	/// </summary>

	static public Transform FindChild (Transform parent, string name, bool recursive)
	{
		Transform trans = parent.Find(name);

		if (trans == null && recursive)
		{
#if UNITY_FLASH || UNITY_METRO
			List<Transform> children = new List<Transform>(parent);

			for (int i = 0, imax = children.Count; i < imax; ++i)
			{
				Transform t = children[i];
#else
			foreach (Transform t in parent)
			{
#endif
				if (t != null)
				{
					trans = FindChild(t, name, true);
					if (trans != null) break;
				}
			}
		}
		return trans;
	}

	/// <summary>
	/// Get the full hierarchy of the specified game object.
	/// </summary>

	static public string GetHierarchy (GameObject obj)
	{
		string path = "/" + obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			path = "/" + obj.name + path;
		}
		return path;
	}

	/// <summary>
	/// Determine whether the specified string is a web address.
	/// </summary>

	static public bool IsWebAddress (string s)
	{
		return s.StartsWith("http:", System.StringComparison.OrdinalIgnoreCase) || s.StartsWith("file:", System.StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Get the full path to the game's data folder based on the file's partial path.
	/// This function is to be used *only* in standalone builds of the game unless the
	/// specified path is revealed to the user. It's much slower.
	/// </summary>

	static public string GetFullPath (string s)
	{
		string path = Application.dataPath;
		if (!path.EndsWith("/")) path += "/";
		path += s;
		path = path.Replace("\\", "/");

		// Remove .. sections
		for(;;)
		{
			int index = path.IndexOf("/../");
			if (index == -1) break;
			string end = path.Remove(index);
			string start = path.Substring(index + 4);
			index = end.LastIndexOf('/');
			if (index == -1) break;
			end = end.Remove(index);
			path = end + "/" + start;
		}
		return path;
	}

	/// <summary>
	/// Emit particles using the primary emitter.
	/// </summary>

	static public void ParticleEmitterSimulate (ParticleEmitter emitter, float deltaTime)
	{
		const float interval = 0.25f;
		
		float rem = deltaTime;
	
		do
		{
			float delta = Mathf.Min(rem, interval);
			emitter.Simulate(delta);
			rem -= delta;
		}
		while (rem >= 0.01f);
	}
	/// <summary>
	/// Ramp the specified value based on the specified factor.
	/// </summary>

	static public float Ramp (float val, float factor)
	{
		float sign = Mathf.Sign(val);
		val *= sign;
		return sign * Mathf.Lerp(val, val * val, factor); 
	}

	/// <summary>
	/// Convert a color into a 31-bit integer.
	/// </summary>

	static public int ColorToInt (Color c)
	{
		int rgba = 0;

		rgba |= Mathf.RoundToInt(c.r * 255f);
		rgba |= Mathf.RoundToInt(c.g * 255f) << 8;
		rgba |= Mathf.RoundToInt(c.b * 255f) << 16;
		rgba |= Mathf.RoundToInt(c.a * 255f) << 24;
		return rgba;
	}

	/// <summary>
	/// Convert a 31-bit integer to a color.
	/// </summary>

	static public Color IntToColor (int val)
	{
		float inv = 1f / 255f;
		Color c = Color.black;

		c.r = inv * (val & 0xFF);
		c.g = inv * ((val >> 8) & 0xFF);
		c.b = inv * ((val >> 16) & 0xFF);
		c.a = inv * ((val >> 24) & 0xFF);
		return c;
	}

	/// <summary>
	/// Whether the game is running on a mobile device.
	/// </summary>
	
	static public bool isMobilePlatform {
		get {
			return !Application.isEditor &&	(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer);
		}
	}

	static public System.DateTime GetCurrentTime(){

		return System.DateTime.Now.AddHours(hoursAdded);
	}

	static public void AddFakeHours(float hours){
		hoursAdded+=hours;
	}

	static public bool IsIPhoneDevice(){
			if (Screen.width <= 960) {
			return true;
		}
		
		return false;
	}

	static public bool IsIPad3Device(){
		return (Screen.width == 2048);
	}
	
	static public bool IsIphone4Device(){
		return false;
	}
		
	static public string getNameDevice(){
		System.IntPtr ptr = UnityOS_GetDeviceName ();
		
		return Marshal.PtrToStringAnsi(ptr);
	}
	
	static public bool isHighPerformance()
	{		
		if (PerformanceChecked == false) {
			
			deviceName = getNameDevice();		
			System.IntPtr ptr = UnityOS_GetDeviceManufacturer ();
			manufacturer = Marshal.PtrToStringAnsi(ptr);
			
			if (manufacturer.ToLower().Contains ("samsung")) {
				
				if (deviceName.ToLower().Contains ("i400") ||deviceName.ToLower().Contains ("i405") ||deviceName.ToLower().Contains ("i415") ||deviceName.ToLower().Contains ("i500") ||deviceName.ToLower().Contains ("i510") ||deviceName.ToLower().Contains ("i520") || deviceName.ToLower().Contains ("i897")   ||deviceName.ToLower().Contains ("d700") ||deviceName.ToLower().Contains ("t839") ||deviceName.ToLower().Contains ("t959") ||deviceName.ToLower().Contains ("i897") ||deviceName.ToLower().Contains ("i997")     || deviceName.ToLower().Contains ("m130l") || deviceName.ToLower().Contains ("p1000") || deviceName.ToLower().Contains ("i9000")  ||deviceName.ToLower().Contains ("i9003") || deviceName.ToLower().Contains ("r930") || deviceName.ToLower().Contains ("r910")) {					
					highPerformance = false;
				}
			    
			} else if (manufacturer.Equals ("HTC")) {
				
				if (deviceName.Contains ("PC36100") || deviceName.Contains ("3D") || deviceName.Contains ("ADR6300") ||  deviceName.ToLower().Contains ("incredible") || deviceName.ToLower().Contains ("desire") ||  deviceName.ToLower().Contains ("g2")   ||  deviceName.ToLower().Contains ("bravo")   || deviceName.ToLower().Contains ("a8181") || deviceName.ToLower().Contains ("f175") || deviceName.ToLower().Contains ("adr63") || deviceName.ToLower().Contains ("adr64") || deviceName.ToLower().Contains ("one") ) {
					highPerformance = false;
				}
			} else if (manufacturer.ToLower ().Contains ("motorola")) {
				
				if (deviceName.ToLower().Contains ("a95") || deviceName.ToLower().Contains ("mb61") || deviceName.ToLower().Contains ("mb809") || deviceName.ToLower().Contains ("mb810") || deviceName.ToLower().Contains ("droid4") || deviceName.ToLower().Contains ("milestone") || deviceName.ToLower().Contains ("mb52") ) {
					highPerformance = false;
					isLowMotorola = true;
				}
			} else if (manufacturer.ToLower ().Contains ("pantech")) {
				
				if (deviceName.ToLower().Contains ("adr8995") || deviceName.ToLower().Contains ("is06") ||   deviceName.ToLower().Contains ("a650")) {
					highPerformance = false;
				}
			} else if (manufacturer.ToLower ().Contains ("kyocera")) {
				
				if (deviceName.ToLower().Contains ("m9300") || deviceName.ToLower().Contains ("urbano") || deviceName.ToLower().Contains ("progresso") || deviceName.ToLower().Contains ("kyy04") || deviceName.ToLower().Contains ("m9330")  ) {
					highPerformance = false;
				}
				
			} else if (manufacturer.Equals ("Sony Ericsson")) {
				
				if (deviceName.ToLower().Contains ("x10") || deviceName.ToLower().Contains ("wt19") || deviceName.ToLower().Contains ("st15") || deviceName.ToLower().Contains ("01b") || deviceName.ToLower().Contains ("sk17") ) {
					highPerformance = false;
				}	
				
			} 
			else if (manufacturer.ToLower().Contains ("lg")) {
			
				if (deviceName.ToLower().Contains ("lu6800") || deviceName.ToLower().Contains ("07c") || deviceName.ToLower().Contains ("ku5900") || deviceName.ToLower().Contains ("us730") || deviceName.ToLower().Contains ("e739")  || deviceName.ToLower().Contains ("p970") ) {
					highPerformance = false;
				}	
				
			} else if (manufacturer.ToLower().Contains ("sharp")) {
				
				if (deviceName.ToLower().Contains ("is03") || deviceName.ToLower().Contains ("03c") ) {
					highPerformance = false;
				}
				
			} else if (manufacturer.ToLower().Contains ("panasonic")) {
			
				if (deviceName.ToLower().Contains ("07c")) {
					highPerformance = false;
				}	
				
			} else if (manufacturer.ToLower().Contains ("toshiba")) {
					
				if (deviceName.ToLower().Contains ("01c") || deviceName.ToLower().Contains ("is04")) {
					highPerformance = false;
				}
				
			} else if (manufacturer.ToLower().Contains ("casio")) {
				
				if (deviceName.ToLower().Contains ("is11ca")) {
					highPerformance = false;
				}	
				
			} else if (manufacturer.ToLower().Contains ("huawei")) {
				
				if (deviceName.ToLower().Contains ("ideos")) {
					highPerformance = false;
				}
				
			}
			
			PerformanceChecked = true;
		}
		
		return highPerformance;
	}
	
	static public bool IsKindleFireDevice(){
		if(deviceName.Equals (string.Empty)){
			deviceName = getNameDevice();	
		}
		
		if (deviceName.ToLower().Contains ("kindle") || deviceName.ToLower().Contains ("kfot") || deviceName.ToLower().Contains ("kftt") || deviceName.ToLower().Contains ("bowser") || deviceName.ToLower().Contains ("blaze")) {
			return true;	
		}
		return false;
	}
	
	static public bool IsHighEndDevice(){
		
		return isHighPerformance();
	}
	
	static public bool IsLargeScreen(){
		
		return false;
	}
	
	static public bool IsIpad1(){
		
		return false;
	}
	
	static public bool IsRetinaIPhone(){
		return false;
	}
	
	/// <summary>
	/// Recursively set the game object's layer.
	/// </summary>

	static public void SetLayerRecursively (GameObject obj, int newLayer)
	{
		obj.layer = newLayer;
#if UNITY_FLASH || UNITY_METRO
		List<Transform> children = new List<Transform>(obj.transform);

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform child = children[i];
#else
		foreach (Transform child in obj.transform)
		{
#endif
			SetLayerRecursively(child.gameObject, newLayer); 
		}
	}
	
	/// <summary>
	/// Parse the specified INI text by splitting it into pieces.
	/// </summary>

	static public Dictionary<string, string> ParseKeyValuePairsFromINI (string text, bool convertKeyToLowerCase)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		string[] lines = text.Split('\n');

		if (lines != null)
		{
			foreach (string line in lines)
			{
				if (line.StartsWith("//")) continue;
				string[] split = line.Split('=');

				if (split != null && split.Length == 2)
				{
					string key = convertKeyToLowerCase ? split[0].ToLower() : split[0];
					dict.Add(key.Trim(), split[1].Trim());
				}
			}
		}
		return dict;
	}

	/// <summary>
	/// Convert a time span into the following string format: "H:MM:SS"
	/// </summary>

	static public string FormatTimeSpan (System.TimeSpan span)
	{
		string s = string.Format("{0}{1}{2}", 
			string.Format("{0:0}:", span.Hours), 
			string.Format("{00:00}:", span.Minutes), 
			string.Format("{00:00}", span.Seconds));
		
		if (s.EndsWith(", ")) s = s.Substring(0, s.Length - 2);
		return s;
	}
}
