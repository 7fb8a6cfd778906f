/*
 * Shows the player's health as switchable icons under this object, one per point of maximum
 * health, turned on up to current health. Awake finds the player's HealthContainer. OnEnable and
 * OnDisable attach and detach the change handler, and Start draws the initial state.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HUDHealth : MonoBehaviour {
    public Switchable healthImgPrefab;
    private List<Switchable> _childrenList;
    private HealthContainer playerHealth;

    private void Awake() {
        playerHealth = PersistentSingleton<GameManager>.instance.GetPlayer().GetComponent<HealthContainer>();
    }
    
    public void OnEnable () {
        SubscribeFighter(playerHealth);
    }

    private void OnDisable() {
        UnsubscribeFighter(playerHealth);
    }

    void Start() {
        UpdateHealthShow(HealthEffectType.Heal, playerHealth.GetCurrentHealth(), playerHealth, null);
    }

    public void SubscribeFighter(HealthContainer healthHolder) {
        if (healthHolder != null) {
            healthHolder.OnHealthChange += UpdateHealthShow;
        }
    }

    public void UnsubscribeFighter(HealthContainer healthHolder) {
        if (healthHolder != null) {
            healthHolder.OnHealthChange -= UpdateHealthShow;
        }
    }

    /// <summary>
    /// Only the holder's current and maximum health are read; type, amount and origin are ignored,
    /// and every call rebuilds the icon count.
    /// </summary>
    private void UpdateHealthShow(HealthEffectType type, float amount, IHealthContainer healthHolder, HealthChanger origin) {
        if (_childrenList == null)
            _childrenList = new List<Switchable>(transform.childCount);
        
        // Refills the list with each active Switchable on this object and below it, which can
        // include one on this object itself.
        GetComponentsInChildren(_childrenList);

        while (_childrenList.Count > healthHolder.GetMaxHealth()) {
            GameObject go = _childrenList.Pop().gameObject;
            Destroy(go);
        }
        
        while (_childrenList.Count < healthHolder.GetMaxHealth()) {
            var healthImg = Instantiate(healthImgPrefab);
            healthImg.transform.SetParent(transform, true);
            healthImg.transform.localScale = Vector3.one;
            _childrenList.Add(healthImg);
        }

        int onHealthImgs = 0;
        foreach (var healthImg in _childrenList)
        {
            // Skips this object's own Switchable so only child icons switch. For example, max 5
            // with current 3 turns three icons on and two off.
            if(healthImg.gameObject == gameObject)
                continue;
            
            if (onHealthImgs < healthHolder.GetCurrentHealth()) {
                healthImg.TurnOn();
                onHealthImgs ++;
            } else {
                healthImg.TurnOff();
            }
        }
    }
}
