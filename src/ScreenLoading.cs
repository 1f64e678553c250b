/*
 * A loading overlay. Show sets the text before activating its object, Hide deactivates it, and
 * SetLoadingText changes the text whether it is shown or hidden.
 */
using TMPro;
using UnityEngine;

namespace DefaultNamespace
{
    public class ScreenLoading : MonoBehaviour
    {
        public TMP_Text txtLoading;

        public void Show(string text)
        {
            SetLoadingText(text);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetLoadingText(string text)
        {
            txtLoading.text = text;
        }
    }
}
