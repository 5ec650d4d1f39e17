/*
 * Registers for UI_GO_NEXT_SCENE in Awake, and passes the scene name carried by the event to
 * OnGoToNextScene. By default the scene loads at once. A subclass can override OnGoToNextScene and
 * call GoNextScene later, which unregisters this listener before loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SyreVik.Framework
{
    /// <summary>
    /// A scene's entry point: listens for the EntryEvent that asks for the next scene.
    /// </summary>
    public class BaseEntryPoint : MonoBehaviour
    {
        private string _nextScene;

        private void Awake()
        {
            GameManager.Instance.RegisterEvent(EntryEvent.UI_GO_NEXT_SCENE.ToString(), this, OnGoNextSceneEvent);
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        private void OnGoNextSceneEvent(object inData)
        {
            // The event data must be the scene name as a string; data of any other type makes this
            // cast throw.
            _nextScene = (string)inData;
            OnGoToNextScene(_nextScene);
        }

        protected virtual void OnGoToNextScene(string nextScene)
        {
            GoNextScene();
        }

        protected void GoNextScene()
        {
            GameManager.Instance.UnRegisterEvent(EntryEvent.UI_GO_NEXT_SCENE.ToString(), this);
            SceneManager.LoadScene(_nextScene);
        }
    }
}
