/*
 * Holds one follower UID and copies it to or from a BlogSerializer, with Read and Write handling
 * the same single field in the same order.
 */
using static Blog;
public class CachedFollower : BlogSerializer.ISerializable
{
    public string mUID = string.Empty;
    public CachedFollower()
    {   
    }

    public CachedFollower(string uid)
    {
        mUID = uid;
    }
    
    public void Read(BlogSerializer serializer)
    {
        serializer.Read(ref mUID);
    }
    
    public void Write(BlogSerializer serializer)
    {
        serializer.Write(mUID);
    }
}
