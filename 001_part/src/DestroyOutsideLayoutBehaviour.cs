/*
 * Destroys a WorldObject once it has been seen and has then left the level limits. Each LateUpdate
 * first waits until an enabled child SpriteRenderer that has a sprite lies inside
 * AutoCorrectLevelLimits. From the next frame on, it forces destruction as soon as none does.
 * OnEnable resets the wait, so a reused object must appear again before it can be destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DestroyOutsideLayoutBehaviour : MonoBehaviour
{
    [SerializeField] private bool _checkGameBox;
    [SerializeField] private WorldObject _worldObjectToDestroy;

    private SpriteRenderer[] _renders;
    private bool _appearOnScreen;
    
    private void Awake()
    {
        // Passing true includes renderers on children that are inactive at Awake, so they are
        // still checked once they are activated.
        _renders = GetComponentsInChildren<SpriteRenderer>(true);
    }

    private void OnEnable()
    {
        _appearOnScreen = false;
    }

    private void LateUpdate()
    {
        if (!enabled) return;

        if (_appearOnScreen)
        {
            DestroyOutsideLayoutLogic();
            return;
        }
        
        UpdateAppearOnScreen();
    }

    private void UpdateAppearOnScreen()
    {
        if (_appearOnScreen) return;

        _appearOnScreen = IsOnScreen();
    }

    private void DestroyOutsideLayoutLogic()
    {
        if (!IsOnScreen())
        {
            _worldObjectToDestroy.ForceDestroy();
        }
    }

    public bool IsOnScreen()
    {
        bool isVisible = false;
        for (int i = 0; i < _renders.Length; i++)
        {
            SpriteRenderer render = _renders[i];
            if (render == null) continue;
            if(!render.enabled) continue;
            if(render.sprite == null) continue;
            if (!AutoCorrectLevelLimits.InsideLimits(render, _checkGameBox)) continue;
            isVisible = true;
            break;
        }
        return isVisible;
    }

}
