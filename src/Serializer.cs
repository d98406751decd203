/*
 * Reads and writes binary save data in a per-platform save folder, encrypting whole files as
 * 8-byte blocks made of two little-endian 32-bit words. LoadFile prefers a bundled Resources
 * asset, used as is, over a saved file, which it decrypts in memory; reads then go through the
 * BinaryReader. OpenFile creates the file for writing, the Write methods append through the
 * BinaryWriter, and Close pads the data to a multiple of eight bytes and encrypts it in place
 * before closing. Each file operation resolves the save folder first.
 */
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;

public class Serializer
{
	public static string saveFolder;
	
	[DllImport ("androidcore")] private static extern System.IntPtr UnityOS_GetSaveFolder();
	
	/// <summary>
	/// Asks the native library for the save folder and falls back to Unity's persistent data path
	/// when the library or its entry point cannot be found.
	/// </summary>
	public static void GetSaveFolder()
	{
		try
		{
			System.IntPtr strPtr = UnityOS_GetSaveFolder();
			saveFolder = Marshal.PtrToStringAnsi(strPtr);
		}
		catch(System.EntryPointNotFoundException)
		{
			saveFolder = Application.persistentDataPath;
		}
		catch(System.DllNotFoundException)
		{
			saveFolder = Application.persistentDataPath;
		}
	}
	
	private bool mFileLoaded;
	private BinaryReader br;
	private BinaryWriter bw;
	private Stream stream;
	
	/// <summary>
	/// The same key is passed to Encrypt and Decrypt, so a file can only be read back with the key
	/// it was written with.
	/// </summary>
	private uint[] teaKey = new uint[] {0x00000000, 0x00000000, 0x00000000, 0x00000000};

	public bool isLoaded
	{
		get { return mFileLoaded; }
	}
	public bool isEOF
	{
    	get { return br.BaseStream.Position >= br.BaseStream.Length; }
    }

	public bool LoadFile(string fileName)
	{
		GetSaveFolder();
		// A bundled asset with the same name takes precedence over a saved file and is read
		// without decryption.
		TextAsset textAsset = Resources.Load("Files/" + fileName) as TextAsset;
		if(textAsset != null)
		{
			stream = new MemoryStream(textAsset.bytes);
		}
		else if(File.Exists(saveFolder + "/" + fileName))
		{
			BinaryReader tempBR = new BinaryReader(new FileStream(saveFolder + "/" + fileName, FileMode.Open, FileAccess.Read));
			stream = new MemoryStream(tempBR.ReadBytes((int)tempBR.BaseStream.Length));
			tempBR.Close();
			
			// decrypt all bytes
			stream.Position = 0;
			// Each pass reads one 8-byte block as two little-endian words, decrypts it, steps back
			// eight bytes and overwrites the block in the in-memory copy.
			while(stream.Position < stream.Length - 1)
			{
				uint v0 = (uint)(stream.ReadByte() + (stream.ReadByte() << 8) + (stream.ReadByte() << 16) + (stream.ReadByte() << 24));
				uint v1 = (uint)(stream.ReadByte() + (stream.ReadByte() << 8) + (stream.ReadByte() << 16) + (stream.ReadByte() << 24));
				
				Decrypt(ref v0, ref v1, teaKey);
				
				stream.Position -= 8;
				stream.WriteByte((byte)v0);
				stream.WriteByte((byte)(v0 >> 8));
				stream.WriteByte((byte)(v0 >> 16));
				stream.WriteByte((byte)(v0 >> 24));
				stream.WriteByte((byte)v1);
				stream.WriteByte((byte)(v1 >> 8));
				stream.WriteByte((byte)(v1 >> 16));
				stream.WriteByte((byte)(v1 >> 24));
			}
			stream.Position = 0;
		}
		if(stream != null)
		{
			br = new BinaryReader(stream);
			// An empty stream counts as not loaded, even though the reader is still created.
			mFileLoaded = stream.Length > 0;
		}
		return mFileLoaded;
	}
	
	public void OpenFile(string fileName)
	{
		GetSaveFolder();
		// FileMode.Create truncates an existing file, so the previous save is gone as soon as
		// writing starts.
		stream = new FileStream(saveFolder + "/" + fileName, FileMode.Create);
		bw = new BinaryWriter(stream);
	}
	
    public static void StaticDeleteFile(string fileName)
    {
        GetSaveFolder();
        File.Delete(saveFolder + "/" + fileName);
    }
    
	public void DeleteFile(string fileName)
	{
		GetSaveFolder();
		File.Delete(saveFolder + "/" + fileName);
	}
	
