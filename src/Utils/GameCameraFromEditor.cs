/*
 * Exposes only an m_bEnable inspector flag. Its Start, OnDrawGizmos and Update methods are empty.
 */
using UnityEngine;

namespace Utils
{
    public class GameCameraFromEditor : MonoBehaviour
    {
        public bool m_bEnable = true;

        

        void Start()
        {

        }

        void OnDrawGizmos()
        {

        }
        void Update()
        {

        }
    }
}
