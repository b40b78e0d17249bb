/*
 * Abstract MonoBehaviour base for UI icons that keeps per-icon init data, press and long-press
 * handlers gated by optional refusal predicates, and a resource pool that is either assigned from
 * outside or owned by the icon. Subclasses override InitIcon to set m_initData and implement
 * button enabling and the mask. Press calls hand initData to the matching handler. DisposeIcon
 * unloads an owned pool and detaches any pool.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UIIcon
{
    public abstract class UiIconBase<TResourceKey, TResourceType, TInitDataType> : MonoBehaviour, IUiIcon
        where TResourceType : UnityEngine.Object
    {
        public abstract bool isEnableButton { get; }
        private RectTransform m_rectTransform;

        public Func<bool> shouldRefusePress { get; set; }
        public Func<bool> shouldRefuseLongPress { get; set; }
        
        public Action<TInitDataType> onPressIcon { get; set; }
        public Action<TInitDataType> onLongPressIcon { get; set; }
        
        public virtual bool isEnablePress
        {
            get
            {
                // With no predicate the press counts as not refused, so it is enabled exactly when
                // a handler exists; a predicate returning true disables it even with a handler.
                var isRefuse = false;
                if (shouldRefusePress != null)
                {
                    NullCheckUtil.Execute_Func(shouldRefusePress, out isRefuse);
                }
                return !isRefuse && onPressIcon != null;
            }
        }

        public virtual bool isEnableLongPress
        {
            get
            {
                var isRefuse = false;
                if (shouldRefuseLongPress != null)
                {
                    // Same rule as isEnablePress, using the long-press predicate and handler.
                    NullCheckUtil.Execute_Func(shouldRefuseLongPress, out isRefuse);
                }
                return !isRefuse && onLongPressIcon != null;
            }
        }

        public RectTransform rectTransform
        {
            get
            {
                // Unity's overloaded truth test also re-fetches after the component is destroyed;
                // a non-RectTransform leaves null and retries on each access.
                if (!m_rectTransform)
                {
                    m_rectTransform = transform as RectTransform;
                }

                return m_rectTransform;
            }
        }

        protected ResourcePool<TResourceKey, TResourceType> m_resourcePool;
        /// <summary>
        /// While true the resourcePool setter rejects outside assignment.
        /// </summary>
        protected bool isSelfPool;

        public virtual ResourcePool<TResourceKey, TResourceType> resourcePool
        {
            set
            {
                if (isSelfPool)
                {
                    Debug.LogError("自前のリソースプールを使用しているため上書きできません。");
                    return;
                }

                m_resourcePool = value;
            }
            get { return m_resourcePool; }
        }

        public virtual TInitDataType initData { get { return m_initData; } 
        }
        protected TInitDataType m_initData { get; set; }
        
        public virtual IEnumerator InitIcon(TInitDataType _data)
        {
            // Stores nothing, so initData stays default unless an override sets m_initData.
            yield break;
        }

        public virtual IEnumerator DisposeIcon()
        {
            // Only an owned pool is unloaded; a shared one is merely detached.
            if (isSelfPool && resourcePool != null)
            {
                resourcePool.UnLoad();
            }

            if (resourcePool != null)
            {
                // Must be cleared first, or the setter below logs an error and keeps the pool.
                isSelfPool = false;
                resourcePool = null;
            }

            yield break;
        }

        public virtual void PressIcon()
        {
            NullCheckUtil.Execute_Action(onPressIcon, initData);
        }
        
        public virtual void LongPressIcon()
        {
            NullCheckUtil.Execute_Action(onLongPressIcon, initData);
        }

        public virtual void SetActive(bool _active)
        {
            gameObject.SetActive(_active);
        }

        public abstract void SetEnableButton(bool _enable);
        public abstract void SetActiveMask(bool _active);

        public virtual void UpdateIcon()
        {
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }
    }
}
