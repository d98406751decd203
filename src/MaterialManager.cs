/*
 * Chooses low- or high-resolution textures for a set of materials when the component starts. The
 * three arrays are parallel: material i gets TexturesList[i] or HD_TexturesList[i]. Low textures
 * are used unless the device is high-end or an iPad 1.
 */
using UnityEngine;

public class MaterialManager : MonoBehaviour {

	private MaterialManager m_pInstance = null;
	
	public Material[] m_MaterialsList;
	public Texture[] m_HD_TexturesList;
	public Texture[] m_TexturesList;
	
	public MaterialManager Instance
	{
		get{return m_pInstance;}
	}
	
	// Use this for initialization
	void Start () {
		m_pInstance = this;
		InitMaterials();
	}
	
	void InitMaterials()
	{
		// Mismatched lengths would break the index pairing, so materials are left unchanged and
		// only a log line is written.
		if(m_MaterialsList.Length != m_HD_TexturesList.Length || m_MaterialsList.Length != m_TexturesList.Length)
		{
			NativeUtils.NativeLog("\n~~~~~MaterialManager::InitMaterials - incorrect input parameters\n");
			return;
		}
		
		// As the condition reads, iPad 1 devices get the high-resolution set along with high-end
		// devices.
		if(!Tools.IsHighEndDevice() && !Tools.IsIpad1())
		{
			NativeUtils.NativeLog("\n~~~~~Setting Low textures\n");
			for (int i = 0; i < m_MaterialsList.Length; i++)
			{
				m_MaterialsList[i].mainTexture = m_TexturesList[i];
			}
		}
		else
		{
			NativeUtils.NativeLog("\n~~~~~Setting High textures\n");
			for (int i = 0; i < m_MaterialsList.Length; i++)
			{
				m_MaterialsList[i].mainTexture = m_HD_TexturesList[i];
			}
		}
	}
	
	
}
