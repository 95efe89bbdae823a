namespace LevelObjects
{    
	using System.Collections;
	using UnityEngine;
	
    public class LightingArea : MonoBehaviour
	{
		/// <summary>
		/// Compared against the ground-plane distance from this object to a point ahead of the
		/// camera.
		/// </summary>
		public float m_fRadius;
		public Color m_color;
		public float m_fChangeTime;
	
		bool m_bActive;
	
		/// <summary>
		/// Ambient ground colour captured on enable; leaving the area fades back to it.
		/// </summary>
		Color m_startColor;
	
		void OnEnable()
		{
			m_startColor = RenderSettings.ambientGroundColor;
			StartCoroutine(CheckDist());
		}
	
		void OnDisable()
		{
			// The ambient is given back, so the next enable starts from it outside the area.
			if (m_bActive)
				RenderSettings.ambientGroundColor = m_startColor;
			m_bActive = false;
		}
	
		IEnumerator FillNewColor(Color c, bool bActive)
		{
			yield return null;
		
			float fStartTime = Time.time;
			Color start = RenderSettings.ambientGroundColor;
		
			while (true)
			{
				yield return new WaitForSeconds(0.05f);
			
				// The added 0.01 keeps the division finite when m_fChangeTime is zero; with 2,
				// after 1 second progress is about 0.5, half way to the target.
				float fProgress = (Time.time - fStartTime) / (m_fChangeTime + 0.01f);
				RenderSettings.ambientGroundColor = Color.Lerp(start, c, fProgress > 1 ? 1 : fProgress);
			
				if (fProgress > 1)
					break;
			
				// When the area state flips, a newer fade in the other direction takes over, so
				// this one stops.
				if (m_bActive != bActive)
					break;
			}
		}
	
		IEnumerator CheckDist()
		{
			yield return null;
		
			while (true)
			{
				yield return new WaitForSeconds(1);
			
				// Once a second, a point 25 units ahead of the camera is tested, with heights
				// ignored.
				Vector3 vCamPos = Camera.main.transform.position + Camera.main.transform.forward * 25;
				Vector3 vObjPos = transform.position;
			
				vCamPos.y = 0;
				vObjPos.y = 0;
			
				float fDist = Vector3.Distance(vCamPos, vObjPos);
			
				if (fDist < m_fRadius && !m_bActive)
				{
					m_bActive = true;
				
					StartCoroutine(FillNewColor(m_color, m_bActive));
				}
				else if(fDist >= m_fRadius && m_bActive)
				{
					m_bActive = false;
				
					StartCoroutine(FillNewColor(m_startColor, m_bActive));
				}
			}
		}
	}
}
