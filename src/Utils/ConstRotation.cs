/*
 * Spins the object at constant rates given in degrees per second per axis. Every 0.02 s it
 * recomputes the local rotation from the starting Euler angles plus rate times elapsed time.
 */
using UnityEngine;

namespace Utils
{
    public class ConstRotation : MonoBehaviour
    {

        public float xangle = 0.0f;
        public float yangle = 0.0f;
        public float zangle = 0.0f;

        private Vector3 vEl;
        private Vector3 vAngl;
        private float fOldTime;
        private Renderer renderer;

        void Start()
        {
            renderer = GetComponent<Renderer>();
            fOldTime = Time.time;
            vEl = transform.localRotation.eulerAngles;
            vAngl = new Vector3(xangle, yangle, zangle);
            InvokeRepeating("UpdateRotation", 0.02f, 0.02f);
        }

        private void UpdateRotation()
        {
            if (renderer != null)
            {
                if (!renderer.isVisible)
                    return;
            }
            // Computing from the start angles instead of adding a step avoids drift. Updates are
            // skipped while the renderer is invisible, and the next visible update jumps straight
            // to the correct angle.
            transform.localRotation = Quaternion.Euler(vEl + vAngl * (Time.time - fOldTime));

        }


    }

}
