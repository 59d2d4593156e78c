using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// used to instance on client side
    /// </summary>
    public class InteractorView : MonoBehaviour
    {
        public Transform m_effect = null;
        /// <summary>
        /// id from interactors table
        /// </summary>
        public int InteractorId { get; set; }
        /// <summary>
        /// unique instance id, compare with server storage
        /// </summary>
        public int InstanceId { get; set; }

        void Start()
        {
            // The optional effect is spawned once, at the interactor's pose when it first starts.
            if (m_effect != null)
            {
                Factory.Instance.SpawnEffect(m_effect, transform.position, transform.rotation, 3);
            }
        }
    }
}
