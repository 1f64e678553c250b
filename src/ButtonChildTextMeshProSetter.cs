/*
 * Recolours the TMP_Text on its object's first child; child 0 must exist and carry one.
 */
using TMPro;
using UnityEngine;

namespace DefaultNamespace
{
    public class ButtonChildTextMeshProSetter : MonoBehaviour
    {
        public void SetTextColorFirstChild(Color color)
        {
            transform.GetChild(0).GetComponent<TMP_Text>().color = color;
        }
    }
}
