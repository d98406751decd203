/*
 * Stores one analytics event: a GameEventTemplate plus one typed value per DetailTemplate, with
 * optional consolidation into an occurrence count. Disassemble flattens mDetails into a type order
 * array and separate int, float and string lists, which Serialize writes to a binary stream.
 * Deserialize reads these lists back, and Assemble then finds the template by name through
 * GameEventTracker and rebuilds mDetails from them. The template's quantityDetail slot is never
 * stored; FormatEventData sends mOccurences in its place when building the upload form.
 * Disassemble must run before Serialize, and Assemble after Deserialize.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class GameEvent
{
	[System.Serializable]
	public class Detail
	{
		/// <summary>
		/// Holds an int, float or string, or null when the value is absent.
		/// </summary>
		public object value;
		
		[SerializeField]
		private GameEventTemplate.DetailTemplate mTemplate = null;

		public Detail( GameEventTemplate.DetailTemplate template )
		{
			mTemplate = template;
			
			// Defaults match the template's type; any other type leaves value null.
			if (mTemplate.valueType == typeof(int))
				value = 0;
			else if ( mTemplate.valueType == typeof(float) )
				value = 0.0f;
			else if ( mTemplate.valueType == typeof(string) )
				value = string.Empty;
		}
		
		public GameEventTemplate.DetailTemplate template
		{
			get { return mTemplate; }
		}
	}
	
	/// <summary>
	/// Tags each stored value by type. Max marks a null value. These numbers are written to the
	/// stream by Serialize, so reordering the names changes the saved format.
	/// </summary>
	enum DetailType
	{
		Int,
		Float,
		String,
		Max
	};
	
	//A quantity optionally used if the event is flagged to consolidate events into a single
	//entry with a quantity count. Implemented due to limited analytics event storage space.  
	[SerializeField]
	private int mOccurences = 1; 
	
	/// <summary>
	/// Not serialized; after loading it is restored from mTemplateName by Assemble.
	/// </summary>
	private GameEventTemplate mTemplate = null; 
	
	[SerializeField]
	private string mTemplateName = null;
	
	[SerializeField]
	private int mTimestamp = 0;
	
	[SerializeField]
	private ulong mToken = 0;
	
	[SerializeField]	
	private DetailType[] mDetailValueTypeOrder = null;
	
	[SerializeField]
	private List<int> mIntDetailValues = new List<int>();
	
	[SerializeField]
	private List<float> mFloatDetailValues = new List<float>();
	
	[SerializeField]
	private List<string> mStringDetailValues = new List<string>();
	
	private Detail[] mDetails = null;
	private bool mHighPriority = false;
	private bool mIsSaved = false;
	
	public GameEvent()
	{
	}
	
	//-------------------------------------------------------------------------
	public GameEvent( GameEventTemplate template, params object[] detailValues )
	{
		// Going through TemplateChanged builds a fresh default Detail for every template entry
		// before the values are copied in.
		mTemplate = template;
		TemplateChanged();
		
		int iVal = 0;
		for (int y = 0; y < mDetails.Length; y++)
		{
			// Values fill the details in order, skipping the quantity slot. For example, with 3
			// details, quantityDetail 1 and values (a, b), details 0 and 2 get a and b. Missing
			// values keep their defaults and extra values are ignored.
			if(iVal < detailValues.Length && y != template.quantityDetail)
			{
				mDetails[y].value = detailValues[iVal];
				iVal++;		
			}
		}
	}
	
	public GameEventTemplate template
	{
		get { return mTemplate; }
		
		set
		{
			mTemplate = value;
			// Any assignment, including the same template, rebuilds mDetails and drops the old
			// values.
			TemplateChanged();
		}
	}
	
	public int timestamp
	{
		get { return mTimestamp; }
		set { mTimestamp = value; }
	}
	
	public ulong token
	{
		get { return mToken; }
		set { mToken = value; }
	}
	
	public Detail[] details
	{
		get { return mDetails; }
		set { mDetails = value; }
	}
	
	public int occurences
	{
		get { return mOccurences; }
		set { mOccurences = value; }
	}
	
	public bool highPriority
	{
		get { return mHighPriority; }
		set { mHighPriority = value; }
	}
	
	public bool isSaved
	{
		get { return mIsSaved; }
		set { mIsSaved = value; }
	}
	
	//Assemble the necessary structures for DL and Save
	public bool Assemble()
	{
		// Returns true without rebuilding anything when the template is already set, the tracker
		// is missing or no name was stored.
		bool retValue = true;
		Detail currentDetailFailure = null;
		int failingIndex = 0;
		try
		{	
			if(GameEventTracker.Instance != null && template == null && mTemplateName != null)
			{
				GameEventTracker.Instance.templates.TryGetValue(mTemplateName, out mTemplate);
				if (mTemplate == null)
				{
					Debug.LogWarning("No Game Event template was found for: " + mTemplateName);
					return false;
				}
					
				if (mTemplate != null)
				{
					mDetails = new Detail[ mTemplate.detailTemplates.Count ];
					for (int y = 0; y < mTemplate.detailTemplates.Count; y++)
					{
						mDetails[y] = new Detail(mTemplate.detailTemplates[y]);
					}
				}
				
				if (mDetailValueTypeOrder != null)
				{			
					// A consolidated event with a quantity slot stores one value fewer than it has
					// details; any other event must store exactly one value per detail.
					if (template.consildateOccurrences && template.quantityDetail >= 0 && template.detailTemplates.Count-1 != mDetailValueTypeOrder.Length)
					{
						Debug.LogWarning("The event " + template.name + " requires " + 
										(template.detailTemplates.Count - 1) + " details but only " + 
										mDetailValueTypeOrder.Length + " detail values were loaded.");
						retValue = false;
					}
					else if ((!template.consildateOccurrences || template.quantityDetail < 0) && template.detailTemplates.Count != mDetailValueTypeOrder.Length)
					{
						Debug.LogWarning("The event " + template.name + " requires " + 
										template.detailTemplates.Count + " details but only " + 
										mDetailValueTypeOrder.Length + " detail values were loaded.");
						retValue = false;
					}
					else
					{
						// One read cursor per type, indexed by DetailType. For example, order
						// [Int, String, Int] with ints [5, 7] and strings ["x"] yields 5, "x", 7.
						int[] typeIndexes = new int[3];
						int safeDetailValIndex = 0;
						for(int x = 0; x < mDetails.Length; x++)
						{
							if(x == mTemplate.quantityDetail) continue;
							
							currentDetailFailure = mDetails[x];
							failingIndex = x;
							
							if(safeDetailValIndex >= 0 && safeDetailValIndex < mDetailValueTypeOrder.Length)
							{
								DetailType type = mDetailValueTypeOrder[safeDetailValIndex];
								switch(type)
								{
									case DetailType.Int:
									{
										// A type mismatch marks the load as failed but still
										// advances the cursor below, so the remaining details keep
										// their alignment.
										if(mDetails[x].template.valueType == typeof(int))
											mDetails[x].value = mIntDetailValues[typeIndexes[(int)type]];
										else
											retValue = false;
										break;
									}
									
									case DetailType.Float:
									{
										if(mDetails[x].template.valueType == typeof(float))
											mDetails[x].value = mFloatDetailValues[typeIndexes[(int)type]];
										else
											retValue = false;
										break;
									}
									
									case DetailType.String:
									{
										if(mDetails[x].template.valueType == typeof(string))
											mDetails[x].value = mStringDetailValues[typeIndexes[(int)type]];
										else
											retValue = false;
										break;
									}
									
									case DetailType.Max:
									{
										mDetails[x].value = null;
										break;
									}
								}
								
								if(type != DetailType.Max)
									typeIndexes[(int)type]++;
								
								safeDetailValIndex++;	
							}
							else
							{
								Debug.LogError("trying to access out of bounds on mDetailValueTypeOrder: " + template.name);
							}
						}
					}
				}
			}
		}
		catch(System.Exception e)
		{
			// A list index past its end lands here; the log names the detail being filled and its
			// index.
			Debug.LogError("Offline Tracking Load Error: " + e);
			Debug.LogError("Assemble Failure - Event: " + mTemplateName + ", Detail: " + (currentDetailFailure != null ? currentDetailFailure.template.name : string.Empty) + ", Value: " + failingIndex);
			retValue = false;
		}
		
		return retValue;
	}
	
	//-------------------------------------------------------------------------
	public void Disassemble()
	{
		// The quantity slot holds no stored value, so the type order array is one shorter when
		// consolidating.
		int size = mDetails.Length;
		if(mTemplate.consildateOccurrences && mTemplate.quantityDetail >= 0)
			size--;
		
		mDetailValueTypeOrder = new DetailType[size];
		mIntDetailValues.Clear();
		mFloatDetailValues.Clear();
		mStringDetailValues.Clear();
		
		int safeDetailValIndex = 0;
		for(int x = 0; x < mDetails.Length; x++)
		{
			if(x == mTemplate.quantityDetail) continue;
			
			// Every non-null value goes into its type's list in detail order, which is the order
			// Assemble reads back.
			object value = mDetails[x].value;
			
			if (value != null)
			{
				if (value.GetType() == typeof(int))
				{
					mDetailValueTypeOrder[safeDetailValIndex] = DetailType.Int;
					mIntDetailValues.Add((int)value);
				}
				else if (value.GetType() == typeof(float))
				{
					mDetailValueTypeOrder[safeDetailValIndex] = DetailType.Float;
					mFloatDetailValues.Add((float)value);
				}
				else if (value.GetType() == typeof(string))
				{
					mDetailValueTypeOrder[safeDetailValIndex] = DetailType.String;
					mStringDetailValues.Add((string)value);
				}
			}
			else
			{
				mDetailValueTypeOrder[safeDetailValIndex] = DetailType.Max;
			}
			
			safeDetailValIndex++;
		}
	}
	
	//-------------------------------------------------------------------------
	public void Serialize(Stream stream)
	{
		// The writer is not disposed, so the caller's stream stays open for the next event.
		BinaryWriter bw = new BinaryWriter( stream );
		
		bw.Write( mTemplateName );
		bw.Write( mTimestamp );
		bw.Write( mToken );
		bw.Write( mOccurences );
		
		// Layout: name, timestamp, token, occurrences, then count-prefixed type order, ints,
		// floats and strings. Deserialize must read in exactly this order.
		bw.Write( mDetailValueTypeOrder.Length );
		
		for(int x = 0; x < mDetailValueTypeOrder.Length; x++)
		{
			bw.Write((int)mDetailValueTypeOrder[x]);
		}
		
		bw.Write( mIntDetailValues.Count );
		
		for(int x = 0; x < mIntDetailValues.Count; x++)
		{
			bw.Write(mIntDetailValues[x]);
		}
		
		bw.Write( mFloatDetailValues.Count );
		
		for(int x = 0; x < mFloatDetailValues.Count; x++)
		{
			bw.Write(mFloatDetailValues[x]);
		}
		
		bw.Write( mStringDetailValues.Count );
		
		for(int x = 0; x < mStringDetailValues.Count; x++)
		{
			bw.Write(mStringDetailValues[x]);
		}
	}
	
	//-------------------------------------------------------------------------
	public void Deserialize(Stream stream)
	{
		// Only fills the stored fields; mTemplate and mDetails remain unset until Assemble runs.
		BinaryReader br = new BinaryReader( stream );
		
		mTemplateName = br.ReadString();
		mTimestamp = br.ReadInt32();
		mToken = br.ReadUInt64();
		mOccurences = br.ReadInt32();
		
		mDetailValueTypeOrder = new DetailType[br.ReadInt32()];
		
		for(int x = 0; x < mDetailValueTypeOrder.Length; x++)
		{
			mDetailValueTypeOrder[x] = (DetailType)br.ReadInt32();
		}
		
		mIntDetailValues.Clear();
		
		int count = br.ReadInt32();
		for(int x = 0; x < count; x++)
		{
			mIntDetailValues.Add(br.ReadInt32());
		}
		
		count = br.ReadInt32();
		
		mFloatDetailValues.Clear();
		
		for(int x = 0; x < count; x++)
		{
			mFloatDetailValues.Add(br.ReadSingle());
		}
		
		mStringDetailValues.Clear();
		
		count = br.ReadInt32();
		for(int x = 0; x < count; x++)
		{
			mStringDetailValues.Add(br.ReadString());
		}
	}
	
	//-------------------------------------------------------------------------
	public GameEvent Copy()
	{
		// Only timestamp, token, template and detail values carry over; mOccurences starts at 1
		// and both flags start false.
		GameEvent newClone = new GameEvent();
		
		newClone.mTimestamp = mTimestamp;
		newClone.mToken = mToken;
		// The property rebuilds newClone.mDetails to match the template before the values are
		// copied in.
		newClone.template = template;
		
		if(mDetails != null)
		{
			for(int x = 0; x < mDetails.Length; x++)
			{
				newClone.mDetails[x].value = mDetails[x].value;
			}
		}
		
		return newClone;
	}
	
	//-------------------------------------------------------------------------
	//This gets called when a template is assigned to this
	private void TemplateChanged()
	{
		if (mTemplate == null)
		{
			Debug.LogWarning("No Template Found");
			return;
		}
		
		// The stored name is the key Assemble uses to find this template again after loading.
		mTemplateName = mTemplate.name;
		
		mDetails = new Detail[mTemplate.detailTemplates.Count];
		for (int y = 0; y < mTemplate.detailTemplates.Count; y++)
		{
			mDetails[y] = new Detail(mTemplate.detailTemplates[y]);
		}
	}
	
	public void FormatEventData(ref WWWForm data, int index, string version, ListManager listManager)
	{
		// Fields are keyed as events[index][...], so each event in one form needs its own index.
		data.AddField("events[" + index + "][type]", mTemplate.id);
		data.AddField("events[" + index + "][ts]", mTimestamp.ToString());
		data.AddField("events[" + index + "][token]", mToken.ToString());
		data.AddField("events[" + index + "][data][ver]", version);
		
		string printMSG = "( ";
		
		for (int y = 0; y < mDetails.Length; y++)
		{
			// The quantity slot always sends mOccurences rather than its stored value.
			bool isConsilidateQuantity = (y == mTemplate.quantityDetail);
			
			GameEventTemplate.DetailTemplate detailValue = mDetails[y].template;
			object value = mDetails[y].value;
			
			if(isConsilidateQuantity)
			{
				value = mOccurences;
			}
			
			if (value != null)
			{
				printMSG += detailValue.name + ":";
				
				if (value.GetType() == typeof(int) && !isConsilidateQuantity)
				{
					int val = (int)(mDetails[y].value);
					
					// An int detail tied to a named list is sent as that list entry's value. For
					// example, val 2 in a three-entry list sends entry 2; an out-of-range index
					// sends the raw int.
					if (detailValue.valueList != string.Empty && detailValue.valueList != "None")
					{
						List<ListManager.Entry> valueList = listManager.lists[detailValue.valueList];

						if(val < valueList.Count && val >= 0)
						{
							value = valueList[val].value;
							printMSG += valueList[val].name + "-";
						}
					}
				}
				
				data.AddField("events[" + index + "][data][" + detailValue.name + "]", value.ToString());
				printMSG += value.ToString();
				if (y < (mDetails.Length-1))
					printMSG += ", ";
			}
			else
			{
				// A null value is sent as nothing; the assert flags it unless the detail is
				// optional.
				DebugUtils.Assert(detailValue.optional, "Event parameter \"" + detailValue.name + "\" from event \"" + mTemplate.name + "\" is not optional.");
				continue;
			}
		}
		
		printMSG += " )";
		
		Debug.Log("Event: " + mTemplate.id + "-" + mTemplate.name + " " + printMSG);
		
		// A consolidated event with no quantity slot sends the count as a separate quantity field.
		if(mTemplate.consildateOccurrences && mTemplate.quantityDetail == -1)
		{
			data.AddField("events[" + index + "][quantity]", mOccurences);
		}
	}
}
