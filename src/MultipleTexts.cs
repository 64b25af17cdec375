using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultipleTexts : MonoBehaviour {
    public List<string> Texts = new List<string>();
    public Text TextHolder;
    public float delay = 1.0f;
    int curTextId;
	
    /// <summary>
    /// Restarts at index 0 on every enable: GoToNext steps to it first. The delay is read only here.
    /// </summary>
    void OnEnable(){
        curTextId = -1;
        InvokeRepeating("GoToNext", 0, delay);
    }
    void OnDisable(){
        CancelInvoke("GoToNext");
    }
    /// <summary>
    /// Texts must not be empty.
    /// </summary>
    void GoToNext() {
        curTextId++;
        if(Texts.Count == curTextId){
            curTextId = 0;
        }
        TextHolder.text = Texts[curTextId];
	}
}
