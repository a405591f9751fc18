/*
 * Once at start, sets the TextMeshPro label on this object to the active scene's name; without a
 * label it does nothing.
 */
using DRAVATRO;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine;
public class SceneTitle : MonoBehaviour
{
    private void Start()
    {
        TextMeshProUGUI label = GetComponent<TextMeshProUGUI>();

        if (label != null)
        {
            label.text = SceneManager.GetActiveScene().name;
        }
    }
}
