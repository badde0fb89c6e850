/*
 * Calls Open(false) on this object's EMOpenCloseMotion at Start and Open(true) on each later
 * enable. The null check skips the first OnEnable, which runs before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIAnimReset : MonoBehaviour
{

    EMOpenCloseMotion emocm;
        
    void Awake()
    {
        
    }

    // Use this for initialization
    void Start()
    {
        emocm = this.GetComponent<EMOpenCloseMotion>();
        

        emocm.Open(false);
    }

    void OnEnable()
    {

        if (emocm != null)
        {
            emocm.Open(true);
        }


    }





}
