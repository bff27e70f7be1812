/*
 * Shows its GameObject while the parent AI_Agent's health is above zero and hides it otherwise, on
 * every health change.
 */
using UnityEngine;

public class HideOnDie : MonoBehaviour {
    private AI_Agent aiAgent;

    void Start(){
		aiAgent = aiAgent ?? GetComponentInParent<AI_Agent>();
        aiAgent.OnHealthChanged += CheckHealth;
    }

    void CheckHealth() {
        gameObject.SetActive(aiAgent.Health > 0);
    }
}
