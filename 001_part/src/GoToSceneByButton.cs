using UnityEngine;

public class GoToSceneByButton : MonoBehaviour
{
    [SerializeField]
    string _name = "";

    [SerializeField]
    KeyCode _key = default;

    bool _changing = default;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The flag stops repeated key presses from starting more than one scene load.
        if (Input.GetKeyDown(_key) && !_changing)
        {
            _changing = true;
            SceneTransitionManager.LoadScene(true, _name);
        }
    }
}
