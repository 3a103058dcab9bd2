/*
 * Writes PlayerPrefs to storage whenever Unity sends this component an application-pause message.
 */
using UnityEngine;

public class PlayerPrefSaveOnPause : MonoBehaviour
{

    private void OnApplicationPause()
    {
        PlayerPrefs.Save();
    }
   
}
