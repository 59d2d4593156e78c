/*
 * On start, and whenever UpdateQuality is called again, reads the stored render quality (default
 * 1) and hides the projector only when it equals 2.
 */
using UnityEngine;

public class CameraQualityCheck : MonoBehaviour 
{
	public Transform m_projector;
	private int m_quality;
	
	void Start () 
	{
		UpdateQuality();
	}
	
	public void UpdateQuality()
	{
		m_quality = PlayerPrefs.GetInt(Core.GameSettings.PlayerPrefs_RenderQuality,1);
		
		if(m_quality == 2)
		{
			m_projector.gameObject.SetActive(false);
		}
		else
		{
			m_projector.gameObject.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
