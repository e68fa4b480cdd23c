/*
 * Hides the game camera, sun and in-game panel when the results are shown.
 */
using UnityEngine;

public class GameOver : MonoBehaviour
{
    public GameObject GameCamera;
    public GameObject GameSun;
    public GameObject PanelInGame;

    public void ShowResults()
    {
        GameCamera.SetActive(false);
        GameSun.SetActive(false);
        PanelInGame.SetActive(false);

    }
}
