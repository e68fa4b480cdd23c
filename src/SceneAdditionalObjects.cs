/*
 * Singleton-style component that registers itself on each enable so other code can reach it
 * through Get; Show toggles its whole GameObject.
 */
using UnityEngine;

public class SceneAdditionalObjects : MonoBehaviour {

    private static SceneAdditionalObjects sInstance;

    #region Public Properties
    public static SceneAdditionalObjects Get
    {
        get { return sInstance; }
    }
    #endregion

    #region Public Methods
    #endregion

    #region Private Methods
    void OnEnable()
    {
        sInstance = this;
    }

    public void Show(bool show)
    {
        this.gameObject.SetActive(show);
    }
    #endregion
}
