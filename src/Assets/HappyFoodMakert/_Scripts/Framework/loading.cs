/*
 * GoToScene shows this loading panel, then loads the named scene in place of the current one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// 加载界面：显示后切换场景
public class loading : MonoBehaviour
{
    public void GoToScene(string sceneName)
    {
        gameObject.SetActive(true);
        SceneManager.LoadScene(sceneName);
    }
}
