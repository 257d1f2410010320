/*
 * Keeps the last awoken instance reachable statically so game over code can show an ad on demand.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AdManager : MonoBehaviour
{
    public static AdManager Instance { get; set; }
    void Awake()
    {
        Instance = this;
    }
    public void ShowAd()
    {
        Advertisement.Show();
    }
}
