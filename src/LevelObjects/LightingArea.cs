/*
 * Tints the scene's ambient ground color while the camera's focus point is near this object.
 * CheckDist checks once a second, and on entering or leaving m_fRadius it starts FillNewColor to
 * blend toward m_color or back to the color saved in OnEnable. Disabling stops both coroutines and
 * restores the saved color if the area was active.
 */
using UnityEngine;
using System.Collections;

namespace LevelObjects
{
    public class LightingArea : MonoBehaviour
    {
        public float m_fRadius = 10;
        public Color m_color = Color.white;
        public float m_fChangeTime = 1;

        bool m_bActive = false;
        Color m_startColor = Color.white;

        void OnEnable()
        {
            // Captures whatever ambient color is current at enable time; that color is what
            // leaving or disabling restores.
            m_startColor = RenderSettings.ambientGroundColor;
            StartCoroutine(CheckDist());
        }

        void OnDisable()
        {
            StopAllCoroutines();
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
                // Adding 0.01 keeps the division finite when m_fChangeTime is 0; with a 1 s change
                // time, 0.5 s elapsed gives about 0.495, sampled every 0.05 s.
                float fProgress = (Time.time - fStartTime) / (m_fChangeTime + 0.01f);
                RenderSettings.ambientGroundColor = Color.Lerp(start, c, fProgress > 1 ? 1 : fProgress);
                if (fProgress > 1)
                    break;
                // A later transition flips m_bActive, so this blend stops and leaves the color to
                // the newer one.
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
                // The focus point is 25 units ahead of the main camera, and height is dropped so
                // only ground-plane distance counts.
                Vector3 vCamPos = Camera.main.transform.position + Camera.main.transform.forward * 25;
                Vector3 vObjPos = transform.position;

                vCamPos.y = 0;
                vObjPos.y = 0;
                float fDist = Vector3.Distance(vCamPos, vObjPos);
                if (fDist < m_fRadius && m_bActive == false)
                {
                    m_bActive = true;
                    StartCoroutine(FillNewColor(m_color, m_bActive));
                }
                else if (fDist >= m_fRadius && m_bActive == true)
                {
                    m_bActive = false;
                    StartCoroutine(FillNewColor(m_startColor, m_bActive));
                }
            }
        }
    }
}
