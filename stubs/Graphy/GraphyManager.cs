// Stand-in for Graphy's overlay manager (renderer): shows or hides the overlay's child modules.
using UnityEngine;

namespace Tayx.Graphy
{
    /// <summary>
    /// Graphy's mode cycling, hotkeys and per-module settings are absent here.
    /// </summary>
    public class GraphyManager : MonoBehaviour
    {
        bool m_active = true;

        public void Enable()
        {
            SetModulesActive(true);
        }

        public void Disable()
        {
            SetModulesActive(false);
        }

        public void ToggleActive()
        {
            if (m_active) Disable();
            else Enable();
        }

        void SetModulesActive(bool active)
        {
            m_active = active;
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.SetActive(active);
        }
    }
}
