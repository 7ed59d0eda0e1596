using System;
using System.Linq;
using UnityEngine;

namespace ElleLia.Core.UI.Logic
{
    /// <summary>On a panel's root, beside its CanvasGroup: the panel's elements, in the order controllers index them.</summary>
    public class PanelReferences : MonoBehaviour
    {
        [SerializeField] private PanelElement[] _panelElements;
        public PanelElement[] PanelElements => _panelElements;
    }

    /// <summary>A part of a panel, its components registered under keys.</summary>
    public class PanelElement : MonoBehaviour
    {
        [SerializeField] private Reference[] _references;

        public T GetReference<T>(string p_key) where T : Component => (T)_references.First(r => r.Key == p_key).Component;

        [Serializable]
        public class Reference
        {
            public string Key;
            public Component Component;
        }
    }
}
