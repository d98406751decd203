/*
 * Keeps a capped, newest-first list of blog entries along with a username, clothing description,
 * status, font and theme, and saves all of it as one pipe-separated string. Game events such as a
 * level-up or a quest result build Entry objects from BlogText pieces. Each piece is either
 * literal text or a localization key that is resolved only when the entry is displayed.
 * BlogSerializer writes a version field in its constructor and then appends each value in call
 * order, and reading walks the fields by position, so every Read must mirror its Write exactly.
 * Nested objects carry a presence flag and lists carry a count prefix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/UI/Blog/Blog")]
public abstract class Blog : MonoBehaviour
{
    /// <summary>
    /// Entry types are saved as their integer position (Entry.Write casts to int), so reordering or
    /// inserting members here changes how existing saves are read back.
    /// </summary>
    public enum EntryType
    {
        Cash,
        StyleBattle,
        Event,
        Shopping
    }

    /// <summary>
    /// Upper bound on kept entries; LimitBlogSize trims anything beyond this after every AddEntry.
    /// </summary>
    private const int MAX_ENTRIES = 20;

    protected string mUsername = null;
    /// <summary>
    /// Write saves through this virtual property while Read fills mUsername directly, so an
    /// override of the property affects only what is saved.
    /// </summary>
    public virtual string username { get { return mUsername; } set { mUsername = value; } }

    /// <summary>
    /// Saved with a presence flag, so a null description round-trips as null.
    /// </summary>
    protected Clothing.ClothingDescription mClothingDescription = null;
    public virtual Clothing.ClothingDescription clothingDescription { get { return mClothingDescription; } set { mClothingDescription = value; } }

    /// <summary>
    /// The newest entry sits at index 0: AddEntry inserts at the front and trimming removes from
    /// the end.
    /// </summary>
    public List<Entry> entries = new List<Entry>();

    public string status = null;
    public int fontID = 0;
    public int themeID = 0;

    void Awake()
    {
    }

    /// <summary>
    /// Single path for new entries: it prepends, advances the ACGossipGirl achievement by one for
    /// each post, then trims to MAX_ENTRIES. Example: with 20 entries already, the insert makes 21
    /// and LimitBlogSize drops the one at index 20, the oldest.
    /// </summary>
    private Entry AddEntry(EntryType entryType, BlogText title, BlogText text, List<BlogText> textArgs)
    {
        Entry entry = new Entry(entryType, title, text, textArgs);

        entries.Insert(0, entry);

        Achievement.Advance<ACGossipGirl>(1);

        LimitBlogSize();

        return entry;
    }

    /// <summary>
    /// Posts a level-up entry and returns it. Returns null when PlayerStats is missing, which is
    /// logged, or when the level's index has no rank key. The rank key becomes the second format
    /// argument.
    /// </summary>
    public Entry BlogLevelUp(int level)
    {
        Entry entry = null;

        if (PlayerStats.Instance != null)
        {
            int levelIndex = PlayerStats.LevelToLevelIndex(level);
            LocalizationKey blogStatus = PlayerStats.Instance.RankForLevelIndex(levelIndex);
            {
                BlogText title = new BlogText(BlogText.Type.Key, "LEVEL_UP_BLOG");
                BlogText text = new BlogText(BlogText.Type.Key, "LEVEL_UP_BLOG_DESCRIPTION");
                if (blogStatus != null)
                {
                    List<BlogText> args = new List<BlogText>();
                    // Arguments are positional: format item {0} receives the level as literal text
                    // and {1} the rank key, which is localized when GetText runs.
                    args.Add(new BlogText(BlogText.Type.Text, level.ToString()));
                    args.Add(new BlogText(BlogText.Type.Key, blogStatus.key));
                    // Level-ups are filed as Cash entries, the same type the parameterless Entry
                    // constructor uses.
                    entry = AddEntry(EntryType.Cash, title, text, args);
                }
            }
        }
        else
        {
            Debug.LogError("NULL PlayerStats.  Check: " + gameObject);
        }

        return entry;
    }

    /// <summary>
    /// Builds a literal-text entry whose body formats to, for example, "Debug Entry 7" for index 7.
    /// Both strings bypass localization because they use Type.Text.
    /// </summary>
    public Entry AddDebugEntry(int index)
    {
        Entry entry = null;

        List<BlogText> args = new List<BlogText>();

        {
            BlogText title = new BlogText(BlogText.Type.Text, "Debug Title");
            BlogText text = new BlogText(BlogText.Type.Text, "Debug Entry {0}");
            args.Add(new BlogText(BlogText.Type.Text, index.ToString()));
            entry = AddEntry(EntryType.Cash, title, text, args);
        }

        return entry;
    }

    /// <summary>
    /// Posts a quest outcome whose title is the quest's title key and whose body is the status key,
    /// with no format arguments, so GetText returns the localized body unchanged. A null status
    /// only logs and posts nothing.
    /// </summary>
    public void BlogQuestResult(Quest quest, LocalizationKey blogStatus)
    {
        if (blogStatus != null)
        {
            EntryType entryType = GetBlogEntryTypeForQuest(quest);
            Entry entry = AddEntry(entryType,
                new BlogText(BlogText.Type.Key, quest.titleKey),
                new BlogText(BlogText.Type.Key, blogStatus.key),
                null);

            // If we want to be really clever about it we could force the NPC to say something in reaction to their blog post
            if (NPC_UIController.Instance && PlayerStats.Instance.tutorialStage == PlayerStats.TutorialStage.Completed)
            {
                // The NPC controller is told about the post only when an instance exists and the
                // tutorial stage is Completed.
                NPC_UIController.Instance.OnBlogPosted(entry);
            }
        }
        else
        {
            Debug.LogError("NULL blogStatus");
        }
    }

    /// <summary>
    /// Removes entries from the end, the oldest, until at most MAX_ENTRIES remain; a list already
    /// within the limit is left untouched.
    /// </summary>
    public void LimitBlogSize()
    {
        while (entries.Count > MAX_ENTRIES)
        {
            entries.RemoveAt(entries.Count - 1);
        }
    }

    /// <summary>
    /// Only the Shopping task group maps to its own entry type. Every other listed group, an
    /// unlisted group, a null quest and a quest without a task all yield Event.
    /// </summary>
    private EntryType GetBlogEntryTypeForQuest(Quest quest)
    {
        EntryType entryType = EntryType.Event;
        if (quest != null && quest.task != null)
        {
            switch (quest.task.taskGroup)
            {
                case Task.Group.Blogging:
                    break;
                case Task.Group.Celebrity:
                    break;
                case Task.Group.Flirting:
                    break;
                case Task.Group.Mingling:
                    break;
                case Task.Group.Partying:
                    break;
                case Task.Group.Shopping:
                    entryType = EntryType.Shopping;
                    break;
                default:
                    entryType = EntryType.Event;
                    break;
            }
        }

        return entryType;
    }

    #region Serialization

    /// <summary>
    /// The serializer's constructor has already written the version field, and Write then appends
    /// the blog fields after it.
    /// </summary>
    protected void SerializeToString(ref string blogAsString)
    {
        BlogSerializer serializer = new BlogSerializer();

        Write(serializer);

        serializer.WriteToString(ref blogAsString);
    }

    /// <summary>
    /// Returns false, leaving every field unchanged, when the version field does not match;
    /// otherwise Read overwrites the fields.
    /// </summary>
    public bool SerializeFromString(ref string blogAsString)
    {
        BlogSerializer serializer = new BlogSerializer();
        if (serializer.ReadFromString(ref blogAsString))
        {
            Read(serializer);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Reads in exactly the order Write uses: status, username, clothing description, font, theme,
    /// then entries.
    /// </summary>
    private void Read(BlogSerializer serializer)
    {
        serializer.Read(ref status);
        serializer.Read(ref mUsername);
        serializer.Read(ref mClothingDescription);
        serializer.Read(ref fontID);
        serializer.Read(ref themeID);
        serializer.ReadList(ref entries);

        // older saves are no longer valid because BlogSerializer was improved.  
        if (serializer.GetLastError() < 0)
        {
            // seed with an entry when it was empty to fit previous behaviour
            serializer = new BlogSerializer();
            // Fixed serialized blog in the current format that replaces the loaded data when
            // reading ran past the end of the stored fields.
            string tmp = "11.3||user_name|0|0|0|3|0|1|0|LEVEL_UP_BLOG|1|0|LEVEL_UP_BLOG_DESCRIPTION|2|1|3|0|LEVEL_DIVA_TEXT_03|2|1|0|QUEST_LOUISE_02_TITLE|1|0|QUEST_LOUISE_02_BLOG1|0|0|1|0|LEVEL_UP_BLOG|1|0|LEVEL_UP_BLOG_DESCRIPTION|2|1|2|0|LEVEL_DIVA_TEXT_02|";
            // The username read from the failed save is put into the fixed string, so the
            // replacement blog keeps that name.
            tmp = tmp.Replace("user_name", mUsername);

            // A fresh serializer is needed because the failed one's read index is already past its
            // last field.
            if (serializer.ReadFromString(ref tmp))
            {
                serializer.Read(ref status);
                serializer.Read(ref mUsername);
                serializer.Read(ref mClothingDescription);
                serializer.Read(ref fontID);
                serializer.Read(ref themeID);
                // These reads overwrite everything the failed read produced, including the entries
                // list.
                serializer.ReadList(ref entries);
            }
        }

        // if we're still unable to parse the save, we shouldn't continue any further
        if (serializer.GetLastError() < 0)
        {
            // This check can only report an error from the fallback serializer: GetLastError
            // clears the flag it returns, and the first serializer's flag was already read above.
            DebugUtils.Assert(true, "Fatal error loading blog save. App may crash.");
        }
    }

    /// <summary>
    /// This order defines the save layout; a new field must be added at the same position in Read.
    /// </summary>
    private void Write(BlogSerializer serializer)
    {
        serializer.Write(status);
        serializer.Write(username);
        serializer.Write(mClothingDescription);
        serializer.Write(fontID);
        serializer.Write(themeID);
        serializer.WriteList(entries);
    }

    #endregion

    #region Classes

    /// <summary>
    /// Flat text format in which every value becomes one field followed by '|'. Reading consumes
    /// fields by position with no names or types, so a reader out of step with the writer misreads
    /// every later value without any error.
    /// </summary>
    public class BlogSerializer
    {
        /// <summary>
        /// The constructor writes this first and ReadFromString compares it exactly; any other
        /// value makes ReadFromString fail.
        /// </summary>
        private const float version = 11.3f;
        /// <summary>
        /// Values are not escaped, so AddField replaces any '|' in a value with a broken bar.
        /// </summary>
        private const char separator = '|';

        /// <summary>
        /// Fields of the string being read, produced by ReadFromString; mReadIndex is the next one
        /// to consume.
        /// </summary>
        private string[] mData;
        /// <summary>
        /// Write buffer, starting with the version field; WriteToString hands it out without
        /// clearing it.
        /// </summary>
        private string mBuffer;
        private int mReadIndex;
        /// <summary>
        /// Set to -1 when a read runs past the last field; GetLastError returns it and resets it to
        /// 0.
        /// </summary>
        private int mLastError;

        /// <summary>
        /// Even a serializer used only for reading gets the version field in its write buffer.
        /// </summary>
        public BlogSerializer()
        {
            Write(version);
        }
        #region Class Methods

        /// <summary>
        /// Writes the version, then the object's presence flag and fields.
        /// </summary>
        public static void SerializeToString<T>(ref string objAsString, T serializable) where T : class, ISerializable, new()
        {
            BlogSerializer serializer = new BlogSerializer();
            serializer.Write(serializable);
            serializer.WriteToString(ref objAsString);
        }

        /// <summary>
        /// On a version mismatch the output object is set to null and false is returned. Otherwise
        /// it is read back, or set to null if its presence flag is not 1.
        /// </summary>
        public static bool SerializeFromString<T>(ref string objAsString, ref T serializable) where T : class, ISerializable, new()
        {
            BlogSerializer serializer = new BlogSerializer();
            if (serializer.ReadFromString(ref objAsString))
            {
                serializer.Read(ref serializable);
                return true;
            }
            else
            {
                serializable = null;
                return false;
            }
        }

        /// <summary>
        /// Read-and-clear: a second call right after an error returns 0, so callers must keep the
        /// value from the first call.
        /// </summary>
        public int GetLastError()
        {
            int tmp = mLastError;
            mLastError = 0;
            return tmp;
        }

        /// <summary>
        /// Resets the read position, splits the whole string, then consumes the version as the
        /// first field. Because AddField ends every value with '|', the split yields one trailing
        /// empty field that matching reads never consume.
        /// </summary>
        public bool ReadFromString(ref string data)
        {
            mReadIndex = 0;
            mData = data.Split(separator);
            if (mData.Length == 0)
                return false;

            // ensure the version is correct
            float objVersion = -1.0f;
            // A missing or unparsable version leaves TryParse's 0 in objVersion, which fails the
            // comparison.
            Read(ref objVersion);
            if (objVersion != version)
                return false;

            return true;
        }

        /// <summary>
        /// Hands out the accumulated buffer; with nothing written beyond the constructor it still
        /// holds the version field.
        /// </summary>
        public void WriteToString(ref string data)
        {
            data = mBuffer;
        }

        /// <summary>
        /// Arrays are written as a count followed by each element; a null array is saved as count 0
        /// and reads back as an empty array.
        /// </summary>
        public void Write(string[] values)
        {
            if (values != null)
            {
                Write(values.Length);
                foreach (string value in values)
                    Write(value);
            }
            else
            {
                Write(0);
            }
        }

        /// <summary>
        /// A missing or unparsable count reads as 0, giving an empty array rather than null.
        /// </summary>
        public void Read(ref string[] values)
        {
            int numValues = 0;
            Read(ref numValues);

            values = new string[numValues];
            for (int i = 0; i < numValues; i++)
            {
                string tmp = string.Empty;
                Read(ref tmp);
                values[i] = tmp;
            }
        }

        public void Write(int[] values)
        {
            if (values != null)
            {
                Write(values.Length);
                foreach (int value in values)
                    Write(value);
            }
            else
            {
                Write(0);
            }
        }

        /// <summary>
        /// Mirror of Write(int[]): the count first, then that many ints, with any unparsable
        /// element becoming 0.
        /// </summary>
        public void Read(ref int[] values)
        {
            int numValues = 0;
            Read(ref numValues);

            values = new int[numValues];
            for (int i = 0; i < numValues; i++)
            {
                int tmp = 0;
                Read(ref tmp);
                values[i] = tmp;
            }
        }

        /// <summary>
        /// Writes presence flag 1 and then the object's own fields, or only 0 for null.
        /// </summary>
        public void Write<T>(T serializable) where T : ISerializable
        {
            if (serializable != null)
            {
                Write(1);
                serializable.Write(this);
            }
            else
            {
                Write(0);
            }
        }

        /// <summary>
        /// Only a flag of exactly 1 creates a new instance and reads its fields. Any other value,
        /// including the 0 produced by a missing field, yields null.
        /// </summary>
        public void Read<T>(ref T serializable) where T : class, ISerializable, new()
        {
            int exists = 0;
            Read(ref exists);

            if (exists == 1)
            {
                serializable = new T();
                serializable.Read(this);
            }
            else
            {
                serializable = null;
            }
        }

        /// <summary>
        /// The count comes first, then one formatted date per item; a null list is saved as 0.
        /// </summary>
        public void Write(List<DateTime> list)
        {
            if (list != null)
            {
                Write(list.Count);
                foreach (DateTime item in list)
                    Write(item);
            }
            else
            {
                Write(0);
            }
        }

        /// <summary>
        /// Always replaces the list with a new one, so a zero count gives an empty list rather than
        /// null.
        /// </summary>
        public void Read(ref List<DateTime> list)
        {
            list = new List<DateTime>();

            int numItems = 0;
            Read(ref numItems);
            for (int i = 0; i < numItems; i++)
            {
                DateTime tmp = new DateTime();
                Read(ref tmp);
                list.Add(tmp);
            }
        }

        /// <summary>
        /// Unlike Write&lt;T&gt;, items carry no presence flag: each one writes its fields directly
        /// after the count.
        /// </summary>
        public void WriteList<T>(List<T> list) where T : ISerializable
        {
            if (list != null)
            {
                Write(list.Count);
                foreach (ISerializable item in list)
                    item.Write(this);
            }
            else
            {
                Write(0);
            }
        }

        /// <summary>
        /// Each item is created with its parameterless constructor before its Read fills it; the
        /// count read here must match what WriteList wrote.
        /// </summary>
        public void ReadList<T>(ref List<T> list) where T : ISerializable, new()
        {
            list = new List<T>();

            int numItems = 0;
            Read(ref numItems);
            for (int i = 0; i < numItems; ++i)
            {
                T item = new T();
                item.Read(this);
                list.Add(item);
            }
        }
        #endregion

        #region Generics

        /// <summary>
        /// int.TryParse sets value to 0 when the field is empty or not a number, so a failed read
        /// overwrites the previous value instead of keeping it. Example: the field "abc" gives 0.
        /// </summary>
        public void Read(ref int value)
        {
            int.TryParse(ReadNextField(), out value);
        }

        public void Write(int value)
        {
            AddField(value.ToString());
        }
        /// <summary>
        /// A null string written earlier was stored as an empty field, so it reads back as
        /// string.Empty, not null.
        /// </summary>
        public void Read(ref string value)
        {
            value = ReadNextField();
        }

        public void Write(string value)
        {
            AddField(value);
        }

        public void Read(ref float value)
        {
            float.TryParse(ReadNextField(), out value);
        }

        /// <summary>
        /// Formats with the current culture, as float.TryParse does when reading it back.
        /// </summary>
        public void Write(float value)
        {
            AddField(value.ToString());
        }

        /// <summary>
        /// Stored as an int: Convert.ToBoolean turns any non-zero value into true and 0 into false,
        /// including the 0 from an unparsable field.
        /// </summary>
        public void Read(ref bool value)    // subtle
        {
            int tmp = 0;
            Read(ref tmp);
            value = Convert.ToBoolean(tmp);
        }

        /// <summary>
        /// Writes true as 1 and false as 0.
        /// </summary>
        public void Write(bool value) // subtle
        {
            int tmp = Convert.ToInt32(value);
            Write(tmp);
        }

        /// <summary>
        /// Stored as the single int produced by Tools.ColorToInt and turned back by
        /// Tools.IntToColor.
        /// </summary>
        public void Read(ref Color value)
        {
            int tmp = 0;
            Read(ref tmp);
            value = Tools.IntToColor(tmp);
        }

        public void Write(Color value)
        {
            int tmp = Tools.ColorToInt(value);
            Write(tmp);
        }

        /// <summary>
        /// Parses the fixed day/month/year 24-hour pattern with the invariant culture. An empty or
        /// malformed field leaves value unchanged because the exception is swallowed. Seconds are
        /// the finest unit kept, so milliseconds are lost across a save.
        /// </summary>
        public void Read(ref DateTime value)
        {
            string tmp = string.Empty;
            Read(ref tmp);

            try
            {
                value = DateTime.ParseExact(tmp, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch
            { }
        }

        /// <summary>
        /// Uses the same pattern and invariant culture as the readers, so the text does not depend
        /// on the device's culture.
        /// </summary>
        public void Write(DateTime value)
        {
            string tmp = value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Write(tmp);
        }

        /// <summary>
        /// An empty field means null, and a non-empty field that fails to parse also leaves null,
        /// because value is cleared first.
        /// </summary>
        public void Read(ref DateTime? value)
        {
            value = null;

            string tmp = string.Empty;
            Read(ref tmp);

            if (!string.IsNullOrEmpty(tmp))
            {
                try
                {
                    value = DateTime.ParseExact(tmp, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Null is written as an empty field, which the matching reader turns back into null.
        /// </summary>
        public void Write(DateTime? value)
        {
            string tmp = value.HasValue ? value.Value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) : string.Empty;
            Write(tmp);
        }



        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the next field and advances. Past the end it sets -1 and returns an empty string
        /// without advancing, so every later read also fails and yields defaults.
        /// </summary>
        private string ReadNextField()
        {
            if (mReadIndex + 1 > mData.Length)
            {
                mLastError = -1;
                return string.Empty;
            }
            return mData[mReadIndex++];
        }

        /// <summary>
        /// Appends the value plus '|'. A null value becomes an empty field, because concatenating
        /// null with the separator gives just "|". The broken-bar substitution is not undone when
        /// reading.
        /// </summary>
        private void AddField(string field)
        {
            mBuffer += (field != null ? field.Replace(separator, '\u00A6') : field) + separator;
        }
        #endregion

        /// <summary>
        /// Implemented by every nested object the serializer writes; Read must consume fields in
        /// the same order that Write emits them.
        /// </summary>
        public interface ISerializable
        {
            void Read(BlogSerializer serializer);
            void Write(BlogSerializer serializer);
        }

        /// <summary>
        /// Base for components that save themselves under profileKey using the same versioned
        /// format.
        /// </summary>
        public abstract class SerializableMonoBehaviour : MonoBehaviour
        {
            #region Properties

            protected abstract string profileKey { get; }

            #endregion

            #region Methods

            protected abstract void Read(BlogSerializer serializer);
            protected abstract void Write(BlogSerializer serializer);

            #endregion

            #region Methods
            /// <summary>
            /// After checking that the given profile is not null, fetches the string saved under
            /// profileKey through Profile.Instance and deserializes it; a null profile only logs.
            /// </summary>
            protected void Load(Profile profile)
            {
                if (profile != null)
                {
                    string savedString = Profile.Instance.GetString(profileKey);
                    SerializeFromString(ref savedString);
                }
                else
                {
                    Debug.LogError("NULL profile.  Check: " + Tools.GetHierarchy(gameObject));
                }
            }

            /// <summary>
            /// Serializes this component and stores the result under profileKey.
            /// </summary>
            protected void Save(Profile profile)
            {
                if (profile != null)
                {
                    string toSave = string.Empty;
                    SerializeToString(ref toSave);
                    profile.Set(profileKey, toSave);
                }
                else
                {
                    Debug.LogError("NULL profile.  Check: " + Tools.GetHierarchy(gameObject));
                }
            }

            public void SerializeToString(ref string objAsString)
            {
                BlogSerializer serializer = new BlogSerializer();

                Write(serializer);

                serializer.WriteToString(ref objAsString);
            }

            /// <summary>
            /// A null or empty string returns false without logging, which covers a key that was
            /// never saved. A version mismatch also returns false but logs.
            /// </summary>
            public bool SerializeFromString(ref string objAsString)
            {
                BlogSerializer serializer = new BlogSerializer();
                if (string.IsNullOrEmpty(objAsString))
                    return false; // shhh...no error

                if (serializer.ReadFromString(ref objAsString))
                {
                    Read(serializer);
                    return true;
                }
                else
                {
                    Debug.LogError("Error reading " + Tools.GetHierarchy(gameObject));
                    return false;
                }
            }
            #endregion
        }

    }

    /// <summary>
    /// One post, made of a type, a title, a body that may be a format string, and the body's format
    /// arguments. Each text part is kept as BlogText, so localization happens at display time.
    /// </summary>
    public class Entry : BlogSerializer.ISerializable
    {
        private EntryType mType;
        public EntryType type { get { return mType; } }

        private BlogText mTitle = new BlogText();
        /// <summary>
        /// Localized on each access when the title is a key; a null title gives an empty string.
        /// </summary>
        public string title { get { return mTitle != null ? mTitle.text : string.Empty; } }

        private BlogText mText = new BlogText();
        /// <summary>
        /// Public, and null when an entry is built with null arguments.
        /// </summary>
        public List<BlogText> mTextArgs = new List<BlogText>();

        /// <summary>
        /// Resolves each argument to its displayed text. Returns null for a null or empty list, so
        /// GetText skips string.Format.
        /// </summary>
        private string[] textArgs
        {
            get
            {
                if (mTextArgs != null && mTextArgs.Count > 0)
                {
                    string[] args = new string[mTextArgs.Count];
                    for (int i = 0; i < mTextArgs.Count; ++i)
                        args[i] = mTextArgs[i].text;
                    return args;
                }
                return null;
            }
        }

        public enum Location
        {
            Blog,
            Share
        }

        /// <summary>
        /// ReadList uses this to create entries before reading; the saved type replaces the one set
        /// here.
        /// </summary>
        public Entry()
        {
            mType = EntryType.Cash;
        }

        public Entry(EntryType paramType, BlogText paramTitle, BlogText paramText, List<BlogText> paramTextArgs)
        {
            mType = paramType;
            mTitle = paramTitle;
            mText = paramText;
            mTextArgs = paramTextArgs;
        }

        /// <summary>
        /// Picks the body for where it is shown, then fills format items from the arguments.
        /// Without arguments the body is returned as is, so braces in it stay literal. Example: the
        /// body "Debug Entry {0}" with argument "3" gives "Debug Entry 3".
        /// </summary>
        public string GetText(Location location)
        {
            string formatText = FindFormatText(location);
            if (formatText != null)
            {
                string[] args = textArgs;
                if (args != null)
                {
                    return string.Format(formatText, args);
                }
                else
                {
                    return formatText;
                }
            }
            return string.Empty;
        }

        #region Serialization

        /// <summary>
        /// Field order matches Write: the type as an int, then title and body each with a presence
        /// flag, then the argument list, which is always non-null after reading.
        /// </summary>
        public void Read(BlogSerializer serializer)
        {
            int tmp = 0;
            serializer.Read(ref tmp);
            mType = (EntryType)tmp;

            serializer.Read(ref mTitle);
            serializer.Read(ref mText);
            serializer.ReadList(ref mTextArgs);
        }

        public void Write(BlogSerializer serializer)
        {
            int tmp = (int)mType;
            serializer.Write(tmp);

            serializer.Write(mTitle);
            serializer.Write(mText);
            serializer.WriteList(mTextArgs);
        }
        #endregion

        /// <summary>
        /// For Share, a key-based body first tries the key with "_IN_FASHTA" appended, so key ABC
        /// looks up ABC_IN_FASHTA, and an empty result falls back to the normal text. Literal
        /// bodies and the Blog location always use the normal text, and a null body yields an empty
        /// string.
        /// </summary>
        private string FindFormatText(Location location)
        {
            // find the raw format
            string formatText = string.Empty;
            if (mText != null)
            {
                formatText = mText.text;

                if(location == Location.Share)
                {
                    if(mText.type == BlogText.Type.Key)
                    {
                        string shareKey = mText.value + "_IN_FASHTA";
                        string shareText = LocalizationText.GetText(shareKey);
                        if(!string.IsNullOrEmpty(shareText))
                        {
                            formatText = shareText;
                        }
                    }
                }
            }

            return formatText;
        }
    }

    /// <summary>
    /// A piece of blog text stored either as a literal or as a localization key.
    /// </summary>
    public class BlogText : BlogSerializer.ISerializable
    {
        /// <summary>
        /// Saved as an int, so member order is part of the save format.
        /// </summary>
        public enum Type
        {
            Key,
            Text
        }
        private Type mType = Type.Text;
        public Type type { get { return mType; } }

        private string mValue = string.Empty;
        public string value { get { return mValue; } }

        /// <summary>
        /// Keys are looked up through LocalizationText on every access, while literals are returned
        /// as stored.
        /// </summary>
        public string text { get { return (mType == Type.Text) ? mValue : LocalizationText.GetText(mValue); } }

        public BlogText() { }

        public BlogText(Type type, string textOrKey)
        {
            mType = type;
            mValue = textOrKey;
        }

        /// <summary>
        /// Reads the type, then the value, in the order Write emits them.
        /// </summary>
        public void Read(BlogSerializer serializer)
        {
            int tmp = 0;
            serializer.Read(ref tmp);
            mType = (Type)tmp;

            serializer.Read(ref mValue);
        }

        public void Write(BlogSerializer serializer)
        {
            int tmp = (int)mType;
            serializer.Write(tmp);

            serializer.Write(mValue);
        }
    }
    #endregion
}
