/*
 * Collects the active EMOpenCloseMotion components on this object and its children once in Awake,
 * and calls Open(true) on each of them whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIAnimResetForce : MonoBehaviour
{

    EMOpenCloseMotion[] emocms;

    void Awake()
    {

        emocms = this.GetComponentsInChildren<EMOpenCloseMotion>();

    }

    void Start()
    {
    }

    void OnEnable()
    {

        if (emocms != null)
        {

            foreach (EMOpenCloseMotion cm in emocms)
            { 
                cm.Open(true);
            }
        }


    }





}
