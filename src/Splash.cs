/*
 * Splash start-up: Start runs as a coroutine that applies mobile defaults, initialises Easy Mobile
 * and its game services, waits two seconds of scaled time, then loads the Game scene. InitListener
 * only logs the outcome of a UDP initialisation.
 */
using System.Collections;
using System.Collections.Generic;
using EasyMobile ;
using UnityEngine;
using UnityEngine.UDP ;
using UnityEngine.SceneManagement;


public class Splash : MonoBehaviour
{
    // call on object creation 
    void Awake() { 
        
    }

    private class InitListener : IInitListener {
        public void OnInitialized(UserInfo userInfo) {
            Debug.Log("UDP: Succeeded");
        }

        public void OnInitializeFailed(string message) { 
            Debug.Log("UDP: Failed");
        }
    }

    // OnEnable and then Start 
    IEnumerator Start()
    {
        NoUtil.MobileDefaults(30);
        
        // init easy mobile        
        RuntimeManager.Init () ;
        GameServices.ManagedInit ();
          
        yield return new WaitForSeconds(2f);

        SceneManager.LoadScene("Game"); 
    }
    
    
}