	public void CopyFile(string fileName1, string fileName2)
	{
		GetSaveFolder();
		File.Copy(saveFolder + "/" + fileName1, saveFolder + "/" + fileName2);
	}
	
	public void Close()
	{
		if(bw != null)
		{
			byte spacer = (byte) 0x0;
			// Pads to the next multiple of eight so that every block is whole. A 13-byte file gets
			// 3 zero bytes and reaches 16; a 16-byte file gives 8 here, which the check below
			// turns into 0.
			long numPad = 8 - (stream.Length % 8);
			
			if((numPad % 8) == 0)
			{
				numPad = 0;
			}
			
			stream.Position = stream.Length;
			
			for(int i = 0; i < numPad; i++)
			{
				stream.WriteByte(spacer);
			}
			
			// encrypt all bytes
			stream.Position = 0;
			// Encrypts the file in place block by block, mirroring the decryption loop in
			// LoadFile.
			while(stream.Position < stream.Length - 1)
			{
				uint v0 = (uint)(stream.ReadByte() + (stream.ReadByte() << 8) + (stream.ReadByte() << 16) + (stream.ReadByte() << 24));
				uint v1 = (uint)(stream.ReadByte() + (stream.ReadByte() << 8) + (stream.ReadByte() << 16) + (stream.ReadByte() << 24));
				
				Encrypt(ref v0, ref v1, teaKey);
				
				stream.Position -= 8;
				stream.WriteByte((byte)v0);
				stream.WriteByte((byte)(v0 >> 8));
				stream.WriteByte((byte)(v0 >> 16));
				stream.WriteByte((byte)(v0 >> 24));
				stream.WriteByte((byte)v1);
				stream.WriteByte((byte)(v1 >> 8));
				stream.WriteByte((byte)(v1 >> 16));
				stream.WriteByte((byte)(v1 >> 24));
			}
		}
		if(bw != null)
		{
			bw.Close();
		}
		if(br != null)
		{
			br.Close();
		}
	}
	
	/// <summary>
	/// The Write methods do nothing when no file is open for writing, and the Read methods return a
	/// default value when nothing is loaded.
	/// </summary>
	public void WriteInt(int value)
	{
		if(bw != null)
		{
			bw.Write(value);
		}
	}
	
	public int ReadInt()
	{
		// Reads the four bytes as unsigned and casts them, which gives back the same bits WriteInt
		// stored.
		return br != null ? (int)br.ReadUInt32() : 0;
	}
	
	public void WriteFloat(float value)
	{
		if(bw != null)
		{
			bw.Write(value);
		}
	}
	
	public float ReadFloat()
	{
		return br != null ? br.ReadSingle() : 0.0f;
	}
	
	public void WriteBool(bool value)
	{
		if(bw != null)
		{
			bw.Write(value);
		}
	}
	
	public bool ReadBool()
	{
		return br != null ? br.ReadBoolean() : false;
	}
	
	public void WriteString(string value)
	{
		if(bw != null)
		{
			bw.Write(value);
		}
	}
	
	public string ReadString()
	{
		return br != null ? br.ReadString() : string.Empty;
	}
	
	/// <summary>
	/// Runs 32 rounds on one block; each round mixes both words with the key and advances sum by
	/// delta.
	/// </summary>
	private void Encrypt(ref uint v0, ref uint v1, uint[] k)
	{
		uint y = v0, z = v1, sum = 0, delta = (uint) 0x9e3779b9, n = 32;

    	while (n-->0)
		{
			y += (z << 4 ^ z >> 5) + z ^ (sum + k[sum & 3]);
			sum += delta;
			z += (y << 4 ^ y >> 5) + y ^ (sum + k[sum>>11 & 3]);
		}

		v0 = y;
		v1 = z;
	}
	
	private void Decrypt(ref uint v0, ref uint v1, uint[] k)
	{
    	uint n = 32, sum, y = v0, z = v1, delta = (uint) 0x9e3779b9;
    	// Starts sum at delta times 32, the value Encrypt ends with after its 32 rounds, and
    	// undoes the rounds in reverse order.
    	sum = delta << 5;

    	while (n-->0)
		{
        	z -= (y << 4 ^ y >> 5) + y ^ (sum + k[sum>>11 & 3]);
        	sum -= delta;
        	y -= (z << 4 ^ z >> 5) + z ^ (sum + k[sum & 3]);
    	}

		v0 = y;
		v1 = z;
	}
	
	public static void CopyStream(Stream input, Stream output)
	{
		// Copies in 32 KB chunks until Read returns 0, and leaves both streams open.
		byte[] buffer = new byte[32768];
		int read;
		while((read = input.Read(buffer, 0, buffer.Length)) > 0)
		{
			output.Write(buffer, 0, read);
		}
	}
}
