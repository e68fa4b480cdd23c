using UnityEngine;

public class SceneAdditionalObjects : MonoBehaviour {

    private static SceneAdditionalObjects mInstance;

    #region Public Properties
    public static SceneAdditionalObjects Get
    {
        get { return mInstance; }
    }
    #endregion

    #region Public Methods
    #endregion

    #region Private Methods
    void OnEnable()
    {
        mInstance = this;
    }

    public void Show(bool show)
    {
        this.gameObject.SetActive(show);
    }
    #endregion
}
