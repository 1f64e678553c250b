/*
 * A two-button dialogue. Showing it fills four texts, keeps one callback and activates its object.
 * Each button click hides the dialogue, then passes that button's current text to the callback.
 * Showing it again before a click replaces the callback, and ClearAll hides it without calling
 * back.
 */
using System;
using TMPro;
using UnityEngine;

namespace DefaultNamespace
{
    /// <summary>
    /// A confirm dialogue; each of its two buttons closes it and calls back with its own text.
    /// </summary>
    public class SimpleAlert : MonoBehaviour
    {
        public TMP_Text txtTitle;
        public TMP_Text txtMessage;
        public TMP_Text txtFirstButton;
        public TMP_Text txtSecondButton;
        private Action<string> callback;

        public void ShowConfirmDialogueWithTwoButtons(string title, string message, string first, string second, Action<string> cb)
        {
            txtTitle.text = title;
            txtMessage.text = message;
            txtFirstButton.text = first;
            txtSecondButton.text = second;
            callback = cb;
            gameObject.SetActive(true);
        }

        public void FirstButtonClicked()
        {
            ButtonClicked(txtFirstButton.text);
        }

        public void SecondButtonClicked()
        {
            ButtonClicked(txtSecondButton.text);
        }

        private void ButtonClicked(string result)
        {
            // The callback stays set after a click, so a later FirstButtonClicked before the next
            // Show calls it again; only ClearAll drops it.
            var cb = callback;
            HideAlertNotice();
            cb?.Invoke(result);
        }

        public void ClearAll()
        {
            callback = null;
            HideAlertNotice();
        }

        public void HideAlertNotice()
        {
            gameObject.SetActive(false);
        }
    }
}
