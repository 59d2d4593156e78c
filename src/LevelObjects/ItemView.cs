/*
 * Binds a Unity object to a networked item and passes the Unity callbacks Start, OnDestroy and
 * OnCollisionEnter on to virtual hooks for subclasses. AttachTo swaps the bound item, detaching
 * the old one before attaching the new one, and destroying the object detaches it. While an item
 * is attached, its interactor events create or remove InteractorView children under this
 * transform.
 */
using UnityEngine;

namespace LevelObjects
{
    public class ItemView : MMO.Client.Unity.Items.ItemView
    {
        public System.Action onAttachItem = null;
        public System.Action onDetachItem = null;

        public virtual float DestroyDelay { get { return 0; } }

        void Start()
        {
            OnStart();
        }

        void OnDestroy()
        {
            OnEnd();
            // Detaching after OnEnd lets subclasses unsubscribe from the item before the object
            // goes away.
            AttachTo(null);
        }

        void OnCollisionEnter(Collision col)
        {
            OnCollision(col);
        }

        public void AttachTo(MMO.Client.Unity.Item item)
        {
            // The old item's handlers are removed and OnDetachItem runs while Item still refers to
            // it, so overrides unsubscribe from the right object.
            if (Item != null)
            {
                Item.AddInteractor -= OnAddInteractor;
                Item.RemoveInteractor -= OnRemoveInteractor;
                OnDetachItem();
                if (onDetachItem != null)
                    onDetachItem();
            }

            if (item != null)
            {
                // Item is set before OnAttachItem so overrides can subscribe to it; the interactor
                // handlers are added last.
                Item = item;
                OnAttachItem();
                if (onAttachItem != null)
                    onAttachItem();

                Item.AddInteractor += OnAddInteractor;
                Item.RemoveInteractor += OnRemoveInteractor;
            }
            else
            {
                Item = null;
            }
        }

        public virtual void HideFromRadar(bool bHide)
        {
        }

        protected virtual void OnAddInteractor(MMO.Client.Unity.Item item, int interactorId, int iInstanceId)
        {
            Factory.Instance.InstanceInteractor(interactorId, iInstanceId, transform);
        }

        protected virtual void OnRemoveInteractor(MMO.Client.Unity.Item item, int iInstanceId)
        {
            // Only direct children are scanned, and every child whose InstanceId matches is passed
            // to DestroyGameObject.
            for (int i = 0, iCount = transform.childCount; i < iCount; ++i)
            {
                var ctrl = transform.GetChild(i).GetComponent<InteractorView>();
                if (ctrl != null && ctrl.InstanceId == iInstanceId)
                    EntryPoint.AppEntry.DestroyGameObject( ctrl.gameObject, 0f );
            }
        }

        protected virtual void OnAttachItem()
        {
        }

        protected virtual void OnDetachItem()
        {
        }

        protected virtual void OnCollision(Collision col)
        {

        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnEnd()
        {
        }
    }
}
