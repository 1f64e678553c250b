/*
 * Holds a menu object, which ResetView hides by deactivating it.
 */
using UnityEngine;

namespace DefaultNamespace
{
    public class ScreenMenuButton : MonoBehaviour
    {
        public GameObject menu;

        public void ResetView()
        {
            menu.SetActive(false);
        }
    }
}
