/*
 * Describes an analytics event type: its name, numeric id, trigger id, consolidation flag, the
 * index of the detail that carries the occurrence count (-1 for none), and an ordered list of
 * DetailTemplates. GameEvent creates one Detail per entry in that list, and its Assemble method
 * finds templates by name. Each DetailTemplate stores its value type as a type name string that is
 * resolved to a System.Type only when first read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//-----------------------------------------------------------------

[System.Serializable]
public class GameEventTemplate
{
	[SerializeField]
	private bool mConsildateOccurrences = false;
	
	[SerializeField]
	private string mName = "New Template";
	
	[SerializeField]
	private int mID = -1;
	
	[SerializeField]
	private int mTriggerID = -1;

	[SerializeField]
	private List<DetailTemplate> mDetailTemplates = new List<DetailTemplate>();
	
	[SerializeField]
	private int mQuantityDetail = -1;
	
	//-----------------------------------------------------------------
	public string name
	{
		get { return mName; }
		set { mName = value; }
	}

	public int id
	{
		get { return mID; }
		set { mID = value; }
	}

	public int triggerID
	{
		get { return mTriggerID; }
		set { mTriggerID = value; }
	}

	public List<DetailTemplate> detailTemplates
	{
		get { return mDetailTemplates; }
		set { mDetailTemplates = value; }
	}

	public bool consildateOccurrences
	{
		get { return mConsildateOccurrences; }
		set { mConsildateOccurrences = value; }
	}

	public int quantityDetail
	{
		get { return mQuantityDetail; }
		set { mQuantityDetail = value; }
	}

	[System.Serializable]
	public class DetailTemplate
	{
		[SerializeField]
		private string mName = string.Empty;

		[SerializeField]
		private string mValueList = "None"; 

		[SerializeField]
		private bool mOptional = false;
		
		[SerializeField]
		private string mValueTypeName = typeof(int).ToString(); 

		private Type mValueType = null;
		
		//-----------------------------------------------------------------
		public DetailTemplate()
		{	
		}

		//-----------------------------------------------------------------
		public DetailTemplate(string name)
		{	
			mName = name;	
		}

		//-----------------------------------------------------------------
		public DetailTemplate(string name, bool optional)
		{	
			mName = name;
			mOptional = optional;	
		}

		//-----------------------------------------------------------------
		public DetailTemplate(DetailTemplate other)
		{	
			mName = other.mName;
			mOptional = other.mOptional;
            mValueList = other.mValueList;
            mValueTypeName = other.mValueTypeName;
            // Copies the cached Type as well, so the copy does not need to resolve the name again.
            mValueType = other.mValueType;
		}

		//-----------------------------------------------------------------
		public string name
		{
			get { return mName; }
			set { mName = value; }
		}

		//-----------------------------------------------------------------
		public Type valueType
		{
			get {

				if (mValueType == null)
				{
					// Resolved on first read and cached. Type.GetType finds core types such as
					// System.Int32 by name; a name it cannot find yields null, so Detail leaves
					// its value null.
					mValueType = Type.GetType( mValueTypeName );
				}
				
				return mValueType; 
			}

			set 
			{
				mValueType = value;
				// Setting the Type also updates the stored name, so the choice survives
				// serialization.
				mValueTypeName = value.ToString();
			}
		}

		//-----------------------------------------------------------------
		public string valueList
		{
			get { return mValueList; }
			set { mValueList = value; }
		}

		//-----------------------------------------------------------------
		public bool optional
		{
			get { return mOptional; }
			set { mOptional = value; }
		}
	}
}
