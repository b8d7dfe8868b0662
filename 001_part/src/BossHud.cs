/*
 * Shows the boss versus screen and the boss HUD life bar. Setup creates the versus screen and
 * links the bar to the boss's Hp changes and death. OpenLogic slows time and schedules CloseLogic.
 * The first close fills the bar, then hides the versus screen and calls onFinish.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class BossHud : MonoBehaviour
{
    BossVersusScreen _versusScreen;
    
    [SerializeField] private GameObject _hud;
    
    [SerializeField] private Image _lifeBar;
    
    private BossEnemy _boss;
    
    private bool _initialized;
    
    [SerializeField] private float inDelay = 5;
    
    private bool _isOpen;


    private Action _onFinish;


    public void Setup(BossEnemy boss, Action onFinish)
    {
        _isOpen = true;
        
        _onFinish = onFinish;

        _boss = boss;

        _versusScreen = Create.UI<BossVersusScreen>(boss.BossVersusScreen.gameObject, transform as RectTransform);

        // All Hp-change animations share this t, which is reset each time one of them reaches its
        // target.
        float t = 0;
            
        _boss.SharedDamageable.OnHpChange.Register(value =>
        {
            if (_boss.SharedDamageable.Hp <= 0)
            {
                return;
            }
            
            StartCoroutine(ExecuteWhile(() =>
            {
                
                t += Time.deltaTime;
                
                float prevAmount = _lifeBar.fillAmount;

                // Hp is cast to int before dividing by MaxHp; for example, 750 of 1000 gives a
                // target of 0.75. Lerp with a growing t reaches the target once t is at least 1.
                _lifeBar.fillAmount = Mathf.Lerp(_lifeBar.fillAmount, (int)_boss.SharedDamageable.Hp / (float)_boss.SharedDamageable.MaxHp, t);
                    
                // The animation finishes on the frame after the fill stops changing.
                bool lerpFinish = prevAmount == _lifeBar.fillAmount;

                if (lerpFinish)
                {
                    t = 0;
                }
                
                return lerpFinish;
            }));
        });

        _boss.OnBossKilled.Register(enemy =>
        {
            StopAllCoroutines();
           
            gameObject.SetActive(false);
        });
    } 

    protected void OpenLogic()
    {
        _isOpen = true;
        gameObject.SetActive(true);
        
        // ExecuteAfter multiplies the delay by timeScale, so an inDelay of 5 waits 0.005 scaled
        // seconds, about 5 real seconds.
        Time.timeScale = 0.001f;
        
        if (_versusScreen != null)
        {
            _versusScreen.Play("Open");
        }

        StartCoroutine(ExecuteAfter(inDelay, CloseLogic));
    }

    private void CloseLogic()
    {
        // Returns early if the HUD is inactive, for example after OnBossKilled has hidden it.
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }
        _isOpen = false;
        
        if (_versusScreen != null)
        {
            _versusScreen.Play("Close");
        }
        
        _hud.gameObject.SetActive(true);
        
        // The intro fill and onFinish happen only on the first close.
        if (_initialized == false)
        {
            _initialized = true;
            
            float t = 0;

            StartCoroutine(ExecuteWhile(() =>
            {
                _lifeBar.fillAmount = Mathf.Lerp(0, 1, t);

                t += Time.deltaTime;
                    
                return _lifeBar.fillAmount >= 1;
            }));
            // Restoring normal time before ExecuteAfter starts makes its 1 second delay real time.
            Time.timeScale = 1;
            StartCoroutine(ExecuteAfter(1,
                () =>
                {
                    _versusScreen.gameObject.SetActive(false);
                    _onFinish?.Invoke();
                }));
        }
        
        
        Time.timeScale = 1;
    }

    System.Collections.IEnumerator ExecuteAfter(float delay, Action action)
    {
        yield return new WaitForSeconds(delay * Time.timeScale);
        
        action();
    }
    
    /// <summary>
    /// Calls func once per frame until it returns true.
    /// </summary>
    System.Collections.IEnumerator ExecuteWhile(Func<bool> func)
    {
        if (func())
        {
            yield break;
        }

        yield return null;
        
        yield return ExecuteWhile(func);
    }
}
